using Xunit;

namespace Game.Tests
{
	public class LoginTests
	{
		[Fact]
		public void AccountOfThreeLettersIsRefusedOnTheSpot()
		{
			using (GameSession game = new GameSession())
			{
				string screen = game.WaitFor("Dlg/DlgLogin");
				Assert.Contains("inputName", screen);
				Assert.Contains("btnReg", screen);
				game.Do("type Dlg/DlgLogin/inputName abc");
				game.Do("type Dlg/DlgLogin/inputPass secret");
				game.Do("click Dlg/DlgLogin/btnLogin");
				screen = game.WaitFor("Dlg/DlgMsg");
				Assert.Contains("账号错误", screen);
				Assert.Contains("Dlg/DlgLogin", screen);
			}
		}
	}
}
