/*
 * Base record keyed by a string guid, carrying uid and dt, that round-trips through JSON and
 * builds SQL insert and delete statements for a table named after the lowercased runtime type
 * name. GetSqlUpdate returns null, so records of this type are only inserted or deleted. Text
 * values go through EscapeSql before they are placed inside quotes.
 */
using System;
using System.Linq;
using LitJson;

namespace PokeMon
{
    public class GuidObjData: JsonableData, ISqlData
    {
        public string guid;
        public int uid;
        public int dt;        
        
        public GuidObjData()
        {
        }
        public virtual void FromJsonData(JsonData jData)
        {
            uid = (int)jData["uid"];
            // Read from "guid" as written by ToJsonData; "id" is still accepted when "guid" is absent.
            guid = jData.Keys.Contains("guid") ? (string)jData["guid"] : (string)jData["id"];
            dt = (int)jData["dt"];
        }
        public virtual JsonData ToJsonData()
        {
            return new JsonData()
            {
                ["uid"] = uid,
                ["guid"] = guid, 
                ["dt"] = dt, 
            };
        }
        public virtual bool DelTest()
        {
            // uid 0 marks a record as deleted, and GuidObjDataMgr.ReplaceData uses this test to
            // choose removal.
            return (uid == 0);
        }
        public virtual string GetTableName()
        {
            return GetType().Name.ToLower();
        }
        public virtual string GetSqlInsert()
        {
            return string.Format("insert into {0} set uid={1},guid='{2}',dt={3}",
                GetTableName(), uid, EscapeSql(guid), dt);
        }
        public virtual string GetSqlUpdate()
        {
            //暂时guid不能覆盖
            return null;
        }
        public virtual string GetSqlDelete()
        {
            return string.Format("delete from {0} where guid='{1}'",
                this.GetTableName(), EscapeSql(guid));
        }

        static string EscapeSql(string value)
        {
            if (value == null) return value;
            // Backslashes are doubled before quotes, so the quote escaping isn't undone. For
            // example, a'b becomes a''b. Null passes through and formats as empty text.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
