/*
 * Row type for the item table, looked up by id through InfoMgr<ItemInfo>. The Is* predicates
 * classify an item by substring matches against its bag or sub category text, so one category
 * string can pass more than one test.
 */
using System;

namespace PokeMon
{
    [SLua.CustomLuaClassAttribute()]
    public class ItemInfo : StaticInfo
    {
        public string effect;
        public int u_m;
        public int equip;
        public int[] u_f = new int[2];
        public int u_p;
        public int times;
        public int sk;
        public int sec;
        public int sell;
        public int power;
        public string sub;
        public string bag;
        public string color;
        public int stack;
        public string icon;
        public string z_a;
        public int z_p;
        public int[] col = new int[4];
        public int hide;
        public int keep;
        public string lua;
        public int bind;

        public ItemInfo()
        {
        }

        public static ItemInfo GetInfo(int itemId)
        {
            return InfoMgr<ItemInfo>.GetInfo(itemId);
        }

        public bool IsSkillBook()
        {
            return this.bag.Contains("招式");
        }

        public bool IsPoison()
        {
            return this.bag.Contains("回复");
        }

        public bool IsBerry()
        {
            return this.bag.Contains("树果");
        }

        public bool IsBall()
        {
            return this.sub.Contains("精灵球");
        }

        public bool IsKeyItem()
        {
            return this.bag.Contains("重要");
        }

        public bool IsRide()
        {
            return this.bag.Contains("坐骑");
        }

        /// <summary>
        /// Resolves the sk field against the skill table.
        /// </summary>
        public SkillInfo GetSkill()
        {
            return SkillInfo.GetInfo(this.sk);
        }

        /// <summary>
        /// Id 0 and unknown ids return false without reading sub; otherwise a substring test on sub
        /// decides.
        /// </summary>
        public static bool IsBanKuai(int itemId)
        {
            if (itemId == 0)
            {
                return false;
            }
            ItemInfo info = ItemInfo.GetInfo(itemId);
            return !(info == null) && info.sub.Contains("板块");
        }
    }
}
