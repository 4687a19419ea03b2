/*
 * Converts ranking entries and whole ranking lists between LitJson data and objects, with Toplist
 * reading each list entry through RoleInTopList.FromJsonData. Toplist accepts either a bare array
 * of entries or an object holding season and list, but writes only the object form.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
	public class RoleInTopList: JsonableData
	{
		public Int32 uid;
		public Int32 rank;
		public Int32 cup;
		public String name;
		public String guild=String.Empty;
		public Int32 rank_last;

		public void FromJsonData(JsonData json){
			this.uid=(Int32)json["uid"];
			this.rank=(Int32)json["rank"];
			this.cup=(Int32)json["cup"];
			this.name=(String)json["name"];
			// The JSON keys gname and lrank fill guild and rank_last, and ToJsonData writes the
			// same keys back.
			this.guild=(string)json["gname"];
			this.rank_last=(Int32)json["lrank"];
		}
		public JsonData ToJsonData(){
			return new JsonData{["uid"]=this.uid,
				["rank"]=this.rank,
				["cup"]=this.cup,
				["name"]=this.name,
				["gname"]=this.guild,
				["lrank"]=this.rank_last
			};
		}
	}

	public class Toplist:JsonableData
	{
		public int season;//赛季
		public List<RoleInTopList> roles=new List<RoleInTopList>();

		public void FromJsonData(JsonData json){
			// Clearing first means a reused Toplist holds only the entries just parsed.
			roles.Clear();
			JsonData jsonList=null;
			if (json.IsArray){
				jsonList = json;
				// A bare array carries no season of its own, so it is taken from the first entry.
				this.season=(int)json[0]["season"];
			}else{
				season=(int)json["season"];
				jsonList = json["list"];
			}
			for (int i=0; i<jsonList.Count; i++)
			{
				RoleInTopList role = new RoleInTopList();
				role.FromJsonData(jsonList[i]);
				roles.Add(role);
			}
		}

		public JsonData ToJsonData(){
			JsonData json=new JsonData();
			json["season"]=season;
			json["list"]=new JsonData();
			// Typing the list as an array up front keeps an empty ranking an array in the output.
			json["list"].SetJsonType(JsonType.Array);
			foreach (var role in roles){
				json["list"].Add(role.ToJsonData());
			}
			return json;
		}
	}
}
