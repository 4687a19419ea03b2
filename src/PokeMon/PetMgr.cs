/*
 * Keeps a player's pets in two linked indexes: table maps each guid to its pet, and boxs maps a
 * box number to its pets, keyed by absolute position. Position / 100 is the box number. Box 0 is
 * the bag, capped at 6, and SortBag keeps its keys renumbered 0 to count-1. Other boxes hold up to
 * boxCap pets at positions from box*100 upward. Changes that touch both indexes notify owner, when
 * one is set, through OnDataNew, OnDataUpdate or OnDataRemove.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
	[SLua.CustomLuaClass]
	public class PetMgr : JsonableData
	{
		public ISqlDataOwner owner;
		protected Dictionary<string, PetData> table = new Dictionary<string, PetData>();
		public Dictionary<int, Dictionary<int, PetData>> boxs = new Dictionary<int, Dictionary<int, PetData>>();

		public static int boxCap = 21;

		public PetMgr()
		{
			// Creates boxes 0 through the box_count value inclusive, so a value of 40 gives 41
			// boxes.
			for(int i = 0; i <= ConstVal.GetVal("box_count", 40); ++i)
			{
				boxs.Add(i, new Dictionary<int, PetData>());
			}
		}

		public Dictionary<int, PetData> bag
		{
			get { return boxs[0]; }
		}

		public int TotalCount() 
		{
			return table.Count;
		}

		public List<PetData> GetAllPet()
		{
			return new List<PetData>(table.Values);
		}

		public override string ToString()
		{
			JsonData jd = ToJsonData();
			return jd.ToJson();
		}

		public JsonData ToJsonDataForFight()
		{
			JsonData jd = new JsonData();
			jd.SetJsonType(JsonType.Array);
			// Only bag pets are sent for a fight, while ToJsonData writes every pet in table.
			foreach(PetData pd in bag.Values)
			{
				jd.Add(pd.ToJsonData());
			}
			return jd;
		}

		public JsonData ToJsonData()
		{
			JsonData jd = new JsonData();
			jd.SetJsonType(JsonType.Array);
			foreach(PetData pd in table.Values)
			{
				jd.Add(pd.ToJsonData());
			}
			return jd;
		}

		public void FromJsonData(JsonData jsonData)
		{
			for(int i = 0, icnt = jsonData.Count; i < icnt; ++i)
			{
				PetData pd = new PetData();
				pd.FromJsonData(jsonData[i]);
				table[pd.guid] = pd;
				// Derives the box from the position: pos 314 goes into box 3 and pos 4 into the
				// bag. A position already used in that box makes Dictionary.Add throw.
				int box = pd.pos / 100;
				boxs[box].Add(pd.pos, pd);
			}
		}

		public void FromJsonString(string jsonStr)
		{
			JsonData jd = JsonMapper.ToObject(jsonStr);
			FromJsonData(jd);
		}

		public int GetMaxPetLevelInBag()
		{
			int lv = 0;
			foreach(PetData pd in bag.Values)
			{
				if(pd.lv > lv)
				{
					lv = pd.lv;
				}
			}
			return lv;
		}

		public bool AddToBag(PetData data)
		{
			if(table.ContainsKey(data.guid))
			{
				return false;
			}
			// Rejects a guid already present and a full bag; the pet takes the lowest free bag
			// slot, from 0 to 5.
			if(bag.Count >= 6)
			{
				return false;
			}
			table[data.guid] = data;
			data.pos = GetEmptyPosInBox(0);
			if(owner != null)
				data.uid = owner.GetUID();
			bag.Add(data.pos, data);
			if(null != owner) owner.OnDataNew(data);
			return true;
		}

		public bool AddPet(PetData pet)
		{
			// Dictionary.Add throws on a duplicate guid before any box is touched; there is no
			// capacity check here.
			table.Add(pet.guid, pet);
			boxs[pet.box].Add(pet.pos, pet);
    		if(null != owner)
			{
				pet.uid = owner.GetUID();
				owner.OnDataNew(pet);
			}
			return true;
		}

		public int PetCountInBox(int boxId)
		{
			if(boxs.ContainsKey(boxId))
			{
				return boxs[boxId].Count;
			}
			return 0;
		}

		public bool BoxIsFull(int boxId)
		{
			return PetCountInBox(boxId) >= (boxId == 0 ? 6 : boxCap);
		}

		public int GetEmptyPosInBox(int boxId)
		{
			// Scans from box*100 up to the box capacity for the first unused key: box 2 with
			// boxCap 21 checks 200 to 220. A result of -1 means the box is full.
			int idx = boxId*100;
			while(idx < boxId*100 + (boxId==0 ? 6 : boxCap))
			{
				if(!boxs[boxId].ContainsKey(idx))
				{
					return idx;
				}
				++idx;
			}
			return -1;
		}

		public int GetSpaceInBox(int boxId)
		{
			if(boxId == 0)
			{
				return 6-boxs[0].Count;
			}
			return boxCap-boxs[boxId].Count;
		}

		public int GetSpacePos()
		{
			// Skips box 0, so the result is never a bag slot; -1 when every box is full.
			for(int i = 1; i <= ConstVal.GetVal("box_count", 40); i++)
			{
				int pos = GetEmptyPosInBox(i);
				if(pos >= 0)
					return pos;
			}
			return -1;
		}

		public PetData GetFirstAlivePet()
		{
			// Indexes bag by count order, relying on SortBag to keep the bag keys 0 to count-1.
			for(int i = 0; i < bag.Count; ++i)
			{
				if(bag[i].Alive())
				{
					return bag[i];
				}
			}
			return null;
		}

		public PetData GetLastAlivePet()
		{
			for(int i = bag.Count-1; i >= 0; --i)
			{
				if(bag[i].Alive())
				{
					return bag[i];
				}
			}
			return null;
		}

		public PetData GetInBagByIdx(int idxInBag)
		{
			if(idxInBag >= 0 && idxInBag < bag.Count)
				return bag[idxInBag];
			return null;
		}

		public PetData GetPetByPos(int pos)
		{
			int box = pos/100;
			if(boxs.ContainsKey(box))
			{
				if(boxs[box].ContainsKey(pos))
					return boxs[box][pos];
			}
			return null;
		}

		public void SwapPos(PetData d1, PetData d2)
		{
			int boxIdx1 = d1.pos / 100;
			int boxIdx2 = d2.pos / 100;
			// Removes both old keys before re-adding either, so a swap inside one box does not
			// collide: pets at 102 and 105 end up at 105 and 102.
			boxs[boxIdx1].Remove(d1.pos);
			boxs[boxIdx2].Remove(d2.pos);
			int pos = d1.pos;
			d1.pos = d2.pos;
			d2.pos = pos;
			boxs[boxIdx1].Add(d2.pos, d2);
			boxs[boxIdx2].Add(d1.pos, d1);
			if(null != owner) owner.OnDataUpdate(d1);
			if(null != owner) owner.OnDataUpdate(d2);
		}

		public void SetPos(PetData d, int newPos) 
		{
			try {
				int boxIdx1 = d.pos / 100;
				int boxIdx2 = newPos / 100;
				if(boxIdx1 == 0 && boxIdx2 != 0 && bag.Count==1)
				{
					// 宠物服务器说bag里有一只宠物不能为空，客户端控制玩家，避免玩家没精灵
					return;
				}

				// Moving onto an occupied slot is ignored; SwapPos exchanges two pets instead.
				if(newPos != d.pos && boxs[boxIdx2].ContainsKey(newPos))
				{
					return;
				}

				boxs[boxIdx1].Remove(d.pos);
				d.pos = newPos;
				boxs[boxIdx2].Add(d.pos, d);
				// Leaving or entering the bag renumbers it so bag keys stay contiguous from 0.
				if(boxIdx1 == 0 || boxIdx2 == 0)
				{
					SortBag();
				}
				if(null != owner) owner.OnDataUpdate(d);
			}
			catch(Exception e)
			{
				Console.WriteLine("PetMgr::SetPos {0},{1},{2}\n{3}",  d.guid, d.pos, newPos, e.Message);
			}
		}

		public bool SortBag()
		{
			bool changed = false;
			List<PetData> sortList = new List<PetData>();
			sortList.AddRange(bag.Values);
			// Orders pets by current pos and reassigns keys from 0: bag keys 0, 2, 5 become 0, 1,
			// 2. owner hears only about pets whose pos changed.
			sortList.Sort((PetData left, PetData right)=>{return left.pos-right.pos;});
			bag.Clear();
			for(int i = 0; i < sortList.Count; ++i)
			{
				PetData pd = sortList[i];
				bag.Add(i, pd);
				if(pd.pos != i)
				{
					pd.pos = i;
					if(null != owner) owner.OnDataUpdate(pd);
					changed = true;
				}
			}
			return changed;
		}

		public void FixPetsPosInAllBox()
		{
			// 检查所有宠物坐标，如果在盒子外面，则移动到第一个空位
			foreach(PetData pd in table.Values)
			{
				if(pd.idxInBox < 0 || pd.idxInBox >= boxCap)
				{
					SetPos(pd, GetSpacePos());
				}
			}
		}

		public PetData RemoveByGuid(string guid)
		{
			PetData pd = Find(guid);
			if(pd != null)
			{
				pd.uid = 0;
				boxs[pd.box].Remove(pd.pos);
				table.Remove(pd.guid);
				if(null != owner) owner.OnDataRemove(pd);
				// Removing a bag pet resorts the bag, so later pets move down one slot.
				if(pd.box == 0)
				{
					SortBag();
				}
			}
			return pd;
		}

		public void UpdateItem(PetData d)
		{
			PetData pd = Find(d.guid);
			if(null != pd)
			{
				// A known guid is updated in place with CloneFrom, keeping the existing object; an
				// unknown one is inserted the same way AddPet does.
				pd.CloneFrom(d);
				if(null != owner) owner.OnDataUpdate(pd);
			}
			else
			{
				// 不存在的新道具，直接存入管理器
				table.Add(d.guid, d);
				boxs[d.box].Add(d.pos, d);
				if(null != owner)
				{
					d.uid = owner.GetUID();
					owner.OnDataNew(d);
				}
			}
		}

		public PetData Find(string guid)
		{
			if(table.ContainsKey(guid))
				return table[guid];
			return null;
		}

		public PetData FindInBagById(int id)
		{
			foreach(PetData pd in bag.Values)
			{
				if(pd.ID == id)
					return pd;
			}
			return null;
		}

		public delegate bool FindFunc(PetData t);
		public PetData Find(FindFunc func)
		{
			foreach(PetData pd in table.Values)
			{
				if(func(pd))
				{
					return pd;
				}
			}
			return null;
		}

		public delegate void TraversalFunc(PetData t);
		public void Traversal(TraversalFunc func)
		{
			foreach(PetData it in table.Values)
			{
				func(it);
			}
		}

		public int DeadPetInBag()
		{
			return bag.Count - AlivePetInBag();
		}

		public int AlivePetInBag()
		{
			int cnt = 0;
			foreach(PetData pd in bag.Values)
			{
				if(pd.Alive())
				{
					++cnt;
				}
			}
			return cnt;
		}

		public void SwapPet(PetData p1, PetData p2)
		{
			SwapPos(p1, p2);
		}

		public void RemovePet(PetData pd)
		{
			pd.uid = 0;
			RemoveByGuid(pd.guid);
		}

		public PetData GetPetAtBox(int boxId, int posIdx)
		{
			if(!boxs.ContainsKey(boxId))
				return null;

			int pos = boxId*100 + posIdx;
			if(boxs[boxId].ContainsKey(pos))
				return boxs[boxId][pos];
			return null;
		}

		public PetData FindPet(int petId, int petIdEx, int level)
		{
			return Find(delegate(PetData p)
		                  {
							  if(p.id == petId && p.idex == petIdEx)
							  {
								// A level of 0 matches any level; the first match in table's
								// enumeration order is returned.
								if(level == 0 || level == p.lv)
									return true;
							  }
						      return false;
		                  });
		}

		public bool PetInBagHasSkill(int skillId)
		{
			foreach(PetData pd in bag.Values)
			{
				if(pd.GetSkillIdx(skillId) >= 0)
				{
					return true;
				}
			}
			return false;
		}
    }
}
