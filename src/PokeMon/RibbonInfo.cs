/*
 * A static info row type that adds no fields or lookups.
 */
using SLua;

namespace PokeMon
{
	public class RibbonInfo: StaticInfo
	{
		public RibbonInfo()
		{
		}
	}
}
