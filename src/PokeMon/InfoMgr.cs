/*
 * Static, per-type registry of read-only table rows; each closed InfoMgr<T> has its own
 * dictionaries, so different row types never share entries. Parse maps the JSON object's pool
 * array onto T, runs each row's Init through Add and stores the row under GetKey. When asked, it
 * also builds two name-to-key maps that Name2Id and the string GetInfo read. Because Init runs
 * during loading, a row type whose Init consults another table needs that table loaded first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace PokeMon
{
    [SLua.CustomLuaClassAttribute()]
    public class InfoMgr<T> where T : StaticInfo
    {
        public static Dictionary<int, T> table = new Dictionary<int, T>();

        public static Dictionary<string, int> name0id = new Dictionary<string, int>();

        public static Dictionary<string, int> name1id = new Dictionary<string, int>();

        public static int MaxID = 0;

        public static int MinID = 0;

        public static T GetInfo(int infoId)
        {
            if (InfoMgr<T>.table.ContainsKey(infoId))
            {
                return InfoMgr<T>.table[infoId];
            }
            return default(T);
        }

        /// <summary>
        /// Init runs before the key is read, so an Init that changes the key changes where the row
        /// is stored. MinID of 0 counts as unset: keys 5, 3, 9 give MinID 5 then 3, and MaxID 5
        /// then 9.
        /// </summary>
        public static void Add(T info)
        {
            info.Init();
            InfoMgr<T>.table[info.GetKey()] = info;
            if (info.GetKey() > InfoMgr<T>.MaxID)
            {
                InfoMgr<T>.MaxID = info.GetKey();
            }
            if (info.GetKey() < InfoMgr<T>.MinID || InfoMgr<T>.MinID == 0)
            {
                InfoMgr<T>.MinID = info.GetKey();
            }
        }

        /// <summary>
        /// Walks the dictionary until the position equals the value from MyRandom.Rand(Count);
        /// returns null if no position matches.
        /// </summary>
        public static T GetRandomOne()
        {
            int pickIndex = MyRandom.Rand(InfoMgr<T>.table.Count);
            int index = 0;
            foreach (KeyValuePair<int, T> keyValuePair in InfoMgr<T>.table)
            {
                if (index == pickIndex)
                {
                    return keyValuePair.Value;
                }
                index++;
            }
            return default(T);
        }

        public static bool Parse(string tabContent)
        {
            return InfoMgr<T>.Parse(tabContent, false);
        }

        public static bool Parse(string tabContent, bool needNameMap)
        {
            if (string.IsNullOrEmpty(tabContent))
            {
                return false;
            }
            // Only the key table is cleared; name0id, name1id, MaxID and MinID keep earlier
            // values, overwritten per name or key as rows arrive.
            InfoMgr<T>.table.Clear();
            InfoMgr<T>.InfoPool<T> infoPool = JsonMapper.ToObject<InfoMgr<T>.InfoPool<T>>(tabContent);
            foreach (T t in infoPool.pool)
            {
                InfoMgr<T>.Add(t);
                if (t.GetType() == typeof(AttrInfo))
                {
                    Console.WriteLine("[{0}][{1}]", t.name[0], t.GetKey());
                }
                if (needNameMap)
                {
                    // Maps use the first name, and the second when present and non-empty; a
                    // repeated name keeps the last row's key.
                    InfoMgr<T>.name0id[t.name[0]] = t.GetKey();
                    if (t.name.Count > 1 && !string.IsNullOrEmpty(t.name[1]))
                    {
                        InfoMgr<T>.name1id[t.name[1]] = t.GetKey();
                    }
                }
            }
            Console.WriteLine("count {0}", InfoMgr<T>.table.Count);
            // True only when at least one row was stored.
            return InfoMgr<T>.table.Count > 0;
        }

        /// <summary>
        /// File loads always build the name maps; Parse(string) alone does not.
        /// </summary>
        public static bool Load(string fileName)
        {
            string tabContent = File.ReadAllText(fileName);
            return InfoMgr<T>.Parse(tabContent, true);
        }

        public static T Find(InfoMgr<T>.FindFunc func)
        {
            foreach (T t in InfoMgr<T>.table.Values)
            {
                if (func(t))
                {
                    return t;
                }
            }
            return default(T);
        }

        public static void Traversal(InfoMgr<T>.TraversalFunc func)
        {
            foreach (T t in InfoMgr<T>.table.Values)
            {
                func(t);
            }
        }

        /// <summary>
        /// Rebuilds only name0id, keyed to the id field rather than GetKey.
        /// </summary>
        public static void BuildNameIdMap()
        {
            InfoMgr<T>.Traversal(delegate(T info)
            {
                InfoMgr<T>.name0id[info.name[0]] = info.id;
            });
        }

        /// <summary>
        /// Null or empty input gives 0 silently. First names are searched before second names; an
        /// unknown name is logged and also gives 0, which GetInfo(string) then looks up as key 0.
        /// </summary>
        public static int Name2Id(string cn)
        {
            if (string.IsNullOrEmpty(cn))
            {
                return 0;
            }
            if (InfoMgr<T>.name0id.ContainsKey(cn))
            {
                return InfoMgr<T>.name0id[cn];
            }
            if (InfoMgr<T>.name1id.ContainsKey(cn))
            {
                return InfoMgr<T>.name1id[cn];
            }
            Console.WriteLine("不存在的{1}：[{0}]", cn, typeof(T).Name);
            return 0;
        }

        public static T GetInfo(string nameCn)
        {
            return InfoMgr<T>.GetInfo(InfoMgr<T>.Name2Id(nameCn));
        }

        public delegate bool FindFunc(T t);

        public delegate void TraversalFunc(T t);

        public class InfoPool<TInfo>
        {
            public TInfo[] pool;
        }
    }
}
