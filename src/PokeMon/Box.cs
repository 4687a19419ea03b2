/*
 * Holds a box id, a bp value and a cookie-id-to-count map, and converts them to and from JSON;
 * RoleCookie only ties role cookie data to the "cookie" table.
 */
using PokeMon;
using System.Collections.Generic;
using LitJson;

namespace PokeMon {
// 箱子中饼干的临时数据类
public class BoxContent : JsonableData
{
    public int box, bp;
    public Dictionary<int,int> cookies = new Dictionary<int, int>();

    public BoxContent()
    {
    }

    public LitJson.JsonData ToJsonData()
    {
        JsonData json = new JsonData();

        json["box"] = box;
        json["bp"]  = bp;

        // Cookies are written as one flat array of id and count pairs, so {7:3, 9:1} becomes
        // [7,3,9,1].
        json["tz"] = new JsonData();
        json["tz"].SetJsonType(JsonType.Array);
        foreach (KeyValuePair<int, int> kv in cookies)
        {
            json["tz"].Add(kv.Key);
            json["tz"].Add(kv.Value);
        }

        return json;
    }

    public void FromJsonData(JsonData json)
    {
        box = (int)json["box"];
        bp = (int)json["bp"];
        // Reads the flat array two entries at a time, and the extra i++ steps over the count.
        // Entries are added to the existing map, so a repeated id throws.
        for (int i = 0; i < json["tz"].Count; i++)
        {
            int id = (int)json["tz"][i];
            i++;
            int cnt = (int)json["tz"][i];
            cookies.Add(id, cnt);
        }
    }

    public void AddCookie(int id, int cnt)
    {
        if (!cookies.ContainsKey(id))
            cookies.Add(id, 0);
        cookies[id] += cnt;
    }
}

// 角色的饼干信息
public class RoleCookie : RoleObjData
{
    public RoleCookie()
    {
    }

    public override string GetTableName()
    {
        return "cookie";
    }
}
}
