/*
 * Loads the static game tables: LoadTables fetches each table's text through the contentLoader
 * delegate and hands it to the matching ConstVal, InfoMgr or RuleTable parser, while
 * StaticTableFileLoader and LoadMapDataFromFile read files below gameDataPath. Some steps rely on
 * earlier ones, such as walking RegionInfo and MapInfo rows once those tables are parsed. Map data
 * and wild pet tables are loaded only when forServer is true, and LoadActivity reloads the
 * activity table separately.
 */
using System;
using System.IO;
using SLua;

namespace PokeMon
{
	public class StaticTableLoader
	{
		/// <summary>
		/// Joined straight onto the sub folder names, so it needs a trailing separator: data/ gives
		/// data/static_table/buff.json.
		/// </summary>
		public static string gameDataPath;

		/// <summary>
		/// Every table's text in LoadTables and LoadActivity is fetched through this delegate, so
		/// it must be set before either runs.
		/// </summary>
		public static StaticTableContentLoader contentLoader;

		public static MapDataLoader mapDataLoader;

		public static string StaticTableFileLoader(string tableName)
		{
			String file = gameDataPath + "static_table/" + tableName;
			// Unlike LoadMapDataFromFile, a missing or unreadable table file throws to the caller.
			String content = File.ReadAllText(file);
			Console.WriteLine("Load {0}", tableName);
			return content;
		}

		/// <summary>
		/// Ends with true after the last table; the result of ConstVal.Parse is not checked, so a
		/// failed load can only surface as an exception from one of the calls.
		/// </summary>
		public static bool LoadTables(bool forServer)
		{
			ConstVal.Parse(contentLoader("constval.json"));

			InfoMgr<StrInfo>.Parse(contentLoader("wz_ui.json"), false);
			InfoMgr<StrInLua>.Parse(contentLoader("wz_script.json"), true);
			InfoMgr<RegionInfo>.Parse(contentLoader("diqu.json"), true);
			InfoMgr<BuffInfo>.Parse(contentLoader("buff.json"), true);
			InfoMgr<MedalInfo>.Parse(contentLoader("jiangpai.json"), true);
			InfoMgr<BadgeInfo>.Parse(contentLoader("daoguanhuizhang.json"), true);
			InfoMgr<FameInfo>.Parse(contentLoader("shengwang.json"), true);
			InfoMgr<AttrInfo>.Parse(contentLoader("shuxingxiangke.json"), true);
			// Logs two sample rates read from the attribute table parsed just above.
			Console.WriteLine("{0} v {1} = {2}", "虫", "妖精", AttrInfo.GetRate("虫", "妖精"));
			Console.WriteLine("{0} v {1} = {2}", "飞行", "草", AttrInfo.GetRate("飞行", "草"));
			
			InfoMgr<SpecAttrInfo>.Parse(contentLoader("texing.json"), true);
			InfoMgr<ItemInfo>.Parse(contentLoader("daoju.json"), true);
			InfoMgr<PersonalityInfo>.Parse(contentLoader("gexing.json"), true);
			InfoMgr<SkillInfo>.Parse(contentLoader("jineng.json"), true);
			InfoMgr<PetInfo>.Parse(contentLoader("jingling.json"), true);
			InfoMgr<EvolutionInfo>.Parse(contentLoader("jinglingjinhua.json"), false);
			// Runs once RegionInfo rows exist and calls SortHandbook on every parsed region.
			InfoMgr<RegionInfo>.Traversal(delegate (RegionInfo regInfo)
			{
				regInfo.SortHandbook();
			});
			// Each skill rule table is parsed into its own RuleTable keyed by two ints.
			RuleTable<int, int, SkillTeachRule>.Parse(contentLoader("jinengguanxijiaoxue.json"));
			RuleTable<int, int, SkillBaseGetRule>.Parse(contentLoader("jinengguanxijichu.json"));
			RuleTable<int, int, SkillBookRule>.Parse(contentLoader("jinengguanxijiqi.json"));
			RuleTable<int, int, SkillEggRule>.Parse(contentLoader("jinengguanxiyichuan.json"));
			RuleTable<int, int, SkillLevelLearnRule>.Parse(contentLoader("jinengguanxishengji.json"));
			RuleTable<int, int, SkillEvoRule>.Parse(contentLoader("jinengguanxijinghua.json"));

			InfoMgr<ExpInfo>.Parse(contentLoader("jingyan.json"), false);
			// Logs the exp needed at level 99 from the table parsed just above.
			Console.WriteLine("Level:{0},{1}", 99, ExpInfo.GetLevelUpExp(99, 0));
		
			InfoMgr<BodyTypeInfo>.Parse(contentLoader("tixing.json"), true);
			InfoMgr<RoleBuffInfo>.Parse(contentLoader("rolebuff.json"), false);
			InfoMgr<MapInfo>.Parse(contentLoader("ditu.json"), true);
			// Map data files are read only for the server, through LoadMapDataFromFile, after the
			// map rows are parsed so every MapInfo can load its own file.
			if (forServer)
			{
				InfoMgr<MapInfo>.Traversal(delegate (MapInfo mInfo)
				{
					mInfo.LoadMapData(LoadMapDataFromFile, forServer);
				});
			}

			InfoMgr<MapPickInfo>.Parse(contentLoader("yewai.json"), false);
			InfoMgr<NpcBaseInfo>.Parse(contentLoader("npc.json"), true);
			InfoMgr<NpcPetInfo>.Parse(contentLoader("npcjingling.json"), false);
			InfoMgr<NpcFightInfo>.Parse(contentLoader("npcshuzhi.json"), false);
			InfoMgr<NpcWords>.Parse(contentLoader("npcduihua.json"), false);
			InfoMgr<ShopItemInfo>.Parse(contentLoader("npcshangren.json"), false);
			InfoMgr<NpcResInfo>.Parse(contentLoader("npcwaiguan.json"), false);

			InfoMgr<NatureInfo>.Parse(contentLoader("xingge.json"), true);
			InfoMgr<EggGroupInfo>.Parse(contentLoader("shengdanfenzu.json"), true);
			if (forServer)
			{//客户端复杂，容易结算出错。
				InfoMgr<WildPetInfo>.Parse(contentLoader("yeshengjingling.json"), false);
			}
			InfoMgr<BattleFieldInfo>.Parse(contentLoader("zhandoubeijing.json"), false);
			InfoMgr<QuestInfo>.Parse(contentLoader("renwu.json"), false);
			InfoMgr<SndInfo>.Parse(contentLoader("yinxiao.json"), false);
			InfoMgr<PlantInfo>.Parse(contentLoader("shuguo.json"), false);
			InfoMgr<TitleInfo>.Parse(contentLoader("chenghao.json"), false);

			//车间
			InfoMgr<ClothInfo>.Parse(contentLoader("zhujuexiangsu.json"), false);
			InfoMgr<LihuiInfo>.Parse(contentLoader("zhujuelihui.json"), false);
			InfoMgr<NameTagInfo>.Parse(contentLoader("zhujuemingpai.json"), false);
			InfoMgr<BubbleInfo>.Parse(contentLoader("zhujueqipaokuang.json"), false);
			InfoMgr<IapInfo>.Parse(contentLoader("iap.json"), false);
			InfoMgr<ColorInfo>.Parse(contentLoader("yansebiao.json"), false);

			InfoMgr<ArenaInfo>.Parse(contentLoader("pvpduanwei.json"), false);
			InfoMgr<PvpExpInfo>.Parse(contentLoader("pvpexp.json"), false);
			InfoMgr<PvpBoxInfo>.Parse(contentLoader("pvpbaoxiang.json"), false);
			InfoMgr<BoxIdxQuest>.Parse(contentLoader("pvprenwubaoxiangshunxu.json"), false);
			InfoMgr<BoxIdxWin>.Parse(contentLoader("pvpbaoxiangshunxu.json"), false);
			InfoMgr<CookieFeedInfo>.Parse(contentLoader("bingganweishi.json"), false);
			InfoMgr<CookieInfo>.Parse(contentLoader("binggan.json"), false);
			InfoMgr<PvpQuestInfo>.Parse(contentLoader("pvprenwu.json"), false);
			InfoMgr<PvpShopItemInfo>.Parse(contentLoader("pvpshangdian.json"), false);

			return true;
		}

		/// <summary>
		/// Keeps the raw text on PvpActivityInfo.InfoFileContent as well as parsing it, then logs
		/// the number of rows and the load time.
		/// </summary>
		public static void LoadActivity()
		{
			PvpActivityInfo.InfoFileContent = contentLoader("pvphuodong.json");
			InfoMgr<PvpActivityInfo>.Parse(PvpActivityInfo.InfoFileContent, false);
			Console.WriteLine("LoadActivity {0} @{1}", InfoMgr<PvpActivityInfo>.table.Count, DateTime.Now);
		}
		/// <summary>
		/// Returns null both for a missing file and for a failed read, logging only the failure, so
		/// callers cannot tell the two apart.
		/// </summary>
		public static string LoadMapDataFromFile(string mapFile){
			String file =gameDataPath + "mapdata/" + mapFile;
			try
			{
				if (File.Exists(file))
				{
					return File.ReadAllText(file);
				}
				return null;
			}
			catch (Exception exp)
			{
				Console.WriteLine("LoadMapBytesFromFile({0}) {1}", mapFile, exp.Message);
			}
			return null;
		}
			
	}
}
