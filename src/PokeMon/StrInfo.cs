/*
 * Looks up localized UI strings by the hash of their key text, returning the key itself when no
 * row matches, and adds formatting, name-table and string helpers for callers. Init lowercases
 * each row's key and GetVal lowercases the requested key before hashing, so lookups ignore case.
 */
using System;
using SLua;

namespace PokeMon
{
	public class StrInfo: StaticInfo
	{
		public string k;
		/// <summary>
		/// Index into each row's name array used by the one-argument GetVal.
		/// </summary>
		public static int language = 0;
		public StrInfo()
		{
		}

		public override int GetKey()
		{
			return this.k.GetHashCode();
		}

		public override void Init()
		{
			base.Init();
			// Lowercases the key and turns the two-character text \n into a real newline.
			k = k.ToLower().Replace("\\n","\n");
		}

		public static String GetVal(string key, int languageIdx){
			StrInfo si=InfoMgr<StrInfo>.GetInfo(key.ToLower().GetHashCode());
			if (si!=null){
				// languageIdx must be within the row's name array.
				return si.name[languageIdx];
			}
			return key;
		}

		public static String GetFormatVal(string key)
		{
			// The newline replacement applies to the looked-up value, or to the key itself when no
			// row matches.
			return GetVal(key).Replace("\\n", "\n");
		}

		public static String GetVal(string key)
		{
			return GetVal(key, StrInfo.language);
		}

		public static String Format(string fmt, object obj)
		{
			return String.Format(fmt, obj);
		}
		public static string Format(String fmt, object obj0, object obj1){
			return String.Format(fmt, obj0, obj1);
		}
		public static string Format(String fmt, object obj0, object obj1, object obj2){
			return String.Format(fmt, obj0, obj1, obj2);
		}
		public static string Format(String fmt, object obj0, object obj1, object obj2, object obj3){
			return String.Format(fmt, obj0, obj1, obj2, obj3);
		}
		public static string Format(String fmt, object obj0, object obj1, object obj2, object obj3, object obj4){
			return String.Format(fmt, obj0, obj1, obj2, obj3, obj4);
		}
		public static string Format(String fmt, object obj0, object obj1, object obj2, object obj3, object obj4, object obj5){
			return String.Format(fmt, obj0, obj1, obj2, obj3, obj4, obj5);
		}


		static string[] dirNames = { "上", "右", "下", "左" };
		public static String GetDirName(int dir){
			// dir 0 to 3 picks the four entries in order; any other value throws.
			return GetVal(dirNames[dir]);
		}
		public static String GetDirName(EDir dir){
			return GetDirName((int)dir);
		}

		static string[] statNames = { "攻击","防御","特攻","特防","速度","命中","闪避", };
		public static String GetStatName(int stat){
			// stat 0 to 6 selects one of the seven names, and the result is looked up through
			// GetVal.
			return GetVal(statNames[stat]);
		}

		private static String[] sixNames = { "HP", "攻击", "防御", "特攻", "特防", "速度" };
		public static String GetSixName(int idx)
		{
			// Index 0 is HP and 1 to 5 the five other stats.
			return GetVal(sixNames[idx]);
		}
		//搜索字符串
		public static int IdxOf(string A, string B)
		{
			return A.IndexOf(B);
		}

		//获取子字符串
		public static String Substring(string A, int startIdx, int len)
		{
			return A.Substring(startIdx, len);
		}

        public static string GetNumberString(int number)
        {
            string 金额 = number.ToString("N");
            // With two decimal digits in the current culture, dropping the last three characters
            // removes the separator and decimals: 1234567 gives 1,234,567.00 and then 1,234,567.
            return 金额.Substring(0, 金额.Length - 3);
        }

        public static int Compare(string str1, string str2)
        {
            return String.Compare(str1, str2);
        }

        public static int CompareNoCase(string str1, string str2)
        {
            // Both texts are lowercased before the culture-aware comparison, so ABC and abc
            // compare as 0.
            return String.Compare(str1.ToLower(), str2.ToLower());
        }
	}


	public class StrInLua: StaticInfo
	{
		public StrInLua()
		{
		}
	}
}
