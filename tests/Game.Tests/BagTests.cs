/*
 * Checks the item bag from the map. In the first test a potion is chosen, aimed at a pet and sent
 * as a UseItem request, and the server's ItemData answer lowers the shown count. In the second, an
 * item picked from the bag opened inside chat becomes a bracketed item link. Both tests start from
 * PetJobs.EnterWorld, so they rely on the items and pets that setup gives the role.
 */
using System.Collections.Generic;
using LitJson;
using PokeMon;
using Xunit;

namespace Game.Tests
{
	public class BagTests
	{
		[Fact]
		public void PotionIsUsedOnTheChosenPet()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				string screen = PetJobs.OpenFromMainMenu(game, "btn2", "Dlg/DlgItems");
				Assert.Contains("labText  label \"伤药 x3\"", screen);
				Assert.Contains("labItemDesc  label \"回复精灵20点HP。\"", screen);
				game.Do("click Dlg/DlgItems/togKinds1");
				Assert.Contains("橙橙果 x2", game.See("橙橙果 x2"));
				game.Do("click Dlg/DlgItems/togKinds0");
				// Item rows are named by item id; 202001 is the potion listed above as 伤药 x3 and
				// later sent in the UseItem request.
				game.Do("click Dlg/DlgItems/listItems/202001");
				game.Do("click Dlg/DlgItems/btnUse");
				Assert.Contains("要对哪只精灵使用伤药？", game.See("Dlg/DlgItems_SelPet"));
				// The first tap chooses the pet, the second uses the item on it.
				game.Do("click Dlg/DlgItems_SelPet/goPetsParent/" + PetJobs.Pet2 + "/btnPet");
				game.Do("click Dlg/DlgItems_SelPet/goPetsParent/" + PetJobs.Pet2 + "/btnPet");
				JsonData req = JsonMapper.ToObject(game.WaitForSent("UseItem"));
				Assert.Equal(202001, (int)req["item"]);
				Assert.Equal(PetJobs.Pet2, (string)req["pet"]);
				Assert.Equal(0, (int)req["del"]);
				// The server's answer: one potion less.
				game.server.SendJson("{\"proto\":\"ItemData\",\"data\":{\"uid\":10001,\"id\":202001,\"dt\":0,\"cnt\":2}}");
				Assert.Contains("伤药 x2", game.See("伤药 x2"));
			}
		}

		[Fact]
		public void ItemIsAttachedToAChatLine()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				game.Do("click UIMap/goContainer/notice/btnChat");
				game.See("Dlg/DlgChat");
				game.Do("click Dlg/DlgChat/btnAttachment");
				game.Do("click Dlg/DlgChat/btnItems");
				string screen = game.See("Dlg/DlgItems");
				Assert.Contains("label \"发送\"", screen);
				// Opened from chat, the bag dialog sits under DlgChat and its use button reads 发送;
				// pressing it turns the selected item into a [url=id][name][/url] link.
				game.Do("click Dlg/DlgChat/Dlg/DlgItems/btnUse");
				Assert.Contains("[url=202001][伤药][/url]", game.See("[url=202001][伤药][/url]"));
			}
		}
	}
}
