using LitJson;
using PokeMon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Shops and purchases, from the game's start with the role of stubs/GameServer/role.json
	/// (3000 零花钱 990001, a boy): the server opens each screen, the game sends the purchase, and
	/// only the server's answer gives anything.
	/// </summary>
	public class ShopTests
	{
		/// <summary>ShowShop: 精灵球 for 200 and 伤药 for 300 零花钱, no limit.</summary>
		const string ShowShop = "{\"proto\":\"ShowShop\",\"shop\":{\"currency\":1,\"items\":[{\"si\":201001,\"sc\":0,\"pi\":990001,\"pc\":200},{\"si\":202001,\"sc\":0,\"pi\":990001,\"pc\":300}]}}";

		static string Open(GameSession game, string json, string dlg)
		{
			PetJobs.EnterWorld(game);
			game.server.SendJson(json);
			return game.See(dlg);
		}

		[Fact]
		public void ShopListsGoodsAndSendsBuy()
		{
			using (GameSession game = new GameSession())
			{
				string screen = Open(game, ShowShop, "labPrice  label \"300\"");
				Assert.Contains("labName  label \"精灵球\"", screen);
				Assert.Contains("labPrice  label \"200\"", screen);
				Assert.Contains("labCurrency  label \"3000\"", screen);
				Assert.Contains("labItemCnt  label \"拥有 5\"", screen);
				// The first row is chosen; a second tap asks how many.
				game.Do("click Dlg/DlgShop/listItems/DlgShop_Item(Clone)");
				game.See("Dlg/DlgHowManyToDo");
				game.Do("click Dlg/DlgHowManyToDo/btnAdd");
				screen = game.See("labTotalPrice  label \"400\"");
				Assert.Contains("labCnt  label \"x2\"", screen);
				game.Do("click Dlg/DlgHowManyToDo/btnOK");
				JsonData buy = JsonMapper.ToObject(game.WaitForSent("Buy"));
				Assert.Equal(201001, (int)buy["item"]);
				Assert.Equal(2, (int)buy["cnt"]);
				// The server's answer: the balls and the money left, which the panel shows.
				game.server.SendJson("{\"proto\":\"ItemData\",\"data\":{\"uid\":10001,\"id\":990001,\"dt\":0,\"cnt\":2600}}");
				game.server.SendJson("{\"proto\":\"ItemData\",\"data\":{\"uid\":10001,\"id\":201001,\"dt\":0,\"cnt\":7}}");
				screen = game.See("labItemCnt  label \"拥有 7\"");
				Assert.Contains("labCurrency  label \"2600\"", screen);
			}
		}

		[Fact]
		public void ShopCountStopsAtWhatTheMoneyPays()
		{
			using (GameSession game = new GameSession())
			{
				// 1400 for one: two would cost 2800, three 4200 > 3000.
				Open(game, ShowShop.Replace("\"pc\":200", "\"pc\":1400"), "labPrice  label \"300\"");
				game.Do("click Dlg/DlgShop/listItems/DlgShop_Item(Clone)");
				game.See("Dlg/DlgHowManyToDo");
				game.Do("click Dlg/DlgHowManyToDo/btnAdd");
				game.Do("click Dlg/DlgHowManyToDo/btnAdd");
				string screen = game.See("零花钱不足");
				Assert.Contains("labCnt  label \"x2\"", screen);
				Assert.Contains("labTotalPrice  label \"2800\"", screen);
			}
		}

		[Fact]
		public void ShopCountStopsAtTheLimit()
		{
			using (GameSession game = new GameSession())
			{
				// A limit of 1 (sc): the count stays at 1 either way, and the purchase lowers the limit.
				Open(game, ShowShop.Replace("\"sc\":0,\"pi\":990001,\"pc\":200", "\"sc\":1,\"pi\":990001,\"pc\":200"), "labPrice  label \"300\"");
				game.Do("click Dlg/DlgShop/listItems/DlgShop_Item(Clone)");
				game.See("Dlg/DlgHowManyToDo");
				game.Do("click Dlg/DlgHowManyToDo/btnDec");
				Assert.Contains("labCnt  label \"x1\"", GameLoop.Tree());
				game.Do("click Dlg/DlgHowManyToDo/btnAdd");
				string screen = game.See("labCnt");
				Assert.Contains("labCnt  label \"x1\"", screen);
				Assert.DoesNotContain("不足", screen);
				game.Do("click Dlg/DlgHowManyToDo/btnOK");
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("Buy"))["cnt"]);
			}
		}

		/// <summary>ShowUI DlgLottery with param "maxNum,selCnt,type": 10 numbers, pick 3.</summary>
		[Fact]
		public void LotteryNeedsTheTicketsCountOfNumbersAndSendsLotteryBuy()
		{
			using (GameSession game = new GameSession())
			{
				string screen = Open(game, "{\"proto\":\"ShowUI\",\"ui\":\"DlgLottery\",\"param\":\"10,3,2\"}", "labNum  label \"10\"");
				Assert.DoesNotContain("labNum  label \"11\"", screen);
				string ball = "click Dlg/DlgLottery/DlgLottery_item(Clone)";
				game.Do(ball);
				game.Do("click Dlg/DlgLottery/btnOne");
				game.See("请先选好3个数字");
				Assert.DoesNotContain("Dlg/DlgConfirm", GameLoop.Tree());
				game.Do("click Dlg/DlgLottery/btnRandom");
				game.Do("click Dlg/DlgLottery/btnTen");
				game.See("Dlg/DlgConfirm");
				game.Do("click Dlg/DlgConfirm/btnOK");
				JsonData buy = JsonMapper.ToObject(game.WaitForSent("LotteryBuy"));
				Assert.Equal(10, (int)buy["cnt"]);
				Assert.Equal(2, (int)buy["ltp"]);
				Assert.Equal(3, ((string)buy["code"]).Split(',').Length);
			}
		}

		/// <summary>ShowUI DlgClothShop (param "0", the shop): a hair colour is tried on and bought with BuyCloth; BuyClothRes answers.</summary>
		[Fact]
		public void ClothShopTriesOnAndSendsBuyCloth()
		{
			using (GameSession game = new GameSession())
			{
				string screen = Open(game, "{\"proto\":\"ShowUI\",\"ui\":\"DlgClothShop\",\"param\":\"0\"}", "labName  label \"晒黑肤色\"");
				Assert.Contains("labName  label \"小麦肤色\"", screen);
				// The hair colour tab: 金色 (its own id, apart from the clothes the role owns) is not owned yet.
				game.Do("click Dlg/DlgClothShop/5");
				game.See("labName  label \"金色\"");
				game.Do("click Dlg/DlgClothShop/listView/DlgClothShop_Item(Clone)");
				screen = game.See("labLeft  label \"金色\"");
				game.Do("click Dlg/DlgClothShop/listView/DlgClothShop_Item(Clone)");
				screen = game.See("Dlg/DlgClothShop_Confirm");
				Assert.Contains("10，确定要购买吗？", screen);
				game.Do("click Dlg/DlgClothShop_Confirm/btnOK");
				JsonData buy = JsonMapper.ToObject(game.WaitForSent("BuyCloth"));
				Assert.Equal(103, (int)buy["buy"]);
				Assert.Equal(5, (int)buy["part"]);
				game.server.SendJson("{\"proto\":\"RoleCloth\",\"data\":{\"uid\":10001,\"id\":103,\"dt\":0}}");
				game.server.SendJson("{\"proto\":\"BuyClothRes\",\"res\":0}");
				screen = game.See("非常感谢！");
				Assert.Contains("labBuy  label \"已拥有\"", screen);
			}
		}

		/// <summary>ShowUI DlgLihuiShop (param "0"): a part is tried on and bought with BuyLihui.</summary>
		[Fact]
		public void LihuiShopSendsBuyLihui()
		{
			using (GameSession game = new GameSession())
			{
				Open(game, "{\"proto\":\"ShowUI\",\"ui\":\"DlgLihuiShop\",\"param\":\"0\"}", "labName  label \"晒黑肤色\"");
				game.Do("click Dlg/DlgLihuiShop/listView/DlgLihuiShop_Item(Clone)");
				game.See("labLeft  label \"小麦肤色\"");
				game.Do("click Dlg/DlgLihuiShop/listView/DlgLihuiShop_Item(Clone)");
				game.See("Dlg/DlgClothShop_Confirm");
				game.Do("click Dlg/DlgClothShop_Confirm/btnOK");
				Assert.Equal(5, (int)JsonMapper.ToObject(game.WaitForSent("BuyLihui"))["buy"]);
			}
		}

		/// <summary>ShowUI DlgLihuiShop (param "1", the wardrobe): wears an owned part with SetLihui.</summary>
		[Fact]
		public void LihuiWardrobeSendsSetLihui()
		{
			using (GameSession game = new GameSession())
			{
				Open(game, "{\"proto\":\"ShowUI\",\"ui\":\"DlgLihuiShop\",\"param\":\"1\"}", "labName  label \"标准肤色\"");
				game.Do("click Dlg/DlgLihuiShop/btnChange");
				JsonData set = JsonMapper.ToObject(game.WaitForSent("SetLihui"));
				Assert.Equal(1, (int)set["lihui"][0]);
			}
		}

		/// <summary>cookie (the role's cookies), then ShowUI DlgCookies and ShowUI DlgBoxAward.</summary>
		[Fact]
		public void CookiesAndBoxAwardShowTheRolesCookies()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				game.server.SendJson("{\"proto\":\"cookie\",\"data\":[{\"uid\":10001,\"id\":101,\"dt\":2},{\"uid\":10001,\"id\":201,\"dt\":1}]}");
				game.server.SendJson("{\"proto\":\"ShowUI\",\"ui\":\"DlgCookies\"}");
				string screen = game.See("CookieItem(Clone)");
				Assert.Contains("labCnt  label \"2/", screen);
				Assert.Contains("labCnt  label \"x2\"", screen);
				game.Do("click Dlg/DlgCookies/btnClose");
				game.server.SendJson("{\"proto\":\"ShowUI\",\"ui\":\"DlgBoxAward\",\"param\":\"{\\\"box\\\":101,\\\"bp\\\":5,\\\"tz\\\":[101,1]}\"}");
				screen = game.See("Dlg/DlgBoxAward");
				Assert.Contains("labBpCnt  label \"+5\"", screen);
				game.Do("click Dlg/DlgBoxAward/btnBg");
				screen = game.See("labTieZhiName  label \"叶子贴纸\"");
				Assert.Contains("labTieZhiLv  label \"当前总数：2\"", screen);
			}
		}

		/// <summary>ShowUI DlgDonate lists iap.json; a tap sends OnTapIap, and the server answers unpaid.</summary>
		[Fact]
		public void DonateSendsTheTapAndNothingIsCredited()
		{
			using (GameSession game = new GameSession())
			{
				string screen = Open(game, "{\"proto\":\"ShowUI\",\"ui\":\"DlgDonate\"}", "label \"680钻石\"");
				Assert.Contains("label \"60钻石\"", screen);
				int gems = WorldProxy.instance.mainRole.itemMgr.GetItemCount(990002);
				game.Do("click Dlg/DlgDonate/listItems/DonateItem(Clone)/btn");
				Assert.Equal(1, (int)JsonMapper.ToObject(game.WaitForSent("OnTapIap"))["iap"]);
				Assert.Contains("未支付", game.See("未支付"));
				GameLoop.Step(5);
				Assert.Equal(gems, WorldProxy.instance.mainRole.itemMgr.GetItemCount(990002));
			}
		}

		/// <summary>The main menu's 充值 button sends OnBtnIap; ShowUI DlgIap lists the packs.</summary>
		[Fact]
		public void IapButtonAsksTheServerAndPacksAreListed()
		{
			using (GameSession game = new GameSession())
			{
				PetJobs.EnterWorld(game);
				PetJobs.OpenFromMainMenu(game, "btn8", "Dlg/DlgMainMenu");
				Assert.NotNull(game.WaitForSent("OnBtnIap"));
				game.server.SendJson("{\"proto\":\"ShowUI\",\"ui\":\"DlgIap\"}");
				string screen = game.See("labD  label \"680");
				Assert.Contains("labRmb  label \"300钻石\"", screen);
			}
		}
	}
}
