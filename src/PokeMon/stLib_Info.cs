/*
 * Loads static config rows for shops, NPC art and NPC pets, and wild-pet encounter tables, and
 * converts map objects to and from JSON. Each row's Init runs once per loaded row. It tidies
 * fields and registers the row in shared static indexes: NpcShopInfo's table, the map → area →
 * condition buckets in WildPetInfo, and the per-region pet lists. GetMeetWildPet and the
 * random-pick helpers later read only those indexes. Map objects keep the JsonData they were read
 * from and write their fields back into that same object, so keys without a field survive a round
 * trip and can be read with GetJsonInt or GetJsonStr.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
#region 商店配置

    [SLua.CustomLuaClass]
    public class ShopItemInfo : StaticInfo
    {
        public int item_id;
        public int shop_id;
        public int cond_type;
        public int cond_param;
        public int trade_type;
        public int price_id;
        public string price_name;
        public int price_cnt;
        public int cd;

        public ShopItemInfo()
        {
        }
        /// <summary>
        /// Builds NpcShopInfo entries as a side effect: each item row adds its id to its shop's
        /// shopItems and creates the shop the first time that shop_id appears. The row with id 1
        /// clears the whole NpcShopInfo table first, so reloading rebuilds every shop from scratch;
        /// this only works if that row is initialised before the other rows of the table.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (id == 1)
            {
                InfoMgr<NpcShopInfo>.table.Clear();
            }
            // Zero and negative counts are raised here, so later code never sees a price_cnt of
            // zero or below.
            if (price_cnt <= 0)
            {
                price_cnt = 9999999;
            }
            NpcShopInfo shop = NpcShopInfo.GetInfo(shop_id);
            if (shop == null)
            {
                shop = new NpcShopInfo();
                shop.id = shop_id;
                InfoMgr<NpcShopInfo>.Add(shop);
            }
            shop.shopItems.Add(id);
        }
        public static ShopItemInfo GetInfo(int infoId)
        {
            return InfoMgr<ShopItemInfo>.GetInfo(infoId);
        }
    }
#endregion
#region NPC
    [SLua.CustomLuaClass]
	public class NpcResInfo : StaticInfo
	{
        public PetInfo resPetInfo;
        public string res_whole; //npc全身照
        public string res_half;//npc半身照
        public string res_mini;//npc小图标
        public string res_type;//精灵/半身照/图像，将用小图标格式解析资源id


        public NpcResInfo()
		{
		}
        /// <summary>
        /// Only rows whose res_type is 精灵 resolve a PetInfo; for any other type resPetInfo stays
        /// null. The PetInfo table must already be loaded.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (res_type == "精灵")
            {
                resPetInfo = GetPetInfoFromRes(res_mini);
            }
        }
        public static NpcResInfo GetInfo(int infoId)
        {
            return InfoMgr<NpcResInfo>.GetInfo(infoId);
        }
        /// <summary>
        /// Reads res_mini as "id" or "id_ex", for example "25_1" gives PetInfo.GetInfo(25, 1) (key
        /// 2501) and "25" gives ex 0. Parts after the second underscore are ignored, and a part
        /// that is not a number makes Convert.ToInt32 throw.
        /// </summary>
        public static PetInfo GetPetInfoFromRes(string res_mini)
        {
            string[] strs = res_mini.Split('_');
            int id = Convert.ToInt32(strs[0]);
            int ex = 0;
            if (strs.Length > 1)
            {
                ex = Convert.ToInt32(strs[1]);
            }
            return PetInfo.GetInfo(id, ex);
        }
    }

	[SLua.CustomLuaClass]
    public class NpcPetInfo : StaticInfo
    {
        public int no;
        public int idex;
        public string stx;
        public int tx;
        public int u;
        public int lv;
        public int xg;
        public int xb;
        public int qm;
        public int sg;
        public int ball;
        public int item;
        public string nc;
        public string[] skill = new string[4];
        public int[] rate = new int[4];
        public int[] skills = new int[4];
        public int[] pv = new int[6];
        public int[] up = new int[6];
        /// <summary>
        /// Sum of all four rate entries, filled by Init; GetRandSkillIdxByRate uses it as the draw
        /// range.
        /// </summary>
        int totalRate;
        /// <summary>
        /// NpcPetInfo rows are keyed by no instead of the base id.
        /// </summary>
        public override int GetKey()
        {
            return no;
        }
        public override void Init()
        {
            base.Init();
            // The increment clause runs even when continue skips an empty skill slot, so every
            // slot's rate counts toward totalRate.
            for (int i = 0; i < skill.Length; totalRate += rate[i], i++)
            {
                if (string.IsNullOrEmpty(skill[i]))
                {
                    continue;
                }
                // The two text markers map to the fixed skill ids 9899 and 9898; every other name
                // is trimmed and resolved through SkillInfo.Name2Id, so the skill table must be
                // loaded before this one.
                if (skill[i] == "等级随机")
                {
                    skills[i] = 9899;
                }
                else if (skill[i] == "随机")
                {
                    skills[i] = 9898;
                }
                else
                {
                    skills[i] = SkillInfo.Name2Id(skill[i].Trim());
                }
            }
            // stx must not be null, because Trim is called on it unconditionally; the trimmed name
            // is resolved through the SpecAttrInfo table.
            tx = InfoMgr<SpecAttrInfo>.Name2Id(stx.Trim());
        }
        public static NpcPetInfo GetInfo(int petInfoId)
        {
            return InfoMgr<NpcPetInfo>.GetInfo(petInfoId);
        }


        //根据权重机率随机抽取一个技能
        public int GetRandSkillIdxByRate()
        {
            // Weighted walk: r is reduced by each slot's weight until it falls under one. For
            // example, with rates {10, 30, 0, 0} and r = 25: 25 ≥ 10 so r becomes 15, then 15 < 30
            // picks slot 1. The method returns -1 only if no slot catches r.
            int r = MyRandom.Rand(totalRate);
            for (int i = 0; i < skills.Length; i++)
            {
                if (r < rate[i])
                {
                    return i;
                }
                r -= rate[i];
            }
            return -1;
        }
    }
#endregion
    // 野外遭遇
    //野外精灵部分===========================================
	[SLua.CustomLuaClass]
    public class WildPetInfo : StaticInfo
    {
        public int map_id;
        public string map_name;//地点名
        public string area_type;   //场景类型
        /// <summary>
        /// Set by Init from keywords in area_type, giving 1 to 6. It is used as the middle key of
        /// mapWildPet and is copied into MeetWildPetData.ydType.
        /// </summary>
        public int area_type_i;   //场景抽象出来的类型
        public string cond;          //触发条件,比如钓鱼好坏
        public int pet_id;
        public int pet_idex;
        public string pet_name;
        public int level_min;//等级下限
        public int level_max;//等级上限
        public int field;
        public int platform;
        /// <summary>
        /// Encounter weight for each time slot; the timeIdx passed to GetMeetWildPet selects the
        /// entry, so it must be 0 to 3.
        /// </summary>
        public int[] rate = new int[4]; //各时段的机率

        /// <summary>
        /// Maps map_id to area_type_i to trimmed cond, then to the bucket used for weighted draws;
        /// the empty string is the key for rows without a condition.
        /// </summary>
        public static Dictionary<int, Dictionary<int, Dictionary<string, MapWildPetInfo>>> mapWildPet = new Dictionary<int, Dictionary<int, Dictionary<string, MapWildPetInfo>>>();
        public static Dictionary<int, List<WildPetInfo>> mapWildPetList = new Dictionary<int, List<WildPetInfo>>();
        /// <summary>
        /// For each region, the distinct pet_ids that appear on any of its maps.
        /// </summary>
        public static Dictionary<string, List<int>> regionWildPetList = new Dictionary<string, List<int>>();
        public WildPetInfo()
        {
        }
        public override void Init()
        {
            base.Init();
            // The first matching keyword wins, so an area text containing both 草 and 水 gets 1. If
            // no keyword matches, area_type_i keeps the value it already had.
            if (area_type.Contains("草"))
            {
                area_type_i = 1;
            }
            else if (area_type.Contains("水"))
            {
                area_type_i = 2;
            }
            else if (area_type.Contains("洞"))
            {
                area_type_i = 3;
            }
            else if (area_type.Contains("室"))
            {
                area_type_i = 4;
            }
            else if (area_type.Contains("树"))
            {
                area_type_i = 5;
            }
            else if (area_type.Contains("沙"))
            {
                area_type_i = 6;
            }
            // cond is trimmed so that bucket keys match the exact strings GetMeetWildPet looks up.
            cond = cond.Trim();
            if (!mapWildPet.ContainsKey(map_id))
            {
                mapWildPet.Add(map_id, new Dictionary<int, Dictionary<string, MapWildPetInfo>>());
            }
            if (!mapWildPet[map_id].ContainsKey(area_type_i))
            {
                mapWildPet[map_id].Add(area_type_i, new Dictionary<string, MapWildPetInfo>());
            }
     
            if (!mapWildPet[map_id][area_type_i].ContainsKey(cond))
            {
                mapWildPet[map_id][area_type_i].Add(cond, new MapWildPetInfo());
            }
            mapWildPet[map_id][area_type_i][cond].listInfo.Add(this);
            if (!mapWildPetList.ContainsKey(map_id))
            {
                mapWildPetList.Add(map_id, new List<WildPetInfo>());
            }
            mapWildPetList[map_id].Add(this);
            // MapInfo.GetInfo(map_id) must return a map here, so the MapInfo table must be loaded
            // before wild-pet rows.
            string region = MapInfo.GetInfo(map_id).region;
            if (!regionWildPetList.ContainsKey(region))
            {
                regionWildPetList.Add(region, new List<int>());
            }
            // The Contains check keeps each pet id once per region, even when the pet appears on
            // several maps or areas there.
            if (!regionWildPetList[region].Contains(pet_id))
            {
                regionWildPetList[region].Add(pet_id);
            }
        }

        /// <summary>
        /// Walks the three index levels and returns null as soon as any level is missing. A null
        /// cond falls back to the 冲浪 bucket for area type 2 and to the empty-string bucket
        /// otherwise; an explicit cond is used as given.
        /// </summary>
        public static MeetWildPetData GetMeetWildPet(int map, int area_type, string cond, int timeIdx)
        {
            if (!WildPetInfo.mapWildPet.ContainsKey(map))
            {
                return null;
            }
            if (!WildPetInfo.mapWildPet[map].ContainsKey(area_type))
            {
                return null;
            }
            if (cond == null)
            {
                if (area_type == 2)
                {
                    cond = "冲浪";
                }
                else
                {
                    cond = string.Empty;
                }
            }
            if (!WildPetInfo.mapWildPet[map][area_type].ContainsKey(cond))
            {
                return null;
            }
            MapWildPetInfo mapWildPet = WildPetInfo.mapWildPet[map][area_type][cond];
            return mapWildPet.GetMeetWildPet(timeIdx);
        }
    }	
    [SLua.CustomLuaClass]
    public class MeetWildPetData : JsonableData
    {
        public int pet_id;
        public int pet_idex;
        public int level;
        public int field;
        public int platform;
        public string ai = "wildpet";
        public int ydType;
        /// <summary>
        /// Serialised under "prop"; GetMeetWildPet leaves it at its freshly built default.
        /// </summary>
        public PropMgr propMgr = new PropMgr();
        public int no_catch;
        /// <summary>
        /// Expects every key that ToJsonData writes, including "ai" and "prop".
        /// </summary>
        public void FromJsonData(JsonData jsonData)
        {
            pet_id = (int)jsonData["id"];
            pet_idex = (int)jsonData["ex"];
            level = (int)jsonData["lv"];
            field = (int)jsonData["f"];
            platform = (int)jsonData["p"];
            ydType = (int)jsonData["t"];
            no_catch = (int)jsonData["nc"];
            ai = (string)jsonData["ai"];
            propMgr.FromJsonData(jsonData["prop"]);
        }
        public JsonData ToJsonData()
        {
            return new JsonData
            {
                ["id"] = pet_id,
                ["ex"] = pet_idex,
                ["lv"] = level,
                ["f"] = field,
                ["p"] = platform,
                ["t"] = ydType,
                ["nc"] = no_catch,
                ["ai"] = ai,
                ["prop"] = propMgr.ToJsonData()
            };
        }
    }
    [SLua.CustomLuaClass]
    public class MapWildPetInfo
    {
        public List<WildPetInfo> listInfo = new List<WildPetInfo>();
        /// <summary>
        /// Sums this time slot's weights over the bucket and returns null when the total is zero.
        /// For example, with weights 5, 0 and 15 the total is 20; r = 7 passes the first entry (r
        /// becomes 2), skips the zero-weight entry, and picks the third. Entries with weight 0 are
        /// never chosen.
        /// </summary>
        public MeetWildPetData GetMeetWildPet(int curTimeIdx)
        {
            int totalRate = 0;
            foreach (WildPetInfo info in listInfo)
            {
                totalRate += info.rate[curTimeIdx];
            }
            if (totalRate > 0)
            {
                int r = MyRandom.Rand(totalRate);
                foreach (WildPetInfo info in listInfo)
                {
                    if (r < info.rate[curTimeIdx])
                    {
                        return new MeetWildPetData
                        {
                            pet_id = info.pet_id,
                            pet_idex = info.pet_idex,
                            level = MyRandom.Rand(info.level_min, info.level_max + 1),
                            field = info.field,
                            platform = info.platform,
                            ydType = info.area_type_i
                        };
                    }
                    r -= info.rate[curTimeIdx];
                }
            }
            return null;
        }
    }

    //地图物件

    [SLua.CustomLuaClass]
    public class ObjectInMap
    {
        public int obj_id;
        public GridPos grid = new GridPos();
        public string obj_type = string.Empty;
        public string obj_name = string.Empty;
        public string lua = string.Empty;
        public int bind_obj = 0;
        public GridPos bind_obj_seek = new GridPos();
        /// <summary>
        /// The JsonData last passed to FromJsonData. ToJsonData writes into this same object, and
        /// GetJsonInt and GetJsonStr read from it.
        /// </summary>
        public JsonData jsonData = new JsonData();

        public virtual void FromJsonData(JsonData jData)
        {
            // The incoming object is kept by reference, not copied.
            jsonData = jData;
            this.obj_id = (int)jData["id"];
            this.lua = (string)jData["lua"];
            this.grid.x = (int)jData["x"];
            this.grid.y = (int)jData["y"];
            this.obj_type = (string)jData["t"];
            this.obj_name = (string)jData["n"];
            this.bind_obj = (int)jData["bo"];
            // seek is read only when bo is positive; otherwise bind_obj_seek keeps its default
            // GridPos.
            if (bind_obj > 0)
            {
                this.bind_obj_seek = new GridPos();
                this.bind_obj_seek.FromJsonData(jData["seek"]);
            }
        }
        /// <summary>
        /// Returns the stored jsonData itself after updating it, so keys loaded without a matching
        /// field are kept. The caller and this object share the same instance.
        /// </summary>
        public virtual JsonData ToJsonData()
        {
            JsonData json = jsonData;
            json["id"] = obj_id;
            json["lua"] = lua;
            json["x"] = grid.x;
            json["y"] = grid.y;
            json["t"] = obj_type;
            json["n"] = obj_name;
            json["bo"] = bind_obj;
            if (bind_obj > 0)
            {
                json["seek"] = bind_obj_seek.ToJsonData();
            }
            return json;
        }

        public int GetVal(string skey, int defValue)
        {
            return GetJsonInt(skey, defValue);
        }
        /// <summary>
        /// The value must be stored as a JSON string, because it is cast to string before
        /// Convert.ToInt32. For example, "12" gives 12; a missing key gives defValue.
        /// </summary>
        public int GetJsonInt(string skey, int defValue)
        {
            if (jsonData.Keys.Contains(skey))
            {
                return Convert.ToInt32((string)jsonData[skey]);
            }
            else
            {
                return defValue;
            }
        }
        public string GetVal(string skey)
        {
            return GetJsonStr(skey);
        }
        /// <summary>
        /// Returns null when the key is absent.
        /// </summary>
        public string GetJsonStr(string skey)
        {
            if (jsonData.Keys.Contains(skey))
            {
                return (string)jsonData[skey];
            }
            else
            {
                return null;
            }
        }
    }
	[SLua.CustomLuaClass]
    public class NpcInMap : ObjectInMap
    {
        public int npc_id;
        public int dir;
        public EntityPosData pos = new EntityPosData();

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            // Runs after base parsing has filled grid, so pos takes the loaded position.
            pos.grid = grid;
            // npc_id and dir are extra keys read through GetJsonInt; each defaults to 0 when
            // missing.
            npc_id = GetJsonInt("npc_id", 0);
            dir = GetJsonInt("dir", 0);
        }
    }
	[SLua.CustomLuaClass]
    public class AreaInMap : ObjectInMap
    {
        /// <summary>
        /// p1 is the minimum corner and p2 the maximum corner, both inclusive; for example, x from
        /// 2 to 5 gives a width of 4.
        /// </summary>
        public GridPos p1 = new GridPos();
        public GridPos p2 = new GridPos();
        public int width
        {
            get
            {
                return p2.x - p1.x + 1;
            }
        }
        public int height
        {
            get
            {
                return p2.y - p1.y + 1;
            }
        }
        /// <summary>
        /// Inclusive on every edge; this only works when p1 is not greater than p2 on either axis.
        /// </summary>
        public bool GridInArea(GridPos gridIn)
        {
            return (gridIn.x >= p1.x && gridIn.y >= p1.y && gridIn.x <= p2.x && gridIn.y <= p2.y);
        }
        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData); 
            p1.x = (int)jData["x1"];
            p1.y = (int)jData["y1"];
            p2.x = (int)jData["x2"];
            p2.y = (int)jData["y2"];
        }

        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            json["x1"] = p1.x;
            json["y1"] = p1.y;
            json["x2"] = p2.x;
            json["y2"] = p2.y;
            return json;
        }

        /// <summary>
        /// Calls func once per cell, row by row with y in the outer loop, for width × height calls
        /// in total.
        /// </summary>
        public void TravelGridsInArea(GridInAreaTravelFunc func)
        {
            for (int y = p1.y; y <= p2.y; y++)
            {
                for (int x = p1.x; x <= p2.x; x++)
                {
                    func(x, y);
                }
            }
        }
    }
	[SLua.CustomLuaClass]
    public class PathInMap : ObjectInMap//路径,只需设置中间折点,不需要包含输入点
    {
        /// <summary>
        /// Holds only the bend points, not the entry point; FromJsonData appends to this list.
        /// </summary>
        public List<GridPos> points = new List<GridPos>();
        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            for (int i = 0; i < jData["pt"].Count; i++)
            {
                GridPos g = new GridPos();
                g.x = (int)jData["pt"][i]["x"];
                g.y = (int)jData["pt"][i]["y"];
                points.Add(g);
            }
        }

        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            // Replaces any earlier "pt" in the shared JsonData with a fresh array built from
            // points.
            json["pt"] = new JsonData();
            json["pt"].SetJsonType(JsonType.Array);
            foreach (var item in points)
            {
                json["pt"].Add(item.ToJsonData());
            }
            return json;
        }
    }
}
