using PokeMon;
using Xunit;

namespace Game.Tests
{
	public class HandbookTests
	{
		const string HandbookQuestDone = "{\"proto\":\"Quest\",\"data\":{\"uid\":10001,\"id\":25,\"dt\":1700000000,\"prop\":\"{}\"}}";

		/// <summary>The server finishes the handbook quest; runs frames until the role has it.</summary>
		static void GiveHandbook(GameSession game)
		{
			game.server.SendJson(HandbookQuestDone);
			for (int i = 0; i < 500 && !WorldProxy.instance.mainRole.questMgr.QuestDone((int)QuestState.FIND_HANDBOOK); i++)
			{
				game.Do("wait 0.05");
			}
		}

		[Fact]
		public void RegionShowsSeenAndCaughtFromThePetHistory()
		{
			PetInfo.handbookGlobal.Clear();
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				GiveHandbook(game);
				string screen = PetJobs.OpenFromMainMenu(game, "btn1", "Dlg/DlgHandbook");
				// The role's history: 叶芽兽 and 火尾狐 caught, 飞羽雀 only seen; the region row counts them.
				Assert.Contains("10000  button enabled\n          labTitle  label \"新叶地区图鉴\"\n          labGetCnt  label \"2\"\n          labUngetCnt  label \"3\"", screen);
				game.Do("click Dlg/DlgHandbook/listArea/10000");
				screen = game.See("Dlg/DlgHandbookArea");
				Assert.Contains("labCount  label \"2/6\"", screen);
				Assert.Contains("        7  button enabled\n          sprIcon  sprite \"handbook_pet_sprint_icon\"", screen);
				game.Do("click Dlg/DlgHandbookArea/listPets/4");
				Assert.Contains("labSelName  label \"004  火尾狐\"", game.See("004  火尾狐"));
				game.Do("click Dlg/DlgHandbookArea/listPets/4");
				screen = game.See("Dlg/DlgHandbookDetail");
				Assert.Contains("labDesc  label \"尾巴上的火焰表示它的心情。\"", screen);
				// Down skips the never-met 水泡龟 and 草原虫 to the seen-only 飞羽雀, whose entry stays hidden.
				game.Do("click Dlg/DlgHandbookDetail/panelDetail/btnDown");
				screen = game.See("016  飞羽雀");
				Assert.Contains("labHeight  label \"???.?m\"", screen);
				Assert.Contains("btnLook  button disabled", screen);
			}
		}

		[Fact]
		public void SearchFindsMetPetsMatchingEveryOption()
		{
			PetInfo.handbookGlobal.Clear();
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				GiveHandbook(game);
				PetJobs.OpenFromMainMenu(game, "btn1", "Dlg/DlgHandbook");
				game.Do("click Dlg/DlgHandbook/btnGlobal");
				game.See("Dlg/DlgHandbookGlobal");
				game.Do("click Dlg/DlgHandbookGlobal/btnSearch");
				game.See("Dlg/DlgHandbookSearch");
				// Colour (criterion 2): the options are 不限 then the colours in table order; 绿色 is 1.
				game.Do("click Dlg/DlgHandbookSearch/goSearchItems/2");
				string screen = game.See("Dlg/DlgHandbookSearchSub");
				Assert.Contains("labOpt  label \"绿色\"", screen);
				game.Do("click Dlg/DlgHandbookSearchSub/listOpts/1");
				game.See("labSelVal  label \"绿色\"");
				game.Do("click Dlg/DlgHandbookSearch/btnSearch");
				screen = game.See("labResultCnt  label \"1\"");
				// 叶芽兽 and 草原虫 are green, but 草原虫 was never met.
				Assert.Contains("labResultCnt  label \"1\"", screen);
				Assert.Contains("labName  label \"叶芽兽\"", screen);
				game.Do("click Dlg/DlgHandbookSearch/listResult/1");
				Assert.Contains("001  叶芽兽", game.See("Dlg/DlgHandbookDetail"));
			}
		}
	}
}
