/*
 * Holds one pet's persistent state on top of PetVisualData and derives its battle numbers from
 * that state. Create rolls a new pet from the species data in info: skills, sex, nature, shiny
 * flag, size, individual values and trait slot. Recreate reruns Create for a different species
 * after clearing the skills. State leaves through ToJsonData/FromJsonData, which cloning also
 * uses, and through SQL strings built by GetSaveString; loading repairs records by filling a
 * missing max PP, re-deriving the trait slot and setting a default ball. SortSkills keeps the
 * three parallel skill arrays compact, and the stat getters combine level, individual, base and
 * effort values with a nature multiplier.
 */
using LitJson;
using System.Collections.Generic;
using System;
using System.IO;

namespace PokeMon
{
    //精灵数据
    [SLua.CustomLuaClass]
    public class PetData : PetVisualData, ISqlData
    {
        public int uid;	//唯一id
        public int pos;//存放位置 _box*100+idx,  _box 0:在身上
        /// <summary>
        /// Example: pos 305 gives box 3 and idxInBox 5.
        /// </summary>
        public int box  { get { return pos / 100; } }
        public int idxInBox { get { return pos % 100; } }
        //
        public int ID
        {
            get
            {
                // Packs species id and form index into one number, so id 6 with idex 12 gives 612;
                // Recreate decodes this same encoding.
                return id * 100 + idex;
            }
        }
        /// <summary>
        /// The order matters: info is reset and the skills are cleared before Create, which then
        /// fills the empty skill array from the new species' initial skills. Example: newID 612
        /// calls Create(6, 12, lvNew).
        /// </summary>
        public void Recreate(int newID, int lvNew)
        {
            this.ResetInfo();
            this.ClearSkills();
            this.Create(newID / 100, newID % 100, lvNew);
        }
        public string name = string.Empty; //名称
        public int lv = 1; //等级
        public int[] pv = new int[6]; //		个体值 0-31	ps 记录需要的 数据: var(31) + fv(0,1,2)
        public int[] up = new int[6]; //		努力值 0-65535
        public int xg;//性格 1~25
        public int size; //体型 0-4 迷你，中小型，大型，巨大
        public int hp; //当前HP
        public int exp; //经验
        public int qm;//亲密度


        public int ball;//精灵球道具id
        public int cx; //成熟值
        public string cxer = string.Empty; //成熟度制造者guid
        public int item; //携带道具id
        //
        public int[] skills = new int[4]; //4个技能 ID
        public int[] ppRemain = new int[4]; //4个技能 当前剩余PP
        public int[] ppMax = new int[4];    //4个技能 最大pp
        //
        public int[] pvFeed = new int[6];//喂养的额外个体值

        /// <summary>
        /// The getter maps txIdx to a trait ID through info.spec_attr_i. The setter takes a trait
        /// ID and moves txIdx only to one of the first three slots holding that ID. An ID that
        /// matches no slot leaves the trait unchanged, and when several slots match, the last one
        /// wins.
        /// </summary>
        public int tx { //在此处设置特性， 属性内的特性赋值，为外部便利，返回特性ID无法修改特性
            get { return info.spec_attr_i[txIdx]; }
            set
            {
                if (value != info.spec_attr_i[txIdx])
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if(value == info.spec_attr_i[i])
                        {
                            txIdx = i;
                        }
                    }
                }
            }
        }
        //战斗相关
        public int yc; //睡眠状态 -1:永久睡眠 0:非睡眠 >0:回合数，每回合减1，减到0时，醒来

        //
        public int bind = 0; //绑定
        public int ct = 0; //创建时间
        /// <summary>
        /// Index 0 to 2 into info.spec_attr_i; JSON and SQL store this index under "tx", not the
        /// trait ID.
        /// </summary>
        public int txIdx;

        public PetData() : base()
        {
        }

        /// <summary>
        /// Sum of all six feeding bonuses.
        /// </summary>
        public int feedTimes
        {
            get
            {
                int ret = 0;
                for (int i = 0; i < pvFeed.Length; i++)
                    ret += pvFeed[i];
                return ret;
            }
        }

        /*返回是否可进化为Mega进化
        */
        public bool CanMegaEvo()
        {
            // True only with a held item and a mega-type evolution entry whose first parameter
            // equals the item ID written as text.
            if (item == 0)
                return false;

            if (info.evoInfoList == null)
                return false;

            foreach (var e in info.evoInfoList)
            {
                if (e.evo_type == EvolutionType.mega_evo && e.param[0] == item.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        /*进化为mega形态，比如 喷火龙X
         */
        public void MegaEvo()
        {
            // Uses the same match as CanMegaEvo and evolves through the first matching entry; if
            // nothing matches, nothing changes.
            foreach (EvolutionInfo e in info.evoInfoList)
            {
                if (e.evo_type == EvolutionType.mega_evo
                    && e.param[0] == item.ToString())
                {
                    EvoTo(e);
                    break;
                }
            }
        }

        //清除自身状态
        public bool ClearBuff(int bfId)
        {
            // Clears the sleep state only when its value equals bfId, and returns whether it did.
            if (yc == bfId)
            {
                yc = 0;
                return true;
            }
            return false;
        }





        public string GetName()
        {
            // An empty custom name falls back to the species name.
            if (string.IsNullOrEmpty(name))
            {
                return info.GetName();
            }
            return name;
        }

        public string itemName
        {
            get
            {
                if (item > 0)
                {
                    // An item value of 0 or below means no held item.
                    return ItemInfo.GetInfo(item).GetName();
                }
                return string.Empty;
            }
        }

        public ItemInfo itemInfo
        {
            get
            {
                if (item > 0)
                {
                    return ItemInfo.GetInfo(item);
                }
                return null;
            }
        }

        /*
            * 
            *根据个体值获得性格
            * 返回当前性格名称
             */
        public string gx
        {
            get
            {
                // Takes the first index holding the highest individual value and maps it to a
                // personality ID as 1 + (value % 5) + index * 5. Example: pv = {10, 31, 5, 0, 0,
                // 0} gives index 1 and value 31, so ID 1 + 1 + 5 = 7; all zeros give ID 1. This
                // reads pv and ignores xg.
                int maxIndex = 0;
                int maxPv = 0;
                for (int i = 0; i < 6; i++)
                {
                    if (pv[i] > maxPv)
                    {
                        maxIndex = i;
                        maxPv = pv[i];
                    }
                }
                int aimId = 1 + maxPv % 5 + maxIndex * 5;

                return PersonalityInfo.GetInfo(aimId).GetName();
            }
        }

        public void CloneFrom(PetData data)
        {
            // Copies by a JSON round trip, so only the fields written by ToJsonData here and in
            // the base class carry over.
            LitJson.JsonData jdata = data.ToJsonData();
            this.FromJsonData(jdata);
        }

        public PetData Clone()
        {
            PetData newPet = new PetData();
            newPet.CloneFrom(this);
            return newPet;
        }

        //ToJsonData FromJsonData
        public override LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData jsonData = base.ToJsonData();
            jsonData["uid"] = uid;
            jsonData["pos"] = pos;
            jsonData["name"] = name;
            jsonData["lv"] = lv;
            jsonData["xg"] = xg;
            jsonData["size"] = size;

            //
            jsonData["hp"] = hp;
            jsonData["exp"] = exp;
            jsonData["qm"] = qm;

            //
            for (int i = 0; i < pv.Length; i++)
            {
                // Keys carry the index as a suffix, from "pv0" to "pv5". The loop relies on up and
                // pvFeed being as long as pv, and the skill loop below relies on ppRemain and
                // ppMax matching skills.
                jsonData["pv" + i] = pv[i];
                jsonData["up" + i] = up[i];
                jsonData["pvf" + i] = pvFeed[i];
            }
            jsonData["cx"] = cx;
            jsonData["cxer"] = cxer;
            // The slot index is stored, not the trait ID.
            jsonData["tx"] = txIdx;

            jsonData["item"] = item;


            for (int i = 0; i < skills.Length; i++)
            {
                jsonData["sk" + i] = skills[i];
                jsonData["pp" + i] = ppRemain[i];
                jsonData["pm" + i] = ppMax[i];
            }

            //
            jsonData["yc"] = yc;
            jsonData["ct"] = ct;
            jsonData["ball"] = ball;
            jsonData["bind"] = bind;

            return jsonData;
        }

        public override void FromJsonData(LitJson.JsonData jsonData)
        {
            base.FromJsonData(jsonData);
            // A missing "uid" resets uid to 0 instead of keeping the current value. "qm" and the
            // per-index "pvf" keys are also optional, and missing ones keep their current values;
            // all other keys are required.
            if (jsonData.Keys.Contains("uid"))
            {
                this.uid = (int)jsonData["uid"];
            }
            else
            {
                this.uid = 0;
            }
            pos = (int)jsonData["pos"];
            name = (string)jsonData["name"];
            lv = (int)jsonData["lv"];
            xg = (int)jsonData["xg"];
            size = (int)jsonData["size"];

            hp = (int)jsonData["hp"];
            exp = (int)jsonData["exp"];
            if(jsonData.Keys.Contains("qm"))
            {
                qm = (int)jsonData["qm"];
            }


            for (int i = 0; i < pv.Length; i++)
            {
                pv[i] = (int)jsonData["pv" + i];
                up[i] = (int)jsonData["up" + i];
                if(jsonData.Keys.Contains("pvf" + i))
                {
                    pvFeed[i] = (int)jsonData["pvf" + i];
                }
            }
            cx = (int)jsonData["cx"];
            cxer = (string)jsonData["cxer"];
            txIdx = (int)jsonData["tx"];
            // An index of 3 or more, or one that points to an empty slot, is treated as a stored
            // trait ID. txIdx is reset to 0, and the value goes through the tx setter, which picks
            // the slot holding that ID or stays at slot 0. The >= 3 test comes first, so the array
            // is never indexed past its end.
            if(txIdx >=3 || info.spec_attr_i[txIdx] <= 0)
            {
                int txVal = txIdx;
                txIdx = 0;
                this.tx = txVal;
            }
            item = (int)jsonData["item"];

            for (int i = 0; i < skills.Length; i++)
            {
                skills[i] = (int)jsonData["sk" + i];
                ppRemain[i] = (int)jsonData["pp" + i];
                ppMax[i] = (int)jsonData["pm" + i];
                //
                if(skills[i] >0 && ppMax[i] ==0)  //老存档PP为0，补PP
                {
                    // The max comes from the skill's standard PP, and ppRemain is left as loaded.
                    ppMax[i] = SkillInfo.GetInfo(skills[i]).pp;
                }
            }
            // Closes any gaps in the loaded skill arrays so that the learned skills come first.
            this.SortSkills();

            //
            yc = (int)jsonData["yc"];
            ct = (int)jsonData["ct"];
            ball = (int)jsonData["ball"];
            // A zero ball ID is replaced with a fixed default ball item.
            if(ball ==0)
            {
                ball = 160001;
            }
            bind = (int)jsonData["bind"];
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside a single-quoted SQL
        /// literal; null or empty input becomes an empty string. Example: It's becomes It''s.
        /// </summary>
        static string EscapeSql(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        public string GetSqlInsert()
        {
            // GetSaveString starts without a leading comma, so the comma after the guid literal
            // joins the two column lists.
            return "insert into pet set guid='" + EscapeSql(guid) +"'," + GetSaveString() ;
        }
        public string GetSqlUpdate()
        {
            return "update pet set " + GetSaveString() + " where guid='" + EscapeSql(guid) + "'";
        }
        public string GetSqlDelete()
        {
            return "delete from pet where guid='" + EscapeSql(guid) + "'";
        }
        //
        public string GetSaveString()
        {
            // Builds the comma-separated column=value list shared by insert and update. Numbers
            // are written in directly, and only name and cxer are quoted and escaped. The skill
            // loop hard-codes four slots, which matches the array sizes.
            string sql = "id=" + id;
            sql += ",idex=" + idex;
            sql += ",pos=" + pos;
            sql += ",name='" + EscapeSql(name) + "'";
            sql += ",lv=" + lv;
            sql += ",sex=" + sex;
            sql += ",xg=" + xg;
            sql += ",sg=" + sg;
            sql += ",size=" + size;

            sql += ",hp=" + hp;
            sql += ",exp=" + exp;
            sql += ",item=" + item;
            sql += ",cx=" + cx;
            sql += ",cxer='" + EscapeSql(cxer) + "'";
            sql += ",qm=" + qm;


            sql += ",tx=" + txIdx;
            sql += ",ct=" + ct;
            sql += ",ball=" + ball;
            sql += ",bind=" + bind;
            for (int i = 0; i < 4; i++)
            {
                sql += ",sk" + i + "=" + skills[i];
                sql += ",pp" + i + "=" + ppRemain[i];
                sql += ",pm" + i + "=" + ppMax[i];
            }
            for (int i = 0; i < pv.Length; i++)
            {
                sql += ",pv" + i + "=" + pv[i];
                sql += ",up" + i + "=" + up[i];
                sql += ",pvf" + i + "=" + pvFeed[i];
            }

            sql += ",yc=" + yc;
            sql += ",uid=" + uid;
            return sql;
        }

        #region property
        //
        public int TotalUp()
        {
            int sum = 0;
            for (int i = 0; i < up.Length; i++)
                sum += up[i];
            return sum;
        }
        //attr_idx: hp,atk,def...0,1,2...
        public bool AddUp(int idx, int delta)
        {
            // An increase is refused when the six-value total is already at least 510 or this
            // value is already at least 252; a decrease is always applied. The result is clamped
            // to 0 to 252, so 250 + 10 stores 252 and still returns true.
            if (delta > 0)
            {
                if (TotalUp() >= 510)
                {
                    return false;
                }
                if(up[idx] >=252)
                {
                    return false;
                }
            }
            up[idx] += delta;
            if (up[idx] > 252)
                up[idx] = 252;
            else if (up[idx] < 0)
                up[idx] = 0;
            return true;
        }

        public int GetSkillIdx(int skillId)
        {
            for (int i = 0; i < skills.Length; i++)
            {
                if (skillId == skills[i])
                    return i;
            }
            // -1 means the skill is not learned.
            return -1;
        }

        public SkillInfo GetSkillInfoByIdx(int idx)
        {
            if (idx >= 0 && idx < skills.Length)
            {
                if (skills[idx] > 0)
                {
                    return SkillInfo.GetInfo(skills[idx]);
                }
            }
            return null;
        }
        //ID为165的技能为挣扎，不在技能列表中
        public SkillInfo GetSkill(int skillId)
        {
            // Any other ID returns its info only when it is in the pet's skill list; otherwise the
            // result is null.
            if (skillId == 165)
            {
                return SkillInfo.GetInfo(165);
            }

            for (int i = 0; i < skills.Length; i++)
            {
                if (skillId == skills[i])
                    return SkillInfo.GetInfo(skillId);
            }
            return null;
        }

        //检查 是否各技能的PP都无法使用了
        public bool NoSkillHasPP()
        {
            // Empty slots are ignored, so a pet with no skills at all also returns true.
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] > 0 && ppRemain[i] > 0)
                {
                    return false;
                }
            }
            return true;
        }
        public int GetRandSkillId()
        {
            var skillids = new List<int>();
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] > 0)
                {
                    skillids.Add(skills[i]);
                }
            }
            // With no learned skills, skill ID 1 is returned instead.
            if (skillids.Count == 0)
                skillids.Add(1);
            return skillids[MyRandom.Rand(skillids.Count)];
        }
        //只考虑PP
        public int GetRandSkillIdForFight()
        {
            var skillids = new List<int>();
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] > 0 && ppRemain[i] > 0)
                {
                    skillids.Add(skills[i]);
                }
            }

            //没有可以用的技能了； 使用 挣扎165
            if(skillids.Count == 0)
            {
                return 165;
            }
            return skillids[MyRandom.Rand(skillids.Count)];
        }

        //for Npc
        //4,enumerate 4个技能，如PP可用，按几率表计算使用技能
        public int GetRandSkillIdByRate(NpcPetInfo npi)
        {
             // Makes a weighted pick among the NPC-configured skills that have a positive rate,
             // are learned by this pet and still have PP. The draw walks the entries and subtracts
             // each rate: with rates 30 and 70 and a draw of 45, the first is passed (45 ≥ 30), 15
             // is left, and the second is selected. If nothing is selected, 0 is returned.
             var skillRates = new Dictionary<int, int>();
            
            int sumRate = 0;
            for(int i=0; i< npi.skills.Length; i++)
            {
                if (npi.skills[i] > 0 && npi.rate[i] > 0)
                {
                    int idx = GetSkillIdx(npi.skills[i]);
                    if (idx >=0 && ppRemain[idx] > 0)
                    {
                        skillRates.Add(npi.skills[i], npi.rate[i]);
                        sumRate += npi.rate[i];
                    }
                }
            }
            int randNum = MyRandom.Rand(sumRate);
            foreach (var kv in skillRates)
            {
                if (randNum < kv.Value)
                {
                    return kv.Key;
                }
                randNum -= kv.Value;
            }
            return 0;
        }

        //添加技能，返回是否成功，
        public bool AddSkill(int skillId)
        {
            // Fails if the skill is already known or all four slots are full. Otherwise it fills
            // the first empty slot and sets both current and max PP to the skill's standard PP.
            int addIdx = -1;
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] == skillId)
                    return false;
                if (skills[i] == 0 && addIdx == -1)
                {
                    addIdx = i;
                }
            }
            if (addIdx >= 0)
            {
                skills[addIdx] = skillId;
                var skillInfo = SkillInfo.GetInfo(skillId);
                ppRemain[addIdx] = skillInfo.pp;
                ppMax[addIdx] = ppRemain[addIdx];
                return true;
            }
            return false;
        }
        //忘记技能
        public void RemoveSkill(int skillId)
        {
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] == skillId)
                {
                    skills[i] = 0;
                    ppRemain[i] = 0;
                    ppMax[i] = 0;
                }
            }
            // Shifts later skills forward so the emptied slot moves to the end.
            this.SortSkills();
        }

        //忘记技能后的，空清空操作
        public void SortSkills()
        {
            // Each zero found shifts every later slot of all three arrays down by one and zeroes
            // the last slot. Example: {3, 0, 5, 7} becomes {3, 5, 7, 0}.
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] == 0)
                {
                    int j = i;
                    for (; j < skills.Length - 1; j++)
                    {
                        skills[j] = skills[j + 1];
                        ppRemain[j] = ppRemain[j + 1];
                        ppMax[j] = ppMax[j + 1];
                    }
                    skills[j] = 0;
                    ppRemain[j] = 0;
                    ppMax[j] = 0;
                }
            }
        }
        public int SkillCount
        {
            get
            {
                int ret = 0;
                for (int i = 0; i < skills.Length; i++)
                {
                    if (skills[i] > 0)
                        ret++;
                }
                return ret;
            }
        }

        //有该特性
        public bool HasSpecAttr(int specAttr)
        {
            // Compares against the trait ID of the current slot, not the slot index.
            return specAttr == tx;
        }

        public string SpecAttrName
        {
            get
            {
                if (tx > 0)
                {
                    var info = SpecAttrInfo.GetInfo(tx);
                    return info.GetName();
                }
                return string.Empty;
            }
        }
        #region 战斗数值相关

        //
        public bool Alive()
        {
            return hp > 0;
        }
        public bool CanAct()
        {
            return Alive();
        }

        /// <summary>
        /// Has no effect on a pet at 0 HP, so healing cannot revive it. The result is clamped to 0
        /// through GetHpMax() and returned.
        /// </summary>
        public int AddHp(int delta)
        {
            if (hp > 0)
            {
                hp += delta;
            }
            if (hp < 0)
            {
                hp = 0;
            }
            if (hp > GetHpMax())
            {
                hp = GetHpMax();
            }
            return hp;
        }

        //创建精灵  petId petIdex lv
        public bool Create(int pid, int pidex, int lvIn)
        {
            // Writes the creation arguments to the console.
            System.Console.WriteLine("createPet {0},{1},{2}", pid, pidex, lvIn);

            this.id = pid;
            this.idex = pidex;
            this.lv = lvIn;
            // Each created pet gets a fresh GUID and creation timestamp, and its custom name is
            // cleared.
            this.guid = System.Guid.NewGuid().ToString();
            name = string.Empty;
            ct = Timer.TimestampNow();
            // SetInitSkill fills the skill array from species data. An empty result falls back to
            // skill 1 in slot 0, and each filled slot then gets its full standard PP.
            info.SetInitSkill(skills);
            if (this.SkillCount == 0)
                skills[0] = 1;

            for (int i = 0; i < 4; i++)
            {
                if (skills[i] > 0)
                {
                    var skillInfo = SkillInfo.GetInfo(skills[i]);
                    ppRemain[i] = skillInfo.pp;
                    ppMax[i] = ppRemain[i];
                }
            }

            int rateSex = MyRandom.Rand(1000);
            // A draw out of 1000 below male_rate gives 1; a positive non_sex then overrides the
            // result with 2.
            sex = rateSex < info.male_rate ? 1 : 0; //1:雄 0:雌
            //0 代表可男可女
            if(info.non_sex > 0)
            {
                sex = 2; //无性别
            }

            xg = 1 + MyRandom.Rand(25);

            //闪光  1/8192几率
            sg = (MyRandom.Rand(8192) == 8191 ? 1 : 0);
            if(info.non_shiny >0)
            {
                sg = 0;
            }

            size = MyRandom.Rand(5); //随机体型

            int total = 0;
            for (int i = 0; i < pv.Length; i++)
            {
                int maxPv = 32;
                // Before drawing index i, a running total above 29 * i lowers the bound from 32 to
                // 30. Example: at i = 2 with a total of 60 > 58, the third value is drawn with
                // bound 30.
                if (i > 0 && total > 29 * i) maxPv = 30;
                pv[i] = MyRandom.Rand(maxPv); //个体值
                total += pv[i];
            }
            //
            qm = info.friendship;
            RandomSpecAttr();
            // HP starts at the maximum for the rolled values, so this has to come after pv is
            // rolled.
            hp = this.GetHpMax();
            return true;
        }
        public void RandomSpecAttr()
        {
            //随机特性
            if (info.spec_attr_i[1] > 0)//特性2 不为0 一样是50%随机
            {
                // Slot 2 is never chosen here; it can only come from the tx setter or from loaded
                // data.
                txIdx = MyRandom.Rand(2);
            }
            else
            {
                txIdx = 0;  //固定为特性1
            }
        }
        //设置技能， 临时修改。 如默认宠的 技能； 默认到什么级别，学习所有的技能
        public void ClearSkills()
        {
            // Only the skill IDs are zeroed, and the PP arrays keep their values.
            for (int i = 0; i < 4; i++)
            {
                skills[i] = 0;
            }
        }

        //创建野生宠物时候，使用的方法，
        public void SetSkillsForWildPet()
        {
            var skillids = new List<int>();
            // Gathers every skill learned at or below the current level, keeping duplicates across
            // levels.
            foreach(var kp in info.levelUpSkill)
            {
                if(kp.Key <= lv)
                {
                    skillids.AddRange(kp.Value);
                }
            }
            //先是设 威力>0 的一个技能
            bool hadSkill = false;
            // If no current skill has positive power, one random positive-power skill from the
            // pool is added first.
            foreach(var id in skills)
            {
                if (id >0 && SkillInfo.GetInfo(id).power >0)
                {
                    hadSkill = true;
                    break;
                }
            }
            //
            if(!hadSkill)
            {
                var aim = new List<int>();
                foreach (var id in skillids)
                {
                    if (SkillInfo.GetInfo(id).power > 0)
                    {
                        aim.Add(id);
                    }
                }
                if(aim.Count >0)
                    this.AddSkill(aim[MyRandom.Rand(aim.Count)]);
            }
            // Makes up to min(4, pool size) random AddSkill attempts. Duplicates and full slots
            // make an attempt fail, so fewer skills may be added.
            for (int i = 0; i < 4; i++)
            {
                if(skillids.Count > i)
                AddSkill(skillids[MyRandom.Rand(skillids.Count)]);
            }
        }

        #region 属性计算 Hp Mp  Attack...
        public int GetHpMax()
        {
            return GetHpMax(lv);
        }
        public int GetHpMax(int lvIn)
        {
            // This species ID always has a max HP of 1.
            if(id == 292) 
            { 
                return 1; 
            }

            // Example: individual value 31, base 45 and effort 0 at level 50 give (31 + 90 + 0) *
            // 50 / 100 = 60 with integer division, plus 10 + 50, for 120.
            return (GetPv(0) + 2 * info.fv[0] + up[0] / 4) * lvIn / 100 + 10 + lvIn;//基础血量值公式
        }
        ///
        public int GetExpLevelUp() //本身等级升级需要的点数
        {
            // The first exp_type entry minus 65 is the growth-curve index passed to ExpInfo.
            return ExpInfo.GetLevelUpExp(lv, info.exp_type[0] - 65);
        }
        public void LevelUp() //升级
        {
            if (lv < 100)
            {
                // Current HP rises by the max-HP difference between the new and the old level.
                // This goes through AddHp, so a pet at 0 HP stays at 0.
                lv++;
                //hp上升
                this.AddHp(GetHpMax() - GetHpMax(lv - 1));
            }
        }

        public int GetPv(int idx)
        {
            // Feeding bonuses are added to the rolled value, but the sum is capped at 31.
            return Math.Min(pv[idx] + pvFeed[idx], 31);
        }
        public int GetAttack() { return GetAttack(lv); }
        public int GetAttack(int lv)
        {
            // Same shape as the HP formula, with +5 instead of level + 10. The nature then scales
            // the value to 110% or 90% with integer division, so 100 becomes 110 or 90. Each stat
            // getter below has its own set of boosting and lowering nature IDs.
            int val = (GetPv(1) + 2 * info.fv[1] + up[1] / 4) * lv / 100 + 5;
            if (xg >= 2 && xg <= 5)
            {
                val = val * 11 / 10;
            }
            else if (xg == 6 || xg == 11 || xg == 16 || xg == 21)
            {
                val = val * 9 / 10;
            }
            return val;
        }
       
        public int GetDefence() { return GetDefence(lv); }
        public int GetDefence(int lv)
        {
            int val = (GetPv(2) + 2 * info.fv[2] + up[2] / 4) * lv / 100 + 5;
            if (xg == 6 || xg == 8 || xg == 9 || xg == 10)
            {
                val = val * 11 / 10;
            }
            else if (xg == 2 || xg == 12 || xg == 17 || xg == 22)
            {
                val = val * 9 / 10;
            }
            return val;
        }

        public int GetSpeed() { return GetSpeed(lv); }
        public int GetSpeed(int lv)
        {
            int val = (GetPv(5) + 2 * info.fv[5] + up[5] / 4) * lv / 100 + 5;
            if (xg == 11 || xg == 12 || xg == 14 || xg == 15)
            {
                val = val * 11 / 10;
            }
            else if (xg == 3 || xg == 8 || xg == 18 || xg == 23)
            {
                val = val * 9 / 10;
            }
            return val;
        }
        //
        public int GetSpecAttack() { return GetSpecAttack(lv); }
        public int GetSpecAttack(int lv)
        {
            int val = (GetPv(3) + 2 * info.fv[3] + up[3] / 4) * lv / 100 + 5;
            if (xg == 16 || xg == 17 || xg == 18 || xg == 20)
            {
                val = val * 11 / 10;
            }
            else if (xg == 4 || xg == 9 || xg == 14 || xg == 24)
            {
                val = val * 9 / 10;
            }
            return val;
        }
        public int GetSpecDefence() { return GetSpecDefence(lv); }
        public int GetSpecDefence(int lv)
        {
            int val = (GetPv(4) + 2 * info.fv[4] + up[4] / 4) * lv / 100 + 5;
            if (xg == 21 || xg == 22 || xg == 23 || xg == 24)
            {
                val = val * 11 / 10;
            }
            else if (xg == 5 || xg == 10 || xg == 15 || xg == 20)
            {
                val = val * 9 / 10;
            }
            return val;
        }
        #endregion //属性计算

        //获得技能剩余pp
        public int GetPPRemain(int skillId)
        {
            if(skillId==165)
            {
                // Skill 165 reports a large fixed PP so it stays usable; skills that are not
                // learned report 0.
                return 999;
            }
            for (int i = 0; i < skills.Length; i++)
            {
                if (skillId == skills[i])
                    return ppRemain[i];
            }
            return 0;
        }

        public void DecreasePP(int skillId)
        {
            for (int i = 0; i < skills.Length; i++)
            {
                // Only the first matching slot with PP left is decremented; at 0 nothing changes.
                if (skillId == skills[i] && ppRemain[i] > 0)
                {
                    ppRemain[i]--;
                    break;
                }
            }
        }
        //让第i个skill增加pp，用于一些道具，
        public bool AddPPbyIdx(int idx, int addPP)
        {
            // Only indices 0 to 3 are accepted, and the result is clamped to 0 through ppMax.
            if (idx >= 0 && idx < 4)
            {
                ppRemain[idx] = ppRemain[idx] + addPP;
                if (ppRemain[idx] > ppMax[idx])
                {
                    ppRemain[idx] = ppMax[idx];
                }
                else if (ppRemain[idx] < 0)
                {
                    ppRemain[idx] = 0;
                }
                return true;
            }
            return false;
        }
        public bool AddPP(int skillId, int deltaPP)
        {
            for (int i = 0; i < skills.Length; i++)
            {
                if (skillId == skills[i])
                {
                    // Clamped only at the top. Returns true only when PP actually rose, so a skill
                    // already at max returns false, and so does a skill that is not learned.
                    int oldPP = ppRemain[i];
                    ppRemain[i] = ppRemain[i] + deltaPP;
                    if (ppRemain[i] > ppMax[i])
                    {
                        ppRemain[i] = ppMax[i];
                    }
                    if (ppRemain[i] > oldPP)  //增加后的PP>增加前的PP（0+1） 才 需要 skillToast
                        return true;
                    else
                        return false;
                }
            }

            return false;

        }


        /// <summary>
        /// Restores each learned skill's PP to its standard PP from SkillInfo, not to ppMax, and
        /// counts how many slots changed. Slots already at or above the standard value are left
        /// alone.
        /// </summary>
        public int ResetPP()
        {
            int ret = 0;
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] > 0)
                {
                    var skillInfo = SkillInfo.GetInfo(skills[i]);
                    if (ppRemain[i] < skillInfo.pp) //剩余pp 小于 standardPP，则重置
                    {
                        ppRemain[i] = skillInfo.pp;
                        ret++;
                    }
                }
            }
            return ret;
        }

        //
        public bool Cure()
        {
            // Refills HP, restores PP and ends timed sleep, returning true if any of these changed
            // something. A negative sleep value is left as it is, since only yc > 0 is reset.
            bool ret = false;
            if (hp != GetHpMax())
            {
                hp = GetHpMax();
                ret = true;
            }
            if (ResetPP() > 0)
            {
                ret = true;
            }
            if (yc > 0)
            {
                yc = 0;
                ret = true;
            }
            return ret;
        }
        //增加亲密度
        public int AddQm(int delta)
        {
            int oldVal = qm;
            //使用重球球时 实际增加的亲密度*2
            if(delta >0 && ball == 160019)
            {
                delta *= 2;
            }
            // Example: qm 250 plus 10 clamps to 255 and returns 5.
            qm = qm + delta;
            if (qm > 255)
            {
                qm = 255;
            }
            if (qm < 0)
            {
                qm = 0;
            }
            return qm - oldVal;//返回增加的亲密度，感谢道具里使用
        }

        public void EvoTo(EvolutionInfo evoInfo)
        {
            this.id = evoInfo.id;
            this.idex = evoInfo.idex;
            // The current trait's slot is recorded before ResetInfo because info is read again
            // after the reset. The tx assignment then aims for the same slot number in the new
            // form; if that slot is empty, slot 0's trait is used.
            int txBackup = 0;
            if (tx == info.spec_attr_i[1]) //特性2
                txBackup = 1;
            if (tx == info.spec_attr_i[2]) //特性3
                txBackup = 2;
            ResetInfo();
            tx = info.spec_attr_i[txBackup];
            if (tx == 0)
                tx = info.spec_attr_i[0];

        }

        public string IconName()
        {
            // Example: id 25 with idex 1 gives "25_1", and idex 0 gives "25".
            string name = id.ToString();
            if (idex > 0)
                name += "_" + idex.ToString();
            return name;
        }

        //克制技能数量 注意：不用威力最大的那个技能，而是 自己有没有 克制他的技能
        public int KezhiSkillCount(PetData pet)
        {
            // Counts usable damaging skills (learned, with PP left, not type 2) whose multiplier
            // exceeds 1. The multiplier is the product of the rates against both of the target's
            // attributes, so 2.0 × 0.5 = 1.0 does not count.
            int kzJnCount = 0;
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] > 0 && ppRemain[i] > 0)
                {
                    SkillInfo skillInfo = SkillInfo.GetInfo(skills[i]);
                    if (skillInfo.type_i == 2) //状态技能
                        continue;
                    double rate = AttrInfo.GetRate(skillInfo.attr_i, pet.info.attr_i[0]);
                    rate *= AttrInfo.GetRate(skillInfo.attr_i, pet.info.attr_i[1]);
                    if (rate > 1.0)
                    {
                        kzJnCount++;
                    }
                }
            }
            return kzJnCount;
        }

        //克制倍率最大的 技能ID，倍率相近时取 power最大的
        public int MaxKezhiSkill(PetData pet)
        {
            int maxKezhiSkillId = 0;
            double maxKezhiRate = 0;
            int maxKezhiSkillPower = 0;
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] > 0)
                {
                    SkillInfo skillInfo = SkillInfo.GetInfo(skills[i]);
                    if (skillInfo.type_i == 2) //状态技能
                        continue;
                    double rate = AttrInfo.GetRate(skillInfo.attr_i, pet.info.attr_i[0]);
                    rate *= AttrInfo.GetRate(skillInfo.attr_i, pet.info.attr_i[1]);
                    // A skill replaces the current best when its rate is more than 0.1 higher, or
                    // within 0.1 with higher power. Example: against a best of 2.0 with power 60,
                    // a 2.05 skill with power 90 takes over. PP is not checked here, and 0 is
                    // returned when there is no damaging skill.
                    if ((rate - maxKezhiRate) > 0.1 || ((Math.Abs(rate - maxKezhiRate) <= 0.1)&&(skillInfo.power > maxKezhiSkillPower)))
                    {
                        maxKezhiRate = rate;
                        maxKezhiSkillId = skills[i];
                        maxKezhiSkillPower = skillInfo.power;
                    }
                }
            }
            return maxKezhiSkillId;
        }
        //返回威力最大的技能Id
        public int MaxPowerSkill()
        {
            int maxPowerSkillId = 0;
            int maxPowerSkillPower = 0;
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] > 0)
                {
                    SkillInfo skillInfo = SkillInfo.GetInfo(skills[i]);
                    if (skillInfo.type_i == 2) //状态技能
                        continue;
                    // The first damaging skill is always taken, and after that only strictly
                    // greater power replaces it. Status skills are skipped, and 0 means there are
                    // none.
                    if (maxPowerSkillId == 0 || skillInfo.power > maxPowerSkillPower)
                    {
                        maxPowerSkillPower = skillInfo.power;
                        maxPowerSkillId = skills[i];
                    }
                }
            }
            return maxPowerSkillId;
        }

        //克制技能（倍率最大）的pp为0时 返回true
        public bool MaxKezhiSkillNoPP(PetData pet)
        {
            // Falls back to the highest-power skill when no damaging skill was found. A result of
            // 0 reports 0 PP and therefore returns true.
            var skillId = MaxKezhiSkill(pet);
            if (skillId == 0)
            {
                skillId = MaxPowerSkill();
            }

            if (GetPPRemain(skillId) == 0)
            {
                return true;
            }
            return false;

        }

        //当前 元素对pet的所有技能都是被克制（技能用不上）
        public bool BeiKezhi(PetData pet)
        {
            // Returns false as soon as a usable damaging skill has a combined rate of at least 1,
            // and true when there are no usable damaging skills at all.
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i] > 0 && ppRemain[i] > 0)
                {
                    SkillInfo skillInfo = SkillInfo.GetInfo(skills[i]);
                    if (skillInfo.type_i == 2) //状态技能
                        continue;

                    double rate = AttrInfo.GetRate(skillInfo.attr_i, pet.info.attr_i[0]);
                    rate *= AttrInfo.GetRate(skillInfo.attr_i, pet.info.attr_i[1]);
                    if (rate >= 1.0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion//战斗数值相关
        #endregion//property
    }
}
