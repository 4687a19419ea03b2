/*
 * Row types for the NPC tables: appearance and behaviour, fight setup and rewards, dialogue lines
 * and shop stock. Each has its own InfoMgr<T> table keyed by id and a static GetInfo over it.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    [SLua.CustomLuaClassAttribute()]
    public class NpcBaseInfo : StaticInfo
    {
        public string tp = string.Empty;
        public int res_id;
        public int opt;
        public int color;
        public int vision;
        public int move_mode;
        public int move_param;
        public int under_water;
        public int hide_name;
        public string rnd_face = string.Empty;
        public int cd;
        public string lua = string.Empty;
        public List<QuestInfo> quests;

        public NpcBaseInfo()
        {
        }

        public static NpcBaseInfo GetInfo(int npc_id)
        {
            return InfoMgr<NpcBaseInfo>.GetInfo(npc_id);
        }

        /// <summary>
        /// Substring test on the tp type text.
        /// </summary>
        public bool IsBillboard()
        {
            return this.tp.Contains("告示牌");
        }
    }

    [SLua.CustomLuaClassAttribute()]
    public class NpcFightInfo : StaticInfo
    {
        public string type_name;
        public int npc_type;
        public int surrender;
        public int cd;
        public List<int> pet = new List<int>();
        public int lv_up;
        public int lv_max;
        public List<int> item = new List<int>();
        public int award_item;
        public int award_cnt;
        public int award_medal;
        public int[] award_gold = new int[2];
        public int field_type;
        public int field;
        public int[] award_item2 = new int[5];
        public int[] award_cnt2 = new int[5];
        public int[] award_rate2 = new int[5];
        public string[] words = new string[3];
        public int platform;
        public string map_name;
        public string music_sign;
        public string music_fight;
        public string music_win;
        public string talk0;
        public string talk1;

        /// <summary>
        /// Logs each positive pet id that NpcPetInfo cannot resolve; the row is still stored. The
        /// check only helps if the pet table was loaded first, otherwise every pet is reported.
        /// </summary>
        public override void Init()
        {
            base.Init();
            foreach (int petId in this.pet)
            {
                if (petId > 0 && NpcPetInfo.GetInfo(petId) == null)
                {
                    Console.WriteLine("Npc {0} 携带精灵 {1} 不存在", this.id, petId);
                }
            }
        }

        public static NpcFightInfo GetInfo(int npcId)
        {
            return InfoMgr<NpcFightInfo>.GetInfo(npcId);
        }
    }

    public class NpcWords : StaticInfo
    {
        public string[] words = new string[5];

        public static NpcWords GetInfo(int npcId)
        {
            return InfoMgr<NpcWords>.GetInfo(npcId);
        }

        /// <summary>
        /// Reads slot idx of the NPC's words array, which has five slots unless the table data
        /// supplies a different array.
        /// </summary>
        public static string GetWords(int npcId, int idx)
        {
            return NpcWords.GetInfo(npcId).words[idx];
        }
    }

    [SLua.CustomLuaClassAttribute()]
    public class NpcShopInfo : StaticInfo
    {
        public List<int> shopItems = new List<int>();

        public NpcShopInfo()
        {
        }

        public static NpcShopInfo GetInfo(int shopId)
        {
            return InfoMgr<NpcShopInfo>.GetInfo(shopId);
        }

        /// <summary>
        /// Returns a fresh copy, so callers may add or remove entries without changing the table
        /// row.
        /// </summary>
        public List<int> GetShopItems()
        {
            List<int> list = new List<int>();
            list.AddRange(this.shopItems);
            return list;
        }
    }
}
