/*
 * Adds a view timestamp vt to the base per-role record and carries it through JSON, the SQL
 * insert, and an update that writes only vt for the row matching uid and id.
 */
using LitJson;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PokeMon
{
    public class Item_History : RoleObjData
    {

        public int vt;

        public override JsonData ToJsonData()
        {
            JsonData jsonData = base.ToJsonData();
            jsonData["vt"] = this.vt;
            return jsonData;
        }

        public override void FromJsonData(JsonData json)
        {
            base.FromJsonData(json);
            this.vt = (int)json["vt"];
        }

        public override string GetSqlInsert()
        {
            return base.GetSqlInsert() + ",vt=" + this.vt;
        }

        public override string GetSqlUpdate()
        {
            // Only vt is rewritten; other columns keep their stored values.
            return string.Format("update {0} set vt={1} where uid={2} and id={3}", GetTableName(), vt, this.uid, this.id);
        }
    }
}
