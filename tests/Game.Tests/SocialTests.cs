/*
 * Drives the client through chat, friends, blacklist, role cards, mail and thanks. Each test opens
 * a GameSession, enters the world, then alternates UI actions (game.Do), waits on the screen tree
 * (game.See) and packets pushed with server.SendJson, and checks what the client sent back with
 * WaitForSent. The Chat and Card helpers build the packets that represent other roles talking or
 * their profiles arriving. A Card usually goes out before anything that shows a role's name, since
 * a friend row reads 加载中…… until its card is known.
 */
using System;
using LitJson;
using PokeMon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Chat, friends, blacklist, role cards, mail and thanks. What the server answers (Chat, FriendMgr,
	/// Friend, FriendReqMgr, RoleCard, SearchRole, ShowUI, MailMgr, ThankList...) is sent with
	/// server.SendJson, as a person types it at the server stand-in's console.
	/// </summary>
	public class SocialTests
	{
		/// <summary>
		/// Role ids as JSON objects. s is the serial the client keys roles by, and t and n are
		/// passed as they stand. Chat embeds these as sender, and Card reads s back out of them.
		/// </summary>
		const string Misty = "{\"s\":20002,\"t\":1,\"n\":\"小霞\"}";
		const string Brock = "{\"s\":20003,\"t\":1,\"n\":\"小刚\"}";

		/// <summary>
		/// Clears what the server has received while entering the world, so later WaitForSent and
		/// Received checks see only packets caused by the test's own steps; no caller here uses the
		/// returned tree.
		/// </summary>
		static string EnterWorld(GameSession game)
		{
			game.EnterWorld("小智");
			game.server.ClearReceived();
			return GameLoop.Tree();
		}

		/// <summary>A Chat packet from a role; a whisper goes to the main role.</summary>
		static string Chat(int ch, string sender, string text)
		{
			// The main role's id as JSON. Only channel 2 adds it as receiver, so packets on
			// channels 0 and 1 carry no receiver field.
			string me = WorldProxy.instance.mainRole.id.ToJsonData().ToJson();
			// dt is DateTime.Now.Ticks. The text goes between quotes without escaping, so it must
			// not contain a quote or a backslash.
			return "{\"proto\":\"Chat\",\"ch\":" + ch + ",\"sender\":" + sender + (ch == 2 ? ",\"receiver\":" + me : "")
				+ ",\"dt\":" + DateTime.Now.Ticks + ",\"c\":\"" + text + "\",\"qp\":0}";
		}

		/// <summary>A RoleCard packet: on channel ch (0 = offline), last seen at last.</summary>
		static string Card(string id, int ch, int last)
		{
			// The serial is read back from the id, so Card(Misty, ...) sends roleid 20002 next to
			// the full id object.
			int serial = (int)JsonMapper.ToObject(id)["s"];
			// These tests use ch 81 for an online role and 0 for an offline one. last is in
			// seconds: TimestampNow() - 7200 shows as 2小时前 in the friends test, and title 1 shows
			// as 新人训练家 on the role card.
			return "{\"proto\":\"RoleCard\",\"roleid\":" + serial + ",\"data\":{\"id\":" + id + ",\"sex\":0,\"ch\":" + ch
				+ ",\"last\":" + last + ",\"lihui\":[1,2,0,0,0,3,0,0,0,0],\"pvp\":[],\"title\":1,\"ts\":0}}";
		}

		[Fact]
		public void ChatSendsOnEachChannelShowsLinesAttachesAndWhispers()
		{
			using (GameSession game = new GameSession())
			{
				EnterWorld(game);
				game.Do("click UIMap/goContainer/notice/btnChat");
				Assert.Contains("公开(频道", game.See("Dlg/DlgChat"));

				// Submitting the still-empty input sends nothing, because the Assert.Single below
				// finds exactly one Chat packet, the one carrying 大家好.
				game.Do("submit Dlg/DlgChat/chatInput");
				game.Do("type Dlg/DlgChat/chatInput 大家好");
				// Without the item, this button only shows the missing-item notice; the same
				// Single check proves it adds no Chat packet.
				game.Do("click Dlg/DlgChat/btnLaba");
				Assert.Contains("缺少道具[喇叭]", game.See("缺少道具[喇叭]"));
				game.Do("click Dlg/DlgChat/btnSend");
				JsonData sent = JsonMapper.ToObject(game.WaitForSent("Chat"));
				Assert.Equal((int)EChannel.Local, (int)sent["ch"]);
				Assert.Equal("大家好", (string)sent["c"]);
				Assert.Single(game.server.Received.FindAll(p => p.Contains("\"proto\":\"Chat\"")));

				// Misty's card goes first so that her line can be shown with her name.
				game.server.SendJson(Card(Misty, 81, 0));
				game.server.SendJson(Chat(0, Misty, "你好啊"));
				string screen = game.See("label \"你好啊\"");
				Assert.Contains("labNotice  label \"[小霞]  你好啊\"", screen);
				// the line is laid out in full: its bubble fits the text and the row is at least 120 high
				Assert.True(GameObject.Find("Dlg/DlgChat/tabContent0/tabList0/ChatItem(Clone)").GetComponent<ChatItem>().container.height >= 120);

				game.Do("click Dlg/DlgChat/btnItems");
				game.See("Dlg/DlgItems");
				// Choosing item 202001 and pressing use puts a [url=id][name][/url] link to it
				// into the chat input.
				game.Do("click Dlg/DlgChat/Dlg/DlgItems/listItems/202001");
				game.Do("click Dlg/DlgChat/Dlg/DlgItems/btnUse");
				Assert.Contains("input \"[url=202001][伤药][/url]\"", game.See("[url=202001]"));

				game.Do("click Dlg/DlgChat/tabContent0/tabList0/ChatItem(Clone)/btnHeadIcon");
				game.See("Dlg/PopupMenu");
				// Popup entry #3 opens the whisper tab aimed at the row's sender.
				game.Do("click Dlg/PopupMenu/goPos/sprBg/PrefabPopupMenuItem(Clone)#3/btnMenu");
				screen = game.See("labWhisperTargetName  label \"小霞\"");
				Assert.Contains("labWhisperTargetName  label \"小霞\"", screen);
				// the whisper tab hides the public tab's lines
				Assert.DoesNotContain("ChatItem(Clone)", screen);
				// Clearing here keeps WaitForSent("Chat") from matching the earlier public Chat
				// packet.
				game.server.ClearReceived();
				game.Do("submit Dlg/DlgChat/chatInput");
				sent = JsonMapper.ToObject(game.WaitForSent("Chat"));
				Assert.Equal((int)EChannel.Whisper, (int)sent["ch"]);
				// The receiver is sent as an id object whose s is Misty's serial.
				Assert.Equal(20002, (int)sent["receiver"]["s"]);

				game.server.SendJson(Chat(2, Misty, "悄悄话"));
				Assert.Contains("label \"悄悄话\"", game.See("悄悄话"));
			}
		}

		[Fact]
		public void FriendsListOnlineStateAddByNameAnswerRequestAndRemove()
		{
			using (GameSession game = new GameSession())
			{
				EnterWorld(game);
				game.Do("click UIMap/goContainer/mainBall");
				game.See("Dlg/DlgMainMenu");
				game.Do("click Dlg/DlgMainMenu/btn5");
				game.See("Dlg/DlgFriend");
				// FriendMgr lists 20002 before any card for it exists, so the row first reads
				// 加载中……; the Card below fills in the name and the online sprite.
				game.server.SendJson("{\"proto\":\"FriendMgr\",\"data\":[{\"uid\":1,\"id\":20002,\"dt\":0}]}");
				Assert.Contains("label \"加载中……\"", game.See("FriendItem20002"));
				game.server.SendJson(Card(Misty, 81, 0));
				string screen = game.See("label \"小霞\"");
				Assert.Contains("sprOnline  sprite \"friend_online\"", screen);
				Assert.Contains("labCnt  label \"1/200\"", screen);

				game.Do("click Dlg/DlgFriend/btnAdd");
				game.See("Dlg/DlgFriendAdd");
				game.Do("type Dlg/DlgFriendAdd/input 小刚");
				game.Do("click Dlg/DlgFriendAdd/btnSearch");
				Assert.Equal("小刚", (string)JsonMapper.ToObject(game.WaitForSent("SearchRole"))["key"]);
				// Brock's card (offline, last seen 7200 seconds ago) is sent before the SearchRole
				// answer, whose res holds only serials.
				game.server.SendJson(Card(Brock, 0, PokeMon.Timer.TimestampNow() - 7200));
				game.server.SendJson("{\"proto\":\"SearchRole\",\"for\":\"AddFriend\",\"res\":[20003]}");
				Assert.Contains("labLast  label \"2小时前\"", game.See("labName  label \"小刚\""));
				game.Do("click Dlg/DlgFriendAdd/list/FriendItem20003");
				game.See("Dlg/PopupMenu");
				// In this menu entry #2 sends AddFriend. The friend appears only when the server's
				// Friend packet arrives, which raises the count to 2/200.
				game.Do("click Dlg/PopupMenu/goPos/sprBg/PrefabPopupMenuItem(Clone)#2/btnMenu");
				Assert.Contains("\"roleid\":20003", game.WaitForSent("AddFriend"));
				game.Do("click Dlg/DlgFriendAdd/btnBack");
				game.server.SendJson("{\"proto\":\"Friend\",\"data\":{\"uid\":1,\"id\":20003,\"dt\":0}}");
				Assert.Contains("labCnt  label \"2/200\"", game.See("FriendItem20003"));

				// btnPage switches to the request page, where FriendReqMgr lists the pending
				// request from 20005.
				game.Do("click Dlg/DlgFriend/btnPage");
				game.server.SendJson("{\"proto\":\"FriendReqMgr\",\"data\":[{\"uid\":1,\"id\":20005,\"dt\":0,\"name\":\"小茂\"}]}");
				game.See("FriendItem20005");
				game.server.ClearReceived();
				game.Do("click Dlg/DlgFriend/list/FriendItem20005");
				game.See("Dlg/PopupMenu");
				// Accepting a request sends both AddFriend and RemoveFriendReq and empties the
				// local request table.
				game.Do("click Dlg/PopupMenu/goPos/sprBg/PrefabPopupMenuItem(Clone)#2/btnMenu");
				Assert.Contains("\"roleid\":20005", game.WaitForSent("AddFriend"));
				Assert.Contains("\"roleid\":20005", game.WaitForSent("RemoveFriendReq"));
				Assert.Empty(WorldProxy.instance.mainRole.friendReqMgr.table);

				game.Do("click Dlg/DlgFriend/btnPage");
				game.Do("click Dlg/DlgFriend/list/FriendItem20002");
				game.See("Dlg/PopupMenu");
				// Back on the friends page, entry #2 sends RemoveFriend, and the row is gone one
				// step later with no answer from the server.
				game.Do("click Dlg/PopupMenu/goPos/sprBg/PrefabPopupMenuItem(Clone)#2/btnMenu");
				Assert.Contains("\"roleid\":20002", game.WaitForSent("RemoveFriend"));
				GameLoop.Step();
				Assert.DoesNotContain("FriendItem20002", GameLoop.Tree());
			}
		}

		[Fact]
		public void BlacklistAddsHidesWhispersAndRemoves()
		{
			using (GameSession game = new GameSession())
			{
				EnterWorld(game);
				game.Do("click UIMap/goContainer/notice/btnChat");
				game.See("Dlg/DlgChat");
				game.server.SendJson(Card(Brock, 81, 0));
				game.server.SendJson(Chat(0, Brock, "我是小刚"));
				game.See("label \"我是小刚\"");
				game.Do("click Dlg/DlgChat/tabContent0/tabList0/ChatItem(Clone)/btnHeadIcon");
				game.See("Dlg/PopupMenu");
				// Entry #5 sends AddBlacklist with both the serial and the name.
				game.Do("click Dlg/PopupMenu/goPos/sprBg/PrefabPopupMenuItem(Clone)#5/btnMenu");
				JsonData added = JsonMapper.ToObject(game.WaitForSent("AddBlacklist"));
				Assert.Equal(20003, (int)added["roleid"]);
				Assert.Equal("小刚", (string)added["rolename"]);

				game.server.SendJson(Chat(2, Brock, "被屏蔽的话"));
				game.server.SendJson(Chat(2, Misty, "没被屏蔽"));
				// The wait ends once 20002's conversation exists; 20002's whisper was sent after
				// the blocked one.
				GameSession.WaitUntil(() => WorldProxy.instance.mainRole.whisperMgr.FindById(20002) != null);
				game.Do("click Dlg/DlgChat/1");
				string screen = game.See("WhisperItem20002");
				Assert.DoesNotContain("WhisperItem20003", screen);
				// The blocked whisper is still stored in 20003's conversation (history count 1),
				// but that conversation gets no row on the whisper tab.
				Assert.Equal(1, WorldProxy.instance.mainRole.whisperMgr.FindById(20003).GetChatHistory().Count);

				game.Do("click Dlg/DlgChat/btnClose");
				game.Do("click UIMap/goContainer/mainBall");
				game.See("Dlg/DlgMainMenu");
				game.Do("click Dlg/DlgMainMenu/btn9");
				game.See("labBtn  label \"黑名单\"");
				// The blacklist entry is opened by sending OnClick straight to the second child of
				// the settings list, not through a click path.
				GameObject.Find("Dlg/DlgSetting/list").transform.GetChild(1).gameObject.SendMessage("OnClick");
				Assert.Contains("labCnt  label \"1/200\"", game.See("label \"1/200\""));
				game.server.ClearReceived();
				game.Do("click Dlg/DlgBlacklist/list/BlacklistItem(Clone)/btnRemove");
				Assert.Contains("\"roleid\":20003", game.WaitForSent("RemoveBlacklist"));
				Assert.Contains("labCnt  label \"0/200\"", game.See("label \"0/200\""));
			}
		}

		[Fact]
		public void RoleCardOpensFromTheFriendMenu()
		{
			using (GameSession game = new GameSession())
			{
				EnterWorld(game);
				// The card is cached before the friend list arrives, so the row shows 小霞 without a
				// loading step.
				game.server.SendJson(Card(Misty, 81, 0));
				game.Do("click UIMap/goContainer/mainBall");
				game.Do("click Dlg/DlgMainMenu/btn5");
				game.server.SendJson("{\"proto\":\"FriendMgr\",\"data\":[{\"uid\":1,\"id\":20002,\"dt\":0}]}");
				game.See("label \"小霞\"");
				game.Do("click Dlg/DlgFriend/list/FriendItem20002");
				game.See("Dlg/PopupMenu");
				// Entry #1 opens the role card filled from the cached card: id 20002, title 新人训练家,
				// arena 新手竞技场.
				game.Do("click Dlg/PopupMenu/goPos/sprBg/PrefabPopupMenuItem(Clone)#1/btnMenu");
				string screen = game.See("Dlg/DlgRoleCard");
				Assert.Contains("labId  label \"ID:20002\"", screen);
				Assert.Contains("labTitle  label \"称号:新人训练家\"", screen);
				Assert.Contains("labArena  label \"新手竞技场\"", screen);
				game.Do("click Dlg/DlgRoleCard/btnClose");
				GameLoop.Step();
				Assert.DoesNotContain("Dlg/DlgRoleCard", GameLoop.Tree());
			}
		}

		[Fact]
		public void MailDialogOpensFromTheServerAndCloses()
		{
			using (GameSession game = new GameSession())
			{
				EnterWorld(game);
				// MailMgr fills mailMgr.table keyed by each mail's string id.
				game.server.SendJson("{\"proto\":\"MailMgr\",\"data\":[{\"id\":\"m1\",\"uid\":1,\"dt\":0,\"title\":\"奖励\",\"content\":\"给你\",\"attachment\":\"\",\"state\":0}]}");
				game.server.SendJson("{\"proto\":\"ShowUI\",\"ui\":\"DlgMail\"}");
				game.See("Dlg/DlgMail");
				Assert.Equal("奖励", WorldProxy.instance.mainRole.mailMgr.table["m1"].title);
				// a Mail packet replaces the record kept under the same id
				game.server.SendJson("{\"proto\":\"Mail\",\"data\":{\"id\":\"m1\",\"uid\":1,\"dt\":0,\"title\":\"奖励\",\"content\":\"给你\",\"attachment\":\"\",\"state\":1}}");
				GameSession.WaitUntil(() => WorldProxy.instance.mainRole.mailMgr.table["m1"].state == 1);
				game.Do("click Dlg/DlgMail/btnGet");
				game.Do("click Dlg/DlgMail/btnBack");
				GameLoop.Step();
				Assert.DoesNotContain("Dlg/DlgMail", GameLoop.Tree());
			}
		}

		[Fact]
		public void ThanksListsTheNamesTheServerSends()
		{
			using (GameSession game = new GameSession())
			{
				EnterWorld(game);
				game.Do("click UIMap/goContainer/mainBall");
				game.Do("click Dlg/DlgMainMenu/btn11");
				Assert.NotNull(game.WaitForSent("ThankList"));
				// The names come as one string split on line breaks. 小智\r\n\n小霞 gives exactly two
				// rows, so the empty piece between the breaks makes no row.
				game.server.SendJson("{\"proto\":\"ThankList\",\"list\":\"小智\\r\\n\\n小霞\"}");
				string screen = game.See("label \"小霞\"");
				Assert.Equal(2, GameObject.Find("Dlg/DlgThankPlayer/listPlayer").transform.childCount);
				Assert.Contains("label \"小智\"", screen);
			}
		}

		[Fact]
		public void ChatRoutesPublicAndWorldToHistoryAndWhispersToTheirConversation()
		{
			using (GameSession game = new GameSession())
			{
				EnterWorld(game);
				RoleProxy me = WorldProxy.instance.mainRole;
				game.server.SendJson(Chat(1, Misty, "世界"));
				game.server.SendJson(Chat(2, Misty, "私聊"));
				game.server.SendJson(Chat(0, Brock, "本地"));
				// Public (0) and world (1) lines go into chatHistory in arrival order. The whisper
				// (2) goes only to Misty's conversation, and a public line opens no conversation
				// for Brock.
				GameSession.WaitUntil(() => me.chatHistory != null && me.chatHistory.Count == 2);
				Assert.Equal(new[] { "世界", "本地" }, me.chatHistory.ConvertAll(c => c.content).ToArray());
				Assert.Equal("私聊", me.whisperMgr.FindById(20002).GetLastChatContent());
				Assert.Null(me.whisperMgr.FindById(20003));
				// the chat opened afterwards shows the public and world lines on its public tab
				game.Do("click UIMap/goContainer/notice/btnChat");
				Assert.Contains("label \"本地\"", game.See("label \"本地\""));
				// The public tab lists both stored lines, one child each.
				Assert.Equal(2, GameObject.Find("Dlg/DlgChat/tabContent0/tabList0").transform.childCount);
			}
		}

		[Fact]
		public void RoleCardIsAskedForOnAMissAndCachedUntilReplaced()
		{
			using (GameSession game = new GameSession())
			{
				EnterWorld(game);
				// A miss returns null and sends a RoleCard request whose role field is the serial
				// asked for.
				Assert.Null(WorldProxy.instance.GetRoleCard(20002));
				Assert.Equal(20002, (int)JsonMapper.ToObject(game.WaitForSent("RoleCard"))["role"]);
				game.server.SendJson(Card(Misty, 81, 0));
				GameSession.WaitUntil(() => WorldProxy.instance.roleCards.ContainsKey(20002));
				game.server.ClearReceived();
				Assert.Equal(81, WorldProxy.instance.GetRoleCard(20002).channel);
				// A second card for the same serial replaces the cached one; here only its channel
				// changes, from 81 to 0.
				game.server.SendJson(Card(Misty, 0, 0));
				GameSession.WaitUntil(() => WorldProxy.instance.roleCards[20002].channel == 0);
				Assert.Equal(0, WorldProxy.instance.GetRoleCard(20002).channel);
				// Later lookups are served from the cache, so no further RoleCard request arrives
				// within the wait.
				Assert.Null(game.server.WaitForPacket("RoleCard", 200));
			}
		}
	}
}
