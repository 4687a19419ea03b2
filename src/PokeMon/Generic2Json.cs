/*
 * Converts a string-to-int dictionary to and from a JSON object whose "tab" array holds one {"n":
 * key, "s": value} entry per pair, and Json2Dict reads back exactly the layout Dict2Json writes.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    public class Generic2Json
    {
        public Generic2Json() { 
        }
        //转换string到int的字典
        public static JsonData Dict2Json(Dictionary<string, int> dict)
        {
            JsonData jData = new JsonData();
            jData["tab"] = new JsonData();
            jData["tab"].SetJsonType(JsonType.Array);
            foreach (var pair in dict)
            {
                JsonData jEntry = new JsonData();
                jEntry["n"] = pair.Key;
                jEntry["s"] = pair.Value;
                jData["tab"].Add(jEntry);
            }
            return jData;    
        }
        public static void Json2Dict(JsonData jsonData, ref Dictionary<string, int> table)
        {
            // The table the caller passed is replaced with a new dictionary, and a repeated "n"
            // name in the input makes Add throw.
            table = new Dictionary<string, int>();
            for (int i = 0; i < jsonData["tab"].Count; i++)
            {
                string name = (string)jsonData["tab"][i]["n"];
                int score = (int)jsonData["tab"][i]["s"];
                table.Add(name, score);
            }
        }
    }
}
