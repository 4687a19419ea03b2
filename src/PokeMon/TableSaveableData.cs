/*
 * Saved per-player data outside the item managers. PvpShop and its items round-trip through
 * LitJson with short keys. RoleToday keeps one player's counters for one game day in a free-form
 * JSON object and builds SQL statements for a today table keyed by uid and dt.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    public class PvpShopItem : JsonableData
    {
        public int item_id;
        public int item_cnt;
        public int t;
        public int price;

        public PvpShopItem()
        {
        }

        /// <summary>
        /// Reads the short keys si, sc, tp and pc written by ToJsonData; all four must be present.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            item_id = (int)json["si"];
            item_cnt = (int)json["sc"];
            t = (int)json["tp"];
            price = (int)json["pc"];
        }

        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["si"] = item_id;
            json["sc"] = item_cnt;
            json["pc"] = price;
            json["tp"] = t;
            return json;
        }
    }

    public class PvpShop : JsonableData
    {
        public int tRefresh;
        public List<PvpShopItem> items = new List<PvpShopItem>();

        public PvpShop()
        {
        }

        /// <summary>
        /// Appends to items without clearing the list first.
        /// </summary>
        public void FromJsonData(JsonData json)
        {
            tRefresh = (int)json["tRefresh"];
            for (int i = 0; i < json["items"].Count; i++)
            {
                PvpShopItem item = new PvpShopItem();
                item.FromJsonData(json["items"][i]);
                items.Add(item);
            }
        }

        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["tRefresh"] = tRefresh;
            // The array type is set explicitly so items serialises as an array even when the list
            // is empty.
            json["items"] = new JsonData();
            json["items"].SetJsonType(JsonType.Array);
            foreach (PvpShopItem item in items)
            {
                json["items"].Add(item.ToJsonData());
            }
            return json;
        }
    }

    public class RoleToday : JsonableData, ISqlData
    {
        public int uid;
        public int dt;
        public JsonData jdata = new JsonData();

        public RoleToday()
        {
            // A new record belongs to the current game day from Timer.GameNowDay.
            dt = Timer.GameNowDay();
        }

        public int GetTimes(string what)
        {
            if (jdata.Keys.Contains(what))
            {
                return (int)jdata[what];
            }
            return 0;
        }

        /// <summary>
        /// Counts one more use of what, starting at 1 for a new key; GetTimes and GetVal read the
        /// same keys.
        /// </summary>
        public void AddTimes(string what)
        {
            if (jdata.Keys.Contains(what))
            {
                jdata[what] = 1 + (int)jdata[what];
            }
            else
            {
                jdata[what] = 1;
            }
        }

        public int GetVal(string what)
        {
            if (jdata.Keys.Contains(what))
            {
                return (int)jdata[what];
            }
            return 0;
        }

        public void SetVal(string what, int val)
        {
            jdata[what] = val;
        }

        public void FromJsonData(JsonData json)
        {
            uid = (int)json["uid"];
            dt = (int)json["dt"];
            // data holds the counters as a JSON string nested inside the row, mirroring
            // ToJsonData.
            jdata = JsonMapper.ToObject((string)json["data"]);
        }

        public JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData["uid"] = uid;
            jsonData["dt"] = dt;
            jsonData["data"] = jdata.ToJson();
            return jsonData;
        }

        private static string EscapeSql(string s)
        {
            if (s == null)
            {
                return s;
            }
            // Doubles backslashes first, then single quotes, so the counters JSON fits inside a
            // quoted SQL literal; e.g. it's becomes it''s.
            return s.Replace("\\", "\\\\").Replace("'", "''");
        }

        public string GetSqlInsert()
        {
            return string.Format("Insert today set uid={0},dt={1},data='{2}'", uid, dt, EscapeSql(jdata.ToJson()));
        }

        public string GetSqlUpdate()
        {
            // replace writes the row for this uid and dt whether or not it already exists.
            return string.Format("replace today set data='{2}',uid={0},dt={1}", uid, dt, EscapeSql(jdata.ToJson()));
        }

        public string GetSqlDelete()
        {
            return string.Format("delete from today where uid={0} and dt={1}", uid, dt);
        }
    }
}
