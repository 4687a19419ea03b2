/*
 * A per-species history record whose list of caught forms is stored as a JSON array string in d.
 * listData is the working copy. PackSubToJson rewrites d from it before every SQL statement and
 * JSON output, and FromJsonData reads d and rebuilds listData through UnpackSubFromJson, so the
 * two agree only after one of those calls.
 */
using LitJson;
using SLua;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PokeMon
{
    [CustomLuaClass]
    public class Pet_History : RoleObjData
    {
        /// <summary>
        /// Holds listData as of the last pack or unpack; changes to listData reach d at the next
        /// PackSubToJson.
        /// </summary>
        public string d;
        public List<PetHistorySub> listData = new List<PetHistorySub>();

        public override string GetSqlInsert()
        {
            this.PackSubToJson();
            return base.GetSqlInsert() + ",d='" + this.d + "'";
        }

        public override string GetSqlUpdate()
        {
            this.PackSubToJson();
            return string.Format("update {0} set d='{1}' where uid={2} and id={3}", GetTableName(), this.d, this.uid, this.id);
        }

        public void PackSubToJson()
        {
            JsonData data;
            data = new JsonData();
            data.SetJsonType(JsonType.Array);
            foreach (PetHistorySub sub in this.listData)
            {
                data.Add(sub.ToJsonData());
            }
            this.d = data.ToJson();
        }

        public void UnpackSubFromJson()
        {
            // Clears first so the list mirrors d exactly instead of adding to earlier entries.
            this.listData.Clear();
            JsonData data = JsonMapper.ToObject(this.d);
            for (int i = 0; i < data.Count; i++)
            {
                PetHistorySub item = new PetHistorySub();
                item.FromJsonData(data[i]);
                this.listData.Add(item);
            }
        }

        public override void FromJsonData(JsonData json)
        {
            base.FromJsonData(json);
            this.d = (string)json["d"];
            this.UnpackSubFromJson();
        }

        public override JsonData ToJsonData()
        {
            JsonData jsonData = base.ToJsonData();
            this.PackSubToJson();
            jsonData["d"] = this.d;
            return jsonData;
        }

        /// <summary>
        /// Returns the first entry with the same idex and shiny whose sex matches, or any sex when
        /// the form's info has sex_diff 0, and null when none matches. Because of short-circuiting,
        /// the info lookup happens only when sex differs.
        /// </summary>
        public PetHistorySub GetSub(int idex, int shiny, int sex)
        {
            foreach (PetHistorySub sub in this.listData)
            {
                if (sub.idex == idex && sub.shiny == shiny)
                {
                    if (sub.sex == sex || PetInfo.GetInfo(this.id, idex).sex_diff == 0)
                        return sub;
                }
            }
            return null;
        }

        public void SortSubData()
        {
            // Orders by idex ascending, then sex descending, then shiny ascending. Entries written
            // as (idex,sex,shiny) (1,0,1), (1,1,0) and (0,0,0) sort to (0,0,0), (1,1,0), (1,0,1).
            this.listData.Sort((PetHistorySub left, PetHistorySub right) =>
            {
                if (left.idex < right.idex)
                {
                    return -1;
                }
                if (left.idex > right.idex)
                {
                    return 1;
                }
                if (left.sex > right.sex)
                {
                    return -1;
                }
                if (left.sex < right.sex)
                {
                    return 1;
                }
                if (left.shiny < right.shiny)
                {
                    return -1;
                }
                if (left.shiny > right.shiny)
                {
                    return 1;
                }
                return 0;
            });
        }
    }
}
