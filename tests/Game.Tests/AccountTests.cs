/*
 * Drives the account screens end to end through a GameSession: each test types into and clicks
 * dialog paths with game.Do, then checks the screen text that game.See returns. Registration is
 * checked three ways: it succeeds; it is refused for an existing account after the client restarts
 * against the same server; and it is refused when the two passwords differ. The last test changes
 * the password in game, switches account and logs in with the new password. Account setup and
 * login come from LoginTests helpers, so these tests depend on MakeAccount, Login and
 * WaitPastVersionCheck.
 */
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AccountTests
	{
		/// <summary>
		/// Opens the register dialog from the login dialog, fills the name and both password
		/// fields, and submits; the caller checks what follows (a login or an error message).
		/// </summary>
		void FillReg(GameSession game, string acc, string pwd, string pwd2)
		{
			game.Do("click Dlg/DlgLogin/btnReg");
			game.See("Dlg/DlgReg");
			game.Do("type Dlg/DlgReg/inputName " + acc);
			game.Do("type Dlg/DlgReg/inputPass " + pwd);
			game.Do("type Dlg/DlgReg/inputPass2 " + pwd2);
			game.Do("click Dlg/DlgReg/btnReg");
		}


		[Fact]
		public void RegisterMakesTheAccountAndLogsIn()
		{
			using (GameSession game = new GameSession())
			{
				game.See("Dlg/DlgLogin");
				FillReg(game, "newplayer", "secret1", "secret1");
				string screen = LoginTests.WaitPastVersionCheck(game);
				Assert.DoesNotContain("Dlg/DlgReg", screen);
				Assert.DoesNotContain("Dlg/DlgMsg", screen);

				// the account now exists: registering it again is refused with the server's answer
				GameLoop.Reset();
				// Restarts the client against the same server and client data folder, so the
				// server still holds newplayer and the second registration meets the existing
				// account.
				Program.Start(new[] { "--server", game.server.BaseUrl, "--data", System.IO.Path.Combine(game.dataDir, "client") });
				game.See("Dlg/DlgLogin");
				FillReg(game, "newplayer", "other1", "other1");
				screen = game.See("Dlg/DlgMsg");
				Assert.Contains("账号已存在！", screen);
				game.Do("click Dlg/DlgMsg/btnOK");
				Assert.Contains("Dlg/DlgLogin", game.See("Dlg/DlgLogin"));
			}
		}

		[Fact]
		public void RegisterWithPasswordsThatDifferIsRefusedOnTheSpot()
		{
			using (GameSession game = new GameSession())
			{
				game.See("Dlg/DlgLogin");
				FillReg(game, "newplayer", "secret1", "secret2");
				// The message must appear over the still-open register dialog, and no DlgBusy may
				// appear along with it.
				string screen = game.See("Dlg/DlgMsg");
				Assert.Contains("两次输入的密码不一致！", screen);
				Assert.Contains("Dlg/DlgReg", screen);
				Assert.DoesNotContain("DlgBusy", screen);
			}
		}

		/// <summary>
		/// DlgSettingAccount has no opener in the game's code, so the test opens it as a caller
		/// would (its static Show) once the role is on the game channel.
		/// </summary>
		[Fact]
		public void PasswordChangedInTheGameTakesEffectAfterSwitchingAccount()
		{
			using (GameSession game = new GameSession())
			{
				LoginTests.MakeAccount(game, "player1", "secret1");
				LoginTests.Login(game, "player1", "secret1");
				game.See("Dlg/DlgEnterGame");
				game.Do("click Dlg/DlgEnterGame/btnEnter");
				// Waiting for the EnterGame packet makes sure the role has reached the game
				// channel before the settings dialog is opened directly.
				Assert.NotNull(game.WaitForSent("EnterGame"));

				DlgSettingAccount.Show();
				game.See("Dlg/DlgSettingAccount");
				game.Do("click Dlg/DlgSettingAccount/btnModifyPassword");
				game.See("Dlg/DlgModifyPassword");
				game.Do("type Dlg/DlgModifyPassword/oldPassword secret1");
				game.Do("type Dlg/DlgModifyPassword/newPassword secret9");
				game.Do("type Dlg/DlgModifyPassword/newPassword2 secret9");
				game.Do("click Dlg/DlgModifyPassword/btnMod");
				// The ModifyPassword packet must carry the typed old and new passwords in its old
				// and new fields.
				JsonData sent = JsonMapper.ToObject(game.WaitForSent("ModifyPassword"));
				Assert.Equal("secret1", (string)sent["old"]);
				Assert.Equal("secret9", (string)sent["new"]);
				Assert.Contains("labDesc  label \"修改成功！\"", game.See("修改成功！"));

				// Switching account goes through a confirmation and must drop the settings dialog;
				// the later login with secret9 shows that the new password is the one now in
				// force.
				game.Do("click Dlg/DlgSettingAccount/btnChangeAccount");
				game.See("Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnOK");
				string screen = game.See("Dlg/DlgLogin");
				Assert.DoesNotContain("Dlg/DlgSettingAccount", screen);
				LoginTests.Login(game, "player1", "secret9");
				LoginTests.WaitPastVersionCheck(game);
			}
		}
	}
}
