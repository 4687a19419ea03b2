/*
 * Holds a body type row's icon and fetches it by the row's name.
 */
using System;
using SLua;

namespace PokeMon
{
	[CustomLuaClass]
	public class BodyTypeInfo: StaticInfo
	{
		public String icon;

		public BodyTypeInfo()
		{
		}

		public static string GetIcon(string name)
		{
			return InfoMgr<BodyTypeInfo>.GetInfo(name).icon;
		}
	}
}
