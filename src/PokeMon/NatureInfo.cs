/*
 * Holds a nature row's added and reduced effects and its like and unlike texts, and fetches rows
 * by id.
 */
using System;
using SLua;

namespace PokeMon
{
	[CustomLuaClass]
	public class NatureInfo: StaticInfo
	{
		public String effect_add;
		public String effect_dec;
		public String like;
		public String unlike;

		public NatureInfo()
		{
		}

		public static NatureInfo GetInfo(int nature)
		{
			return InfoMgr<NatureInfo>.GetInfo(nature);
		}
	}
}
