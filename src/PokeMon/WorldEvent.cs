/*
 * Holds one named world event with its JSON payload and entity id. The getters read a payload key
 * and return 0, an empty string or null when the key is absent.
 */
using System;
using UnityEngine;
using LitJson;
using SLua;

namespace PokeMon
{
	[CustomLuaClass]
	public class WorldEvent
	{
		//eventname,jsondata
		public string eventName;
		public JsonData json;
		public EntityIdData id;

		public WorldEvent ()
		{
		}

		public int GetJsonInt(string key)
		{
			if (json.Keys.Contains (key)) {
				return (int)json [key];
			}
			return 0;
		}
		public string GetJsonStr(string key)
		{
			if (json.Keys.Contains (key)) {
				return (string)json [key];
			}
			return string.Empty;
		}
		public JsonData GetJsonData(string key) 
		{
			if (json.Keys.Contains (key)) {
				return json[key];
			}
			return null;
		}
	}
}
