/*
 * Tests the fight screens by sending server packets as JSON, then checking both the UI tree and
 * the packets the client sends back. Most tests call StartFight, which enters the map and sends a
 * FightStart built by FightStart and Pet. It then waits for the player's controls to open and
 * clears the server's received list. Rounds are then scripted with FightNodes packets built by
 * Node and Nodes. The last three tests skip the running game and build FightProxy, FighterProxy
 * and FVENodeMgr objects directly, to check which side is watched, the time strings and node
 * timing.
 */
using LitJson;
using PokeMon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Fights, each driven from the game's start in map 10201, with the server's packets sent as the
	/// server stand-in's console sends them.
	/// </summary>
	public class FightTests
	{
		/// <summary>
		/// Path prefix of the fight controls; goCanNotOperate and the action buttons are looked up
		/// under it.
		/// </summary>
		const string Panel = "PanelFight/UIFight/";

		/// <summary>Registers, enters the game, makes the role and waits for the map; gives the role's serial.</summary>
		static int EnterWorld(GameSession game)
		{
			game.EnterWorld("Ash");
			return WorldProxy.instance.mainRole.id.serial;
		}

		/// <summary>A pet as the server writes it (the role file's form).</summary>
		internal static string Pet(string guid, int id, int lv, int hp, int sk0, int sk1, int sk2 = 0, int sk3 = 0)
		{
			// Only the guid, species id, level, hp and the four move ids vary. The first two moves
			// get full pp (35 and 40) and the last two get 0, and every pet is in ball 201001.
			return "{\"guid\":\"" + guid + "\",\"id\":" + id + ",\"idex\":0,\"sex\":1,\"sg\":0,\"uid\":0,\"pos\":0,\"name\":\"\",\"lv\":" + lv
				+ ",\"xg\":7,\"size\":1,\"hp\":" + hp + ",\"exp\":0,\"qm\":70,\"pv0\":15,\"up0\":0,\"pvf0\":0,\"pv1\":15,\"up1\":0,\"pvf1\":0,\"pv2\":15,\"up2\":0,\"pvf2\":0,\"pv3\":15,\"up3\":0,\"pvf3\":0,\"pv4\":15,\"up4\":0,\"pvf4\":0,\"pv5\":15,\"up5\":0,\"pvf5\":0,\"cx\":0,\"cxer\":\"\",\"tx\":0,\"item\":0,"
				+ "\"sk0\":" + sk0 + ",\"pp0\":35,\"pm0\":35,\"sk1\":" + sk1 + ",\"pp1\":40,\"pm1\":40,\"sk2\":" + sk2 + ",\"pp2\":0,\"pm2\":0,\"sk3\":" + sk3 + ",\"pp3\":0,\"pm3\":0,\"yc\":0,\"ct\":0,\"ball\":201001,\"bind\":0}";
		}

		/// <summary>
		/// Fighter temp block with all seven stat stages at 0 and no extra attributes, shared by
		/// both fighters.
		/// </summary>
		const string Temp = "{\"stat\":[0,0,0,0,0,0,0],\"spec\":0,\"attr\":\"\",\"attrex\":\"\",\"maxHp\":0}";

		/// <summary>
		/// FightStart of the role (side 0, its two pets: the first with four moves, the second with two
		/// and given hp2) against a wild 飞羽雀 (side 1, 20 HP); the role's fighter waits for an action
		/// (state 1).
		/// </summary>
		internal static string FightStart(int serial, int type, string props, int hp2 = 19)
		{
			// The role (t 1, the given serial) and the wild one (t 2, serial 900001) are placed as
			// persons on map 10201; the fighters below point back to them through owner and
			// owner_type.
			string me = "{\"id\":{\"s\":" + serial + ",\"t\":1,\"n\":\"Ash\"},\"pos\":{\"m\":10201,\"i\":1,\"x\":10,\"y\":11,\"h\":3},\"move\":{\"x\":10,\"y\":11,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":0},\"tp\":0}";
			string wild = "{\"id\":{\"s\":900001,\"t\":2,\"n\":\"wild\"},\"pos\":{\"m\":10201,\"i\":1,\"x\":0,\"y\":0,\"h\":3},\"move\":{\"x\":0,\"y\":0,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":0},\"tp\":1}";
			// On side 0, Pet1 (species 1, moves 33, 45, 15 and 98) is out, and Pet2 (species 4,
			// moves 10 and 45) waits with hp2, so hp2 0 gives a fainted reserve.
			string f0 = "{\"team\":[" + Pet(PetJobs.Pet1, 1, 5, 20, 33, 45, 15, 98) + "," + Pet(PetJobs.Pet2, 4, 5, hp2, 10, 45) + "],\"state\":1,\"pos\":0,\"pet\":\"" + PetJobs.Pet1 + "\",\"owner_type\":0,\"owner\":" + serial + ",\"temp\":" + Temp + ",\"sf\":125,\"sr\":30}";
			// Side 1 holds one wild pet w1 (species 16, level 3, 20 HP, move 33) in state 0, so
			// only the role's side waits for an action.
			string f1 = "{\"team\":[" + Pet("w1", 16, 3, 20, 33, 0) + "],\"state\":0,\"pos\":1,\"pet\":\"w1\",\"owner_type\":1,\"owner\":900001,\"temp\":" + Temp + ",\"sf\":125,\"sr\":30}";
			// The fight id F1 is what OnBtnFight and FightNodesPlayed are expected to carry back.
			// Type and props vary per test: type 1 with the surrender prop gives the surrender
			// dialog.
			return "{\"proto\":\"FightStart\",\"fid\":\"F1\",\"type\":" + type + ",\"field\":{\"f\":1,\"p\":2,\"w\":0},\"propMgr\":" + props
				+ ",\"round\":0,\"state\":\"等待出场\",\"persons\":[" + me + "," + wild + "],\"fighters\":[" + f0 + "," + f1 + "],\"buff\":[]}";
		}

		static bool CanOperate()
		{
			// Controls count as open while the goCanNotOperate object cannot be found under the
			// fight panel.
			return GameObject.Find(Panel + "goCanNotOperate") == null;
		}

		/// <summary>Starts a fight from the map and waits until the player may act.</summary>
		static int StartFight(GameSession game, int type = 0, string props = "{}", int hp2 = 19)
		{
			int serial = EnterWorld(game);
			game.server.SendJson(FightStart(serial, type, props, hp2));
			game.See("Se/SE_BlackToFight");
			game.See("PanelFight");
			GameSession.WaitUntil(CanOperate);
			// Dropping what the server has received so far (the map-entry traffic) leaves the
			// Received list, inspected by later asserts, with only what is sent from here on.
			game.server.ClearReceived();
			return serial;
		}

		static string Node(string type, int ms, int where, int duration, string json = "{}")
		{
			// Example: Node("DeltaHp", 800, 1, 300, "{\"CurHp\":6}") gives
			// {"nt":"DeltaHp","ms":800,"w":1,"d":300,"j":{"CurHp":6}}, a 300 ms node starting at
			// 800 ms for the fighter at position 1.
			return "{\"nt\":\"" + type + "\",\"ms\":" + ms + ",\"w\":" + where + ",\"d\":" + duration + ",\"j\":" + json + "}";
		}

		static string Nodes(params string[] groups)
		{
			// Each group must already be a bracketed JSON array of nodes; the groups are joined
			// into the packet's nodes array, so two groups give nodes [[...],[...]].
			return "{\"proto\":\"FightNodes\",\"nodes\":[" + string.Join(",", groups) + "]}";
		}

		[Fact]
		public void FightStartOpensTheFightWithBothFighters()
		{
			using (GameSession game = new GameSession())
			{
				StartFight(game);
				string screen = GameLoop.Tree();
				Assert.Contains("fighterRoot0", screen);
				Assert.Contains("fighterRoot1", screen);
				Assert.Contains("labName  label \"叶芽兽\"", screen);
				Assert.Contains("labLevel  label \"Lv5\"", screen);
				Assert.Contains("labHp  label \"20/20\"", screen);
				Assert.Contains("labName  label \"飞羽雀\"", screen);
				Assert.Contains("labLevel  label \"Lv3\"", screen);
				Assert.Contains("sprBalls1  sprite \"fight_ball_normal\"", screen);
				Assert.Contains("btnBall  button enabled", screen);
				// The monitor must show the very fight object that the world holds as its current
				// fight.
				Assert.Same(WorldProxy.instance.curFight, FightMonitor.cs.fight);
			}
		}

		[Fact]
		public void ChosenSkillIsSentForTheRound()
		{
			using (GameSession game = new GameSession())
			{
				StartFight(game);
				game.Do("click " + Panel + "btnFight");
				// Pressing Fight first asks the server, sending the fight id; the skill list opens
				// after the BtnFightResp with resp 0 that follows.
				Assert.Equal("F1", (string)JsonMapper.ToObject(game.WaitForSent("OnBtnFight"))["fid"]);
				game.server.SendJson("{\"proto\":\"BtnFightResp\",\"resp\":0,\"msg\":\"\"}");
				Assert.Contains("labSkillName  label \"撞击\"", game.See("Dlg/Fight/FightSelSkill"));
				// The first SkillInPetDetail clone is the out pet's first move, 33, shown as 撞击,
				// so sk 33 and pos 0 are expected.
				game.Do("click Dlg/Fight/FightSelSkill/PetSkills(Clone)/skillContainer/SkillInPetDetail(Clone)");
				JsonData sel = JsonMapper.ToObject(game.WaitForSent("OnSelSkill"));
				Assert.Equal(33, (int)sel["sk"]);
				Assert.Equal(0, (int)sel["pos"]);
				Assert.DoesNotContain("FightSelSkill", GameLoop.Tree());
			}
		}

		[Fact]
		public void RoundNodesPlayInOrderAndLeaveTheHpTheyGive()
		{
			using (GameSession game = new GameSession())
			{
				StartFight(game);
				// State 2 and then a round start close the controls and add a round header to the
				// reports; the wait below checks for both before any nodes are sent.
				game.server.SendJson("{\"proto\":\"FighterStateChanged\",\"num\":2}");
				game.server.SendJson("{\"proto\":\"FightRoundBegin\",\"num\":1}");
				GameSession.WaitUntil(() => !CanOperate() && WorldProxy.instance.curFight.fightreports.Count > 0);
				// The first group plays both moves: wild HP goes from 20 to 6, own HP from 20 to
				// 4, then a stat drop hits the wild pet. The second group takes the wild pet to 0
				// HP and removes it.
				game.server.SendJson(Nodes("[" + string.Join(",",
					Node("ShowActionDesc", 0, 0, 500, "{\"msg\":\"叶芽兽使用了\\n撞击\"}"),
					Node("FlashFighter", 500, 1, 300),
					Node("DeltaHp", 800, 1, 300, "{\"CurHp\":6}"),
					Node("ShowActionDesc", 1100, 1, 500, "{\"msg\":\"飞羽雀使用了\\n撞击\"}"),
					Node("DeltaHp", 1600, 0, 300, "{\"CurHp\":4}"),
					Node("StatLevel", 1900, 1, 300, "{\"stat\":0,\"lv\":-1,\"delta\":-1}")) + "]",
					"[" + Node("DeltaHp", 0, 1, 300, "{\"CurHp\":0}") + "," + Node("FighterLeave", 300, 1, 800) + "]"));
				Assert.Contains("label \"飞羽雀使用了\\n撞击\"", game.See("飞羽雀使用了"));
				// Once every group has played, the client reports FightNodesPlayed with the fight
				// id.
				Assert.Equal("F1", (string)JsonMapper.ToObject(game.WaitForSent("FightNodesPlayed"))["fight"]);
				// Each ShowActionDesc message enters the report with its line break removed and a
				// four-space indent under the round header.
				Assert.Equal(new[] { "第1回合", "    叶芽兽使用了撞击", "    飞羽雀使用了撞击" }, WorldProxy.instance.curFight.fightreports.ToArray());
				FighterStateInfo mine = FightMonitor.cs.GetFighterStateAt(0);
				Assert.Equal("4/20", mine.labHp.text);
				// 4 of 20 HP gives a bar value of 4 / 20 = 0.2, and at that value the bar must use
				// the red sprite.
				Assert.Equal(0.2f, mine.barHp.value, 3);
				Assert.Equal("fight_blood_red", ((UISprite)mine.barHp.foregroundWidget).spriteName);
				FighterStateInfo wild = FightMonitor.cs.GetFighterStateAt(1);
				// After FighterLeave, the wild side shows an empty bar and no name.
				Assert.Equal(0f, wild.barHp.value);
				Assert.Equal(string.Empty, wild.labName.text);

				// after the nodes: the pets' own values and the fight clock (shown in timed fights only)
				PetData second = WorldProxy.instance.curFight.myFighter.team.pets[1];
				game.server.SendJson("{\"proto\":\"FightRefreshPets\",\"pets\":[" + Pet(second.guid, 4, 5, 7, 10, 45) + "],\"buff\":[]}");
				game.server.SendJson("{\"proto\":\"FighterTime\",\"pos\":0,\"sf\":125,\"sr\":30}");
				// secFight reaching the 125 sent in FighterTime is the sign the wait uses that the
				// packets have been handled.
				GameSession.WaitUntil(() => WorldProxy.instance.curFight.myFighter.secFight == 125);
				Assert.Equal(7, second.hp);
				Assert.Equal(string.Empty, mine.labTime.text);

				game.server.SendJson("{\"proto\":\"FighterStateChanged\",\"num\":1}");
				// State 1 again brings up the prompt naming the out pet and opens the controls.
				Assert.Contains("label \"叶芽兽该怎么办？\"", game.See("该怎么办"));
				Assert.True(CanOperate());
				// fighterRoot1 is the wild side; its state dialog shows the down arrow left by the
				// StatLevel node with lv -1.
				game.Do("click PanelFight/fighterRoot1/btnPetUnder");
				Assert.Contains("spr  sprite \"fight_sprit_arrow_down\"", game.See("Dlg/Fight/DlgFighterState"));
				game.Do("click Dlg/Fight/DlgFighterState/btnBack");
				game.Do("click PanelFight/fighterRoot0/btnPetUnder");
				// The own pet has no special state, but its special attribute opens a buff detail
				// for 茂盛.
				Assert.DoesNotContain("labSpecState", game.See("Dlg/Fight/DlgFighterState"));
				game.Do("click Dlg/Fight/DlgFighterState/labSpecAttr/btn");
				Assert.Contains("labBuffName  label \"茂盛\"", game.See("Dlg/Fight/DlgFighterBuffDetail"));
				game.Do("click " + Panel + "btnReport");
				Assert.Contains("fightreportline(Clone)  label \"    飞羽雀使用了撞击\"", game.See("Dlg/Fight/DlgFightReport"));
			}
		}

		[Fact]
		public void ItemsAreUsedOnAPetAndABallCatchesTheWildPet()
		{
			using (GameSession game = new GameSession())
			{
				int serial = StartFight(game);
				// the fight items list only what a fight can use (u_f): 橙橙果, not the 喇叭
				game.server.SendJson("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + serial + ",\"id\":231001,\"dt\":0,\"cnt\":1}}");
				GameSession.WaitUntil(() => WorldProxy.instance.mainRole.itemMgr.FindItem(231001) != null);
				game.Do("click " + Panel + "btnBag");
				Assert.DoesNotContain("喇叭", game.See("橙橙果 x2"));
				game.Do("click Dlg/Fight/DlgFight_SelItem/btnBack");
				game.Do("click " + Panel + "btnPoison");
				Assert.Contains("labText  label \"伤药 x3\"", game.See("Dlg/Fight/DlgFight_SelItem"));
				game.Do("click Dlg/Fight/DlgFight_SelItem/btnUse");
				// healthy pets show no state: the state label sits in the hidden state sprite
				Assert.DoesNotContain("labPetState", game.See("Dlg/Fight/DlgFight_SelItemTarget"));
				game.Do("click Dlg/Fight/DlgFight_SelItemTarget/containerPets/PetAsItemTarget(Clone)");
				// Using an item is action type 2, with the item and target pet in j; sending it
				// closes the controls.
				JsonData act = JsonMapper.ToObject(game.WaitForSent("FightAction"))["act"];
				Assert.Equal(2, (int)act["a"]);
				Assert.Equal(202001, (int)act["j"]["item"]);
				Assert.Equal(PetJobs.Pet1, (string)act["j"]["pet"]);
				Assert.False(CanOperate());

				game.server.ClearReceived();
				// A new state 1 reopens the controls so the ball can be thrown.
				game.server.SendJson("{\"proto\":\"FighterStateChanged\",\"num\":1}");
				GameSession.WaitUntil(CanOperate);
				game.Do("click " + Panel + "btnBall");
				Assert.Contains("labItemName  label \"精灵球\"", game.See("Dlg/Fight/DlgFight_UseItem"));
				game.Do("click Dlg/Fight/DlgFight_UseItem/btnUse");
				Assert.Equal(201001, (int)JsonMapper.ToObject(game.WaitForSent("FightAction"))["act"]["j"]["item"]);
				// CatchPet for w1 with 3 shakes and ball 201001; the throw and catch effects are
				// named after the ball id, and the report must gain 捕获成功！.
				game.server.SendJson(Nodes("[" + Node("CatchPet", 0, 0, 10000, "{\"pet\":\"w1\",\"shake\":3,\"ball\":201001}") + "]"));
				game.See("throwball_201001(Clone)");
				game.See("catchok_201001(Clone)");
				Assert.NotNull(game.WaitForSent("FightNodesPlayed"));
				Assert.Contains("    捕获成功！", WorldProxy.instance.curFight.fightreports);
			}
		}

		[Fact]
		public void PetIsSwitchedThroughTheTeamScreens()
		{
			using (GameSession game = new GameSession())
			{
				StartFight(game);
				game.Do("click " + Panel + "btnPet");
				// Switching pets first asks the server; the team screen opens after a
				// BtnChangePetResp with resp 0.
				Assert.NotNull(game.WaitForSent("OnBtnChangePet"));
				game.server.SendJson("{\"proto\":\"BtnChangePetResp\",\"resp\":0,\"msg\":\"\"}");
				string screen = game.See("Dlg/Fight/DlgFight_SelPet");
				// only the pet out reads 战斗中: the four empty cells show nothing
				Assert.Equal(1, screen.Split("labInFight  label \"战斗中\"").Length - 1);
				Assert.Contains("labName  label \"火尾狐\"", screen);
				game.Do("click Dlg/Fight/DlgFight_SelPet/goPetsParent/p");
				Assert.Contains("labName  label \"居合斩\"", game.See("Dlg/Fight/DlgFight_SelPet2"));
				Assert.Null(GameObject.Find("Dlg/Fight/DlgFight_SelPet2/btnChangePet"));
				// 火尾狐 has two moves: both views hide the rows of the first pet's third and fourth
				game.Do("click Dlg/Fight/DlgFight_SelPet2/btnDetail");
				Assert.Contains("labSkillName  label \"电光一闪\"", game.See("panelDetail"));
				// Tab 1 selects the second pet, whose special attribute is 猛火.
				game.Do("click Dlg/Fight/DlgFight_SelPet2/1");
				Assert.Contains("labSpecAttr  label \"猛火\"", GameLoop.Tree());
				Assert.DoesNotContain("电光一闪", GameLoop.Tree());
				game.Do("click Dlg/Fight/DlgFight_SelPet2/btnBack");
				Assert.DoesNotContain("居合斩", GameLoop.Tree());
				game.Do("click Dlg/Fight/DlgFight_SelPet2/btnChangePet");
				JsonData act = JsonMapper.ToObject(game.WaitForSent("FightAction"))["act"];
				// Switching is action type 1, with the chosen Pet2 in j.
				Assert.Equal(1, (int)act["a"]);
				Assert.Equal(PetJobs.Pet2, (string)act["j"]["pet"]);
			}
		}

		[Fact]
		public void FaintedPetIsRefusedAndAReplacementMustBeChosen()
		{
			using (GameSession game = new GameSession())
			{
				// hp2 0 leaves the reserve Pet2 fainted. State 3 opens the pet choice, and backing
				// out of it is refused with a message while the dialog stays open.
				StartFight(game, 0, "{}", 0);
				game.server.SendJson("{\"proto\":\"FighterStateChanged\",\"num\":3}");
				game.See("Dlg/Fight/DlgFight_SelPet");
				game.Do("click Dlg/Fight/DlgFight_SelPet/btnBack");
				Assert.Contains("label \"必须选择替换的精灵！\"", game.See("必须选择"));
				Assert.NotNull(GameObject.Find("Dlg/Fight/DlgFight_SelPet"));
				game.Do("click Dlg/Fight/DlgFight_SelPet/goPetsParent/p");
				game.See("Dlg/Fight/DlgFight_SelPet2");
				game.Do("click Dlg/Fight/DlgFight_SelPet2/1");
				// Tab 1 is the fainted Pet2, which shows 0 HP and the 濒死 buff and offers neither a
				// change nor a heal button.
				Assert.Contains("labCurHp  label \"0\"", GameLoop.Tree());
				Assert.Null(GameObject.Find("Dlg/Fight/DlgFight_SelPet2/btnChangePet"));
				Assert.Null(GameObject.Find("Dlg/Fight/DlgFight_SelPet2/btnHeal"));
				Assert.Contains("labBuff  label \"濒死\"", GameLoop.Tree());
				// the healthy pet shows no 濒死 (the team list under it still marks the fainted one)
				game.Do("click Dlg/Fight/DlgFight_SelPet2/0");
				string screen = GameLoop.Tree();
				// The search starts at the SelPet2 dialog's entry in the tree dump, so the earlier
				// team list is left out.
				Assert.DoesNotContain("濒死", screen.Substring(screen.IndexOf("Dlg/Fight/DlgFight_SelPet2")));
				// Calling OnChangePet directly with the fainted pet must send nothing: five game
				// steps pass without a FightAction or FighterChoosePet packet.
				UIFight.cs.OnChangePet(WorldProxy.instance.curFight.myFighter.team.pets[1], null);
				GameLoop.Step(5);
				Assert.DoesNotContain(game.server.Received, p => p.Contains("FightAction") || p.Contains("FighterChoosePet"));
			}
		}

		[Fact]
		public void FaintedPetIsReplacedAndTheNewOneShowsNoFaintMark()
		{
			using (GameSession game = new GameSession())
			{
				StartFight(game);
				game.server.SendJson("{\"proto\":\"FighterStateChanged\",\"num\":2}");
				game.server.SendJson("{\"proto\":\"FightRoundBegin\",\"num\":1}");
				// The own pet at 0 HP gets 濒死 on its state label. The next group swaps Pet2 in,
				// after which the name reads 火尾狐 and the state label is hidden.
				game.server.SendJson(Nodes("[" + Node("DeltaHp", 0, 0, 300, "{\"CurHp\":0}") + "]"));
				Assert.Contains("labState  label \"濒死\"", game.See("濒死"));
				game.server.SendJson(Nodes("[" + Node("FighterLeave", 0, 0, 800) + "," + Node("FighterEnter", 800, 0, 800, "{\"pet\":\"" + PetJobs.Pet2 + "\"}") + "]"));
				FighterStateInfo mine = FightMonitor.cs.GetFighterStateAt(0);
				GameSession.WaitUntil(() => mine.labName.text == "火尾狐");
				Assert.Equal("火尾狐", mine.labName.text);
				Assert.False(mine.labState.gameObject.activeInHierarchy);
			}
		}

		[Fact]
		public void RunAsksTheServerAndSurrenderSendsItsAction()
		{
			using (GameSession game = new GameSession())
			{
				int serial = StartFight(game);
				game.Do("click " + Panel + "btnEscape");
				// In a type 0 fight, escape asks the server, sending the fighter position; a
				// refusal (resp 1) shows its message and leaves the controls open.
				Assert.Equal(0, (int)JsonMapper.ToObject(game.WaitForSent("OnBtnEscape"))["pos"]);
				game.server.SendJson("{\"proto\":\"BtnEscapeResp\",\"resp\":1,\"msg\":\"逃不掉了！\"}");
				game.See("逃不掉了！");
				Assert.True(CanOperate());
				game.server.SendJson("{\"proto\":\"FightEnd\",\"num\":1}");
				GameSession.WaitUntil(() => GameObject.Find("PanelFight") == null);

				// Type 1 with the surrender prop makes escape open a surrender dialog, which sends
				// action type 4 without any OnBtnEscape.
				game.server.SendJson(FightStart(serial, 1, "{\"surrender\":\"1\"}"));
				game.See("PanelFight");
				GameSession.WaitUntil(CanOperate);
				game.server.ClearReceived();
				game.Do("click " + Panel + "btnEscape");
				Assert.Contains("label \"要放弃对战，\\n直接投降吗？\"", game.See("Dlg/Fight/DlgFight_Surrender"));
				game.Do("click Dlg/Fight/DlgFight_Surrender/btnSurrender");
				Assert.Equal(4, (int)JsonMapper.ToObject(game.WaitForSent("FightAction"))["act"]["a"]);
				Assert.Null(game.server.Received.Find(p => p.Contains("OnBtnEscape")));
			}
		}

		[Fact]
		public void WinShowsGainsAndLearningAndLossShowsTheLoseMessage()
		{
			using (GameSession game = new GameSession())
			{
				int serial = StartFight(game);
				string learner = Pet(PetJobs.Pet1, 1, 6, 20, 33, 45, 10, 33);
				game.server.SendJson(Nodes("[" + string.Join(",",
					Node("DeltaExp", 0, 0, 500, "{\"exp\":4550}"),
					Node("PetLevelUp", 500, 0, 1000, "{\"pet\":\"" + PetJobs.Pet1 + "\",\"lv\":6}"),
					Node("PetLearnSkill", 1500, 0, 99500, "{\"pet\":" + learner + ",\"sk\":16,\"lv\":6}")) + "]"));
				// The level-up to 6 opens a dialog showing the stat gain, and the PetLearnSkill
				// node then offers move 16.
				Assert.Contains("labDelta0  label \"+2\"", game.See("Dlg/Fight/DlgFighterLevelUp"));
				Assert.Contains("学习新招式起风", game.See("Dlg/Fight/DlgFight_ForgetOrNot"));
				// Forgetting the first move (33) to learn 16 sends PetLearnSkillInFight with sk 16
				// and del 33.
				game.Do("click Dlg/Fight/DlgFight_ForgetOrNot/btnForget");
				game.See("Dlg/DlgSelSkillToForget");
				game.Do("click Dlg/DlgSelSkillToForget/PetSkills(Clone)/skillContainer/SkillInPetDetail(Clone)");
				game.Do("click Dlg/DlgConfirmForgetSkill/btn0");
				JsonData learn = JsonMapper.ToObject(game.WaitForSent("PetLearnSkillInFight"));
				Assert.Equal(16, (int)learn["sk"]);
				Assert.Equal(33, (int)learn["del"]);
				Assert.NotNull(game.WaitForSent("FightNodesPlayed"));
				// FightEnd num 0 fades out through DlgDarking and returns to the map with no
				// current fight.
				game.server.SendJson("{\"proto\":\"FightEnd\",\"num\":0}");
				game.See("Dlg/DlgDarking");
				GameSession.WaitUntil(() => GameObject.Find("PanelFight") == null);
				Assert.Null(WorldProxy.instance.curFight);
				Assert.Contains("MainRole", GameLoop.Tree());

				game.server.SendJson(FightStart(serial, 1, "{}"));
				game.See("PanelFight");
				// NpcTalk shows its sections one click at a time; the next group's BackToPC then
				// puts its message on the lose dialog.
				game.server.SendJson(Nodes("[" + Node("NpcTalk", 0, 1, 99500, "{\"Npc\":1020101,\"Section\":[\"你还差得远呢！\",\"下次再来吧。\"]}") + "]",
					"[" + Node("BackToPC", 0, 0, 2000, "{\"msg\":\"Ash被送回了精灵中心\"}") + "]"));
				Assert.Contains("labContent  label \"你还差得远呢！\"", game.See("Dlg/DlgNpcTalkInFight"));
				game.Do("click Dlg/DlgNpcTalkInFight/btn");
				game.See("下次再来吧。");
				game.Do("click Dlg/DlgNpcTalkInFight/btn");
				Assert.Contains("labMsg  label \"Ash被送回了精灵中心\"", game.See("Dlg/Fight/dlgfightLose"));
				game.server.SendJson("{\"proto\":\"FightEnd\",\"num\":1}");
				GameSession.WaitUntil(() => GameObject.Find("PanelFight") == null);
				Assert.Null(WorldProxy.instance.curFight);
			}
		}

		[Fact]
		public void RecordReplaysThroughTheFightScreenAndEndsOnTheMap()
		{
			using (GameSession game = new GameSession())
			{
				int serial = EnterWorld(game);
				JsonData start = JsonMapper.ToObject(FightStart(serial, 1, "{}"));
				// The recorded start has the role's fighter in state 0, not waiting for an action.
				start["fighters"][0]["state"] = 0;
				string nodes = Nodes("[" + Node("ShowActionDesc", 0, 0, 500, "{\"msg\":\"叶芽兽使用了\\n撞击\"}") + "," + Node("DeltaHp", 500, 1, 500, "{\"CurHp\":0}") + "]");
				game.server.ClearReceived();
				// The record wraps FightStart, a round start, one node group and FightEnd in data.
				// The replay must play them without opening the controls or answering with
				// FightNodesPlayed.
				game.server.SendJson("{\"proto\":\"PlayFightRecord\",\"guid\":\"R1\",\"arena\":0,\"t\":0,\"pt\":0,\"c0\":0,\"c1\":0,\"win\":0,\"d0\":0,\"d1\":0,\"k0\":0,\"k1\":0,"
					+ "\"side0\":{\"s\":" + serial + ",\"t\":1,\"n\":\"Ash\"},\"side1\":{\"s\":900001,\"t\":2,\"n\":\"wild\"},\"data\":[" + start.ToJson()
					+ ",{\"proto\":\"FightRoundBegin\",\"num\":1}," + nodes + ",{\"proto\":\"FightEnd\",\"num\":0}]}");
				game.See("PanelFight");
				Assert.NotNull(FightMonitor.record);
				FightProxy replayed = FightMonitor.cs.fight;
				Assert.Same(WorldProxy.instance.fightRecord.fight, replayed);
				Assert.False(CanOperate());
				game.See("叶芽兽使用了");
				GameSession.WaitUntil(() => GameObject.Find("PanelFight") == null);
				Assert.Equal(new[] { "第1回合", "    叶芽兽使用了撞击" }, replayed.fightreports.ToArray());
				// The replayed DeltaHp leaves the wild pet at 0 HP in the replayed fight.
				Assert.Equal(0, replayed.GetFighterAt(1).curPet.hp);
				Assert.Null(FightMonitor.record);
				Assert.Contains("MainRole", GameLoop.Tree());
				Assert.DoesNotContain(game.server.Received, p => p.Contains("FightNodesPlayed"));
			}
		}

		static FighterProxy Fighter(FightProxy fight, int pos, FighterType type, int serial, int secFight, int secRound)
		{
			// Builds a fighter without a server: owner type, serial, position and timers are set
			// directly, then the fighter is added to the fight's list.
			FighterOwner owner = new FighterOwner();
			owner.fighterType = type;
			owner.id.serial = serial;
			FighterProxy f = new FighterProxy();
			f.SetFight(fight);
			f.SetOwner(owner);
			f.myPos = pos;
			f.secFight = secFight;
			f.secRound = secRound;
			fight.fighters.Add(f);
			return f;
		}

		[Fact]
		public void WatchedSideIsTheRolesSideAndShowsBelow()
		{
			FightProxy fight = new FightProxy();
			FighterProxy npc = Fighter(fight, 0, FighterType.Npc, 10001, 0, 0);
			FighterProxy role = Fighter(fight, 1, FighterType.Role, 10001, 0, 0);
			// Both fighters share serial 10001, yet only the Role-type one at position 1 matches,
			// so side 1 is watched and drawn below, with the NPC above.
			fight.CalcMonitorFightPos(10001);
			Assert.Equal(1, fight.monitorFightSide);
			Assert.Same(role, fight.GetDownFighter(0));
			Assert.Same(npc, fight.GetUpFighter(0));

			// A serial that matches no role falls back to side 0.
			fight.CalcMonitorFightPos(555);
			Assert.Equal(0, fight.monitorFightSide);
			Assert.Same(npc, fight.GetDownFighter(0));
		}

		[Fact]
		public void FighterTimesShowAsMinutesAndSeconds()
		{
			FightProxy fight = new FightProxy();
			Fighter(fight, 0, FighterType.Role, 1, 125, 30);
			Fighter(fight, 1, FighterType.Role, 2, 3599, 0);
			// 125 s reads 02:05, 30 s reads 00:30 and 3599 s reads 59:59; a round time of 0 reads
			// 00:00.
			Assert.Equal("02:05", fight.GetSideTimeStr(0));
			Assert.Equal("00:30", fight.GetSideRoundTimeStr(0));
			Assert.Equal("59:59", fight.GetSideTimeStr(1));
			Assert.Equal("00:00", fight.GetSideRoundTimeStr(1));
		}

		[Fact]
		public void NodesAreTimedAfterTheOnesBeforeAndLongNodesEndTheirGroup()
		{
			FVENodeMgr mgr = new FVENodeMgr();
			FightVisualEffectNode a = mgr.AddNode(new FightVisualEffectNode { nodeType = "SE", duration = 300 });
			FightVisualEffectNode b = mgr.AddNode(new FightVisualEffectNode { nodeType = "DeltaHp", duration = 500 });
			mgr.AddDelay(200);
			FightVisualEffectNode c = mgr.AddNode(new FightVisualEffectNode { nodeType = "NpcTalk", ms = 10, duration = 99500 });
			FightVisualEffectNode d = mgr.AddNode(new FightVisualEffectNode { nodeType = "ShowActionDesc", duration = 100 });
			// Each node starts after the previous one ends: a at 0, b at a's end 300, then c at
			// b's end 800 plus the 200 delay plus its own ms 10, giving 1010.
			Assert.Equal(new[] { 0, 300, 1010 }, new[] { a.ms, b.ms, c.ms });
			// The long NpcTalk closes its group, so d opens a second group at 0, making 2 groups.
			Assert.Equal(0, d.ms);
			Assert.Equal(2, mgr.Count);

			FVENodeMgr back = new FVENodeMgr();
			// A round trip through JSON must keep c as the third node of the first group, still at
			// 1010 ms.
			back.FromJsonData(mgr.ToJsonData());
			Assert.Equal("NpcTalk", back.nodes[0][2].nodeType);
			Assert.Equal(1010, back.nodes[0][2].ms);
		}
	}
}
