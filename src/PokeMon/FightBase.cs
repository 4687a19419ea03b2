/*
 * Defines a saved battle record and the pieces it is built from. FightRecord stores both sides'
 * identities, ladder numbers, kill counts and a raw array of record nodes. For replay,
 * RestorePersonData rebuilds two FightTeam objects from the first node. FightTeam wraps an ordered
 * pet list with lookups, counts and choices such as a countering or random alive pet. FightAction
 * carries one command, with extra fields in a free-form JSON object.
 */
using System;
using System.Collections.Generic;
using LitJson;


namespace PokeMon
{
	public class FightRecord : JsonableData
	{
		public string guid;
		public int arena;	// 识别如果是好友切磋
		public int t;	// 时间
		public int play_times;	// 播放了多少次，这样可以控制观赏性质的对战取哪场录像
		public EntityIdData[] side = new EntityIdData[2]; // 左右两方的玩家数据
		public int[] cups = new int[2]; // 左右两方的天梯信息
		public int winSide;
		public int[] cupDelta = new int[2]; // 左右两方的天梯变化信息
		public JsonData recordNodes = new JsonData(); // 存攻击过程的各种内容
		public int[] kill = new int[2];	// 统计击杀人数
		public FightTeam[] teams = new FightTeam[2]; // 存人物数据

		public FightRecord()
		{
			side[0] = new EntityIdData();
			side[1] = new EntityIdData();
			// Types recordNodes as a JSON array up front, so it is an array even while empty.
			recordNodes.SetJsonType(JsonType.Array);
		}

		public void FromJsonData(JsonData json)
		{
			guid = (string)json["guid"];
			arena = (int)json["arena"];
			t = (int)json["t"];
			play_times = (int)json["pt"];
			cups[0] = (int)json["c0"];
			cups[1] = (int)json["c1"];
			winSide = (int)json["win"];
			cupDelta[0] = (int)json["d0"];
			cupDelta[1] = (int)json["d1"];
			kill[0] = (int)json["k0"];
			kill[1] = (int)json["k1"];
			
			// Each side may arrive as an embedded object or as a string holding that object's
			// JSON; the string form is parsed first. The data key below is handled the same way.
			if(json["side0"].IsString)
			{
				side[0].FromJsonData(JsonMapper.ToObject((string)json["side0"]));
			}
			else
			{
				side[0].FromJsonData(json["side0"]);
			}
			if(json["side1"].IsString)
			{
				side[1].FromJsonData(JsonMapper.ToObject((string)json["side1"]));
			}
			else
			{
				side[1].FromJsonData(json["side1"]);
			}
			if(json["data"].IsString)
			{
				string jsonStr = (string)json["data"];
				recordNodes = JsonMapper.ToObject(jsonStr);
			}
			else
			{
				recordNodes = json["data"];
			}
		}

		/// <summary>
		/// Writes the keys FromJsonData reads; teams is not written, so a reloaded record needs
		/// RestorePersonData to rebuild it.
		/// </summary>
		public JsonData ToJsonData()
		{
			return new JsonData()
			{
				["guid"] = guid,
				["arena"] = arena,
				["t"] = t,
				["pt"] = play_times,
				["c0"] = cups[0],
				["c1"] = cups[1],
				["win"] = winSide,
				["d0"] = cupDelta[0],
				["d1"] = cupDelta[1],
				["k0"] = kill[0],
				["k1"] = kill[1],
				["side0"] = side[0].ToJsonData(),
				["side1"] = side[1].ToJsonData(),
				["data"] = recordNodes
			};
		}

		// 回放调用，给回放还原人物信息
		public void RestorePersonData()
		{
			// Expects recordNodes[0] to hold a fighters array whose entries 0 and 1 each carry a
			// team array. Fresh teams are created because FightTeam.FromJsonData appends rather
			// than replaces.
			teams[0] = new FightTeam();
			teams[1] = new FightTeam();
			JsonData json0 = recordNodes[0];
			JsonData json1= json0["fighters"];
			teams[0].FromJsonData(json1[0]["team"]);
			teams[1].FromJsonData(json1[1]["team"]);
		}
	}

	// 小队数据
	public class FightTeam : JsonableData
	{
		public List<PetData> pets = new List<PetData>();

		public FightTeam ()
		{
		}

		public int PetCount()
		{
			return pets.Count;
		}

		/// <summary>
		/// Removes pets at several indexes in one call; each argument goes through Convert.ToInt32,
		/// so boxed ints and numeric strings are accepted.
		/// </summary>
		public void RemoveByIdx(params object[] idxs)
		{
			try
			{
				List<int> idxInBag = new List<int>();
				for(int i = 0; i<idxs.Length; ++i)
				{
					int idx = Convert.ToInt32(idxs[i]);
					// Drops duplicates and indexes at or past the end: with 5 pets, arguments 1,
					// 3, 1, 7 leave [1, 3].
					if(!idxInBag.Contains(idx) && idx < pets.Count) 
					{
						idxInBag.Add(idx);
					}
				}
				// Sorts descending so each RemoveAt leaves the lower indexes unshifted; [1, 3]
				// becomes [3, 1], removing index 3 first.
				idxInBag.Sort((int left, int right)=>{return right-left;});
				while(idxInBag.Count > 0)
				{
					pets.RemoveAt(idxInBag[0]);
					idxInBag.RemoveAt(0);
				}
			}
			catch(Exception   e)
			{
				// Any exception, such as a failed conversion, is only logged and not rethrown.
				Console.WriteLine("FightTeam.RemoveByIdx Exception:{0}\n{1}", e.Message, e.StackTrace);
			}
		}

		public int AlivePets()
		{
			int n = 0;
			foreach(PetData pd in pets)
			{
				if(pd.Alive())
				{
					++n;
				}
			}
			return n;
		}

		public int DeadPets()
		{
			return PetCount() - AlivePets();
		}

		public void AddPet(PetData pet)
		{
			pets.Add(pet);
		}

		public PetData Find(string guid)
		{
			foreach(PetData pd in pets)
			{
				if(pd.guid == guid)
					return pd;
			}
			return null;
		}

		public void AllLimitLevelAndCure(int lv)
		{
			foreach(PetData pd in pets)
			{
				// Caps each level at lv without raising lower ones: with lv 50, a level 60 pet
				// becomes 50 and a level 30 pet stays 30. Every pet is then cured.
				pd.lv = Math.Min(lv, pd.lv);
				pd.Cure();
			}
		}

		/// <summary>
		/// Returns the ID of the first pet whose id and idex both match a later pet, or 0 when
		/// every pair differs.
		/// </summary>
		public int SamePetInTeam() 
		{
			for(int i = 0; i < pets.Count; ++i)
			{
				for(int j = i+1; j < pets.Count; ++j)
				{
					if(pets[i].id == pets[j].id 
					   && pets[i].idex == pets[j].idex)
					{
						return pets[i].ID;
					}
				}
			}
			return 0;
		}

		public int SameItemInTeam() 
		{
			// Stops one short of the end because the last pet has no later pet to compare with;
			// item 0 is never reported as a duplicate.
			for(int i = 0, icnt = pets.Count-1; i < icnt; ++i)
			{
				if(pets[i].item == 0)
					continue;
				
				for(int j = i+1; j < pets.Count; ++j)
				{
					if(pets[i].item == pets[j].item)
					{
						return pets[i].item;
					}
				}
			}
			return 0;
		}

		public PetData FindPet(int petId, int petIdex)
		{
			for(int i = 0; i < pets.Count; ++i)
			{
				if(pets[i].id == petId && pets[i].idex == petIdex)
					return pets[i];
			}
			return null;
		}

		public PetData FindPetById(int petId)
		{
			for(int i = 0; i < pets.Count; ++i)
			{
				if(pets[i].id == petId)
					return pets[i];
			}
			return null;
		}

		public PetData GetPetByPos(int pos)
		{
			return GetByIdx(pos);
		}

		public PetData GetByIdx(int idx)
		{
			if(idx >= 0 && idx < pets.Count)
			{
				return pets[idx];
			}
			return null;
		}

		public PetData GetFirstAlivePet()
		{
			for(int i = 0; i < pets.Count; ++i)
			{
				if(pets[i].Alive())
				{
					return pets[i];
				}
			}
			return null;
		}

		public PetData GetLastAlivePet()
		{
			for(int i = pets.Count-1; i >= 0; --i)
			{
				if(pets[i].Alive())
				{
					return pets[i];
				}
			}
			return null;
		}

		public List<PetData> GetAlivePets()
		{
			List<PetData> ret = new List<PetData>();
			foreach(PetData pd in pets)
			{
				if(pd.Alive())
				{
					ret.Add(pd);
				}
			}
			return ret;
		}

		/// <summary>
		/// Candidates are alive pets other than pet, compared by reference; r picks one uniformly,
		/// and null means none qualified.
		/// </summary>
		public PetData GetRandomPetExcept(PetData pet, Random r)
		{
			List<PetData> ret = new List<PetData>();
			foreach(PetData pd in pets)
			{
				if(pd.Alive() && pd != pet)
				{
					ret.Add(pd);
				}
			}
			if(ret.Count > 0)
			{
				return ret[r.Next(ret.Count)];
			}
			return null;
		}

		// 返回剩余存活的宠物中克制我方某只宠物技能最多的一只
		public PetData GetKezhi(PetData pet)
		{
			// Sorts alive pets by KezhiSkillCount against pet, highest first; List.Sort is not
			// stable, so the order among equal counts is not fixed.
			List<PetData> kezhiPets = GetAlivePets();
			kezhiPets.Sort((PetData left, PetData right)=>
			               {return right.KezhiSkillCount(pet) - left.KezhiSkillCount(pet);});
			if(kezhiPets.Count > 0)
			{
				return kezhiPets[0];
			}
			return null;
		}

		// 寻找死亡的宠物中等级最高、克制技能最多的一只，不存在则返回null
		public PetData FindDeadPetKezhi(PetData enemyPet)
		{
			// Scans dead pets, keeping the best so far: higher lv wins, and at equal lv a higher
			// KezhiSkillCount against enemyPet wins. Full ties keep the earlier pet.
			PetData kezhiPet = null;
			for(int i = 0; i < pets.Count; ++i)
			{
				if(pets[i].Alive())
					continue;
				
				if(kezhiPet == null)
				{
					kezhiPet = pets[i];
				}
				else if(kezhiPet.lv < pets[i].lv)
				{
					kezhiPet = pets[i];
				}
				else if(kezhiPet.lv == pets[i].lv && kezhiPet.KezhiSkillCount(enemyPet) < pets[i].KezhiSkillCount(enemyPet))
				{
					kezhiPet = pets[i];
				}
			}
			return kezhiPet;
		}

		/// <summary>
		/// Appends the parsed pets in array order without clearing the existing list.
		/// </summary>
		public void FromJsonData(JsonData json)
		{
			for(int i = 0, icnt=json.Count; i < icnt; ++i)
			{
				PetData pd = new PetData();
				pd.FromJsonData(json[i]);
				pets.Add(pd);
			}
		}

		public JsonData ToJsonData()
		{
			JsonData jd = new JsonData();
			jd.SetJsonType(JsonType.Array);
			foreach(PetData pd in pets)
			{
				jd.Add(pd.ToJsonData());
			}
			return jd;
		}
	}

	[SLua.CustomLuaClass]
	public class BattleFieldData
	{
		public int field;
		public int platform;
		public int w;

		public BattleFieldData(){}

		public JsonData ToJsonData()
		{
			JsonData jd = new JsonData();
			jd["f"] = field;
			jd["p"] = platform;
			jd["w"] = w;
			return jd;
		}

		public void FromJsonData(JsonData jsonData)
		{
			field = (int)jsonData["f"];
			platform = (int)jsonData["p"];
			w = (int)jsonData["w"];
		}

		/// <summary>
		/// Resource names come from BattleFieldInfo.GetRes: the background uses field, and the two
		/// platform images use platform with the suffixes _1 and _2.
		/// </summary>
		public string GetBg()
		{
			return BattleFieldInfo.GetRes(field);
		}
		public string GetPt0(){
			return BattleFieldInfo.GetRes(platform)+"_1";
		}
		public string GetPt1(){
			return BattleFieldInfo.GetRes(platform)+"_2";
		}
	}

	[SLua.CustomLuaClass]
	public class FightAction : JsonableData
	{
		public int action;
		public string param = string.Empty;
		public int target;
		public bool executed = false;
		public JsonData json = new JsonData();	// 更多属性，机器人action要发到客户端操作指令也靠它

		public FightAction()
		{}

		/// <summary>
		/// skill_id, item_id and pet read keys of json directly; only skill_id has a setter, and
		/// SetActionUseItem writes all three.
		/// </summary>
		public int skill_id
		{
			get {return (int)json["sk"]; }
			set { json["sk"] = value; }
		}

		public int item_id
		{
			get {return (int)json["item"]; }
		}

		public string pet
		{
			get {return (string)json["pet"]; }
		}

		public int GetParamInt()
		{
			return Convert.ToInt32(param);
		}

		public void FromJsonData(JsonData jsonData)
		{
			action = (int)jsonData["a"];
			param = (string)jsonData["p"];
			target = (int)jsonData["t"];
			// Replaces json with the incoming object rather than merging, so keys set earlier are
			// lost.
			json = jsonData["j"];
		}

		public JsonData ToJsonData()
		{
			return new JsonData()
			{
				["a"] = action,
				["p"] = param,
				["t"] = target,
                ["j"] = json
			};
		}

		public override string ToString()
		{
			// Joins action, serialized json and param with underscores: action 2, json {"sk":5}
			// and param "1" give 2_{"sk":5}_1.
			return action.ToString()+"_"+json.ToJson()+"_"+param;
		}

		public void SetActionUseItem(int itemId, PetData pet, int skId)
		{
			action = (int)EFightAction.useItem;
			json["item"] = itemId;
			json["pet"] = pet != null ? pet.guid : string.Empty;
			json["sk"] = skId;
		}
	}
}
