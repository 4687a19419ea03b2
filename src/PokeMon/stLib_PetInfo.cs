/*
 * Defines static tables for pets, evolutions, skills, experience curves, arenas, PvP levels and
 * cookies, plus a generic two-key rule table. Row Init methods link tables together. An
 * EvolutionInfo attaches to its previous form's PetInfo. Skill rules loaded through RuleTable fill
 * PetInfo.totalSkill, initSkillPool, levelUpSkill and evoSkill. CookieInfo builds weighted colour
 * pools and attaches itself to an ArenaInfo. PetInfo, AttrInfo, SpecAttrInfo, RegionInfo and
 * ArenaInfo must therefore be loaded before the tables that read them. Pet and cookie rows use the
 * composite key id * 100 + idex.
 */
using System;
using System.Collections.Generic;

namespace PokeMon
{
	public class EvolutionInfo : StaticInfo
	{
		public int idex;
		public int prev_id;
		public int prev_idex;
		public int evo_type;
		public int evo_lv;
		public string[] cond = new string[2];
		public string[] param = new string[2];
        public EvolutionInfo()
		{
		}
		/// <summary>
		/// Packs four numbers into one key. For example, id 1, idex 0, prev 25, prev_idex 1 gives
		/// 100 * 100000 + 2501 = 10002501. Keys stay distinct only while idex and prev_idex are
		/// below 100 and prev_id is below 1000, and stay within int range only while id * 100 +
		/// idex is below 21475.
		/// </summary>
		public override int GetKey()
		{
			return ((this.id * 100 + this.idex) * 100000 + this.prev_id * 100 + this.prev_idex);
		}
		public override void Init()
		{
			base.Init();
            // The previous form's PetInfo must exist. evo_lv is overwritten by each evolution row
            // of that pet, so the row loaded last decides it.
            PetInfo prevInfo = PetInfo.GetInfo(this.prev_id, this.prev_idex);
            if (prevInfo.evoInfoList == null)
            {
                prevInfo.evoInfoList = new List<EvolutionInfo>();
            }
            prevInfo.evoInfoList.Add(this);
            prevInfo.evo_lv = this.evo_lv;
		}
	}
	[SLua.CustomLuaClass]
	public class PetInfo : StaticInfo
	{
        /// <summary>
        /// Base forms only (idex 0), in load order.
        /// </summary>
        public static List<PetInfo> handbookGlobal = new List<PetInfo>();
        /// <summary>
        /// Distinct trimmed body_type values in load order; colors does the same for color_in_book.
        /// </summary>
        public static List<string> bodyTypes = new List<string>();
        public static List<string> colors = new List<string>();
        public int idex;
        public int male_rate;
        public string exp_type;
        public double height;
        public double weight;
        public string body_type;
        public int catch_rate;
        public string color_in_book;
        public int friendship;
        public int non_sex;
        public int non_shiny;
        public int sex_diff;
        public string class_type;
        public string egg_class;
        public int egg_life;
        public int egg_step;
        public int base_exp;
        public int evo_family;
        //进化信息
        public List<EvolutionInfo> evoInfoList = null;
        public int evo_lv;
        public int non_follow;
        public int x;
        public int y;
        public int x1;
        public int y1;
        public int am;
        public int hid;
        public string[] attr = new string[2];
        public int[] attr_i = new int[2];
        public int[] fv = new int[6];
        public string[] spec_attr = new string[3];
        public int[] spec_attr_i = new int[3];
        public int[] up = new int[6];
        public int[] item = new int[2];
        public int[] rate = new int[2];
        public int scale = 100;
        //遭遇技能池
        public List<int> initSkillPool = new List<int>();
        //学习技能树
        public Dictionary<int, List<int>> levelUpSkill = new Dictionary<int, List<int>>();
        //可学 技能
        public List<int> totalSkill = new List<int>();
        //进化技能
        public List<int> evoSkill = new List<int>();
        public PetInfo()
		{
		}
        /// <summary>
        /// Empty when the first type id is 0 or less; Attr2 does the same for the second slot.
        /// </summary>
        public string Attr1
        {
            get
            {
                if (this.attr_i[0] > 0)
                {
                    return AttrInfo.GetInfo(this.attr_i[0]).GetName();
                }
                return string.Empty;
            }
        }
        public string Attr2
        {
            get
            {
                if (this.attr_i[1] > 0)
                {
                    return AttrInfo.GetInfo(this.attr_i[1]).GetName();
                }
                return string.Empty;
            }
        }
        public bool HasAttr(int attr)
        {
            return (this.attr_i[0] == attr || attr == this.attr_i[1]);
        }
        public override int GetKey()
        {
            // For example, id 25 with idex 1 gives key 2501; idex must stay below 100 to avoid
            // collisions.
            return this.id * 100 + this.idex;
        }
        public override void Init()
        {
            base.Init();
            if (this.idex == 0)
            {
                PetInfo.handbookGlobal.Add(this);
            }
            if (this.hid > 0)
            {
                // Any row with a positive hid requires region 10000 to exist.
                RegionInfo.GetInfo(10000).handbook.Add(this);
            }
            for (int i = 0; i < this.attr.Length; i++)
            {
                this.attr[i] = this.attr[i].Trim();
                this.attr_i[i] = InfoMgr<AttrInfo>.Name2Id(this.attr[i]);
            }
            for (int j = 0; j < this.spec_attr.Length; j++)
            {
                this.spec_attr[j] = this.spec_attr[j].Trim();
                // 无 is cleared to empty, so that slot's spec_attr_i stays 0.
                if (this.spec_attr[j] == "无")
                {
                    this.spec_attr[j] = string.Empty;
                }
                if (!string.IsNullOrEmpty(this.spec_attr[j]))
                {
                    this.spec_attr_i[j] = InfoMgr<SpecAttrInfo>.Name2Id(this.spec_attr[j]);
                }
            }
            this.body_type = this.body_type.Trim();
            if (!PetInfo.bodyTypes.Contains(this.body_type))
            {
                PetInfo.bodyTypes.Add(this.body_type);
            }
            this.color_in_book = this.color_in_book.Trim();
            if (!PetInfo.colors.Contains(this.color_in_book))
            {
                PetInfo.colors.Add(this.color_in_book);
            }
            if (this.scale == 0)
            {
                this.scale = 100;
            }
        }
        public static PetInfo GetInfo(int id, int idex)
        {
            return InfoMgr<PetInfo>.GetInfo(id * 100 + idex);
        }
        /// <summary>
        /// When the pool holds more than four skills, each skill is inserted at a random position
        /// of a new list, which shuffles the pool. The shuffled list replaces initSkillPool
        /// permanently, so later calls reshuffle it again. Then up to the first four ids are copied
        /// into skills; slots beyond the pool size are left untouched. With four or fewer skills,
        /// load order is kept.
        /// </summary>
        public void SetInitSkill(int[] skills)
        {
            if (this.initSkillPool.Count > 4)
            {
                List<int> randomInitSkillPool = new List<int>();
                foreach (int skillId in this.initSkillPool)
                {
                    randomInitSkillPool.Insert(MyRandom.Rand(randomInitSkillPool.Count + 1), skillId);
                }
                this.initSkillPool = randomInitSkillPool;
            }
            for (int i = 0; i < 4 && i < this.initSkillPool.Count; i++)
            {
                skills[i] = this.initSkillPool[i];
            }
        }
	}
	[SLua.CustomLuaClass]
	public class EggGroupInfo : StaticInfo
	{
        public EggGroupInfo()
		{
		}
	}
    
	/// <summary>
	/// Base for rows stored by RuleTable under two keys; Init runs before the keys are read.
	/// </summary>
	public abstract class RuleItem<T1, T2> {

		public abstract T1 GetKey1();
		public abstract T2 GetKey2();

		protected RuleItem()
		{
		}
		public virtual void Init()
		{
		}
	}
    
	[SLua.CustomLuaClass]
    public class RuleTable<T1, T2, T3> where T3 : RuleItem<T1, T2>
    {
        /// <summary>
        /// Static, so each combination of T1, T2 and T3 has its own separate table.
        /// </summary>
        public static Dictionary<T1, Dictionary<T2, T3>> rules = new Dictionary<T1, Dictionary<T2, T3>>();
        public delegate bool TraversalFunc(T1 t1, T2 t2, T3 t3);
        public RuleTable()
        {
        }
        public static T3 GetRule(T1 t1, T2 t2)
        {
            if (RuleTable<T1, T2, T3>.rules.ContainsKey(t1) && RuleTable<T1, T2, T3>.rules[t1].ContainsKey(t2))
            {
                return RuleTable<T1, T2, T3>.rules[t1][t2];
            }
            return default(T3);
        }
        /// <summary>
        /// Clears the table, then uses LitJson to deserialise a JSON object whose "pool" array
        /// holds the rows. Each row's Init runs before GetKey1 and GetKey2, because skill rules
        /// compute skill_id in Init. A later row with the same key pair replaces the earlier one.
        /// Returns false when nothing was stored.
        /// </summary>
        public static bool Parse(string tabContent)
        {
            RuleTable<T1, T2, T3>.rules.Clear();
            RuleItemPool<T3> ruleItemPool = LitJson.JsonMapper.ToObject<RuleItemPool<T3>>(tabContent);
            foreach (T3 rule in ruleItemPool.pool)
            {
                rule.Init();
                T1 key1 = rule.GetKey1();
                T2 key2 = rule.GetKey2();
                if (!RuleTable<T1, T2, T3>.rules.ContainsKey(key1))
                {
                    RuleTable<T1, T2, T3>.rules[key1] = new Dictionary<T2, T3>();
                }
                RuleTable<T1, T2, T3>.rules[key1][key2] = rule;
            }
            return RuleTable<T1, T2, T3>.rules.Count > 0;
        }
        public static bool Load(string fileName)
        {
            string text = System.IO.File.ReadAllText(fileName);
            // An empty file returns false without calling Parse, so the rules already loaded stay
            // in place.
            return !string.IsNullOrEmpty(text) && RuleTable<T1, T2, T3>.Parse(text);
        }
        /// <summary>
        /// Visits every rule grouped by first key; stops as soon as func returns false.
        /// </summary>
        public static void Traversal(TraversalFunc func)
        {
            foreach (KeyValuePair<T1, Dictionary<T2, T3>> t1item in rules)
            {
                foreach (KeyValuePair<T2, T3> t2item in t1item.Value)
                {
                    if (!func(t1item.Key, t2item.Key, t2item.Value))
                    {
                        return;
                    }
                }
            }
        }
        public class RuleItemPool<T>
        {
            public T[] pool;
            public RuleItemPool()
            {
            }
        }
    }
    [SLua.CustomLuaClass]
    public class SkillInfo : StaticInfo
    {
        public string attr;
        public int attr_i;
        public string tp;
        public int type_i;
        public int target;
        public int power;
        public int hitrate;
        public int pp;
        public int pp_max;
        public string pri;
        public int melee;
        public int buff35;
        public int buff45;
        public int disable118;
        public int snatch;
        public int mirror;
        public string types;
        public int[] priority = new int[2];
        public string[] se = new string[4];
        public string[] snd = new string[2];
        public int move;
        public int ex;
        public int exRate;
        public int dmgAssessed;
        public SkillInfo()
        {
        }
        public override void Init()
        {
            base.Init();
            this.attr = this.attr.Trim();
            this.attr_i = InfoMgr<AttrInfo>.Name2Id(this.attr);
            this.tp = this.tp.Trim();
            // 物理 gives 0, 特殊 gives 1, and any other text gives 2.
            if (this.tp == "物理")
            {
                this.type_i = 0;
            }
            else
            {
                if (this.tp == "特殊")
                {
                    this.type_i = 1;
                }
                else
                {
                    this.type_i = 2;
                }
            }
            if (!string.IsNullOrEmpty(this.pri))
            {
                // pri is a comma list of which only the first two entries are used; for example
                // "1,-2" gives priority {1, -2}. A missing second entry leaves priority[1] at 0.
                string[] priArray = this.pri.Split(',');
                for (int i = 0; i < priArray.Length && i < 2; i++)
                {
                    this.priority[i] = Convert.ToInt32(priArray[i]);
                }
            }
        }
        public static SkillInfo GetInfo(int skillId)
        {
            return InfoMgr<SkillInfo>.GetInfo(skillId);
        }
        public static int Name2Id(string nameCn)
        {
            return InfoMgr<SkillInfo>.Name2Id(nameCn);
        }
        public bool TypesContains(string subType)
        {
            return this.types.Contains(subType);
        }
        /// <summary>
        /// Multiplies the attribute-table rates against both of the pet's type slots; for example,
        /// 2.0 and 0.5 give 1.0.
        /// </summary>
        public double ShuXingXiangKe(PetInfo pet)
        {
            double rate = AttrInfo.GetRate(this.attr_i, pet.attr_i[0]);
            rate *= AttrInfo.GetRate(this.attr_i, pet.attr_i[1]);
            return rate;
        }
    }
    [SLua.CustomLuaClass]
    public class SkillGetRule : RuleItem<int, int>
    {
        public int id;
        public int idex;
        public string T2;
        public string val;
        public int skill_id;
        public int valid;
        public SkillGetRule()
        {
        }
        /// <summary>
        /// Uses the same key as PetInfo.GetKey, so id * 100 + idex matches a pet row.
        /// </summary>
        public override int GetKey1()
        {
            return this.id * 100 + this.idex;
        }
        public override int GetKey2()
        {
            return this.skill_id;
        }
        public override void Init()
        {
            base.Init();
            // Drops the first character of T2 and parses the rest as the skill id; for example,
            // "S33" gives 33. val must be numeric, since it becomes valid.
            this.skill_id = Convert.ToInt32(this.T2.Substring(1));
            this.valid = Convert.ToInt32(this.val);
            PetInfo pet = PetInfo.GetInfo(this.id, this.idex);
            // Rules for unknown pets are still stored, but they add nothing to totalSkill. Each
            // skill is added to totalSkill once.
            if (pet != null && !pet.totalSkill.Contains(this.skill_id))
            {
                pet.totalSkill.Add(this.skill_id);
            }
        }
    }
    [SLua.CustomLuaClass]
    public class SkillTeachRule : SkillGetRule
    {
        public SkillTeachRule()
        {
        }
        /// <summary>
        /// Returns false when this table has no rule for the pair, or when the rule's valid is 0 or
        /// less; the sibling BeValid methods each do the same against their own table.
        /// </summary>
        public static bool BeValid(int id, int idex, int skill)
        {
            SkillTeachRule teachRule = RuleTable<int, int, SkillTeachRule>.GetRule(id * 100 + idex, skill);
            return teachRule != null && teachRule.valid > 0;
        }
    }
    [SLua.CustomLuaClass]
    public class SkillBaseGetRule : SkillGetRule
    {
        public SkillBaseGetRule()
        {
        }
        public override void Init()
        {
            base.Init();
            // Unlike the base Init, this has no null check, so the pet must exist. Duplicate base
            // rules add the skill to initSkillPool again.
            PetInfo.GetInfo(this.id, this.idex).initSkillPool.Add(this.skill_id);
        }
        public static bool BeValid(int id, int idex, int skill)
        {
            SkillGetRule baseGetRule = RuleTable<int, int, SkillBaseGetRule>.GetRule(id * 100 + idex, skill);
            return baseGetRule != null && baseGetRule.valid > 0;
        }
    }
    [SLua.CustomLuaClass]
    public class SkillBookRule : SkillGetRule
    {
        public SkillBookRule()
        {
        }
        public static bool BeValid(int id, int idex, int skill)
        {
            SkillGetRule bookRule = RuleTable<int, int, SkillBookRule>.GetRule(id * 100 + idex, skill);
            return bookRule != null && bookRule.valid > 0;
        }
    }
    [SLua.CustomLuaClass]
    public class SkillEggRule : SkillGetRule
    {
        public SkillEggRule()
        {
        }
        public static bool BeValid(int id, int idex, int skill)
        {
            SkillGetRule eggRule = RuleTable<int, int, SkillEggRule>.GetRule(id * 100 + idex, skill);
            return eggRule != null && eggRule.valid > 0;
        }
    }
    [SLua.CustomLuaClass]
    public class SkillLevelLearnRule : RuleItem<int, int>
    {
        public int id;
        public int idex;
        public string T2;
        public string val;
        public int skill_id;
        public List<int> levels;
        public SkillLevelLearnRule()
        {
        }
        public override int GetKey1()
        {
            return this.id * 100 + this.idex;
        }
        public override int GetKey2()
        {
            return this.skill_id;
        }
        /// <summary>
        /// val is a comma list of learn levels, and empty entries are skipped; for example, "5,,20"
        /// adds the skill at levels 5 and 20. The skill joins totalSkill only if at least one level
        /// is listed. Any parse failure or missing pet is caught and printed, and levels added
        /// before the failure stay registered.
        /// </summary>
        public override void Init()
        {
            base.Init();
            try
            {
                skill_id = Convert.ToInt32(this.T2.Substring(1));
                PetInfo pet = PetInfo.GetInfo(this.id, this.idex);
                string[] levelValues = this.val.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string level in levelValues)
                {
                    int levelInt = Convert.ToInt32(level);
                    if (!pet.levelUpSkill.ContainsKey(levelInt))
                    {
                        pet.levelUpSkill.Add(levelInt, new List<int>());
                    }
                    pet.levelUpSkill[levelInt].Add(skill_id);
                    if (!pet.totalSkill.Contains(skill_id))
                    {
                        pet.totalSkill.Add(skill_id);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("levelup skill {0}, {1}, {2},{3}", id, idex, T2, e.Message);
            }

        }
    }
    [SLua.CustomLuaClass]
    public class SkillEvoRule : SkillGetRule
    {
        public SkillEvoRule()
        {
        }
        public override void Init()
        {
            base.Init();
            PetInfo pet = PetInfo.GetInfo(this.id, this.idex);
            if (pet != null)
            {
                // No duplicate check, so repeated rows add the skill again.
                pet.evoSkill.Add(skill_id);
            }
        }
    }
    [SLua.CustomLuaClass]
    public class ExpInfo : StaticInfo
    {
        public int[] exp = new int[6];
        public int level;
        /// <summary>
        /// Highest level seen across loaded rows; it only grows, because nothing shown resets it.
        /// </summary>
        private static int _maxLevel = 0;
        public ExpInfo()
        {
        }
        public override int GetKey()
        {
            return this.level;
        }
        public override void Init()
        {
            base.Init();
            if (this.level > _maxLevel)
            {
                _maxLevel = this.level;
            }
        }

        public static int maxLevel { get { return _maxLevel; } private set { _maxLevel = value; } }
        /// <summary>
        /// Returns the next level's exp entry for the given curve index, which must be 0 to 5; for
        /// example, curLevel 10 reads row 11. At or above the top level, 99999999 is returned.
        /// Every level up to the top needs a row, or the lookup fails.
        /// </summary>
        public static int GetLevelUpExp(int curLevel, int expType)
        {
            int nextLevel = curLevel + 1;
            if (nextLevel > maxLevel)
            {
                return 99999999;
            }
            ExpInfo expInfo = InfoMgr<ExpInfo>.GetInfo(nextLevel);
            return expInfo.exp[expType];
        }
    }
    public partial class ArenaInfo : StaticInfo
    {
        public int arena;
        public int sec;
        public int cups;
        public int[] boxId = new int[8];
        public int bp;

        public List<CookieInfo> unlockCookies = new List<CookieInfo>();

        public ArenaInfo()
        {
        }
        /// <summary>
        /// Keeps the last row in table order whose cups threshold is at or below cup, so the table
        /// must enumerate in ascending cups order to give the highest arena reached. Returns null
        /// when cup is below every threshold.
        /// </summary>
        public static ArenaInfo GetByCups(int cup)
        {
            ArenaInfo result = null;
            foreach (ArenaInfo item in InfoMgr<ArenaInfo>.table.Values)
            {
                if (cup >= item.cups)
                {
                    result = item;
                }
            }
            return result;
        }
        public static string GetNameById(int id)
        {
            return ArenaInfo.GetInfo(id).GetName();
        }
        public static ArenaInfo GetInfo(int id)
        {
            return InfoMgr<ArenaInfo>.GetInfo(id);
        }
    }

    public class PvpExpInfo : StaticInfo
    {
        public int lv;
        public int exp;
        public int box;
        private static int _maxLevel = 0;
        public PvpExpInfo()
        {
        }
        public override int GetKey()
        {
            return this.lv;
        }
        public override void Init()
        {
            base.Init();
            if (this.lv > _maxLevel)
            {
                _maxLevel = this.lv;
            }
        }
        
        public static int maxLevel { get { return _maxLevel; } private set { _maxLevel = value; } }
        /// <summary>
        /// Same scheme as ExpInfo.GetLevelUpExp: for example, lv 4 reads row 5's exp, and the top
        /// level returns 99999999.
        /// </summary>
        public static int GetLevelUpExp(int curLevel)
        {
            int nextLevel = curLevel + 1;
            if (nextLevel > maxLevel)
            {
                return 99999999;
            }
            PvpExpInfo expInfo = PvpExpInfo.GetInfo(nextLevel);
            return expInfo.exp;
        }
        public static PvpExpInfo GetInfo(int lv)
        {
            return InfoMgr<PvpExpInfo>.GetInfo(lv);
        }
    }

    public class CookieInfo : StaticInfo
    {
        /// <summary>
        /// One list per colour, indexed by color, which must be 0 to 3; colorTotalRate holds each
        /// colour's summed rate for the weighted draw.
        /// </summary>
        private static List<CookieInfo>[] colorPool = new List<CookieInfo>[4];
        private static int[] colorTotalRate = new int[4];	
		public int color;
		public int unlock;
		public int hide;
        public int rate;
        public CookieInfo()
        {
        }

        public static CookieInfo GetInfo(int id, int idex)
        {
            return InfoMgr<CookieInfo>.GetInfo(id * 100 + idex);
        }
        public static CookieInfo GetInfoByKey(int key)
        {
            return InfoMgr<CookieInfo>.GetInfo(key);
        }

        public static int GetRandomKeyInColor(int color)
        {
            return GetRandomInColor(color).GetKey();
        }
        /// <summary>
        /// Weighted walk like the wild-pet draw. For example, with rates 3 and 7 and r = 5: 5 ≥ 3
        /// so r becomes 2, and 2 &lt; 7 picks the second cookie. Returns null if no cookie catches
        /// r.
        /// </summary>
        public static CookieInfo GetRandomInColor(int color)
        {
            int r = MyRandom.Rand(0, colorTotalRate[color]);
            foreach (CookieInfo info in colorPool[color])
            {
                if (r < info.rate)
                {
                    return info;
                }
                r -= info.rate;
            }
            return null;
        }
        public override void Init()
        {
            base.Init();
            if (colorPool[color] == null)
                colorPool[color] = new List<CookieInfo>();
            colorPool[color].Add(this);
            colorTotalRate[color] += rate;
            // unlock names an ArenaInfo id; the cookie is attached to that arena's unlockCookies
            // only when the arena exists, so ArenaInfo must be loaded first.
            ArenaInfo aInfo = ArenaInfo.GetInfo(unlock);
            if (aInfo != null)
            {
                aInfo.unlockCookies.Add(this);
            }
        }
        public static CookieInfo GetRandomOne()
        {
            return InfoMgr<CookieInfo>.GetRandomOne();
        }
    }

    public class CookieFeedInfo : StaticInfo
    {
        public int c;
        public int p;

        /// <summary>
        /// Highest row id seen; rows are keyed by feed count, so GetInfo(times) reads the row whose
        /// id equals times.
        /// </summary>
        private static int _maxTimes = 0;
        public CookieFeedInfo()
        {
        }
        public override void Init()
        {
            base.Init();
            if (this.id > _maxTimes)
            {
                _maxTimes = this.id;
            }
        }
        public static int maxTimes { get { return _maxTimes; } private set { _maxTimes = value; } }
        public static CookieFeedInfo GetInfo(int times)
        {
            return InfoMgr<CookieFeedInfo>.GetInfo(times);
        }
	}
}
