/*
 * Generic key-to-value lookup loaded from a JSON object whose pool array holds entries with key
 * and val, mapped to T1 and T2 by LitJson.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace PokeMon
{
    public class MappingTable<T1, T2>
    {
        public Dictionary<T1, T2> table = new Dictionary<T1, T2>();

        /// <summary>
        /// Missing keys give default(T2), e.g. 0 for int or null for a class.
        /// </summary>
        public T2 GetValue(T1 t1)
        {
            if (this.table.ContainsKey(t1))
            {
                return this.table[t1];
            }
            return default(T2);
        }

        public bool Parse(string tabContent)
        {
            if (string.IsNullOrEmpty(tabContent))
            {
                return false;
            }
            // Parse replaces the whole table; a repeated key keeps the later value, and the result
            // is true only when something was stored.
            this.table.Clear();
            MappingTable<T1, T2>.InfoPool infoPool = JsonMapper.ToObject<MappingTable<T1, T2>.InfoPool>(tabContent);
            foreach (MappingTable<T1, T2>.Info info in infoPool.pool)
            {
                this.table[info.key] = info.val;
            }
            return this.table.Count > 0;
        }

        public bool Load(string fileName)
        {
            string tabContent = File.ReadAllText(fileName);
            return this.Parse(tabContent);
        }

        public class Info
        {
            public T1 key;
            public T2 val;
        }

        public class InfoPool
        {
            public MappingTable<T1, T2>.Info[] pool;
        }
    }
}
