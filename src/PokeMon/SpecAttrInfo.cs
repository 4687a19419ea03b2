/*
 * Holds a special attribute row's effect, map effect, condition and poge value, fetched by id.
 */
using System;
using SLua;

namespace PokeMon
{
	[CustomLuaClass]
	public class SpecAttrInfo: StaticInfo
	{
		public String effect;
		public String map_effect;
		public String cond;
		public int poge;

		public SpecAttrInfo()
		{
		}

		public static SpecAttrInfo GetInfo(int specAttr)
		{
			return InfoMgr<SpecAttrInfo>.GetInfo(specAttr);
		}
	}
}
