/*
 * Loading dialog that parses the static data tables in a fixed order inside one coroutine, raising
 * the progress bar by 0.02 and yielding a frame after most stages so the bar and the percentage
 * label redraw. The asset bundle manifest, name tags and bubbles, and the Lua server come first.
 * The tables follow, and post-passes such as region handbook sorting and the map intro lookup run
 * only after their tables are parsed. At the end it binds the Lua script, destroys itself and
 * opens DlgEnterGame.
 */
using UnityEngine;
using System.Collections;
using PokeMon;
using ICSharpCode.SharpZipLib.Zip;

public class DlgLoadStaticData : MonoBehaviour {
	public UIProgressBar bar;
	public UILabel labProg;
	public UILabel labTitle;

	void Start()
	{
		bar.value = 0;
		StartCoroutine( LoadStaticData() );
	}

	string LoadStaticTableContent( string tableName )
	{
		// Logs the table name with the current progress as a whole percent, so 0.34 becomes 34,
		// then returns ResMgr's content for that name.
		Debug.Log( "LoadStaticTableContent " + tableName + ", " + System.Convert.ToInt32( bar.value * 100 ) );
		return ResMgr.LoadStaticTableContent( tableName );
	}

	IEnumerator LoadStaticData()
	{
		// Forty-six increments of 0.02 reach 0.92, and the final assignment to 1 fills the rest.
		float step = 0.02f;

		bar.value += step;
		yield return null;

		// The manifest, name tag and bubble loads are each awaited before any table parsing
		// begins.
		yield return StartCoroutine( ResMgr.cs.LoadABManifest() );
		bar.value += step;
		yield return null;
        yield return StartCoroutine( ResMgr.cs.LoadNameTagAndBubble() );
        bar.value += step;
        yield return null;

        ResMgr.cs.InitLuaSvr();
        bar.value += step;
        yield return null;
            
		// These three parses run in the same frame and advance the bar by a single step together.
		ConstVal.Parse( LoadStaticTableContent("constval.json") );
		StringTable.Parse( LoadStaticTableContent("stringtable.json") );
		InfoMgr<IapInfo>.Parse( LoadStaticTableContent("iap.json") );
        bar.value += step;
        yield return null;

        InfoMgr<StrInfo>.Parse( LoadStaticTableContent("wz_ui.json") );
        InfoMgr<StrInLua>.Parse( LoadStaticTableContent( "wz_script.json" ) );
        bar.value += step;
        yield return null;
        InfoMgr<ArenaInfo>.Parse(LoadStaticTableContent("pvpduanwei.json"));
        Debug.Log("Arena " + InfoMgr<ArenaInfo>.table.Count);
        {
            string attrRuleContent = LoadStaticTableContent("shuxingxiangke.json");
            InfoMgr<AttrInfo>.Parse(attrRuleContent, true);
            Debug.Log("飞行->草 = " + AttrInfo.GetRate("飞行", "草"));
            bar.value += step;
            yield return null;

            InfoMgr<SpecAttrInfo>.Parse( LoadStaticTableContent( "texing.json" ), true );
            bar.value += step;
            yield return null;

            InfoMgr<RegionInfo>.Parse( LoadStaticTableContent( "diqu.json" ), true );
            bar.value += step;
            yield return null;

            InfoMgr<MedalInfo>.Parse( LoadStaticTableContent( "jiangpai.json" ) );
            bar.value += step;
            yield return null;

            InfoMgr<BuffInfo>.Parse( LoadStaticTableContent( "buff.json" ) );
            bar.value += step;
            yield return null;

            InfoMgr<BadgeInfo>.Parse( LoadStaticTableContent( "daoguanhuizhang.json" ) );
            bar.value += step;
            yield return null;

            InfoMgr<FameInfo>.Parse( LoadStaticTableContent( "shengwang.json" ) );
            bar.value += step;
            yield return null;

            InfoMgr<ItemInfo>.Parse( LoadStaticTableContent( "daoju.json" ) );
            bar.value += step;
            yield return null;

            InfoMgr<PersonalityInfo>.Parse( LoadStaticTableContent( "gexing.json" ), true );
            bar.value += step;
            yield return null;

            Debug.Log( "SkillInfo" );
            InfoMgr<SkillInfo>.Parse( LoadStaticTableContent( "jineng.json" ), true );
            bar.value += step;
            yield return null;

            Debug.Log( "PetInfo" );
            InfoMgr<PetInfo>.Parse( LoadStaticTableContent( "jingling.json" ) );
            bar.value += step;
            yield return null;

            // Handbook sorting runs only after the region and pet tables above have been parsed.
            InfoMgr<RegionInfo>.Traversal( ( RegionInfo regInfo ) => {
                regInfo.SortHandbook();
            } );
            bar.value += step;
            yield return null;

            RuleTable<int, int, SkillTeachRule>.Parse( LoadStaticTableContent( "jinengguanxijiaoxue.json" ) );
            bar.value += step;
            yield return null;

            RuleTable<int, int, SkillBaseGetRule>.Parse( LoadStaticTableContent( "jinengguanxijichu.json" ) );
            bar.value += step;
            yield return null;

            RuleTable<int, int, SkillBookRule>.Parse( LoadStaticTableContent( "jinengguanxijiqi.json" ) );
            bar.value += step;
            yield return null;

            RuleTable<int, int, SkillEggRule>.Parse( LoadStaticTableContent( "jinengguanxiyichuan.json" ) );
            bar.value += step;
            yield return null;

            RuleTable<int, int, SkillLevelLearnRule>.Parse( LoadStaticTableContent( "jinengguanxishengji.json" ) );
            bar.value += step;
            yield return null;

            InfoMgr<ExpInfo>.Parse( LoadStaticTableContent( "jingyan.json" ) );
            bar.value += step;
            yield return null;

            InfoMgr<RoleBuffInfo>.Parse( LoadStaticTableContent( "rolebuff.json" ) );
            InfoMgr<QuestInfo>.Parse( LoadStaticTableContent( "renwu.json" ) );

            InfoMgr<BodyTypeInfo>.Parse( LoadStaticTableContent( "tixing.json" ), true );
            bar.value += step;
            yield return null;

            InfoMgr<MapInfo>.Parse( LoadStaticTableContent( "ditu.json" ), true );
            // Builds a lookup from world-map name to intro using entries where both are non-empty;
            // when a name repeats, the intro of the last entry visited wins.
            InfoMgr<MapInfo>.Traversal( (MapInfo info) => {
                if( !string.IsNullOrEmpty( info.wname ) && !string.IsNullOrEmpty( info.intro ) ) {
                    MapInfo.dictWorldMapIntro[ info.wname ] = info.intro;
                }
            } );

            bar.value += step;
            yield return null;

            InfoMgr<NpcBaseInfo>.Parse( LoadStaticTableContent( "npc.json" ) );
            NpcBaseInfo npcBaseInfo = NpcBaseInfo.GetInfo( 1020101 );
            Debug.Log( "npc " + npcBaseInfo.id + "," + npcBaseInfo.GetName() );
        }

		bar.value += step;
		yield return null;
        InfoMgr<NpcResInfo>.Parse(LoadStaticTableContent("npcwaiguan.json"));
        InfoMgr<NpcPetInfo>.Parse(LoadStaticTableContent("npcjingling.json"));
        InfoMgr<NpcFightInfo>.Parse(LoadStaticTableContent("npcshuzhi.json"));
        bar.value += step;
        yield return null;

		InfoMgr<PlantInfo>.Parse( LoadStaticTableContent("shuguo.json") );
		bar.value += step;
		yield return null;

        InfoMgr<NatureInfo>.Parse(LoadStaticTableContent("xingge.json"));
        bar.value += step;
        yield return null;

        InfoMgr<EggGroupInfo>.Parse(LoadStaticTableContent("shengdanfenzu.json"));
        bar.value += step;
        yield return null;

        InfoMgr<MapPickInfo>.Parse(LoadStaticTableContent("yewai.json"));
        bar.value += step;
        yield return null;

        InfoMgr<SndInfo>.Parse(LoadStaticTableContent("yinxiao.json"));
        bar.value += step;
        yield return null;

        InfoMgr<BattleFieldInfo>.Parse(LoadStaticTableContent("zhandoubeijing.json"));
        bar.value += step;
        yield return null;

		InfoMgr<NameTagInfo>.Parse( LoadStaticTableContent("zhujuemingpai.json") );
        InfoMgr<TitleInfo>.Parse( LoadStaticTableContent("chenghao.json") );
		InfoMgr<BubbleInfo>.Parse( LoadStaticTableContent("zhujueqipaokuang.json") );
		bar.value += step;
		yield return null;

		InfoMgr<ClothInfo>.Parse( LoadStaticTableContent("zhujuexiangsu.json") );
		bar.value += step;
		yield return null;

		InfoMgr<LihuiInfo>.Parse( LoadStaticTableContent("zhujuelihui.json") );
		Debug.Log( "lihui " + InfoMgr<LihuiInfo>.table.Count );
		bar.value += step;
		yield return null;

        InfoMgr<ColorInfo>.Parse(LoadStaticTableContent("yansebiao.json"));
        bar.value += step;
        yield return null;

        InfoMgr<PvpExpInfo>.Parse(LoadStaticTableContent("pvpexp.json"));
        bar.value += step;
        yield return null;

        InfoMgr<PvpBoxInfo>.Parse(LoadStaticTableContent("pvpbaoxiang.json"));
        bar.value += step;
        yield return null;

        InfoMgr<CookieFeedInfo>.Parse(LoadStaticTableContent("bingganweishi.json"));
        bar.value += step;
        yield return null;

        InfoMgr<CookieInfo>.Parse(LoadStaticTableContent("binggan.json"));
        Debug.Log("TieZhi " + InfoMgr<CookieInfo>.table.Count);
        bar.value += step;
        yield return null;

		bar.value += step;
		yield return null;

        InfoMgr<PvpQuestInfo>.Parse(LoadStaticTableContent("pvprenwu.json"));
        Debug.Log("PvpQuestInfo " + InfoMgr<PvpQuestInfo>.table.Count);
        bar.value += step;
        yield return null;
         
        // Each region's wild pet list is sorted once all the tables above are in.
        foreach (var x in PokeMon.WildPetInfo.regionWildPetList.Values) {
            x.Sort();
        }
        bar.value += step;
        yield return null;

		bar.value += step;
		yield return null;

		bar.value = 1;
		yield return null;

		// Extra frames pass with the bar full before the Lua script is bound.
		yield return null;

        yield return null;
        yield return null;
				
		Debug.Log( "StaticData Loaded." );
		yield return null;

        // BindLuaScript runs after every table is parsed; Destroy is deferred to the end of the
        // frame, so DlgEnterGame.Show still runs.
        WorldHost.cs.BindLuaScript();
        yield return null;
                
        Destroy( this.gameObject );
        DlgEnterGame.Show();
	}

	void Update()
	{
		// Shows progress as a percentage with two decimals, so 0.92 gives 92.00 %.
		labProg.text = ( bar.value * 100f).ToString("0.00") + " %";
		
	}

	public static void Show()
	{
		DlgUtil.ShowDlg( "Dlg/DlgLoadStaticData", true );
	}

}
