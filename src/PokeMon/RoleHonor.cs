using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    // 道馆徽章静态表
    public class BadgeInfo : StaticInfo
    {
        public string npc_name;     // 馆主名
        public string npc_res;      // 馆主立绘资源

        public BadgeInfo()
        {
        }

        public static BadgeInfo GetInfo(int id)
        {
            return InfoMgr<BadgeInfo>.GetInfo(id);
        }
    }

    // 奖牌静态表
    public class MedalInfo : StaticInfo
    {
        public int open;            // 大于0时在奖牌列表中显示
        public int prev;            // 前一级奖牌，非0时获得后才显示
        public string prop;         // 计进度的角色属性
        public int target;          // 进度目标
        public string tp;           // 类别（文字表的键）
        public string icon;
        public int mp;              // 奖牌点数

        public MedalInfo()
        {
        }

        public static MedalInfo GetInfo(int id)
        {
            return InfoMgr<MedalInfo>.GetInfo(id);
        }
    }

    // 声望静态表
    public class FameInfo : StaticInfo
    {
        /// <summary>
        /// The group the fame is listed under, one name per language.
        /// </summary>
        public List<string> g = new List<string>();

        /// <summary>
        /// Names of the eight fame states, lowest first; each is a StrInfo key.
        /// </summary>
        public static string[] fameStateName = new string[] { "仇恨", "敌对", "冷淡", "中立", "友善", "尊敬", "崇敬", "崇拜" };

        public FameInfo()
        {
        }

        public static FameInfo GetInfo(int id)
        {
            return InfoMgr<FameInfo>.GetInfo(id);
        }

        /// <summary>
        /// Every fame of this one's group (itself included), in table order.
        /// </summary>
        public List<FameInfo> GetAllInSameGroup()
        {
            List<FameInfo> ret = new List<FameInfo>();
            InfoMgr<FameInfo>.Traversal(delegate (FameInfo info)
            {
                if (info.g[0] == g[0])
                {
                    ret.Add(info);
                }
            });
            return ret;
        }
    }

    // 称号静态表
    public class TitleInfo : StaticInfo
    {
        public string buff;         // 称号效果说明

        public TitleInfo()
        {
        }

        public static TitleInfo GetInfo(int id)
        {
            return InfoMgr<TitleInfo>.GetInfo(id);
        }
    }

    // 角色获得的道馆徽章，id为徽章id，dt为获得时间
    public class Badge : RoleObjData
    {
        public Badge()
        {
        }
    }

    // 角色获得的奖牌，id为奖牌id，dt为获得时间
    public class Medal : RoleObjData
    {
        public Medal()
        {
        }
    }

    // 角色获得的称号，id为称号id，dt为获得时间
    public class Title : RoleObjData
    {
        public Title()
        {
        }
    }

    /// <summary>
    /// The role's standing with one fame (id is the FameInfo id): val points, which may go below
    /// 0. The points place it in one of the eight states of FameInfo.fameStateName; 0 points (also
    /// a role with no record yet, which FameItem shows as a new Fame) is 中立.
    /// </summary>
    public class Fame : RoleObjData
    {
        /// <summary>
        /// Points at which each state starts; the first state also takes anything lower, the last
        /// has no end.
        /// </summary>
        public static int[] stateStart = new int[] { -42000, -6000, -3000, 0, 3000, 9000, 21000, 42000 };

        public int val;

        public Fame()
        {
        }

        public int GetState()
        {
            int state = 0;
            for (int i = 1; i < stateStart.Length; i++)
            {
                if (val >= stateStart[i])
                {
                    state = i;
                }
            }
            return state;
        }

        /// <summary>
        /// How far val is through its state, 0 to 1; the last state is always full.
        /// </summary>
        public float GetCurProg()
        {
            int state = GetState();
            if (state >= stateStart.Length - 1)
            {
                return 1f;
            }
            return (val - stateStart[state]) * 1.0f / (stateStart[state + 1] - stateStart[state]);
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            val = (int)jData["val"];
        }

        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            json["val"] = val;
            return json;
        }

        public override string GetSqlInsert()
        {
            return base.GetSqlInsert() + ",val=" + val;
        }

        public override string GetSqlUpdate()
        {
            return base.GetSqlUpdate() + ",val=" + val;
        }
    }
}
