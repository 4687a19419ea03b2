/*
 * Holds auction listings as JSON-convertible records that also build their own SQL statements,
 * plus a manager that keeps the loaded listings indexed by guid. AuctionData converts to and from
 * a JsonData object and builds insert, update and delete text against the auction table. It also
 * turns its data string into an ItemData or a PetData through ParseData, chosen by t. AuctionMgr
 * loads a JSON array into two parallel collections, a guid-keyed dictionary and a list, and Add
 * and Remove touch both so they stay in step.
 */
using LitJson;
using SLua;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PokeMon
{
    [CustomLuaClass]
    public class AuctionData : JsonableData, ISqlData
    {
        public string guid;
        public int uid;
        public string uname;
        public int price;
        public int dt0;
        public int dt1;
        /// <summary>
        /// t selects how ParseData reads data: 0 gives an item, 1 gives a pet, and any other value
        /// leaves both item and pet null.
        /// </summary>
        public int t;
        public string data; // ==> item / pet
        /// <summary>
        /// buyer is not among the keys FromJsonData reads or ToJsonData writes, and the insert
        /// leaves it out, so GetSqlUpdate is the only shown statement that stores it.
        /// </summary>
        public int buyer;

        // post parse the 'data'
        public ItemData item;
        public PetData pet;

        public AuctionData()
        {
        }
        public void FromJsonData(JsonData jsonData)
        {
            guid = (string)jsonData["guid"];
            uid = (int)jsonData["uid"];
            uname = (string)jsonData["uname"];
            price = (int)jsonData["price"];
            t = (int)jsonData["t"];
            dt0 = (int)jsonData["dt0"];
            dt1 = (int)jsonData["dt1"];
            data = (string)jsonData["data"];
        }
        public JsonData ToJsonData() 
        {
            JsonData jsonData = new JsonData ();
            jsonData ["guid"] = guid;
            jsonData ["uname"] = uname;
            jsonData ["t"] = t;
            jsonData ["price"] = price;
            jsonData ["dt0"] = dt0;
            jsonData ["dt1"] = dt1;
            jsonData ["uid"] = uid;
            jsonData ["data"] = data;

            return jsonData;
        }

        /// <summary>
        /// Doubles each backslash and single quote so the value can sit inside the single-quoted
        /// literals below; for example it's becomes it''s. A null value becomes an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            if (value == null)
                return string.Empty;
            return value.Replace ("\\", "\\\\").Replace ("'", "''");
        }

        public string GetSqlInsert()
        {
            return string.Format ("insert into auction set guid='{0}',uid={1},uname='{2}',price={3},dt0={4},dt1={5},t={6},data='{7}'", SqlEscape(guid), uid, SqlEscape(uname), price, dt0, dt1, t, SqlEscape(data));
        }
        /// <summary>
        /// The buyer=0 condition makes the statement change a row only if it has no buyer yet, so a
        /// second sale of the same guid matches no rows.
        /// </summary>
        public string GetSqlUpdate()
        {
            return string.Format ("update auction set buyer={0} where guid='{1}' and buyer=0", buyer, SqlEscape(guid));
        }
        public string GetSqlDelete() 
        {
            // As with the update, a listing that already has a buyer is not matched and stays in
            // the table.
            return string.Format ("delete from auction where guid='{0}' and buyer=0", SqlEscape(guid));
        }

        public void ParseData()
        {
            // Both fields are cleared first so a result from an earlier call never survives when t
            // changes or matches neither case.
            item = null;
            pet = null;
            if(t == 0)
            {
                item = new ItemData();
                item.FromJsonData(JsonMapper.ToObject(data));
            }
            else if(t == 1)
            {
                pet = new PetData();
                pet.FromJsonData(JsonMapper.ToObject(data));
            }
        }
    }

    public class AuctionMgr : JsonableData
    {
        /// <summary>
        /// table and list hold the same AuctionData objects: table gives lookup by guid, and list
        /// keeps load and insertion order.
        /// </summary>
        public Dictionary<string, AuctionData> table = new Dictionary<string, AuctionData>();
        public List<AuctionData> list = new List<AuctionData>();

        public DateTime dtLoad;

        public AuctionMgr()
        {
        }

        /// <summary>
        /// Emits a JSON array built from table's values, the same shape FromJsonData reads back.
        /// </summary>
        public JsonData ToJsonData()
        {
            JsonData jsonData;
            jsonData = new JsonData();
            jsonData.SetJsonType(JsonType.Array);
            foreach (AuctionData data in this.table.Values)
            {
                jsonData.Add(data.ToJsonData());
            }
            return jsonData;
        }

        public void FromJsonData(JsonData json)
        {
            // Both collections are cleared before loading; Dictionary.Add throws on a repeated
            // guid, which stops the load midway with the earlier entries already added.
            table.Clear ();
            list.Clear ();
            for (int i = 0; i < json.Count; i++)
            {
                AuctionData data = new AuctionData ();
                data.FromJsonData (json [i]);
                table.Add (data.guid, data);
                list.Add (data);
            }

            // Records the local time at which the last complete load finished.
            dtLoad = DateTime.Now;
        }

        /// <summary>
        /// Dictionary.Add throws if the guid is already present, before list is touched, so the two
        /// collections stay aligned.
        /// </summary>
        public void Add(AuctionData data)
        {
            table.Add (data.guid, data);
            list.Add (data);
        }
        public void Remove(AuctionData data)
        {
            table.Remove (data.guid);
            list.Remove (data);
        }

        /// <summary>
        /// Inserts an unseen guid as it is. For a known guid it copies through ToJsonData and
        /// FromJsonData, so only the fields those two carry change, and target keeps its own buyer,
        /// item and pet.
        /// </summary>
        public void Update(AuctionData data) 
        {
            AuctionData target = Find (data.guid);
            if (target == null)
                Add (data);
            else
                target.FromJsonData (data.ToJsonData ());
        }

        public AuctionData Find(string guid)
        {
            if (table.ContainsKey (guid))
                return table [guid];
            return null;
        }

        /// <summary>
        /// Scans every listing and returns an empty list when the uid has none.
        /// </summary>
        public List<AuctionData> FindByUID(int uid)
        {
            List<AuctionData> ret = new List<AuctionData>();
            foreach (AuctionData data in table.Values)
            {
                if (data.uid == uid)
                    ret.Add(data);
            }
            return ret;
        }
    }
}
