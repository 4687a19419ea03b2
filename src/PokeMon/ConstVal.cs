/*
 * Keeps integer constants parsed from text, returning a default for absent keys, and maps item ids
 * 55002 to 55012 onto skill numbers and back by array position.
 */
using SLua;

namespace PokeMon
{
	[CustomLuaClass]
	public class ConstVal
	{
		private static MappingTable<string, int> valMap=new MappingTable<string,int>();

		public ConstVal()
		{
		}

		public static int GetVal(string key, int defaultVal)
		{
			if (valMap.table.ContainsKey(key))
			{
				return valMap.table[key];
			}
			return defaultVal;
		}

		public static bool Parse(string content)
		{
			return valMap.Parse(content);
		}
		// 技能物品对应Item
		static int[] itemId2skillIdOnMap = new int[] { 15, 19, 57, 70, 148, 249, 127, 250, 431, 291, 432 };
		// 物品转技能序号
		static public int ItemId2SkillId(int itemId){
			if (itemId>=55002 && itemId<=55012){
				// The offset from 55002 is the array index, so item 55004 gives index 2 and skill
				// 57.
				return itemId2skillIdOnMap[itemId-55002];
			}
			return 0;
		}
		// 技能序号转物品
		static public int SkillId2ItemId(int skId)
		{
			for (int i=0; i < itemId2skillIdOnMap.Length; i++)
			{
				if (itemId2skillIdOnMap[i]==skId)
				{
					// The first matching position wins, and the item id is 55002 plus that index.
					return 55002+i;
				}
			}
			return 0;
		}
	}
}
