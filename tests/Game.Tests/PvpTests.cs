using System;

using LitJson;
using PokeMon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The PvP arena, from the main menu's PVP button (OnBtnPvp) and the server's ShowUI DlgPvp, with
	/// the server's pvp, PvpQuestMgr, toplist, RecordList, MyRecordList and ShowPvpShop packets.
	/// </summary>
	public class PvpTests
	{
		const string Dlg = "Dlg/DlgPvp/";
		const string Fight = Dlg + "pages2/";

		/// <summary>The role's arena data as the server sends it in "pvp".</summary>
		static string Pvp(int lv, int cup, string slot)
		{
			return "{\"proto\":\"pvp\",\"data\":{\"uid\":" + WorldProxy.instance.mainRoleSerial + ",\"lv\":" + lv + ",\"exp\":10,\"cup\":" + cup
				+ ",\"star\":5,\"t_spec\":0,\"team\":1,\"win\":3,\"slot\":\"" + slot.Replace("\"", "\\\"") + "\"}}";
		}

		/// <summary>The PvP fight start (type 2): FightTests' fight start with each person's portrait parts (lihui).</summary>
		static string PvpFightStart(int serial)
		{
			const string lihui = ",\"lihui\":[1,2,0,0,0,3,0,0,0,0]}";
			return FightTests.FightStart(serial, 2, "{}").Replace("\"tp\":0}", "\"tp\":0" + lihui).Replace("\"tp\":1}", "\"tp\":1" + lihui);
		}

		static string OpenArena(GameSession game)
		{
			PetJobs.EnterWorld(game);
			game.Do("click UIMap/goContainer/mainBall");
			game.See("Dlg/DlgMainMenu");
			game.Do("click Dlg/DlgMainMenu/btn7");
			Assert.NotNull(game.WaitForSent("OnBtnPvp"));
			game.server.SendJson("{\"proto\":\"ShowUI\",\"ui\":\"DlgPvp\"}");
			game.See("Dlg/DlgPvp");
			// The arena's records and shop outlive a session in WorldProxy; a new program starts without them.
			WorldProxy.instance.arenaRecordList.Clear();
			WorldProxy.instance.myRecordList = null;
			WorldProxy.instance.pvpShop = null;
			GameLoop.Step(2);
			return GameLoop.Tree();
		}

		[Fact]
		public void ArenaOpensOnTheFightPageAndFollowsThePvpPacket()
		{
			using (GameSession game = new GameSession())
			{
				string screen = OpenArena(game);
				Assert.NotNull(game.WaitForSent("PvpMain"));
				Assert.Contains("labLevel  label \"1\"", screen);
				Assert.Contains("labExp  label \"0/40\"", screen);
				Assert.Contains("labName  label \"小智\"", screen);
				Assert.Contains("sprSection  sprite \"battle_sports1_0\"", screen);
				// pvp: level 2, 320 cups (the 青铜 arena from 300).
				game.server.SendJson(Pvp(2, 320, "[]"));
				screen = game.See("labCup  label \"320\"");
				Assert.Contains("labLevel  label \"2\"", screen);
				Assert.Contains("sprSection  sprite \"battle_sports2_0\"", screen);
				Assert.Contains("labProg  label \"5/20\"", screen);
				// The tabs switch pages; the activity page asks for the list.
				game.Do("click " + Dlg + "3");
				Assert.NotNull(game.WaitForSent("PvpActivityList"));
				Assert.DoesNotContain("pages2", GameLoop.Tree());
				game.Do("click " + Dlg + "btnBack");
				GameLoop.Step(2);
				Assert.DoesNotContain("Dlg/DlgPvp", GameLoop.Tree());
			}
		}

		[Fact]
		public void SearchIsCancelledThenMeetsAnOpponentAndEndsOnTheResult()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				game.Do("click " + Fight + "btnFight");
				game.See("Dlg/DlgPvpSearch");
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("PvpSearch"))["state"]);
				game.server.ClearReceived();
				game.Do("click Dlg/DlgPvpSearch/btnCancel");
				Assert.Equal(0, (int)JsonMapper.ToObject(game.WaitForSent("PvpSearch"))["state"]);
				game.Do("click " + Fight + "btnFight");
				game.See("Dlg/DlgPvpSearch");
				// FightStart of type 2 (PvP): the search closes, the two sides show, then the fight.
				game.server.SendJson(PvpFightStart(WorldProxy.instance.mainRoleSerial));
				string screen = game.See("Dlg/DlgPvp_VS");
				Assert.DoesNotContain("Dlg/DlgPvpSearch", screen);
				Assert.Contains("labName0  label \"Ash\"", screen);
				Assert.Contains("labName1  label \"wild\"", screen);
				game.See("PanelFight");
				// FightEnd waits for PvpRes, which shows the result with its awards.
				game.server.SendJson("{\"proto\":\"FightEnd\",\"num\":0}");
				game.server.SendJson("{\"proto\":\"PvpRes\",\"0\":{\"win\":1,\"cup\":30,\"bp\":10,\"box\":101},\"1\":{\"win\":0}}");
				screen = game.See("DlgPvp_Res_Award(Clone)");
				Assert.Contains("sprite \"chest_fightgrade_win\"", screen);
				Assert.Contains("sprite \"chest_fightgrade_lose\"", screen);
				game.Do("click Dlg/DlgPvp_Res/btnBack");
				Assert.NotNull(game.WaitForSent("PvpResDone"));
				// ShowPvpLvUp: level 3 gives the box of pvpexp's row 3.
				game.server.SendJson("{\"proto\":\"ShowPvpLvUp\",\"lv\":3}");
				screen = game.See("Dlg/DlgPvpLevelUp");
				Assert.Contains("labLvNew  label \"Lv.3\"", screen);
				Assert.Contains("sprBox  sprite \"chest1\"", screen);
				game.Do("click Dlg/DlgPvpLevelUp/btnBg");
				Assert.Equal(3, (int)JsonMapper.ToObject(game.WaitForSent("OpenPvpLvUpBox"))["lv"]);
			}
		}

		[Fact]
		public void TeamPageSetsTheCurrentTeamAndOpensTheTeamManager()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				game.Do("click " + Dlg + "1");
				string screen = game.See("PrefabPvpTeam(Clone)");
				Assert.Contains("PetIconInPvpTeam(Clone)", screen);
				// No team yet: the page makes team 1 the PvP team; the middle of the other four is team 3.
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("PvpSetTeam"))["team"]);
				game.server.ClearReceived();
				game.Do("click " + Dlg + "pages1/btnSetCurTeam");
				Assert.Equal(3, (int)JsonMapper.ToObject(game.WaitForSent("PvpSetTeam"))["team"]);
				Assert.Equal(3, WorldProxy.instance.mainRole.pvpData.team);
				game.Do("click " + Dlg + "pages1/btnSet");
				Assert.Contains("labTeamId  label \"队伍3\"", game.See("Dlg/DlgTeamMgr"));
			}
		}

		[Fact]
		public void ReadyBoxOpensAndShowsItsAward()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				int past = Timer.TimestampNow() - 1;
				game.server.SendJson(Pvp(1, 0, "[{\"b\":101,\"t\":" + past + "}]"));
				game.See("labOpen  label");
				game.Do("click " + Fight + "goSlots/DlgPvp_BoxSlot(Clone)/btnSlot");
				Assert.Equal(0, (int)JsonMapper.ToObject(game.WaitForSent("OpenBox"))["slot"]);
				game.server.SendJson("{\"proto\":\"BoxAward\",\"box\":101,\"bp\":8,\"tz\":[101,2]}");
				Assert.Contains("labBpCnt  label \"+8\"", game.See("Dlg/DlgBoxAward"));
			}
		}

		/// <summary>
		/// A recorded PvP fight of arena 1 (two pets against one): the fight start, a round and its
		/// end, as PlayFightRecord carries them.
		/// </summary>
		static string Record(string guid)
		{
			int serial = WorldProxy.instance.mainRoleSerial;
			string start = PvpFightStart(serial).Replace("\"state\":1", "\"state\":0");
			return "{\"guid\":\"" + guid + "\",\"arena\":1,\"t\":0,\"pt\":0,\"c0\":100,\"c1\":90,\"win\":0,\"d0\":0,\"d1\":0,\"k0\":0,\"k1\":0,"
				+ "\"side0\":{\"s\":" + serial + ",\"t\":1,\"n\":\"Ash\"},\"side1\":{\"s\":900001,\"t\":2,\"n\":\"wild\"},"
				+ "\"data\":[" + start + ",{\"proto\":\"FightRoundBegin\",\"num\":1},{\"proto\":\"FightEnd\",\"num\":0}]}";
		}

		[Fact]
		public void ArenaRecordsAreKeptOncePerGuidAndReplayThroughTheFight()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				game.Do("click " + Fight + "btnVideo");
				Assert.Contains("labTitle  label \"新手竞技场\"", game.See("Dlg/DlgPvp_TV"));
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("PvpLoadRecord"))["arena"]);
				// The arrows go round the five arenas: left of the first is the fifth.
				game.server.ClearReceived();
				game.Do("click Dlg/DlgPvp_TV/btnLeft");
				Assert.Equal(5, (int)JsonMapper.ToObject(game.WaitForSent("PvpLoadRecord"))["arena"]);
				Assert.Contains("labTitle  label \"冠军竞技场\"", game.See("冠军竞技场"));
				game.Do("click Dlg/DlgPvp_TV/btnRight");
				game.See("labTitle  label \"新手竞技场\"");
				// RecordList twice with the same record: the arena keeps it once.
				string list = "{\"proto\":\"RecordList\",\"arena\":1,\"data\":[" + Record("R1") + "]}";
				game.server.SendJson(list);
				game.server.SendJson(list);
				string screen = game.See("labPlayTimes");
				Assert.Single(WorldProxy.instance.arenaRecordList[1]);
				Assert.Contains("label \"wild\"", screen);
				// each pet shows in a cell of its own; the empty cells are hidden
				Assert.Contains("labMyPetsLv1  label \"lv.5\"", screen);
				Assert.DoesNotContain("goMyPet2", screen);
				game.Do("click Dlg/DlgPvp_TV/list/R1/btnView");
				Assert.Equal("R1", (string)JsonMapper.ToObject(game.WaitForSent("ViewRecord"))["guid"]);
				// The replay enters the fight screen, whose wild fighter shows once it has come in.
				Assert.Contains("PanelFight", game.See("labName  label \"飞羽雀\""));
				// My records: MyRecordList after PvpMyRecord.
				game.Do("click Dlg/DlgPvp_TV/btnClose");
				game.Do("click " + Fight + "btnMyVideo");
				Assert.Equal(5, (int)JsonMapper.ToObject(game.WaitForSent("PvpMyRecord"))["cnt"]);
				game.server.SendJson("{\"proto\":\"MyRecordList\",\"data\":[" + Record("R2") + "]}");
				screen = game.See("MyFightRecordItem(Clone)");
				Assert.Contains("label \"wild\"", screen);
				Assert.Contains("label \"90\"", screen);
				Assert.Contains("labEnemyPetsLv0  label \"lv.3\"", screen);
			}
		}

		[Fact]
		public void QuestsShopTopListAndRulesOpenFromTheFightPage()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				// Rank thresholds: 299 cups are still the first arena, 300 the second.
				Assert.Equal(1, ArenaInfo.GetByCups(299).arena);
				Assert.Equal(2, ArenaInfo.GetByCups(300).arena);
				// Quests: PvpQuestMgr with a battle quest (type 1) and the super box quest (type 2).
				game.server.SendJson("{\"proto\":\"PvpQuestMgr\",\"data\":[{\"uid\":10001,\"id\":1,\"dt\":1},{\"uid\":10001,\"id\":45,\"dt\":5}]}");
				GameSession.WaitUntil(() => WorldProxy.instance.mainRole.pvpQuestMgr.GetQuestByType(2) != null);
				game.Do("click " + Fight + "btnTask");
				string screen = game.See("PvpQuest_Item(Clone)");
				Assert.Contains("PvpQuest_DailyGift(Clone)", screen);
				Assert.Contains("labSuperBoxProg  label \"5/5\"", screen);
				Assert.Contains("sprSuperBox  sprite \"chest3\"", screen);
				game.Do("click Dlg/DlgPvp_Quest/btnSuperBox");
				Assert.Equal(45, (int)JsonMapper.ToObject(game.WaitForSent("PvpQuest_Complete"))["qid"]);
				game.Do("click Dlg/DlgPvp_Quest/btnBack");
				// Top list: toplist for now and for last season.
				game.Do("click " + Fight + "btnToplist");
				game.See("Dlg/DlgPvp_toplist");
				Assert.NotNull(game.WaitForSent("PvpLoadToplist"));
				game.server.SendJson("{\"proto\":\"toplist\",\"cur\":1,\"data\":{\"season\":1,\"list\":[{\"uid\":20002,\"rank\":1,\"cup\":900,\"name\":\"小霞\",\"gname\":\"\",\"lrank\":0}]}}");
				game.server.SendJson("{\"proto\":\"toplist\",\"cur\":0,\"data\":{\"season\":0,\"list\":[{\"uid\":20003,\"rank\":1,\"cup\":800,\"name\":\"小刚\",\"gname\":\"\",\"lrank\":0}]}}");
				screen = game.See("label \"1.小刚\"");
				Assert.Contains("label \"小霞\"", screen);
				Assert.Contains("label \"1.小刚\"", screen);
				game.Do("click Dlg/DlgPvp_toplist/btnClose");
				// Rules: the rules text, and the arenas (tap the arena picture).
				game.Do("click " + Fight + "btnRule");
				game.See("Dlg/DlgPvpRuleInfo");
				game.Do("click Dlg/DlgPvpRuleInfo/btnClose");
				game.Do("click " + Fight + "texField");
				// One row a frame: the second arena's row comes in time.
				game.See("labName  label \"青铜竞技场\"");
			}
		}

		[Fact]
		public void ShopIsAskedForAgainOnlyFiveMinutesAfterItCame()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				game.Do("click " + Dlg + "0");
				Assert.NotNull(game.WaitForSent("PvpShop"));
				game.server.SendJson("{\"proto\":\"ShowPvpShop\",\"tRefresh\":0,\"items\":[{\"si\":201001,\"sc\":5,\"tp\":1,\"pc\":20}]}");
				game.See("DlgPvpShop_Item(Clone)");
				game.Do("click " + Dlg + "pages0/tParent/DlgPvpShop_Item(Clone)");
				game.See("Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnOK");
				Assert.Equal(0, (int)JsonMapper.ToObject(game.WaitForSent("PvpShopBuy"))["idx"]);
				// Back on the shop within five minutes: no new request.
				game.server.ClearReceived();
				WorldProxy.instance.LoadPvpShop();
				GameLoop.Step(5);
				Assert.Null(game.server.WaitForPacket("PvpShop", 200));
				WorldProxy.instance.pvpShop.tRefresh -= 300;
				WorldProxy.instance.LoadPvpShop();
				Assert.NotNull(game.WaitForSent("PvpShop"));
			}
		}
			[Fact]
		public void ActivityListShowsARowWhoseInfoJoinsAndWhoseProgressTakesTheAward()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				game.Do("click " + Dlg + "3");
				Assert.NotNull(game.WaitForSent("PvpActivityList"));
				// PvpActivityList: "info" carries the activity table (pvphuodong's form) as a string.
				JsonData list = new JsonData();
				list["proto"] = "PvpActivityList";
				JsonData table = JsonMapper.ToObject(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "gamedata", "static_table", "pvphuodong.json")));
				// and a free one (cost 0), whose row hides only its loss marks
				JsonData free = JsonMapper.ToObject(table["pool"][0].ToJson());
				free["id"] = 2;
				free["name"][0] = "友谊赛";
				free["cost"] = 0;
				table["pool"].Add(free);
				list["info"] = table.ToJson();
				game.server.SendJson(list.ToJson());
				string screen = game.See("PrefabPvpActivity(Clone)");
				Assert.Contains("label \"新叶杯\"", screen);
				Assert.Contains("label \"友谊赛\"", screen);
				// Not joined yet: the row opens the rules (the code names the dialogs in lower case), whose join is free.
				game.Do("click " + Dlg + "pages3/list/PrefabPvpActivity(Clone)");
				screen = game.See("dlg/dlgpvp_activityInfo");
				Assert.Contains("label \"免费\"", screen);
				game.Do("click dlg/dlgpvp_activityInfo/btnJoin");
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("PvpActivityJoin"))["act"]);
				// RoleActivityData: joined, two wins; the row now opens the progress, whose award to take is win 1.
				game.server.SendJson("{\"proto\":\"RoleActivityData\",\"data\":{\"uid\":" + WorldProxy.instance.mainRoleSerial
					+ ",\"id\":1,\"dt\":1,\"win\":2,\"lose\":1,\"reset\":0,\"award\":0,\"final\":0}}");
				game.See("labWinTimes  label \"2\"");
				game.Do("click " + Dlg + "pages3/list/PrefabPvpActivity(Clone)");
				Assert.Contains("label \"胜场：2/6\"", game.See("dlg/dlgpvp_activityprog"));
				game.Do("click dlg/dlgpvp_activityprog/goGetCurAward/btnGetNow");
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("ActivityGetAward"))["win"]);
			}
		}

		[Fact]
		public void BoxDetailUnlocksALockedBoxAndOpensAnUnlockingOneForMoney()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				game.server.SendJson(Pvp(1, 0, "[{\"b\":101,\"t\":0}]"));
				game.See("labBoxLv  label \"木宝箱\"");
				game.Do("click " + Fight + "goSlots/DlgPvp_BoxSlot(Clone)/btnSlot");
				game.See("Dlg/DlgPvp_BoxDetail");
				game.Do("click Dlg/DlgPvp_BoxDetail/goUnlock/btnUnlock");
				Assert.Equal(0, (int)JsonMapper.ToObject(game.WaitForSent("UnlockBox"))["slot"]);
				// pvp: the box unlocks for 63 s more, so opening it now costs 63 / 6 + 1 = 11.
				game.server.SendJson(Pvp(1, 0, "[{\"b\":101,\"t\":" + (Timer.TimestampNow() + 63) + "}]"));
				game.See("labOpen");
				game.Do("click " + Fight + "goSlots/DlgPvp_BoxSlot(Clone)/btnSlot");
				string screen = game.See("Dlg/DlgPvp_BoxDetail");
				Assert.Contains("btnOpenNow  button", screen);
				game.Do("click Dlg/DlgPvp_BoxDetail/goOpenNow/btnOpenNow");
				Assert.Contains("确定要花费零花钱11直接打开宝箱吗？", game.See("Dlg/DlgConfirm"));
				game.Do("click Dlg/DlgConfirm/btnOK");
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("OpenBox"))["gem"]);
			}
		}

		[Fact]
		public void SpecialBoxIsAskedForOnlyWithTwentyStars()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				game.Do("click " + Fight + "btnSpecBox");
				GameLoop.Step(2);
				Assert.Null(game.server.WaitForPacket("PvpOpenSpecBox", 200));
				// pvp with 20 stars: the same tap sends PvpOpenSpecBox.
				game.server.SendJson(Pvp(1, 0, "[]").Replace("\"star\":5", "\"star\":20"));
				game.See("labProg  label \"20/20\"");
				game.Do("click " + Fight + "btnSpecBox");
				Assert.NotNull(game.WaitForSent("PvpOpenSpecBox"));
			}
		}

		[Fact]
		public void ArenaDetailShowsAnArenasPointsAndStickersAndCloses()
		{
			using (GameSession game = new GameSession())
			{
				OpenArena(game);
				game.Do("click " + Fight + "texField");
				game.See("DlgPvpRule_Item(Clone)");
				game.Do("click Dlg/DlgPvpRule/listView/DlgPvpRule_Item(Clone)/btnInfo");
				string screen = game.See("Dlg/DlgPvpArenaDetail");
				// Arena 1 (pvpduanwei): its battle points and the stickers it unlocks.
				Assert.Contains("labBp  label \"10\"", screen);
				Assert.Contains("sprTieZhi  sprite \"001_1\"", screen);
				// one count a box colour (boxId's eight), so the legendary box (colour 5) shows its stickers
				Assert.Contains("labCnt5  label \"7\"", screen);
				game.Do("click Dlg/DlgPvpArenaDetail/btnClose");
				GameLoop.Step(2);
				Assert.DoesNotContain("Dlg/DlgPvpArenaDetail", GameLoop.Tree());
			}
		}
	}
}
