using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LoginTests
	{
		/// <summary>Makes an account on the server stand-in the way DlgReg's request does (reg=1).</summary>
		internal static void MakeAccount(GameSession game, string acc, string pwd)
		{
			using (HttpClient http = new HttpClient())
			{
				Dictionary<string, string> form = new Dictionary<string, string> { { "acc", acc }, { "pwd", pwd }, { "reg", "1" } };
				string answer = http.PostAsync(game.server.BaseUrl + "/afk3/login.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
				Assert.Contains("\"OK\"", answer);
			}
		}

		/// <summary>
		/// Runs frames until the login has got past the version check (the update, data loading or
		/// server screen shows); returns the screen.
		/// </summary>
		internal static string WaitPastVersionCheck(GameSession game)
		{
			string[] next = { "Dlg/DlgUpdate", "Dlg/DlgLoadStaticData", "Dlg/DlgEnterGame" };
			string screen = GameLoop.Tree();
			// FindIndex with screen.Contains as the predicate gives -1 while none of the three
			// names shows; 500 frames of 20 ms each give the same ten-second limit as
			// GameSession.WaitUntil.
			for (int i = 0; i < 500 && Array.FindIndex(next, screen.Contains) < 0; i++)
			{
				GameLoop.Step();
				Thread.Sleep(20);
				screen = GameLoop.Tree();
			}
			// Reached after a match or after the 500th frame; in the second case this fails with
			// the whole screen as the message.
			Assert.True(Array.FindIndex(next, screen.Contains) >= 0, screen);
			return screen;
		}

		internal static void Login(GameSession game, string acc, string pwd)
		{
			// Waits for the login dialog so the typing lands on inputs that exist.
			game.See("Dlg/DlgLogin");
			game.Do("type Dlg/DlgLogin/inputName " + acc);
			game.Do("type Dlg/DlgLogin/inputPass " + pwd);
			game.Do("click Dlg/DlgLogin/btnLogin");
		}

		[Fact]
		public void RegisteredAccountLogsInAndIsFilledInAtNextStart()
		{
			using (GameSession game = new GameSession())
			{
				MakeAccount(game, "player1", "secret1");
				Login(game, "player1", "secret1");
				string screen = WaitPastVersionCheck(game);
				Assert.DoesNotContain("Dlg/DlgLogin", screen);
				Assert.DoesNotContain("Dlg/DlgMsg", screen);

				// A second start in the same process on the same client data folder, so whatever
				// the first login saved there is read back.
				GameLoop.Reset();
				Program.Start(new[] { "--server", game.server.BaseUrl, "--data", Path.Combine(game.dataDir, "client") });
				screen = game.See("inputName  input \"player1\"");
				Assert.Contains("inputName  input \"player1\"", screen);
				Assert.Contains("inputPass  input \"\"", screen);
				// Only the account name may persist: the password must not appear in the saved
				// PlayerPrefs.txt.
				Assert.DoesNotContain("secret1", File.ReadAllText(Path.Combine(game.dataDir, "client", "PlayerPrefs.txt")));
				game.Do("type Dlg/DlgLogin/inputPass secret1");
				game.Do("click Dlg/DlgLogin/btnLogin");
				WaitPastVersionCheck(game);
			}
		}

		[Fact]
		public void WrongPasswordShowsTheServersAnswerAndReturnsToLogin()
		{
			using (GameSession game = new GameSession())
			{
				MakeAccount(game, "player1", "secret1");
				Login(game, "player1", "secret2");
				string screen = game.See("Dlg/DlgMsg");
				Assert.Contains("密码错误！", screen);
				// The server's refusal replaces the login dialog, unlike the local check below,
				// which leaves the login under the message.
				Assert.DoesNotContain("Dlg/DlgLogin", screen);
				Assert.DoesNotContain("DlgBusy", screen);
				game.Do("click Dlg/DlgMsg/btnOK");
				screen = game.See("Dlg/DlgLogin");
				Assert.DoesNotContain("Dlg/DlgMsg", screen);
				Assert.Contains("inputName", screen);
			}
		}

		[Fact]
		public void AccountOrPasswordOfThreeLettersIsRefusedOnTheSpot()
		{
			using (GameSession game = new GameSession())
			{
				string screen = game.See("Dlg/DlgLogin");
				Assert.Contains("inputName", screen);
				Assert.Contains("btnReg", screen);
				game.Do("type Dlg/DlgLogin/inputName abc");
				game.Do("type Dlg/DlgLogin/inputPass secret");
				game.Do("click Dlg/DlgLogin/btnLogin");
				screen = game.See("Dlg/DlgMsg");
				// A three-letter name is refused before any request, so the login stays behind the
				// message and no busy dialog shows.
				Assert.Contains("账号错误", screen);
				Assert.Contains("Dlg/DlgLogin", screen);

				game.Do("click Dlg/DlgMsg/btnOK");
				game.Do("type Dlg/DlgLogin/inputName abcd");
				game.Do("type Dlg/DlgLogin/inputPass abc");
				game.Do("click Dlg/DlgLogin/btnLogin");
				screen = game.See("Dlg/DlgMsg");
				Assert.Contains("密码错误！", screen);
				Assert.Contains("Dlg/DlgLogin", screen);
				Assert.DoesNotContain("DlgBusy", screen);
			}
		}

		[Fact]
		public void GameVersionNewerThanTheClientAsksForANewClientAndQuits()
		{
			using (GameSession game = new GameSession())
			{
				game.server.GameVer = "0.1.4";
				MakeAccount(game, "player1", "secret1");
				Login(game, "player1", "secret1");
				string screen = game.See("Dlg/DlgMsg");
				Assert.Contains("客户端版本过低", screen);
				Assert.False(GameLoop.quitRequested);
				game.Do("click Dlg/DlgMsg/btnOK");
				Assert.True(GameLoop.quitRequested);
			}
		}

		[Fact]
		public void TesterAccountNameRevealsThePlatformPicker()
		{
			using (GameSession game = new GameSession())
			{
				string screen = game.See("当前服务器 afk3");
				// The picker button stays hidden until a tester name has been submitted.
				Assert.DoesNotContain("btnSelPt", screen);
				game.Do("type Dlg/DlgLogin/inputName devtester1");
				game.Do("submit Dlg/DlgLogin/inputName");
				game.Do("click Dlg/DlgLogin/btnSelPt");
				game.See("Dlg/DlgSelectPlatform");
				game.Do("click Dlg/DlgSelectPlatform/beta");
				screen = game.See("当前服务器 beta");
				Assert.DoesNotContain("Dlg/DlgSelectPlatform", screen);
			}
		}

		[Fact]
		public void EscapeAsksToQuitAndYesEndsTheProgram()
		{
			using (GameSession game = new GameSession())
			{
				game.See("Dlg/DlgLogin");
				game.Do("key Escape");
				string screen = game.See("Dlg/DlgConfirm");
				Assert.Contains("确定要退出吗？", screen);
				// Cancel closes the confirmation without quitting, so a second Escape must open it
				// again.
				game.Do("click Dlg/DlgConfirm/btnCancel");
				Assert.DoesNotContain("Dlg/DlgConfirm", GameLoop.Tree());
				Assert.False(GameLoop.quitRequested);

				game.Do("key Escape");
				game.See("Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnOK");
				Assert.True(GameLoop.quitRequested);
			}
		}
	}
}
