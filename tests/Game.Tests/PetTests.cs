/*
 * Drives the client through its pet screens in a running GameSession and checks both what is drawn
 * and the JSON requests it sends back. Each UI test enters the world, then opens a dialog from the
 * main menu or through a packet that the stub server sends. It taps objects by their tree path and
 * reads the requests with WaitForSent. The server's answers are built by editing the PetData1
 * string with Replace, so every substring those edits look for must stay exactly as written. The
 * last three tests skip the session and call the rule code directly, after GameTables.Load fills
 * the static tables. PvpTests also uses the PetJobs helpers.
 */
using LitJson;
using PokeMon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The way into the world for the pet, bag and handbook jobs: the role of stubs/GameServer/role.json
	/// (pets Pet1 叶芽兽 and Pet2 火尾狐, both level 5, in the bag).
	/// </summary>
	static class PetJobs
	{
		/// <summary>
		/// Guids of the role file's two pets, in bag order. Tests compare them with the "pet" field
		/// of sent requests and with object names in the tree.
		/// </summary>
		public const string Pet1 = "00010001-0000-4000-8000-000000000001";
		public const string Pet2 = "00010001-0000-4000-8000-000000000002";

		public static void EnterWorld(GameSession game)
		{
			// The role's name shows up on screen, and
			// ArenaOpensOnTheFightPageAndFollowsThePvpPacket expects it as labName.
			game.EnterWorld("小智");
		}

		/// <summary>
		/// Taps the main ball, waits for the main menu, and taps button btn. It then returns the
		/// screen text once dlg appears, so callers can assert on it without a second See.
		/// </summary>
		public static string OpenFromMainMenu(GameSession game, string btn, string dlg)
		{
			game.Do("click UIMap/goContainer/mainBall");
			game.See("Dlg/DlgMainMenu");
			game.Do("click Dlg/DlgMainMenu/" + btn);
			return game.See(dlg);
		}
	}

	public class PetTests
	{
		/// <summary>The role file's first pet as the server sends it in PetData.</summary>
		const string PetData1 = "{\"proto\":\"PetData\",\"data\":{\"guid\":\"00010001-0000-4000-8000-000000000001\",\"id\":1,\"idex\":0,\"sex\":1,\"sg\":0,\"uid\":10001,\"pos\":0,\"name\":\"\",\"lv\":5,\"xg\":7,\"size\":1,\"hp\":20,\"exp\":0,\"qm\":70,\"pv0\":15,\"up0\":0,\"pvf0\":0,\"pv1\":15,\"up1\":0,\"pvf1\":0,\"pv2\":15,\"up2\":0,\"pvf2\":0,\"pv3\":15,\"up3\":0,\"pvf3\":0,\"pv4\":15,\"up4\":0,\"pvf4\":0,\"pv5\":15,\"up5\":0,\"pvf5\":0,\"cx\":0,\"cxer\":\"\",\"tx\":0,\"item\":0,\"sk0\":33,\"pp0\":35,\"pm0\":35,\"sk1\":45,\"pp1\":40,\"pm1\":40,\"sk2\":0,\"pp2\":0,\"pm2\":0,\"sk3\":0,\"pp3\":0,\"pm3\":0,\"yc\":0,\"ct\":0,\"ball\":201001,\"bind\":0}}";

		[Fact]
		public void PetDetailShowsStatsComputedFromTheTables()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				string screen = PetJobs.OpenFromMainMenu(game, "btn0", "Dlg/DlgPetsInBag");
				// 火尾狐 is the second bag pet, so its label confirms the whole bag list was built
				// before the first card is tapped.
				Assert.Contains("label \"火尾狐\"", screen);
				game.Do("click Dlg/DlgPetsInBag/goPetsParent/p");
				screen = game.See("Dlg/DlgPetDetail");
				// 叶芽兽 Lv5, base 45/49/49/65/65/45, IVs 15, nature 坦率 (neutral).
				Assert.Contains("labHp  label \"20/20\"", screen);
				// The detail screen works these values out from the loaded tables rather than
				// reading them from the packet. Attack and special attack differ only because
				// their base stats differ (49 and 65).
				Assert.Contains("labAttack  label \"10\"", screen);
				Assert.Contains("labSpecAttack  label \"12\"", screen);
				Assert.Contains("labCharactor  label \"坦率\"", screen);
				Assert.Contains("labSpecAttr  label \"茂盛\"", screen);
				// a healthy pet shows no state: its label sits in the hidden state sprite
				Assert.DoesNotContain("labState", screen.Substring(screen.IndexOf("PetDetailInfo(Clone)")));
				Assert.Contains("labSkillName  label \"撞击\"", screen);
				// the first skill's details show at once
				Assert.Contains("labSkillPower  label \"40\"", screen);
				// Tapping the second skill entry (index 1) refreshes the shown values. See waits
				// for the new label before the assertion runs.
				game.Do("click Dlg/DlgPetsInBag/Dlg/DlgPetDetail/PetDetailInfo(Clone)/1");
				Assert.Contains("labHp  label \"15\"", game.See("labHp  label \"15\""));
			}
		}

		[Fact]
		public void ServerChoosePetOpensTheTappedCardAndSendsTheChoice()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				game.server.SendJson("{\"proto\":\"ChoosePet\",\"todo\":3}");
				Assert.Contains("label \"火尾狐\"", game.See("label \"火尾狐\""));
				// The "#2" suffix picks the second object of that name, here the second pet's
				// card, which is 火尾狐.
				game.Do("click Dlg/DlgPetsInBag/goPetsParent/p#2");
				string screen = game.See("Dlg/DlgPetDetail");
				Assert.Contains("labPetName  label \"火尾狐\"", screen);
				Assert.Contains("btnChangePet  button enabled\n          lab  label \"调换\"", screen);
				game.Do("click Dlg/DlgPetsInBag/Dlg/DlgPetDetail/btnChangePet");
				JsonData chosen = JsonMapper.ToObject(game.WaitForSent("ChoosePet"));
				Assert.Equal(PetJobs.Pet2, (string)chosen["pet"]);
				Assert.Equal(3, (int)chosen["todo"]);
			}
		}

		[Fact]
		public void ServerAskingForAPetGetsTheOneChosenInTheParty()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				game.server.SendJson("{\"proto\":\"ChoosePet\",\"why\":1}");
				string screen = game.See("label \"选定\"");
				// only the two party pets offer 选定, not the four empty slots
				Assert.Equal(2, screen.Split("btnChangePet  button enabled").Length - 1);
				game.Do("click Dlg/DlgPetsInBag/goPetsParent/p/container/btnChangePet");
				Assert.Equal(PetJobs.Pet1, (string)JsonMapper.ToObject(game.WaitForSent("ChoosePet"))["pet"]);
			}
		}

		[Fact]
		public void PetIsRenamedAtTheServersAsking()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				PetJobs.OpenFromMainMenu(game, "btn0", "Dlg/DlgPetsInBag");
				game.Do("click Dlg/DlgPetsInBag/goPetsParent/p");
				game.See("Dlg/DlgPetDetail");
				game.server.SendJson("{\"proto\":\"RenamePet\",\"t\":\"给叶芽兽起个名字吧\",\"c\":1,\"pet\":\"00010001-0000-4000-8000-000000000001\"}");
				game.See("Dlg/DlgRename");
				game.Do("type Dlg/DlgRename/input 小叶");
				game.Do("click Dlg/DlgRename/btnOK");
				JsonData req = JsonMapper.ToObject(game.WaitForSent("RenamePet"));
				Assert.Equal("小叶", (string)req["val"]);
				Assert.Equal(1, (int)req["resp"]);
				// The server's answer: the pet with its new name, which the party list shows.
				game.server.SendJson(PetData1.Replace("\"name\":\"\"", "\"name\":\"小叶\""));
				Assert.Contains("p小叶  button enabled", game.See("p小叶"));
			}
		}

		[Fact]
		public void PetManagerPutsAPartyPetIntoTheShownBox()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				game.server.SendJson("{\"proto\":\"ShowUI\",\"ui\":\"DlgPetMgr\",\"param\":\"3\"}");
				string screen = game.See("Dlg/DlgPetMgr");
				Assert.Contains("labBox  label \"盒子3\"", screen);
				game.Do("click Dlg/DlgPetMgr/btnSetPos");
				JsonData req = JsonMapper.ToObject(game.WaitForSent("SetPetPos"));
				Assert.Equal(PetJobs.Pet1, (string)req["pet"]);
				Assert.Equal(300, (int)req["pos"]);
				screen = game.See("携带随行");
				// After SetPetPos, the pet's object, named by its guid, sits directly under goBox
				// at this indentation.
				Assert.Contains("goBox\n        " + PetJobs.Pet1, screen);
				game.Do("click Dlg/DlgPetMgr/btnBack");
				Assert.Equal(3, (int)JsonMapper.ToObject(game.WaitForSent("PetMgrBox"))["box"]);
			}
		}

		[Fact]
		public void ForgettingASkillSendsTheSkill()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				PetJobs.OpenFromMainMenu(game, "btn0", "Dlg/DlgPetsInBag");
				game.Do("click Dlg/DlgPetsInBag/goPetsParent/p#2");
				game.See("btnForget");
				game.Do("click Dlg/DlgPetsInBag/Dlg/DlgPetDetail/PetSkills(Clone)/btnForget");
				game.See("Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnOK");
				JsonData req = JsonMapper.ToObject(game.WaitForSent("RemovePetSkill"));
				Assert.Equal(PetJobs.Pet2, (string)req["pet"]);
				Assert.Equal(10, (int)req["skill"]);
				// the list drops the move at once, so it can't be forgotten twice
				Assert.DoesNotContain("labSkillName  label \"抓\"", GameLoop.Tree());
				// The server's answer: 火尾狐 without 抓; the card stays on it, not on the first pet.
				game.server.SendJson(PetData1.Replace(PetJobs.Pet1, PetJobs.Pet2).Replace("\"id\":1,", "\"id\":4,").Replace("\"sk0\":33,\"pp0\":35,\"pm0\":35,\"sk1\":45,\"pp1\":40,\"pm1\":40", "\"sk0\":45,\"pp0\":40,\"pm0\":40,\"sk1\":0,\"pp1\":0,\"pm1\":0"));
				GameSession.WaitUntil(() => !GameLoop.Tree().Contains("labSkillName  label \"抓\""));
				Assert.DoesNotContain("labSkillName  label \"撞击\"", GameLoop.Tree());
			}
		}

		[Fact]
		public void LearningAFifthSkillAsksWhichToForget()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				// The server's answers: the pet now knows four skills, then an NPC offers 藤鞭.
				game.server.SendJson("{\"proto\":\"PetData\",\"data\":{\"guid\":\"00010001-0000-4000-8000-000000000001\",\"id\":1,\"idex\":0,\"sex\":1,\"sg\":0,\"uid\":10001,\"pos\":0,\"name\":\"\",\"lv\":7,\"xg\":7,\"size\":1,\"hp\":24,\"exp\":0,\"qm\":70,\"pv0\":15,\"up0\":0,\"pvf0\":0,\"pv1\":15,\"up1\":0,\"pvf1\":0,\"pv2\":15,\"up2\":0,\"pvf2\":0,\"pv3\":15,\"up3\":0,\"pvf3\":0,\"pv4\":15,\"up4\":0,\"pvf4\":0,\"pv5\":15,\"up5\":0,\"pvf5\":0,\"cx\":0,\"cxer\":\"\",\"tx\":0,\"item\":0,\"sk0\":33,\"pp0\":35,\"pm0\":35,\"sk1\":45,\"pp1\":40,\"pm1\":40,\"sk2\":15,\"pp2\":30,\"pm2\":30,\"sk3\":98,\"pp3\":30,\"pm3\":30,\"yc\":0,\"ct\":0,\"ball\":201001,\"bind\":0}}");
				game.server.SendJson("{\"proto\":\"ShowPetLearnSkill\",\"msg\":\"要学习藤鞭吗？\",\"pet\":\"00010001-0000-4000-8000-000000000001\",\"sk\":22}");
				game.See("Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnOK");
				string screen = game.See("Dlg/DlgSelSkillToForget");
				Assert.Contains("藤鞭", screen);
				game.Do("click Dlg/DlgSelSkillToForget/PetSkills(Clone)/skillContainer/SkillInPetDetail(Clone)");
				screen = game.See("Dlg/DlgConfirmForgetSkill");
				Assert.Contains("labName  label \"撞击\"", screen);
				game.Do("click Dlg/DlgConfirmForgetSkill/btn0");
				JsonData req = JsonMapper.ToObject(game.WaitForSent("PetLearnSkillInMap"));
				Assert.Equal(PetJobs.Pet1, (string)req["pet"]);
				Assert.Equal(33, (int)req["del"]);
			}
		}

		[Fact]
		public void EvolutionPlaysAndReportsDone()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				game.server.SendJson("{\"proto\":\"PetEvo\",\"guid\":\"00010001-0000-4000-8000-000000000001\",\"evo\":0,\"petId\":2,\"petIdex\":0}");
				// See waits for the evolution text, which names the pet before it evolves, and the
				// assertion checks that the text lies inside DlgPetEvo.
				Assert.Contains("Dlg/DlgPetEvo", game.See("叶芽兽的样子有些奇怪"));
				JsonData done = JsonMapper.ToObject(game.WaitForSent("PetEvoDone"));
				Assert.Equal(1, (int)done["res"]);
				Assert.Equal(PetJobs.Pet1, (string)done["guid"]);
			}
		}

		[Fact]
		public void TeamChangesAreSentAsTheWholeTeam()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				game.server.SendJson("{\"proto\":\"ShowUI\",\"ui\":\"DlgTeamMgr\",\"param\":\"1\"}");
				Assert.Contains("labTeamId  label \"队伍1\"", game.See("Dlg/DlgTeamMgr"));
				game.Do("click Dlg/DlgTeamMgr/petsInTeam/" + PetJobs.Pet2);
				// Swapping left moves Pet2 ahead of Pet1, and the whole team is sent in its new
				// order.
				game.Do("click Dlg/DlgTeamMgr/goSwap/btnSwapLeft");
				JsonData req = JsonMapper.ToObject(game.WaitForSent("SetTeam"));
				Assert.Equal(PetJobs.Pet2, (string)req["pets"][0]);
				Assert.Equal(PetJobs.Pet1, (string)req["pets"][1]);
				// This drops the earlier SetTeam, so the next WaitForSent returns the request made
				// by btnAdd rather than the swap.
				game.server.ClearReceived();
				game.Do("click Dlg/DlgTeamMgr/btnAdd");
				req = JsonMapper.ToObject(game.WaitForSent("SetTeam"));
				Assert.Equal(1, req["pets"].Count);
				Assert.Equal(PetJobs.Pet1, (string)req["pets"][0]);
				// The next team (2 of the five the server sends) shows its two pets.
				game.Do("click Dlg/DlgTeamMgr/btnTeamNext");
				string screen = game.See("labTeamId  label \"队伍2\"");
				int at = screen.IndexOf("petsInTeam");
				// Only labLv entries between petsInTeam and goSwap are counted, which leaves out
				// other parts of the dialog that also show levels.
				Assert.Equal(2, screen.Substring(at, screen.IndexOf("goSwap") - at).Split("labLv").Length - 1);
			}
		}

		/// <summary>
		/// Sets the same individual value pv and the same up value on all six stats. It assumes new
		/// PetData() already holds pv and up arrays of at least six entries.
		/// </summary>
		static PetData Pet(int id, int lv, int xg, int pv, int up)
		{
			PetData pet = new PetData();
			pet.id = id;
			pet.lv = lv;
			pet.xg = xg;
			for (int i = 0; i < 6; i++)
			{
				pet.pv[i] = pv;
				pet.up[i] = up;
			}
			return pet;
		}

		[Fact]
		public void NatureRaisesOrLowersAStat()
		{
			// The rules read the static tables, so these tests load them first even though no
			// session is running.
			GameTables.Load();
			// 火尾狐 base attack 52: 104 at level 50 with a neutral nature (the detail screen's case);
			// nature 2 raises attack by a tenth, nature 6 lowers it.
			Assert.Equal(114, Pet(4, 50, 2, 31, 252).GetAttack());
			Assert.Equal(93, Pet(4, 50, 6, 31, 252).GetAttack());
		}

		[Fact]
		public void AttributeRatesMultiplyOverBothTypes()
		{
			GameTables.Load();
			// 飞行 on 草 is 2; on the dual type 一般/飞行 it is 1.
			SkillInfo gust = SkillInfo.GetInfo(16);
			Assert.Equal(2.0, gust.ShuXingXiangKe(PetInfo.GetInfo(1, 0)));
			Assert.Equal(1.0, gust.ShuXingXiangKe(PetInfo.GetInfo(16, 0)));
		}

		[Fact]
		public void SkillBooksTeachOnlyWhatTheirTableAllows()
		{
			GameTables.Load();
			// The three checks change one thing each: a different pet (4 instead of 1) and a
			// different skill (57 instead of 15) are both refused.
			Assert.True(SkillBookRule.BeValid(1, 0, 15));
			Assert.False(SkillBookRule.BeValid(4, 0, 15));
			Assert.False(SkillBookRule.BeValid(1, 0, 57));
		}
	}

	/// <summary>The static tables of gamedata/, loaded once into the game's tables for the rule tests.</summary>
	static class GameTables
	{
		public static void Load()
		{
			// FindRoot locates the repository from the server stub, so the tables load from disk
			// no matter where the tests run.
			StaticTableLoader.gameDataPath = GameServer.Server.FindRoot() + "/gamedata/";
			StaticTableLoader.contentLoader = StaticTableLoader.StaticTableFileLoader;
			// handbookGlobal is a static collection. Every rule test calls Load, so clearing it
			// first stops a second load from adding to what an earlier test loaded.
			PetInfo.handbookGlobal.Clear();
			StaticTableLoader.LoadTables(false);
		}
	}
}
