/*
 * A stock order record that adds io, price and cnt to GuidObjData, round-trips them through JSON
 * on top of the base fields, and builds SQL insert and update statements for its row by guid.
 */
using LitJson;
using SLua;

namespace PokeMon
{
    public class Stock : GuidObjData
    {
        public int io;
        public int price;
        public int cnt;
        #region JsonableData 接口
        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            io = (int)jData["io"];
            price = (int)jData["price"];
            cnt = (int)jData["cnt"];
        }
        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            json["io"] = io;
            json["price"] = price;
            json["cnt"] = cnt;
            return json;
        }
        #endregion

        #region ISqlData 接口
        //数据库相关操作
        public override string GetSqlInsert()
        {
            // Only guid is quoted and escaped, since every other value is an int.
            return string.Format("Insert into {0} set guid='{1}',uid={2},dt={3},io={4},price={5},cnt={6}",
                this.GetTableName(), EscapeSql(guid), uid, dt, io, price, cnt);
        }
        public override string GetSqlUpdate()
        {
            // Placeholders keep the insert's numbering so both share one argument list, with guid
            // used only in the where clause.
            return string.Format("update {0} set uid={2},dt={3},io={4},price={5},cnt={6} where guid='{1}'",
                this.GetTableName(), EscapeSql(guid), uid, dt, io, price, cnt);
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so a'b becomes a\'b and an existing
        /// backslash cannot swallow the added escape.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        #endregion
    }
}
