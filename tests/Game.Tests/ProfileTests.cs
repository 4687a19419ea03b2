/*
 * Opens the trainer's self info from the main menu and checks the profile screens it leads to:
 * titles, medals, fame and gym badges. Each test enters the world as "Ash", taps its way into a
 * dialog, and reads either the screen text or sprite tints taken from the live Unity objects. Part
 * cuts the screen text down to start at one dialog's root, so the assertions do not match text
 * from screens behind it. When a test needs a server reply, it sends a packet and waits until the
 * client has applied it before tapping again.
 */
using LitJson;
using PokeMon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The trainer's profile from the main menu: self info, titles, medals, fame and gym badges, with
	/// the role of stubs/GameServer/role.json (title 1, medal 1, badges 101 and 102, fame 1 at 4500
	/// and fame 11 at -3500).
	/// </summary>
	public class ProfileTests
	{
		/// <summary>Registers, enters the map with a new role, and opens self info from the main menu.</summary>
		static string OpenSelfInfo(GameSession game)
		{
			game.EnterWorld("Ash");
			game.Do("click UIMap/goContainer/mainBall");
			game.See("Dlg/DlgMainMenu");
			game.Do("click Dlg/DlgMainMenu/btn3");
			// See returns the whole tree, and only the part from DlgSelfInfo on is kept for the
			// caller.
			return Part(game.See("Dlg/DlgSelfInfo"), "Dlg/DlgSelfInfo");
		}

		/// <summary>The screen from the object named start on.</summary>
		static string Part(string screen, string start)
		{
			// The added newline keeps a longer object name that begins with start from matching.
			// "Dlg/DlgTitle\n" does not match "Dlg/DlgTitleX". The result runs to the end of the
			// screen, not just to the end of that object.
			int i = screen.IndexOf(start + "\n");
			// A missing start gives an empty string, so a Contains check then fails instead of
			// throwing.
			return i < 0 ? "" : screen.Substring(i);
		}

		/// <summary>The tint of the named sprite in the list's nth row (from 1).</summary>
		static Color Tint(string list, int n, string sprite)
		{
			// Rows are counted from 1, so n of 2 reads child 1. A missing list or sprite makes
			// Find return null and the chain throws.
			return GameObject.Find(list).transform.GetChild(n - 1).Find(sprite).GetComponent<UISprite>().color;
		}

		[Fact]
		public void SelfInfoShowsTheTrainer()
		{
			using (GameSession game = new GameSession())
			{
				string screen = OpenSelfInfo(game);
				Assert.Contains("labName  label \"Ash\"", screen);
				// The value is checked with its thousands separator, as the label formats it.
				Assert.Contains("labP  label \"3,000\"", screen);
				Assert.Contains("labPvpLv  label \"1\"", screen);
				Assert.Contains("RoleLihuiInDlg(Clone)", screen);
			}
		}

		[Fact]
		public void WornTitleShowsOnSelfInfoAndNameTag()
		{
			using (GameSession game = new GameSession())
			{
				OpenSelfInfo(game);
				game.Do("click Dlg/DlgSelfInfo/btnChenghao");
				string screen = Part(game.See("Dlg/DlgTitle"), "Dlg/DlgTitle");
				Assert.Contains("labTitle  label \"精灵收集者\"", screen);
				// a title not owned can't be worn
				game.Do("click Dlg/DlgTitle/list/TitleItem(Clone)#2");
				// The check reads the current tree through Part, because nothing new appears to
				// wait for after tapping a title that is not owned.
				Assert.DoesNotContain("btnActive", Part(GameLoop.Tree(), "Dlg/DlgTitle"));
				Assert.Equal(Color.gray, Tint("Dlg/DlgTitle/list", 2, "sprTitle"));
				game.Do("click Dlg/DlgTitle/list/TitleItem(Clone)#1");
				game.Do("click Dlg/DlgTitle/btnActive");
				JsonData sent = JsonMapper.ToObject(game.WaitForSent("SetTitle"));
				Assert.Equal(1, (int)sent["tid"]);
				Assert.Contains("labActive  label \"取消激活\"", Part(GameLoop.Tree(), "Dlg/DlgTitle"));
				Assert.Contains("labTitle  label \"新人训练家\"", Part(GameLoop.Tree(), "Dlg/DlgSelfInfo"));
				// the server answers with the role's new look, which the name tag shows
				int serial = WorldProxy.instance.mainRoleSerial;
				game.server.SendJson("{\"proto\":\"RoleVisualData\",\"id\":{\"s\":" + serial + ",\"t\":1,\"n\":\"Ash\"},\"visual\":{\"sex\":1,\"body\":1,\"cloth\":2,\"face\":0,\"hair\":3,\"hair_color\":101,\"hat\":0,\"tag\":0,\"bubble\":0,\"ride\":0,\"title\":1}}");
				// The title label must sit directly under the name label at this indentation.
				string tag = "lab  label \"Ash\"\n        labTitle  label \"新人训练家\"";
				Assert.Contains(tag, game.WaitFor(tag));
				// pressing again takes the title off
				game.server.ClearReceived();
				game.Do("click Dlg/DlgTitle/btnActive");
				Assert.Equal(0, (int)JsonMapper.ToObject(game.WaitForSent("SetTitle"))["tid"]);
				Assert.Contains("labActive  label \"激活\"", Part(GameLoop.Tree(), "Dlg/DlgTitle"));
			}
		}

		[Fact]
		public void MedalsNeedTheBoxAndListOwnedAndMissing()
		{
			using (GameSession game = new GameSession())
			{
				OpenSelfInfo(game);
				game.Do("click Dlg/DlgSelfInfo/btnJiangpai");
				// Without item 235011 in the bag, the medal button gives a message instead of
				// opening DlgMedal.
				Assert.Contains("还没有获得奖牌盒", game.See("Dlg/DlgMsg"));
				game.server.SendJson("{\"proto\":\"ItemData\",\"data\":{\"uid\":" + WorldProxy.instance.mainRoleSerial + ",\"id\":235011,\"dt\":0,\"cnt\":1}}");
				// This waits until the item manager counts the box, so the second tap cannot still
				// see an empty bag.
				GameSession.WaitUntil(() => WorldProxy.instance.mainRole.itemMgr.GetItemCount(235011) > 0);
				game.Do("click Dlg/DlgSelfInfo/btnJiangpai");
				// See waits for the date label rather than the dialog, since the rows can be
				// filled after the dialog appears.
				string screen = Part(game.See("labDate  label \"2026年01月01日获得\""), "Dlg/DlgMedal");
				Assert.Contains("labDate  label \"2026年01月01日获得\"", screen);
				Assert.Contains("labName  label \"收集者\"", screen);
				// medal 2 follows medal 1 and shows only once won
				Assert.DoesNotContain("对战好手", screen);
				// Owned medals keep a white background; a medal not yet won is grey.
				Assert.Equal(Color.white, Tint("Dlg/DlgMedal/list", 1, "sprBg"));
				Assert.Equal(Color.gray, Tint("Dlg/DlgMedal/list", 2, "sprBg"));
				game.Do("click Dlg/DlgMedal/list/DlgMedal_item(Clone)#2");
				screen = Part(GameLoop.Tree(), "Dlg/DlgMedal");
				Assert.Contains("labDate  label \"尚未获得\"", screen);
				// Tapping the second row fills the detail with that medal's state.
				Assert.Contains("labProg  label \"0/5\"", screen);
			}
		}

		[Fact]
		public void FameShowsEachGroupsStandings()
		{
			using (GameSession game = new GameSession())
			{
				OpenSelfInfo(game);
				game.Do("click Dlg/DlgSelfInfo/btnShengwang");
				game.See("Dlg/DlgFame");
				game.Do("click Dlg/DlgFame/listFame/FameGroupItem(Clone)#1/btn");
				game.Do("click Dlg/DlgFame/listFame/FameGroupItem(Clone)#2/btn");
				string screen = Part(GameLoop.Tree(), "Dlg/DlgFame");
				Assert.Contains("FameItem(Clone)\n          labName  label \"新叶镇\"\n          labProp  label \"友善\"\n          bar  bar 0.25", screen);
				Assert.Contains("FameItem(Clone)\n          labName  label \"新叶道路\"\n          labProp  label \"中立\"\n          bar  bar 0.00", screen);
				Assert.Contains("FameItem(Clone)\n          labName  label \"新叶联盟\"\n          labProp  label \"敌对\"", screen);
			}
		}

		[Fact]
		public void BadgesShowWonOnesAndTheChosenBadge()
		{
			using (GameSession game = new GameSession())
			{
				OpenSelfInfo(game);
				game.Do("click Dlg/DlgSelfInfo/btnHuizhang");
				string screen = Part(game.See("Dlg/DlgHuiZhang"), "Dlg/DlgHuiZhang");
				Assert.Contains("labName  label \"新芽徽章\"", screen);
				// won badges show their icon
				Assert.Contains("sprIcon  sprite \"102\"", screen);
				Assert.DoesNotContain("sprIcon  sprite \"103\"", screen);
				// The "#2" suffix picks the second badge in the box, whose gym master then shows.
				game.Do("click Dlg/DlgHuiZhang/boxParent/BadgeBox(Clone)/badgeParent/BadgeInBox(Clone)#2");
				screen = Part(GameLoop.Tree(), "Dlg/DlgHuiZhang");
				Assert.Contains("labMaster  label \"馆主：岩山\"", screen);
				Assert.Null(GameObject.Find("Dlg/DlgHuiZhang/texNpc").GetComponent<UITexture>().mainTexture);
			}
		}

		[Fact]
		public void NoBadgeYetGivesAMessage()
		{
			using (GameSession game = new GameSession())
			{
				OpenSelfInfo(game);
				game.server.SendJson("{\"proto\":\"BadgeMgr\",\"data\":[]}");
				// This waits until the empty BadgeMgr has cleared the table, so the tap sees no
				// badges and opens DlgMsg instead of DlgHuiZhang.
				GameSession.WaitUntil(() => WorldProxy.instance.mainRole.badgeMgr.table.Count == 0);
				game.Do("click Dlg/DlgSelfInfo/btnHuizhang");
				string screen = game.See("Dlg/DlgMsg");
				Assert.Contains("还没有获得徽章", screen);
				Assert.DoesNotContain("Dlg/DlgHuiZhang", screen);
			}
		}
	}
}
