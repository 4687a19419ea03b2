/*
 * Base record keyed by an integer id, with owner uid and dt, that round-trips through JSON and
 * builds SQL statements for a table named after the lowercased runtime type. A negative dt marks
 * deletion: RoleObjDataMgr sets dt to -1 on removal, and DelTest reads it.
 */
using System;
using System.Linq;
using LitJson;

namespace PokeMon
{
    public class RoleObjData : JsonableData, ISqlData
    {
        public int uid;
        public int id;
        public int dt;
        
        public RoleObjData()
        {
        }
        public virtual void FromJsonData(JsonData jData)
        {
            uid = (int)jData["uid"];
            id  = (int)jData["id"];
            dt = (int)jData["dt"];
        }
        public virtual JsonData ToJsonData()
        {
            return new JsonData()
            {
                ["uid"] = uid,
                ["id"] = id, 
                ["dt"] = dt, 
            };
        }
        public virtual bool DelTest()
        {
            return (dt < 0);
        }
        public virtual string GetTableName()
        {
            return GetType().Name.ToLower();
        }
        public virtual string GetSqlInsert()
        {
            return string.Format("insert into {0} set uid={1},id={2},dt={3}",
                GetTableName(), uid, id, dt);
        }
        public virtual string GetSqlUpdate()
        {
            // replace overwrites the row sharing the same key, so update carries the same fields
            // as insert.
            return string.Format("replace {0} set uid={1},id={2},dt={3}",
                GetTableName(), uid, id, dt);
        }
        public virtual string GetSqlDelete()
        {
            // Rows are matched by uid and id together, so the uid must be stamped before deleting.
            return string.Format("delete from {0} where uid={1} and id={2}",
                this.GetTableName(), uid, id);
        }
    }

}
