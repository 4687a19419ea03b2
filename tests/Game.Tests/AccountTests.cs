using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AccountTests
	{
		void FillReg(GameSession game, string acc, string pwd, string pwd2)
		{
			game.Do("click Dlg/DlgLogin/btnReg");
			LoginTests.See(game, "Dlg/DlgReg");
			game.Do("type Dlg/DlgReg/inputName " + acc);
			game.Do("type Dlg/DlgReg/inputPass " + pwd);
			game.Do("type Dlg/DlgReg/inputPass2 " + pwd2);
			game.Do("click Dlg/DlgReg/btnReg");
		}

		/// <summary>Runs frames until the game has sent a packet of that proto; returns it (null after ten seconds).</summary>
		static string WaitForPacket(GameSession game, string proto)
		{
			string p = null;
			for (int i = 0; i < 500 && (p = game.server.WaitForPacket(proto, 0)) == null; i++)
			{
				GameLoop.Step();
				System.Threading.Thread.Sleep(20);
			}
			return p;
		}

		[Fact]
		public void RegisterMakesTheAccountAndLogsIn()
		{
			using (GameSession game = new GameSession())
			{
				LoginTests.See(game, "Dlg/DlgLogin");
				FillReg(game, "newplayer", "secret1", "secret1");
				string screen = LoginTests.WaitPastVersionCheck(game);
				Assert.DoesNotContain("Dlg/DlgReg", screen);
				Assert.DoesNotContain("Dlg/DlgMsg", screen);

				// the account now exists: registering it again is refused with the server's answer
				GameLoop.Reset();
				Program.Start(new[] { "--server", game.server.BaseUrl, "--data", System.IO.Path.Combine(game.dataDir, "client") });
				LoginTests.See(game, "Dlg/DlgLogin");
				FillReg(game, "newplayer", "other1", "other1");
				screen = LoginTests.See(game, "Dlg/DlgMsg");
				Assert.Contains("账号已存在！", screen);
				game.Do("click Dlg/DlgMsg/btnOK");
				Assert.Contains("Dlg/DlgLogin", LoginTests.See(game, "Dlg/DlgLogin"));
			}
		}

		[Fact]
		public void RegisterWithPasswordsThatDifferIsRefusedOnTheSpot()
		{
			using (GameSession game = new GameSession())
			{
				LoginTests.See(game, "Dlg/DlgLogin");
				FillReg(game, "newplayer", "secret1", "secret2");
				string screen = LoginTests.See(game, "Dlg/DlgMsg");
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
				LoginTests.See(game, "Dlg/DlgEnterGame");
				game.Do("click Dlg/DlgEnterGame/btnEnter");
				Assert.NotNull(WaitForPacket(game, "EnterGame"));

				DlgSettingAccount.Show();
				LoginTests.See(game, "Dlg/DlgSettingAccount");
				game.Do("click Dlg/DlgSettingAccount/btnModifyPassword");
				LoginTests.See(game, "Dlg/DlgModifyPassword");
				game.Do("type Dlg/DlgModifyPassword/oldPassword secret1");
				game.Do("type Dlg/DlgModifyPassword/newPassword secret9");
				game.Do("type Dlg/DlgModifyPassword/newPassword2 secret9");
				game.Do("click Dlg/DlgModifyPassword/btnMod");
				JsonData sent = JsonMapper.ToObject(WaitForPacket(game, "ModifyPassword"));
				Assert.Equal("secret1", (string)sent["old"]);
				Assert.Equal("secret9", (string)sent["new"]);
				Assert.Contains("labDesc  label \"修改成功！\"", LoginTests.See(game, "修改成功！"));

				game.Do("click Dlg/DlgSettingAccount/btnChangeAccount");
				LoginTests.See(game, "Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnOK");
				string screen = LoginTests.See(game, "Dlg/DlgLogin");
				Assert.DoesNotContain("Dlg/DlgSettingAccount", screen);
				LoginTests.Login(game, "player1", "secret9");
				LoginTests.WaitPastVersionCheck(game);
			}
		}
	}
}
