using System;
using System.Threading;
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
		const string Panel = "PanelFight/UIFight/";

		/// <summary>Registers, enters the game, makes the role and waits for the map; gives the role's serial.</summary>
		static int EnterWorld(GameSession game)
		{
			game.WaitFor("Dlg/DlgLogin");
			game.Do("click Dlg/DlgLogin/btnReg");
			game.WaitFor("Dlg/DlgReg");
			game.Do("type Dlg/DlgReg/inputName fighter" + Guid.NewGuid().ToString("N").Substring(0, 6));
			game.Do("type Dlg/DlgReg/inputPass secret1");
			game.Do("type Dlg/DlgReg/inputPass2 secret1");
			game.Do("click Dlg/DlgReg/btnReg");
			game.WaitFor("Dlg/DlgEnterGame");
			game.Do("click Dlg/DlgEnterGame/btnEnter");
			game.WaitFor("Dlg/DlgCreateRole");
			game.Do("type Dlg/DlgCreateRole/inputName Ash");
			game.Do("click Dlg/DlgCreateRole/btnOK");
			game.WaitFor("mainBall");
			return WorldProxy.instance.mainRole.id.serial;
		}

		/// <summary>A pet as the server writes it (the role file's form).</summary>
		internal static string Pet(string guid, int id, int lv, int hp, int sk0, int sk1)
		{
			return "{\"guid\":\"" + guid + "\",\"id\":" + id + ",\"idex\":0,\"sex\":1,\"sg\":0,\"uid\":0,\"pos\":0,\"name\":\"\",\"lv\":" + lv
				+ ",\"xg\":7,\"size\":1,\"hp\":" + hp + ",\"exp\":0,\"qm\":70,\"pv0\":15,\"up0\":0,\"pvf0\":0,\"pv1\":15,\"up1\":0,\"pvf1\":0,\"pv2\":15,\"up2\":0,\"pvf2\":0,\"pv3\":15,\"up3\":0,\"pvf3\":0,\"pv4\":15,\"up4\":0,\"pvf4\":0,\"pv5\":15,\"up5\":0,\"pvf5\":0,\"cx\":0,\"cxer\":\"\",\"tx\":0,\"item\":0,"
				+ "\"sk0\":" + sk0 + ",\"pp0\":35,\"pm0\":35,\"sk1\":" + sk1 + ",\"pp1\":40,\"pm1\":40,\"sk2\":0,\"pp2\":0,\"pm2\":0,\"sk3\":0,\"pp3\":0,\"pm3\":0,\"yc\":0,\"ct\":0,\"ball\":201001,\"bind\":0}";
		}

		const string Temp = "{\"stat\":[0,0,0,0,0,0,0],\"spec\":0,\"attr\":\"\",\"attrex\":\"\",\"maxHp\":0}";

		/// <summary>
		/// FightStart of the role (side 0, its two pets, the second one given hp2) against a wild
		/// 飞羽雀 (side 1, 20 HP); the role's fighter waits for an action (state 1).
		/// </summary>
		internal static string FightStart(int serial, int type, string props, int hp2 = 19)
		{
			string me = "{\"id\":{\"s\":" + serial + ",\"t\":1,\"n\":\"Ash\"},\"pos\":{\"m\":10201,\"i\":1,\"x\":10,\"y\":11,\"h\":3},\"move\":{\"x\":10,\"y\":11,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":0},\"tp\":0}";
			string wild = "{\"id\":{\"s\":900001,\"t\":2,\"n\":\"wild\"},\"pos\":{\"m\":10201,\"i\":1,\"x\":0,\"y\":0,\"h\":3},\"move\":{\"x\":0,\"y\":0,\"a\":0,\"sp\":100,\"rd\":0,\"fc\":0},\"tp\":1}";
			string f0 = "{\"team\":[" + Pet(serial + "-1", 1, 5, 20, 33, 45) + "," + Pet(serial + "-2", 4, 5, hp2, 10, 45) + "],\"state\":1,\"pos\":0,\"pet\":\"" + serial + "-1\",\"owner_type\":0,\"owner\":" + serial + ",\"temp\":" + Temp + ",\"sf\":125,\"sr\":30}";
			string f1 = "{\"team\":[" + Pet("w1", 16, 3, 20, 33, 0) + "],\"state\":0,\"pos\":1,\"pet\":\"w1\",\"owner_type\":1,\"owner\":900001,\"temp\":" + Temp + ",\"sf\":125,\"sr\":30}";
			return "{\"proto\":\"FightStart\",\"fid\":\"F1\",\"type\":" + type + ",\"field\":{\"f\":1,\"p\":2,\"w\":0},\"propMgr\":" + props
				+ ",\"round\":0,\"state\":\"等待出场\",\"persons\":[" + me + "," + wild + "],\"fighters\":[" + f0 + "," + f1 + "],\"buff\":[]}";
		}

		static void WaitUntil(Func<bool> done)
		{
			for (int i = 0; i < 600 && !done(); i++)
			{
				GameLoop.Step();
				Thread.Sleep(10);
			}
		}

		/// <summary>Starts a fight from the map and waits until the player may act.</summary>
		static int StartFight(GameSession game, int type = 0, string props = "{}", int hp2 = 19)
		{
			int serial = EnterWorld(game);
			game.server.SendJson(FightStart(serial, type, props, hp2));
			game.WaitFor("PanelFight");
			WaitUntil(() => GameObject.Find(Panel + "goCanNotOperate") == null);
			return serial;
		}

		[Fact]
		public void FightStartOpensTheFightWithBothFighters()
		{
			using (GameSession game = new GameSession())
			{
				StartFight(game);
				string screen = GameLoop.Tree();
				Console.Error.WriteLine(screen);
				Assert.Contains("labName  label \"叶芽兽\"", screen);
			}
		}
	}
}
