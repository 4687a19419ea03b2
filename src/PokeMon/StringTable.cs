/*
 * Keeps a static key-to-string table parsed from text and returns the string for a key, or a
 * not-found marker prefixed to the key when absent.
 */
using System;

using SLua;

namespace PokeMon
{
	[CustomLuaClass]
	public class StringTable
	{
		static MappingTable<string, string> tab=new MappingTable<string, string>();

		public StringTable()
		{
		}

		public static string GetStr(string key)
		{
			String str = tab.GetValue(key);
			
			if (str == null)
			{
				return "不存在" + key;
			}

			return str;
		}

		public static bool Parse(string content)
		{
			return tab.Parse(content);
		}

	}
}
