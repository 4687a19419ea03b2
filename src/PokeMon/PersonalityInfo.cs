/*
 * A static info row with no fields of its own, fetched by id.
 */
using SLua;

namespace PokeMon
{
	public class PersonalityInfo: StaticInfo
	{
		public PersonalityInfo()
		{
		}

		public static PersonalityInfo GetInfo(int id)
		{
			return InfoMgr<PersonalityInfo>.GetInfo(id);
		}
	}
}
