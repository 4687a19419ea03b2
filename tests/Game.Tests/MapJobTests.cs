using System;
using System.IO;
using LitJson;
using PokeMon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Jobs on the map: each starts from the game's start, enters map 10201 through the world's
	/// flow, and plays the server's part with the packet a person types at the server's console.
	/// </summary>
	public class MapJobTests
	{
		/// <summary>
		/// Every test takes the full register, create-role and map-load path; the role name 小智 is
		/// what later checks expect in talk text, story output and the Fishing and FlyToPos
		/// packets.
		/// </summary>
		static void EnterMap(GameSession game)
		{
			game.EnterWorld("小智");
		}

		/// <summary>Sends the packet as the server's console does and waits for the text.</summary>
		static string Answer(GameSession game, string json, string text)
		{
			// The server pushes the packet unasked; See then waits for the text plus two frames,
			// so a just-opened dialog has wired its buttons before the caller clicks.
			game.server.SendJson(json);
			return game.See(text);
		}

		/// <summary>
		/// One option whose ex is "go", two lines spoken by NPC 1020101 and callback cb1; the test
		/// expects {RoleName} filled with 小智, and NpcTalkDone to echo the option id as s, ex as op
		/// and cb as tp.
		/// </summary>
		const string Talk = @"{""proto"":""ShowNpcTalk"",""data"":{""t"":101,""npc"":1,""a"":"""",""as"":0,""o"":[{""id"":1,""lab"":""好的"",""icon"":"""",""ex"":""go""}],""s"":[{""s"":1020101,""t"":0,""c"":""你好，{RoleName}！""},{""s"":1020101,""t"":0,""c"":""要去冒险吗？""}],""cb"":""cb1""}}";

		[Fact]
		public void TappedNpcTalksAndTheChosenOptionGoesBack()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				game.Do("click Npc1020101_1_木村博士/btnBox");
				// TapNpc goes out before any server answer, carrying npc 1 for the NPC object
				// named Npc1020101_1_木村博士.
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("TapNpc"))["npc"]);

				string screen = Answer(game, Talk, "Dlg/Dlgtalk");
				Assert.Contains("labNpcName  label \"木村博士\"", screen);
				Assert.Contains("你好，小智！", screen);
				// The option list is checked only after this click on the content.
				game.Do("click Dlg/Dlgtalk/btnContent");
				Assert.Contains("labOpt  label \"好的\"", game.See("好的"));
				game.Do("click Dlg/Dlgtalk/listBig/NpcTalkOpt(Clone)/btnOpt");
				JsonData done = JsonMapper.ToObject(game.WaitForSent("NpcTalkDone"));
				Assert.Equal(1, (int)done["s"]);
				Assert.Equal("go", (string)done["op"]);
				Assert.Equal("cb1", (string)done["tp"]);
			}
		}

		[Fact]
		public void MapButtonChallengesTheNpcOfTheTypedId()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				game.Do("click UIMap/goContainer/btnChallengeNpc");
				Assert.Contains("请输入要挑战的npc的ID", game.See("Dlg/DlgInput"));
				game.Do("type Dlg/DlgInput/inputCmd 1020103");
				game.Do("click Dlg/DlgInput/btnOK");
				// The typed text is parsed to an int, so the packet holds 1020103 as a number.
				Assert.Equal(1020103, (int)JsonMapper.ToObject(game.WaitForSent("ChallengeNpc"))["npc"]);
			}
		}

		[Fact]
		public void MapButtonWaitsForPvpUntilCancelled()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				game.Do("click UIMap/goContainer/btnWaitPvp");
				Assert.Contains("Please wait ...", game.See("Dlg/DlgWaitPvp"));
				// Starting the wait sends message "1" as a string; cancelling sends "0".
				Assert.Equal("1", (string)JsonMapper.ToObject(game.WaitForSent("WaitPvp"))["message"]);
				// Without clearing, the next WaitForSent("WaitPvp") could return the "1" packet
				// again.
				game.server.ClearReceived();
				game.Do("click Dlg/DlgWaitPvp/btnOK");
				Assert.Equal("0", (string)JsonMapper.ToObject(game.WaitForSent("WaitPvp"))["message"]);
			}
		}

		[Fact]
		public void EditorStartOpensTheGmBoxWhichSendsTheCommand()
		{
			using (GameSession game = new GameSession("--editor"))
			{
				EnterMap(game);
				// The --editor start is what lets this key chord open the GM box.
				game.Do("key LeftControl Return");
				Assert.Contains("Dlg/DlgGmCmd", game.See("Dlg/DlgGmCmd"));
				game.Do("type Dlg/DlgGmCmd/inputCmd additem 201001 5");
				game.Do("click Dlg/DlgGmCmd/btnOK");
				Assert.Equal("additem 201001 5", (string)JsonMapper.ToObject(game.WaitForSent("GmCmd"))["cmd"]);
			}
		}

		public void ServerOpensScreensAndGetsTheAnswers()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				Answer(game, @"{""proto"":""ShowUI"",""ui"":""TipsAddItem"",""param"":""你获得了新的徽章！""}", "你获得了新的徽章！");
				game.server.SendJson(@"{""proto"":""CloseUI"",""ui"":""TipsAddItem""}");
				// CloseUI removes the tip by its ui name.
				GameSession.WaitUntil(() => !GameLoop.Tree().Contains("TipsAddItem"));
				Assert.DoesNotContain("TipsAddItem", GameLoop.Tree());

				Answer(game, @"{""proto"":""ShowConfirmDlg"",""msg"":""要治疗精灵吗？"",""todo"":7}", "要治疗精灵吗？");
				game.Do("click Dlg/DlgConfirm/btnOK");
				JsonData resp = JsonMapper.ToObject(game.WaitForSent("ConfirmResp"));
				Assert.Equal(0, (int)resp["resp"]);
				Assert.Equal(7, (int)resp["todo"]);

				Answer(game, @"{""proto"":""ShowInputDlg"",""title"":""给小镇起个名字"",""todo"":8}", "Dlg/DlgInput");
				// The typed text has spaces around it, yet the reply must be "新叶", so the answer
				// is trimmed.
				game.Do("type Dlg/DlgInput/inputCmd  新叶 ");
				game.Do("click Dlg/DlgInput/btnOK");
				Assert.Equal("新叶", (string)JsonMapper.ToObject(game.WaitForSent("InputDlgResp"))["resp"]);

				// The item and NPC ids become names in the message: 204001 as 橙橙果, 1020101 as
				// 木村博士.
				Answer(game, @"{""proto"":""Item&Npc"",""item"":204001,""npc"":1020101,""cnt"":2}", "从木村博士那里获得了橙橙果 x2！");
				Assert.Contains("口袋", game.WaitFor("口袋"));

				// with the confirm step, saying no answers resp 0 without a name
				Answer(game, @"{""proto"":""RenamePet"",""confirm"":1,""t"":""起个名字"",""c"":1,""pet"":""p1""}", "Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnCancel");
				Assert.Equal(0, (int)JsonMapper.ToObject(game.WaitForSent("RenamePet"))["resp"]);
				// Clears the cancelled RenamePet so the next wait gets the second answer.
				game.server.ClearReceived();
				Answer(game, @"{""proto"":""RenamePet"",""confirm"":0,""t"":""起个名字"",""c"":0,""pet"":""p1""}", "Dlg/DlgRename");
				// With confirm 0 the rename dialog opens directly, and c 0 leaves it without a
				// cancel button.
				Assert.DoesNotContain("btnCancel", GameLoop.Tree());
				game.Do("type Dlg/DlgRename/input 小火");
				game.Do("click Dlg/DlgRename/btnOK");
				JsonData rename = JsonMapper.ToObject(game.WaitForSent("RenamePet"));
				Assert.Equal("小火", (string)rename["val"]);
				Assert.Equal(1, (int)rename["resp"]);

				game.Do("click UIMap/goContainer/mainBall");
				game.See("Dlg/DlgMainMenu");
				// Lock with num 1 closes the open main menu.
				game.server.SendJson(@"{""proto"":""Lock"",""num"":1}");
				GameSession.WaitUntil(() => !GameLoop.Tree().Contains("Dlg/DlgMainMenu"));
				Assert.DoesNotContain("Dlg/DlgMainMenu", GameLoop.Tree());

				// life 1 makes the notice go away by itself, which the wait below needs.
				Answer(game, @"{""proto"":""Notice"",""type"":0,""content"":""十分钟后维护"",""life"":1}", "十分钟后维护");
				GameSession.WaitUntil(() => !GameLoop.Tree().Contains("十分钟后维护"));
				Assert.DoesNotContain("十分钟后维护", GameLoop.Tree());
			}
		}

		[Fact]
		public void BillboardShowsTheTextOfItsKey()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				// The content is a key; the dialog shows the text it maps to, title and body split
				// by a newline.
				string screen = Answer(game, @"{""proto"":""ShowBillboard"",""content"":""board_1020104""}", "Dlg/DlgMsg");
				Assert.Contains("labelMsg  label \"新叶镇\\n被树林环绕的宁静小镇，博士的研究所就在这里。\"", screen);
			}
		}

		[Fact]
		public void StoryScriptRunsAloneAndHearsTheRoleWalk()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				const string DoLua = @"{""proto"":""DoLua"",""lua"":""story/welcome""}";
				Answer(game, DoLua, "故事开始：小智");
				// A second DoLua arrives while the first script runs; Assert.Single below checks
				// it did not add another StoryLua.
				game.server.SendJson(DoLua);
				game.Do("key LeftArrow");
				// The walk to (9,11) is reported by the running script.
				Assert.Contains("走到了(9,11)", game.See("走到了(9,11)"));
				Assert.Single(WorldHost.cs.GetComponents<StoryLua>());

				// Sets the tap position on the map container before the click that ends the story.
				game.Do("type UIMap/goContainer 5 2");
				game.Do("click UIMap/goContainer");
				Assert.Contains("故事结束", game.See("故事结束"));
				// StoryLua.cs is cleared when the story ends, and the next DoLua starts a script
				// again.
				Assert.Null(StoryLua.cs);
				Answer(game, DoLua, "故事开始");
				Assert.NotNull(StoryLua.cs);
			}
		}

		[Fact]
		public void FishingPlantsAndPicksShowOnTheMap()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				// The packet carries the role's serial, so the fishing state belongs to the main
				// role; tool 236001 shows as sprite item_236001, and tool 0 closes the dialog.
				string screen = Answer(game, @"{""proto"":""Fishing"",""s"":" + WorldProxy.instance.mainRole.id.serial + @",""t"":1,""n"":""小智"",""tool"":236001}", "Dlg/DlgFishing");
				Assert.Contains("sprFishingTool  sprite \"item_236001\"", screen);
				game.server.SendJson(@"{""proto"":""Fishing"",""s"":" + WorldProxy.instance.mainRole.id.serial + @",""t"":1,""n"":""小智"",""tool"":0}");
				GameSession.WaitUntil(() => !GameLoop.Tree().Contains("DlgFishing"));
				Assert.DoesNotContain("DlgFishing", GameLoop.Tree());

				// Planted three hours before now, so the state the plant manager derives from this
				// time is asserted as 4.
				int planted = PokeMon.Timer.TimestampNow() - 3 * 3600;
				Answer(game, @"{""proto"":""PlantData"",""m"":10201,""x"":11,""y"":13,""p"":223001,""t"":" + planted + @",""w"":0}", "berryInMap(Clone)");
				Assert.Equal(4, WorldProxy.instance.mainRole.plantMgr.GetPlantAt(10201, 11, 13).GetState());

				Assert.Contains("Pick2", GameLoop.Tree());
				// Map_Pick with id 2 removes the Pick2 object from the map.
				game.server.SendJson(@"{""proto"":""Map_Pick"",""data"":{""uid"":" + WorldProxy.instance.mainRole.id.serial + @",""id"":2,""dt"":0}}");
				GameSession.WaitUntil(() => !GameLoop.Tree().Contains("Pick2"));
				Assert.DoesNotContain("Pick2", GameLoop.Tree());
			}
		}

		[Fact]
		public void WorldMapTellsOfThePlacesUnderTheTapAndFlyMovesTheRole()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				game.server.SendJson(@"{""proto"":""ItemData"",""data"":{""uid"":" + WorldProxy.instance.mainRole.id.serial + @",""id"":231016,""dt"":0,""cnt"":1}}");
				// Waits until the role holds item 231016 before the world map is opened.
				GameSession.WaitUntil(() => WorldProxy.instance.mainRole.itemMgr.GetItemCount(231016) > 0);
				game.Do("click UIMap/goContainer/mainBall");
				game.See("Dlg/DlgMainMenu");
				game.Do("click Dlg/DlgMainMenu/btn6");
				game.See("btnMyPos");
				// Sets where the tap on the world map falls before the click.
				game.Do("type Dlg/DlgWorld/dragObj 450 950");
				game.Do("click Dlg/DlgWorld/dragObj");
				string screen = game.See("Dlg/DlgWorldMapIntro");
				Assert.Contains("新叶镇  toggle on", screen);
				Assert.Contains("被树林环绕的宁静小镇", screen);
				// Choosing another place switches the description and turns 新叶镇 off.
				game.Do("click Dlg/DlgWorldMapIntro/新叶道路");
				screen = GameLoop.Tree();
				Assert.Contains("常有野生精灵出没", screen);
				Assert.Contains("新叶镇  toggle off", screen);

				RoleProxy role = WorldProxy.instance.mainRole;
				game.server.SendJson(@"{""proto"":""FlyToPos"",""id"":{""s"":" + role.id.serial + @",""t"":1,""n"":""小智""},""pos"":{""m"":10201,""i"":1,""x"":3,""y"":17,""h"":3},""move"":{""x"":3,""y"":17,""a"":1,""sp"":100,""rd"":0,""fc"":2}}");
				// The role moves only after the FlyToPos packet is handled, so the position is
				// polled.
				GameSession.WaitUntil(() => role.pos.grid == new GridPos(3, 17));
				Assert.Equal(new GridPos(3, 17), role.pos.grid);
			}
		}

		[Fact]
		public void SoundSwitchesPersistAcrossARestart()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				game.Do("click UIMap/goContainer/mainBall");
				game.See("Dlg/DlgMainMenu");
				game.Do("click Dlg/DlgMainMenu/btn9");
				game.See("游戏设置");
				game.Do("click Dlg/DlgSetting/list/DlgSetting_Btn(Clone)");
				game.See("Dlg/DlgSettingSnd");
				game.Do("click Dlg/DlgSettingSnd/btnMusic");
				game.Do("click Dlg/DlgSettingSnd/btnSnd");
				string screen = GameLoop.Tree();
				Assert.Contains("labMusic  label \"关\"", screen);
				Assert.Contains("labSnd  label \"关\"", screen);
				Assert.Contains("labClickMove  label \"开\"", screen);

				// Restarts the game in the same data folder; the switches are forced on first so
				// only the saved settings can turn them off again.
				GameLoop.Reset();
				GameSetting.music = true;
				GameSetting.snd = true;
				Program.Start(new[] { "--server", game.server.BaseUrl, "--data", Path.Combine(game.dataDir, "client") });
				// Two frames, as GameSession runs after its own start.
				GameLoop.Step(2);
				Assert.False(GameSetting.music);
				Assert.False(GameSetting.snd);
				Assert.True(GameSetting.clickMove);
			}
		}

		[Fact]
		public void ShortcutBarRidesAndQuestLogCountsDown()
		{
			using (GameSession game = new GameSession())
			{
				EnterMap(game);
				int serial = WorldProxy.instance.mainRole.id.serial;
				// Gives one shortcut item, the ride 561001, and a quest whose Expire is two
				// seconds ahead.
				game.server.SendJson(@"{""proto"":""PropMgr"",""data"":{""NoDual"":""0"",""shortcut"":""[561001]""}}");
				int expire = PokeMon.Timer.TimestampNow() + 2;
				game.server.SendJson(@"{""proto"":""Quest"",""data"":{""uid"":" + serial + @",""id"":100001,""dt"":1,""prop"":""{\""Prog\"":\""0/1\"",\""Expire\"":\""" + expire + @"\""}""}}");
				// Both must arrive before the shortcut bar and quest log are opened.
				GameSession.WaitUntil(() => WorldProxy.instance.mainRole.shortcutItems.Count == 1 && WorldProxy.instance.mainRole.questMgr.GetCurQuests().Count == 1);

				game.Do("click MainRole/btnBox");
				Assert.Contains("labText  label \"自行车 开\"", game.See("自行车"));
				game.Do("click Dlg/DlgShortcut/listView/DlgShortcut_Item(Clone)");
				// Choosing the shortcut item sends ChangeRide with the item id.
				Assert.Equal(561001, (int)JsonMapper.ToObject(game.WaitForSent("ChangeRide"))["ride"]);

				game.Do("click UIMap/goContainer/mainBall");
				game.See("Dlg/DlgMainMenu");
				game.Do("click Dlg/DlgMainMenu/btn4");
				string screen = game.WaitFor("剩余时间:");
				Assert.Contains("labTitle  label \"店员的委托\"", screen);
				// Once the two seconds pass, the countdown turns to 超时.
				Assert.Contains("超时", game.WaitFor("超时"));
			}
		}
	}
}
