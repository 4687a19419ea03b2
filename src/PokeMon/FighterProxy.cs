/*
 * One combatant slot in a battle, holding its position, owner, team, active pet and per-turn temp
 * data. Its derived values prefer temporary battle overrides over the pet's own data. Buff queries
 * read the owning FightProxy's shared buff table and keep the buffs that hit this fighter by exact
 * position, by side or globally. The fight link must be set before loading, because both the owner
 * lookup and the PVP timer check go through it.
 */
using SLua;
using LitJson;
using PokeMon;

namespace PokeMon
{
    [CustomLuaClass]
    public class FighterProxy
    {
        public int myPos;
        public FightProxy myFight;
        FighterOwner owner;        

        public int myState;
        
        public int secFight;    //战斗倒计时 单位秒
        public int secRound;    //回合倒计时 单位秒
        public FightTeam team = new FightTeam();
        public FightAction act;

        public PetData curPet;

        /// <summary>
        /// Seven stat stage values filled from temp data. StatChanged treats any nonzero entry as a
        /// change.
        /// </summary>
        public int[] stat_level = new int[7];

        public int maxHp;

        public int curSpecAttr;
        public string tempAttr;
        public string tempAttrEx;

        public int megaEvo;         //0 未超级进化 1已经超级进化 2超级进化中

        public FighterProxy()
        {

        }
        
        /// <summary>
        /// Position encodes side in its parity: SetPos(1, 2) gives 5, whose side is 5 % 2 = 1 and
        /// whose slot is 5 / 2 = 2.
        /// </summary>
        public int mySide { get { return myPos % 2; } }

        public FighterOwner GetOwner()
        {
            return owner;
        }
        public void SetOwner(FighterOwner person)
        {
            owner = person;
        }
        public void SetFight(FightProxy fight)
        {
            myFight = fight;
        }
        public void SetPos(int side, int idx)
        {
            myPos = side + idx * 2;
        }

        public bool CanMegaEvo()
        {
            return   (this.curPet != null && curPet.CanMegaEvo() && this.megaEvo == 0);
        }

        public int GetHpMax()
        {
            // A positive maxHp from temp data overrides the pet's own maximum.
            if (maxHp > 0)
            {
                return maxHp;
            }
            return curPet.GetHpMax();
        }

        public int attr0
        {
            get
            {
                // When a temporary attribute name is set, it replaces the first type. Otherwise
                // the pet's first type is used.
                if (string.IsNullOrEmpty(tempAttr))
                {
                    return curPet.info.attr_i[0];
                }
                return AttrInfo.Name2Id(tempAttr);
            }
        }
        public int attr1
        {
            get
            {
                // A temporary attribute leaves the fighter with one type, so attr1 is 0. Without
                // one, a pet with no second type can take one from tempAttrEx.
                if (string.IsNullOrEmpty(tempAttr))
                {
                    if (curPet.info.attr_i[1] == 0 && !string.IsNullOrEmpty(tempAttrEx))
                    {
                        return AttrInfo.Name2Id(tempAttrEx);
                    }
                    return curPet.info.attr_i[1];
                }
                return 0;
            }
        }

        public int GetCurSpecAttr()
        {
            // A positive temporary value overrides the pet's own tx.
            if (curSpecAttr > 0)
            {
                return curSpecAttr;
            }
            return curPet.tx;
        }

        public string CurSpecAttrName
        {
            get
            {
                SpecAttrInfo info = InfoMgr<SpecAttrInfo>.GetInfo(GetCurSpecAttr());
                return info.GetName();
            }
        }

        public bool HasBuff1_6()
        {
            // Checks buff ids 1 through BUFF_END inclusive.
            for (int i = 1; i <= (int)BuffState.BUFF_END; i++)
            {
                if (this.HasBuff(i))
                    return true;
            }
            return false;
        }

        public bool HasBuff(int buffId)
        {
            return  (GetBuff(buffId) != null);
        }

        public bool BuffValid(BuffData bf)
        {
            // A buff counts for this fighter when it sits on the fighter's exact position, when
            // its target_type is 2, or when its target_type is 1 and its position has the same
            // parity as this fighter's side. For example, a type-1 buff at position 2 applies to
            // fighters at positions 0, 2 and 4.
            if (bf.pos == myPos)
            {
                return true;
            }
            if (BuffInfo.GetInfo(bf.buffId).target_type == 2)
            {
                return true;
            }
            if (BuffInfo.GetInfo(bf.buffId).target_type == 1 && ((bf.pos % 2) == mySide))
            {
                return true;
            }
            return false;
        }

        public BuffData GetBuff(int buffId)
        {
            // Returns the first valid match in buff table order.
            foreach (BuffData bf in myFight.buffTable)
            {
                if (bf.buffId == buffId && BuffValid(bf))
                {
                    return bf;
                }
            }
            return null;
        }

        public void FromJsonData(JsonData jsonData)
        {
            // The team is loaded before curPet is resolved by guid. The owner is looked up through
            // myFight, so SetFight must already have been called.
            this.team.FromJsonData(jsonData["team"]);
            myState = (int)jsonData["state"];
            myPos = (int)jsonData["pos"];

            UnityEngine.Debug.Log("mypos=" + myPos + ", mystate=" + myState);

            string my_pet_guid = (string)jsonData["pet"];
            FighterType my_owner_type = (FighterType)(int)jsonData["owner_type"];
            int my_owner_serial = (int)jsonData["owner"];

            this.SetOwner(myFight.GetPerson(my_owner_type, my_owner_serial));
            curPet = team.Find(my_pet_guid);

            this.RefreshTempData(jsonData["temp"]);
            // Countdown seconds are read only for PVP fights. Otherwise secFight and secRound keep
            // their previous values.
            if (myFight.fightType == EFightType.PVP)
            {
                secFight = (int)jsonData["sf"];
                secRound = (int)jsonData["sr"];
            }
            
        }

        public void RefreshTempData(JsonData jsonData)
        {
            JsonData stat_list = jsonData["stat"];
            // Only as many stat entries as the list holds are written, and the rest keep their
            // earlier values.
            for (int i = 0; i < stat_list.Count; i++)
            {
                stat_level[i] = (int)stat_list[i];
            }

            this.curSpecAttr = (int)jsonData["spec"];
            this.tempAttr = (string)jsonData["attr"];
            this.tempAttrEx = (string)jsonData["attrex"];

            this.maxHp = (int)jsonData["maxHp"];
        }

        public void ChangePet(string newPetGuid)
        {
            this.curPet = this.team.Find(newPetGuid);
        }

        public bool StatChanged()
        {
            // A nonzero stat stage counts as a change, and so does any visible buff with an id
            // above BUFF_END that applies to this fighter.
            for (int i = 0; i < this.stat_level.Length; i++)
            {
                if (stat_level[i] != 0)
                {
                    return true;
                }
            }

            for (int i = 0; i < myFight.buffTable.Count; i++)
            {
                BuffData bf = myFight.buffTable[i];
                 if (        bf.buffId > (int)BuffState.BUFF_END 
                         &&  BuffValid(bf)
                         &&  BuffInfo.GetInfo(bf.buffId).visible > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
