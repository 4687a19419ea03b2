/*
 * Stores entity properties as a string-to-string dictionary and offers typed setters and getters
 * that convert through strings, covering ints, longs, doubles, DateTimes, JSON and position
 * objects. Every typed setter funnels into SetProp(string, string), so afterSetProp fires on each
 * of those writes. FromJsonStr, FromJsonArray, FromJsonData and RemoveProp change properties
 * without firing it. Getters return a default such as null, empty, 0 or DateTime tick 0 for a
 * missing key. ToJsonData and FromJsonData carry the whole set as one JSON object of strings.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    [SLua.CustomLuaClass]
    public class PropMgr: JsonableData
    {
        public Dictionary<string, string> properties = new Dictionary<string, string>();

        public DelegatePropChanged afterSetProp;

        public bool ContainsKey(string propName)
        {
            return properties.ContainsKey(propName);
        }

        public void SetProp(string propName, string newValue)
        {
            properties[propName] = newValue;

            if (afterSetProp != null)
				afterSetProp (propName, newValue);
        }

        public string GetProp(string propName)
        {
            if (properties.ContainsKey(propName))
            {
                return properties[propName];
            }
            return null;
        }

        // 和 GetProp 唯一的区别就是发现不存在时返回 string.Empty 而不 null
        public string GetPropStr(string propName)
        {
            if (properties.ContainsKey(propName))
                return properties[propName];
            return string.Empty;
        }

        public int GetPropInt(string propName)
        {
            if (properties.ContainsKey(propName))
            {
                // A present but non-numeric value makes Convert.ToInt32 throw; only a missing key
                // yields 0.
                return Convert.ToInt32(properties[propName]);
            }
            return 0;
        }

		public double GetPropDouble(string propName)
		{
			if (properties.ContainsKey(propName))
			{
				return Convert.ToDouble(properties[propName]);
			}
			return 0;
		}

        public int IncPropInt(string propName)
        {
            return AddPropInt(propName, 1);
        }

        // 可作为减少操作 返回new值
        public int AddPropInt(string propName, int delta)
        {
            // A missing key counts as 0, so AddPropInt("x", -3) on an absent key stores "-3".
            int newValue = GetPropInt(propName) + delta;
            SetProp(propName, newValue);
            return newValue;
        }

        /// <summary>
        /// Keeps the larger of the stored and given values and returns it; a missing key counts as
        /// 0, so a negative val is not stored for it.
        /// </summary>
        public int SetPropBigger(string propName, int val)
        {
            int curVal = GetPropInt(propName);
            if (curVal < val)
            {
                SetProp(propName, val);
                return val;
            }
            return curVal;
        }

        /// <summary>
        /// Treats the value as an underscore-joined id list and returns false without writing if
        /// val is already listed. Example: "3_7" plus 7 returns false, while plus 9 stores "3_7_9"
        /// and returns true; an absent or empty value becomes just "9".
        /// </summary>
        public bool AddArrayProp(string propName, int val)
        {
            string curVal = GetProp(propName);
            if (String.IsNullOrEmpty(curVal))
            {
                SetProp(propName, val);
            }
            else
            {
                string[] arr = curVal.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string idstr in arr)
                {
                    if (idstr == val.ToString())
                        return false;
                }
                curVal += "_" + val.ToString();
                SetProp(propName, curVal);
            }
            return true;
        }

        public int CountArrayProp(string propName)
        {
            string curVal = GetProp(propName);
            if (String.IsNullOrEmpty(curVal))
            {
                return 0;
            }
            else
            {
                // Empty segments are skipped, so "3__7" counts 2.
                string[] arr = curVal.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                return arr.Length;
            }
        }

        // ----------------------------
        // 自动转化 int 类型的版本
        public void SetProp(string propName, int val)
        {
            SetProp(propName, val.ToString());
        }

        public long GetPropLong(string propName)
        {
            if (properties.ContainsKey(propName))
            {
                return Convert.ToInt64(properties[propName]);
            }
            return 0L;
        }


        public void SetProp(string propName, Int64 val)
        {
            SetProp(propName, val.ToString());
        }

        public DateTime GetPropDateTime(string propName)
        {
            if (properties.ContainsKey(propName))
            {
                return Convert.ToDateTime(properties[propName]);
            }
            return new DateTime(0);
        }

        public void SetProp(string propName, DateTime dt)
        {
            // Written with seconds precision, so GetPropDateTime returns the time without its
            // fractional seconds.
            SetProp(propName, dt.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public void SetProp(string propName, JsonData json)
        {
            SetProp(propName, json.ToJson());
        }

        /// <summary>
        /// Returns null both for a missing key and for text that does not parse as JSON, logging
        /// the latter to the console.
        /// </summary>
        public JsonData GetPropJson(string propName)
        {
            if (properties.ContainsKey(propName))
            {
                try
                {
                    return JsonMapper.ToObject(properties[propName]);
                }
                catch (Exception)
                {
                    Console.WriteLine("{0} is not valid jsondata. {1}", propName, properties[propName]);
                    return null;
                }
            }
            return null;
        }

        // GetPropJson getter, jsonKey setter 的封装
        public int GetPropJsonInt(string propName, string jsonKey)
        {
            JsonData json = GetPropJson(propName);
            return (int) json[jsonKey];
        }

        public string GetPropJsonStr(string propName, string jsonKey)
        {
            JsonData json = GetPropJson(propName);
            return (string) json[jsonKey];
        }

        /// <summary>
        /// Fallback for other types; overloads with exact parameter types such as int, long,
        /// DateTime and JsonData are chosen before this one.
        /// </summary>
        public void SetProp(string propName, object obj)
        {
            SetProp(propName, obj.ToString());
        }

        public void FromJsonStr(string jsonStr)
        {
            if (string.IsNullOrEmpty(jsonStr))
            {
                return;
            }

            JsonData jsonData = JsonMapper.ToObject(jsonStr);
            FromJsonArray(jsonData);
        }

        public void FromJsonArray(JsonData jsonData)
        {
            // Reads a different shape from FromJsonData: an array of {"prop": name, "val": string}
            // objects, merged into the existing properties rather than replacing them.
            for (int i = 0; i < jsonData.Count; i++)
            {
                properties[(string)jsonData[i]["prop"]] = (string)jsonData[i]["val"];
            }
        }

        public void SetProp(string propName, GridPos pos)
        {
            SetProp(propName, pos.ToJsonData());
        }

        public void SetProp(string propName, int x, int y)
        {
            SetProp(propName, new GridPos(x, y));
        }

        public GridPos GetPropPos(string propName)
        {
            GridPos pos = new GridPos();
            pos.FromJsonData(GetPropJson(propName));
            return pos;
        }

        // EntityPosData mapPos 有额外一个instance字段
        // 但其实instance永远可以通过id实时查找
        // 所以为了避免实例已删除的情况下，mapPos引用的instance已经无效了
        // 这里把instanceId属性屏蔽了，使得如果再需要访问时会直接返回
        // 目前看来这么做比较安全，漏洞是万一下次开发新人忘了这点~~
        public void SetProp(string propName, EntityPosData pos)
        {
            EntityPosData rmInst = pos.Clone();
            rmInst.mapInstanceId = 0;
            SetProp(propName, rmInst.ToJsonData());
        }

        public EntityPosData GetPropMapPos(string propName)
        {
            JsonData jdata = GetPropJson(propName);
            // Null when the key is missing or its text is not valid JSON.
            if (jdata != null)
            {
                EntityPosData pos = new EntityPosData();
                pos.FromJsonData(jdata);
                return pos;
            }
            return null;
        }

        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            // Forced to object type so the result is a JSON object even when properties is empty.
            json.SetJsonType(JsonType.Object);
            foreach (KeyValuePair<string, string> kvp in properties)
            {
                json[kvp.Key] = kvp.Value;
            }
            return json;
        }

        public void FromJsonData(JsonData json)
        {
			// Merges keys into properties, overwriting duplicates and keeping keys that json
			// lacks.
			foreach(string key in json.Keys)
			{
				properties [key] = (string)json[key];
			}
        }

        public bool HasProp(string propName)
        {
			return properties.ContainsKey (propName);
        }

        /// <summary>
        /// Removing an absent name does nothing, and afterSetProp is not called.
        /// </summary>
        public void RemoveProp(string propName)
        {
            properties.Remove(propName);
        }
    }

}
