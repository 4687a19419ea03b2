/*
 * These tests run the client against a GameSession's stub server and check the world: entering the
 * map, walking by key, tap and stick, another role's arrival, moves, menu and exit, map objects
 * that come again, lost links, and channel switches. Server packets go in with SendJson, and the
 * client's own packets are read back through WaitForPacket, WaitForSent or the Received list. Some
 * tests skip the session. One drives MMOClient over a raw loopback socket. Others build a
 * WorldProxy, or a small Map from GridMap, to check heartbeats and path finding directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LitJson;
using MMONetworkFrame;
using PokeMon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldTests
	{
		/// <summary>
		/// An EnterMap packet for a second role, serial 20002, standing at grid (12,12) on map
		/// 10201; the later move, tap and leave packets refer to it by that serial.
		/// </summary>
		const string OtherRole = "{\"proto\":\"EnterMap\",\"id\":{\"s\":20002,\"t\":1,\"n\":\"小霞\"},\"pos\":{\"m\":10201,\"i\":1,\"x\":12,\"y\":12,\"h\":3},\"move\":{\"x\":12,\"y\":12,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":0},\"visual\":{\"sex\":0,\"body\":1,\"cloth\":2,\"face\":0,\"hair\":3,\"hair_color\":101,\"hat\":0,\"tag\":0,\"bubble\":0,\"ride\":0,\"title\":0},\"follow_pets\":[],\"st\":0}";

		/// <summary>
		/// Walks every packet the server received in order and keeps the last EntityMove, giving
		/// the client's latest reported position, or null if it has sent none.
		/// </summary>
		static JsonData LastMove(GameSession game)
		{
			JsonData last = null;
			foreach (string p in game.server.Received)
			{
				JsonData jd = JsonMapper.ToObject(p);
				if ((string)jd["proto"] == "EntityMove")
				{
					last = jd;
				}
			}
			return last;
		}

		[Fact]
		public void NewAccountMakesItsRoleAndEntersTheMap()
		{
			using (GameSession game = new GameSession())
			{
				string screen = game.EnterWorld("小智");
				JsonData enter = JsonMapper.ToObject(game.server.WaitForPacket("EnterGame", 100));
				// The game_key in EnterGame must be the one UserBaseInfo holds from the login.
				Assert.Equal(UserBaseInfo.instance.game_key, (string)enter["game_key"]);
				Assert.Contains("\"proto\":\"InitRole\"", game.server.WaitForPacket("InitRole", 100));
				Assert.Contains("label \"小智\"", screen);
				Assert.Contains("MainRole", screen);
				Assert.Contains("Npc1020101_1_", screen);
				Assert.DoesNotContain("DlgLoadingMap", screen);
				Assert.Equal(10201, WorldProxy.instance.curMap.info.id);
				Assert.Equal(20, WorldProxy.instance.curMap.info.width);
				Assert.Equal(2, WorldProxy.instance.mainRole.petMgr.AlivePetInBag());
				Assert.NotNull(game.server.WaitForPacket("MapLoaded", 100));
			}
		}

		[Fact]
		public void KeysTapAndStickWalkTheRoleAndTellTheServer()
		{
			using (GameSession game = new GameSession())
			{
				game.EnterWorld("小智");
				RoleProxy role = WorldProxy.instance.mainRole;
				game.See("label \"小智\"");
				// The role starts at (10,11), so one LeftArrow should end at (9,11), and the last
				// EntityMove must report x 9.
				Assert.Equal(new GridPos(10, 11), role.pos.grid);

				game.Do("key LeftArrow");
				GameSession.WaitUntil(() => role.pos.grid == new GridPos(9, 11));
				Assert.Equal(9, (int)LastMove(game)["pos"]["x"]);

				// (5,2) lies beyond the block at x 4..7, y 3..5: the path goes round it
				game.Do("type UIMap/goContainer 5 2");
				game.Do("click UIMap/goContainer");
				List<GridPos> passed = new List<GridPos>();
				// Each poll records the current grid, so the check below covers the tiles the role
				// actually stood on.
				GameSession.WaitUntil(() => { passed.Add(role.pos.grid); return role.pos.grid == new GridPos(5, 2); });
				Assert.Equal(new GridPos(5, 2), role.pos.grid);
				// A tile whose GetZdAt is 1 must never be stood on, as in NoPathThroughAWall,
				// where a column of 1s cuts off the path.
				Assert.DoesNotContain(passed, g => WorldProxy.instance.curMap.info.GetZdAt(g) == 1);
				Assert.Equal(2, (int)LastMove(game)["pos"]["y"]);

				GameObject right = GameObject.Find("UIMap/goContainer/PanelMoveCtrl/container/1Right");
				// OnPress true starts walking right and false stops it; the role then finishes the
				// step it is on, which is why the test waits for gridNext.
				right.SendMessage("OnPress", true);
				GameSession.WaitUntil(() => role.pos.grid.x >= 7);
				right.SendMessage("OnPress", false);
				GameSession.WaitUntil(() => role.pos.grid == role.move.gridNext);
				Assert.Equal(2, role.pos.grid.y);
				// Where it stops depends on frame timing, so only a range is checked: at least 7
				// when released, at most 9.
				Assert.InRange(role.pos.grid.x, 7, 9);
			}
		}

		[Fact]
		public void OtherRoleShowsMovesOpensItsMenuAndLeaves()
		{
			using (GameSession game = new GameSession())
			{
				game.EnterWorld("小智");
				game.See("label \"小智\"");
				game.server.SendJson(OtherRole);
				string screen = game.See("label \"小霞\"");
				Assert.Contains("roleInMap(Clone)", screen);

				game.server.SendJson("{\"proto\":\"EntityMove\",\"id\":{\"s\":20002,\"t\":1,\"n\":\"小霞\"},\"pos\":{\"m\":10201,\"i\":1,\"x\":12,\"y\":12,\"h\":3},\"move\":{\"x\":12,\"y\":13,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":2}}");
				RoleProxy other = null;
				// other is assigned inside the lambda, so the wait ends only once the role exists
				// and has reached (12,13).
				GameSession.WaitUntil(() => (other = WorldProxy.instance.curMap.roleMgr.Find(20002)) != null && other.pos.grid == new GridPos(12, 13));
				Assert.Equal(new GridPos(12, 13), other.pos.grid);

				// the server answers TapRole with the options it offers for that role
				game.Do("click roleInMap(Clone)/btnBox");
				Assert.Contains("\"s\":20002", game.WaitForSent("TapRole"));
				game.server.SendJson("{\"proto\":\"ShowUI\",\"ui\":\"DlgOtherRole\",\"role\":20002,\"o\":[{\"id\":1,\"lab\":\"私聊\",\"icon\":\"\",\"ex\":\"\"},{\"id\":2,\"lab\":\"加为好友\",\"icon\":\"\",\"ex\":\"\"}]}");
				Assert.Contains("labOpt  label \"加为好友\"", game.See("加为好友"));
				// "#2" picks the second option row, whose id 2 must come back as op in Role2Role.
				game.Do("click Dlg/DlgOtherRole/listView/NpcTalkOpt(Clone)#2/btnOpt");
				JsonData r2r = JsonMapper.ToObject(game.WaitForSent("Role2Role"));
				Assert.Equal(2, (int)r2r["op"]);
				Assert.Equal(20002, (int)r2r["role"]);

				game.server.SendJson("{\"proto\":\"LeaveMap\",\"s\":20002,\"t\":1,\"n\":\"小霞\"}");
				// After LeaveMap the role's label must leave the tree and roleMgr must no longer
				// find it.
				GameSession.WaitUntil(() => !GameLoop.Tree().Contains("小霞"));
				Assert.DoesNotContain("小霞", GameLoop.Tree());
				Assert.Null(WorldProxy.instance.curMap.roleMgr.Find(20002));
			}
		}

		[Fact]
		public void MapObjectDataAgainKeepsOneMonitorPairOnItsView()
		{
			using (GameSession game = new GameSession())
			{
				game.EnterWorld("小智");
				GameObject box = new GameObject("9001"); // an object the map scene places under its serial
				string data = "{\"proto\":\"MapObjData\",\"id\":{\"s\":9001,\"t\":4,\"n\":\"箱子\"},\"pos\":{\"m\":10201,\"i\":1,\"x\":5,\"y\":7,\"h\":3},\"move\":{\"x\":5,\"y\":7,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":0},\"prop\":{\"state\":\"0\"}}";
				game.server.SendJson(data);
				GameSession.WaitUntil(() => box.GetComponent<EntityMoveMonitor>() != null);
				// The first proxy is kept so the wait below can tell when the second packet has
				// given the view a new owner.
				MapObjProxy first = (MapObjProxy)WorldProxy.instance.curMap.objMgr.Find(9001);
				game.server.SendJson(data.Replace("\"state\":\"0\"", "\"state\":\"1\""));
				// Waits until a monitor owned by something other than first exists; the Single
				// checks then show the old monitor pair was replaced, not added to, and the owner
				// holds state 1 from the second packet.
				GameSession.WaitUntil(() => Array.Exists(box.GetComponents<EntityMoveMonitor>(), m => m.ownerEntity != first));
				Assert.Single(box.GetComponents<EntityMoveMonitor>());
				Assert.Single(box.GetComponents<MapObjMonitor>());
				Assert.Equal(1, ((MapObjProxy)box.GetComponent<EntityMoveMonitor>().ownerEntity).state);
			}
		}

		[Fact]
		public void LostLinkAsksAndYesEntersAgain()
		{
			using (GameSession game = new GameSession())
			{
				game.EnterWorld("小智");
				game.See("label \"小智\"");
				// Clearing first means the EnterGame asserted later can only come from the
				// reconnect.
				game.server.ClearReceived();
				game.server.CloseConnections();
				string screen = game.See("Dlg/DlgConfirm");
				// Once the link drops, the map is torn down before the dialog: no main role and no
				// menu ball.
				Assert.DoesNotContain("MainRole", screen);
				Assert.DoesNotContain("mainBall", screen);
				game.Do("click Dlg/DlgConfirm/btnOK");
				screen = game.See("label \"小智\"");
				Assert.Contains("mainBall", screen);
				Assert.NotNull(game.server.WaitForPacket("EnterGame", 100));
			}
		}

		[Fact]
		public void LostLinkAndNoGoesToLogin()
		{
			using (GameSession game = new GameSession())
			{
				game.EnterWorld("小智");
				game.See("label \"小智\"");
				game.server.CloseConnections();
				game.See("Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnCancel");
				// Cancel leads to the login screen with the dialog closed and no map left.
				string screen = game.See("Dlg/DlgLogin");
				Assert.DoesNotContain("Dlg/DlgConfirm", screen);
				Assert.DoesNotContain("MainRole", screen);
			}
		}

		[Fact]
		public void SwitchingChannelReconnectsWithoutAsking()
		{
			using (GameSession game = new GameSession())
			{
				game.EnterWorld("小智");
				game.See("label \"小智\"");
				DlgChannel.Show();
				game.See("DlgChannel_Item(Clone)");
				GameObject list = GameObject.Find("Dlg/DlgChannel/listChannel");
				// The list fills after showing, so the test waits for both channel items before
				// clicking the second.
				GameSession.WaitUntil(() => list.transform.childCount == 2);
				list.transform.GetChild(1).gameObject.SendMessage("OnClick");
				game.See("Dlg/DlgConfirm");
				// Cleared so MapLoaded and EnterGame must come from the switch.
				game.server.ClearReceived();
				game.Do("click Dlg/DlgConfirm/btnOK");
				GameSession.WaitUntil(() => game.server.WaitForPacket("MapLoaded", 0) != null);
				Assert.NotNull(game.server.WaitForPacket("EnterGame", 0));
				string screen = game.See("label \"小智\"");
				Assert.DoesNotContain("Dlg/DlgConfirm", screen);
				// The second channel is on the next port: with TcpPort 40123 the client connects
				// to 40124 and myChannel is 40124 % 100 = 24.
				Assert.Equal((game.server.TcpPort + 1).ToString(), UserBaseInfo.instance.channelService.Substring(UserBaseInfo.instance.channelService.LastIndexOf(':') + 1));
				Assert.Equal((game.server.TcpPort + 1) % 100, UserBaseInfo.instance.myChannel);
			}
		}

		[Fact]
		public void WorldMapButtonWithoutTheMapSaysSo()
		{
			using (GameSession game = new GameSession())
			{
				game.EnterWorld("小智");
				game.Do("click UIMap/goContainer/mainBall");
				// The menu ball opens the main menu on its first tab; btn6 there must give a
				// message instead of the world map.
				Assert.Contains("tab0  toggle on", game.See("Dlg/DlgMainMenu"));
				game.Do("click Dlg/DlgMainMenu/btn6");
				string screen = game.See("Dlg/DlgMsg");
				Assert.Contains("我还没有获得地图", screen);
				Assert.DoesNotContain("Dlg/DlgWorld", screen);
			}
		}

		[Fact]
		public void ConnectionSplitsJoinedPacketsAndJoinsSplitOnes()
		{
			// Port 0 lets the system pick a free port, read back from LocalEndpoint for the
			// client.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			MMOClient client = new MMOClient();
			client.SetServerConnectString("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			List<string> seen = new List<string>();
			client.RegisterProtocol("P", delegate (JsonData jd) { seen.Add("handler " + (string)jd["n"]); });
			Assert.True(client.Connect());
			using (TcpClient server = listener.AcceptTcpClient())
			{
				NetworkStream s = server.GetStream();
				byte[] a = Connection.ConvertJsonToByteArray(JsonMapper.ToObject("{\"proto\":\"P\",\"n\":\"a\"}"));
				byte[] b = Connection.ConvertJsonToByteArray(JsonMapper.ToObject("{\"proto\":\"P\",\"n\":\"b\"}"));
				byte[] c = Connection.ConvertJsonToByteArray(JsonMapper.ToObject("{\"proto\":\"P\",\"n\":\"c\"}"));
				// Packets a and b plus the first two bytes of c go in one write; c's remaining
				// bytes follow in two more writes with pauses, so the client must both split and
				// join.
				byte[] joined = new byte[a.Length + b.Length + 2];
				a.CopyTo(joined, 0);
				b.CopyTo(joined, a.Length);
				Array.Copy(c, 0, joined, a.Length + b.Length, 2);
				s.Write(joined, 0, joined.Length);
				Thread.Sleep(100);
				s.Write(c, 2, 5);
				Thread.Sleep(100);
				s.Write(c, 7, c.Length - 7);
				Thread.Sleep(200);
			}
			Thread.Sleep(200);
			// The queue callback records proto and, if present, n; Disconnect has no n.
			client.ProcessReceivedPackets(delegate (JsonData jd) { seen.Add("queue " + (string)jd["proto"] + (jd.Keys.Contains("n") ? " " + (string)jd["n"] : "")); });
			listener.Stop();
			// Each packet is handed to its registered handler and then to the queue callback, in
			// arrival order.
			Assert.Equal(new[] { "handler a", "queue P a", "handler b", "queue P b", "handler c", "queue P c", "queue Disconnect" }, seen);
		}

		[Fact]
		public void WorldHandsOneEventAFrame()
		{
			using (GameSession game = new GameSession())
			{
				game.See("Dlg/DlgLogin");
				JsonData first = new JsonData();
				first["msg"] = "first tip";
				first["sec"] = 5;
				JsonData second = new JsonData();
				second["msg"] = "second tip";
				second["sec"] = 5;
				// Both notices are raised in the same frame; after one Step only the first shows,
				// and the second shows on the next.
				WorldProxy.instance.NotifyMonitor("ShowMsg", first);
				WorldProxy.instance.NotifyMonitor("ShowMsg", second);
				GameLoop.Step();
				string screen = GameLoop.Tree();
				Assert.Contains("first tip", screen);
				Assert.DoesNotContain("second tip", screen);
				GameLoop.Step();
				Assert.Contains("second tip", GameLoop.Tree());
			}
		}

		[Fact]
		public void MissedHeartbeatsAreCaughtUpOneAFrame()
		{
			WorldProxy world = new WorldProxy();
			world.curMap = new MapProxy();
			RoleProxy role = new RoleProxy();
			role.followPetMgr = new EntityMgr<FollowPet>();
			world.curMap.roleMgr.Add(role);

			// 0.2 s covers four beats: one is counted in this update, and the three owed follow
			// one per update even with no time passing, then none.
			world.Update(0.2f);
			Assert.Equal(1, role.heart_beat_count);
			world.Update(0f);
			world.Update(0f);
			world.Update(0f);
			Assert.Equal(4, role.heart_beat_count);
			world.Update(0f);
			Assert.Equal(4, role.heart_beat_count);
			// 0.03 s frames: beats at 0.06, 0.12 and 0.15, the leftover carried over
			for (int i = 0; i < 5; i++)
			{
				world.Update(0.03f);
			}
			Assert.Equal(7, role.heart_beat_count);
		}

		static Map GridMap(string zd)
		{
			MapInfo info = new MapInfo();
			info.id = 1;
			// A 5×5 map in row order with all-zero yd and no objects; the loader ignores the file
			// name it is asked for.
			info.LoadMapData(delegate (string file) { return "{\"w\":5,\"h\":5,\"next_obj_id\":1,\"zd\":[" + zd + "],\"yd\":[" + string.Join(",", new int[25]) + "],\"objects\":[]}"; }, false);
			Map map = new Map();
			map.info = info;
			return map;
		}

		[Fact]
		public void NoPathThroughAWall()
		{
			RoleProxy walker = new RoleProxy();
			walker.pos.h = 3;
			Map walled = GridMap("1,1,1,1,1, 1,3,1,3,1, 1,3,1,3,1, 1,3,1,3,1, 1,1,1,1,1");
			// Column x 2 is all 1s, so (1,1) and (3,1) are split and no path is found for a walker
			// at height 3.
			Assert.Null(walled.FindPathFor(walker, 1, 1, 3, 1));
		}

		[Fact]
		public void SteppingIntoWaterFromASideTileTakesTheWaterRide()
		{
			using (new GameSession())
			{
				// a role that left the water onto a side tile (height stays 2) and got off its ride
				RoleProxy walker = new RoleProxy();
				walker.myMap = GridMap("1,1,1,1,1, 1,4,2,1,1, 1,1,1,1,1, 1,1,1,1,1, 1,1,1,1,1");
				walker.pos.grid = new GridPos(1, 1);
				walker.move.gridNext = new GridPos(1, 1);
				walker.pos.h = 2;
				walker.gridTarget = new GridPos(2, 1);
				// One step decision moves gridNext to the target tile east and sets the ride.
				walker.TestMoveStateChange();
				Assert.Equal(new GridPos(2, 1), walker.move.gridNext);
				Assert.Equal(562001, walker.move.ride);
			}
		}
	}
}
