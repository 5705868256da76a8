/*
 * Covers the item list, the exchange, and the shop's normal and IAP tabs through the UI.
 * OpenItemList enters battle with an optional save hook and opens the list; OpenShop builds on it.
 * ClickRow finds a row by its product name in the dump and clicks that row's button, and Rows
 * counts buttons in a given state. Tests check gold and item counts, purchased flags, lineup
 * refresh rules, and IAP purchases, which are declined unless SucceedNextPurchaseForTest is called
 * first.
 */
using System;
using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	/// <summary> アイテム一覧、交換所、ショップ（通常とIAP） </summary>
	public class ItemShopTests : GameTestBase
	{
		static GameManager Game { get { return GameManager.Instance; } }

		static int Owned(int itemId) { return Game.GetItemOwnDataById(itemId).Quantity; }

		/// <summary> チュートリアル済みのセーブから戦闘へ進み、アイテム一覧を開く </summary>
		void OpenItemList(Action onSave = null)
		{
			StartBattle(onSave);
			// Waits for the item button to be listed as enabled; a disabled one would end in
			// "(disabled)]" instead.
			RunUntil(() => Show().Contains("BattleUIManager/itemButton  [button]"));
			Run(0.5f);
			Click("itemButton");
			RunUntil(() => Show().Contains("itemIconPrefab"));
		}

		void OpenShop(Action onSave = null)
		{
			OpenItemList(onSave);
			Click("shopButton");
			// The shop counts as open once its refresh-time text appears.
			RunUntil(() => Show().Contains("ShopManager/refreshTimeText"));
			Run(0.1f);
		}

		/// <summary> 商品名の行のボタンを押す </summary>
		static void ClickRow(string prefab, string name)
		{
			// A matching line looks like "<row path>/productNameText  \"name\"". Cutting it at the
			// last "/productNameText" and adding "/button" gives that row's button. First throws
			// if no row matches.
			var line = Show().Split('\n').First(l => l.Contains(prefab) && l.EndsWith("/productNameText  \"" + name + "\""));
			Click(line.Substring(0, line.LastIndexOf("/productNameText")) + "/button");
		}

		/// <summary> その状態（"[button]" など）の行のボタンの数 </summary>
		static int Rows(string prefab, string state)
		{
			// EndsWith needs the exact state, so "[button]" counts only enabled rows and never
			// matches "[button (disabled)]".
			return Show().Split('\n').Count(l => l.Contains(prefab) && l.EndsWith("/button  " + state));
		}

		[Fact]
		public void TheItemListShowsOwnedCommonItemsAndAnItemsInfo()
		{
			// Seven of item 41 are given at the title, before the list is built.
			OpenItemList(() => Game.AddItemOwnData(41, 7));
			var common = MasterDataManager.Instance.ItemMaster.param.Where(x => x.IsCommon && x.IsEnabled).ToList();
			// There must be exactly one enabled row for each common, enabled item in the master.
			Assert.Equal(common.Count, Rows("itemIconPrefab", "[button]"));
			// The row index is found by master order, which relies on the list being shown in that
			// order.
			Click("itemIconPrefab(Clone)[" + common.FindIndex(x => x.Id == 41) + "]/button");
			Run(0.5f);
			Assert.Contains("itemNameText  \"木の実\"", Show());
			Assert.Contains("itemQuantityText  \"x7\"", Show());
			Assert.Contains("descriptionText  \"森で拾える木の実。素材として使う。\"", Show());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void AnExchangeNeedsTheRequiredItemsGrantsAndSpendsThem()
		{
			// Three of item 9 are given at the title.
			OpenItemList(() => Game.AddItemOwnData(9, 3));
			Click("exchangeButton");
			RunUntil(() => Show().Contains("ExchangeManager/productListHolderTr"));
			// Keeps only the button lines of the exchange rows, in display order.
			var rows = Show().Split('\n').Where(l => l.Contains("exchangeProductListButtonPrefab") && l.Contains("/button  ")).ToList();
			// 欠片3個：欠片1～3個の行（ピヨ、ソラ、チケット）は交換でき、木の実と月の雫の行はできない
			Assert.Equal(new[] { false, true, false, true, false }, rows.Select(l => l.Contains("disabled")));

			ClickRow("exchangeProductListButtonPrefab", "ソラ");
			Assert.Contains("\"ソラ を交換しますか？\"", Show());
			Click("okButton");
			Run(0.5f);
			Assert.NotNull(Game.GetBattleCharaOwnDataById(5));
			// The exchange spent all three of item 9, so 3 - 3 = 0 remain.
			Assert.Equal(0, Owned(9));
			Assert.Contains("messageText  \"交換しました\"", Show());
			// With none of item 9 left, all five rows are disabled.
			Assert.Equal(5, Rows("exchangeProductListButtonPrefab", "[button (disabled)]"));

			Click("ExchangeManager/backButton");
			Run(0.5f);
			Assert.DoesNotContain("ExchangeManager", Show());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void AShopPurchaseSpendsGoldGrantsTheProductAndMarksItBought()
		{
			OpenShop(() =>
			{
				// Setting the refresh time makes the lineup not yet due, so the two listed
				// products stay in place when the shop opens.
				Game.PlayerInfo.Gold = 1000;
				Game.PlayerInfo.SetShopRefreshTime();
				Game.PlayerInfo.SetPurchasableProductIdList(new[] { 3, 8 }.ToList());
			});
			// One listed product costs 5000, more than the 1000 gold owned.
			Assert.Contains("priceText  \"5000\"", Show());
			ClickRow("productListButtonPrefab", "木の実");
			Assert.Contains("\"木の実を買いますか？\"", Show());
			Click("okButton");
			Run(0.5f);
			// 1000 gold minus the 200 price leaves 800, and the purchase grants 5 of item 41.
			Assert.Equal(800, Game.PlayerInfo.Gold);
			Assert.Equal(5, Owned(41));
			Assert.True(Game.PlayerInfo.IsPurchased(3));
			Assert.Contains("goldText  \"800\"", Show());
			// 買った行と、お金の足りないアキの行は押せない
			Assert.Equal(2, Rows("productListButtonPrefab", "[button (disabled)]"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ADueLineupRefreshesOnOpenAndTheButtonRefreshesFreeWhenDueElseAfterTheAd()
		{
			// No refresh time is set here, so the lineup is due on open. Opening it replaces the
			// lineup and clears the purchased id added here.
			OpenShop(() => Game.PlayerInfo.AddPurchasedProductId(1));
			var player = Game.PlayerInfo;
			var lineup = player.PurchasableProductIdList.ToList();
			// A refreshed lineup has SHOP_PRODUCT_COUNT distinct ids, all from ShopType 0.
			Assert.Equal(Define.SHOP_PRODUCT_COUNT, lineup.Distinct().Count());
			Assert.All(lineup, id => Assert.Equal(0, MasterDataManager.Instance.ShopProductMaster.param.First(x => x.Id == id).ShopType));
			Assert.Empty(player.PurchasedProductIdList);
			// The next refresh is SHOP_REFRESH_DURATION minutes ahead, allowing under a minute of
			// elapsed test time.
			Assert.InRange((player.NextShopRefreshDateTime - DateTime.Now).TotalMinutes, Define.SHOP_REFRESH_DURATION - 1, Define.SHOP_REFRESH_DURATION);
			// The refresh time is shown as hours and minutes.
			Assert.Contains("refreshTimeText  \"" + player.NextShopRefreshDateTime.ToString("HH:mm") + "\"", Show());

			// 更新時間前：動画を見ると更新される
			player.AddPurchasedProductId(lineup[0]);
			// Before the refresh is due, the button asks to watch a video first; accepting it
			// still clears the purchased list.
			Click("refreshButton");
			Assert.Contains("\"動画を見て今すぐ商品を更新しますか？\"", Show());
			Click("okButton");
			Run(0.5f);
			Assert.Empty(player.PurchasedProductIdList);

			// 更新時間が来ていれば、確認なしで更新される
			Run(0.5f);
			player.AddPurchasedProductId(lineup[0]);
			// NextShopRefreshTime is set by reflection to the ticks of one minute ago, which makes
			// the refresh due.
			typeof(PlayerInfo).GetProperty("NextShopRefreshTime").SetValue(player, DateTime.Now.AddMinutes(-1).Ticks);
			Click("refreshButton");
			// A due refresh happens without any confirm dialog and pushes the next refresh time
			// into the future.
			Assert.DoesNotContain("商品更新", Show());
			Assert.Empty(player.PurchasedProductIdList);
			Assert.True(player.NextShopRefreshDateTime > DateTime.Now);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TheIAPTabListsTheStoreProductsAndAnUnpaidPurchaseGrantsNothing()
		{
			OpenShop();
			Click("iapShopButton");
			Run(0.5f);
			// The IAP tab shows three store products, with a restore button instead of a refresh
			// button.
			Assert.Equal(3, Rows("productListButtonPrefab", "[button]"));
			Assert.Contains("ShopManager/iapRestoreButton", Show());
			Assert.DoesNotContain("refreshButton", Show());
			Assert.Equal(3, IAPManager.Instance.ProductDict.Count);

			ClickRow("productListButtonPrefab", "選択召喚チケット");
			Run(0.5f);
			// Without SucceedNextPurchaseForTest the store declines the purchase and logs this
			// failure line.
			Assert.Contains("●OnPurchaseFailed : PaymentDeclined", Debug.Errors);
			// A declined purchase grants nothing: item 8 stays at 0 and product 102 is not marked
			// purchased.
			Assert.Equal(0, Owned(8));
			Assert.False(Game.PlayerInfo.IsIAPPurchased(102));
			Assert.Equal(3, Rows("productListButtonPrefab", "[button]"));
		}

		[Fact]
		public void APaidIAPPurchaseGrantsTheProductOnceEvenWhenRestored()
		{
			OpenShop();
			Click("iapShopButton");
			Run(0.5f);
			// Makes only the next store purchase succeed.
			StandardPurchasingModule.SucceedNextPurchaseForTest();
			ClickRow("productListButtonPrefab", "選択召喚チケット");
			Run(0.5f);
			// The paid ticket product grants 3 of item 8 and disables its row.
			Assert.Equal(3, Owned(8));
			Assert.True(Game.PlayerInfo.IsIAPPurchased(102));
			Assert.Equal(1, Rows("productListButtonPrefab", "[button (disabled)]"));

			Click("iapRestoreButton");
			Run(0.5f);
			// Restoring does not grant again, so the count stays at 3.
			Assert.Equal(3, Owned(8));
			Assert.Empty(Debug.Errors);
		}
	}
}
