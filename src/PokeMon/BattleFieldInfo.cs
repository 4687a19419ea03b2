/*
 * Holds a battle field row and returns its res text by id, or an empty string for ids of zero or
 * below.
 */
using SLua;

namespace PokeMon
{
	[CustomLuaClass]
	public class BattleFieldInfo: StaticInfo
	{
		public int field_type;
		public string res;
		public string dx;

		public BattleFieldInfo()
		{
		}

		public static string GetRes(int id)
		{
			if (id > 0)
			{
				return InfoMgr<BattleFieldInfo>.GetInfo(id).res;
			}
			return string.Empty;
		}
	}
}
