/*
 * One caught form of a species, holding form index, shiny flag, sex, catch time and map. It is
 * stored in JSON under the single-letter keys i, s, x, t and m, which Pet_History packs into its d
 * string.
 */
using LitJson;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PokeMon
{
    public class PetHistorySub
    {
        public int idex;
        public int shiny;
        public int sex;
        public int get_time;
        public int map_id;

        public void FromJsonData(JsonData json)
        {
            // All five keys are read, and ToJsonData always writes all five, so its output reads
            // back here.
            this.idex = (int)json["i"];
            this.shiny = (int)json["s"];
            this.sex = (int)json["x"];
            this.get_time = (int)json["t"];
            this.map_id = (int)json["m"];
        }

        public JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData["i"] = this.idex;
            jsonData["s"] = this.shiny;
            jsonData["x"] = this.sex;
            jsonData["m"] = this.map_id;
            jsonData["t"] = this.get_time;
            return jsonData;
        }
    }
}
