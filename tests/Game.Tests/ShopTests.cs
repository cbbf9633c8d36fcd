/*
 * Covers the campaign shop and account features: buying with beer, bought items reaching the next
 * battle's setup, an advert pausing network messages, and premium status taken from the store
 * balance. Clicks go by hierarchy path. EnterMap from the base class returns the campaign whose
 * BeerCount pays for purchases.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	[Fact]
	public void BuyingPaysBeerAndIsRefusedWhenTheBeerIsShort()
	{
		ELVONEXCampaignState campaign = EnterMap();
		// The campaign starts with 20 beer and a tent costs 10, so one purchase leaves 10 beer and
		// one tent owned.
		Assert.Equal(20, campaign.BeerCount);

		Click("Canvas/GamePanel/Shop");
		Click("Canvas/ShopPanel/Pages/support_page/tent");
		Assert.Equal("Tent", GameObject.Find("Canvas/ShopPanel/BuyingPanel/Name").GetComponent<Text>().text);
		Click("Canvas/ShopPanel/BuyingPanel/Buy");
		Assert.Equal(10, campaign.BeerCount);
		Assert.Equal(1, ELVONEXShopController.Get().GetItemFromMyAssortment("tent").Quantity);

		Click("Canvas/ShopPanel/traps_tab");
		Click("Canvas/ShopPanel/Pages/traps_page/landmine");
		// With 10 beer left, the landmine's Buy button is not interactable. Clicking it anyway
		// leaves the beer and the assortment unchanged.
		Assert.False(ELVONEXShopUI.Get().BuyingPanelBuyButton.interactable);
		Click("Canvas/ShopPanel/BuyingPanel/Buy");
		Assert.Equal(10, campaign.BeerCount);
		Assert.Null(ELVONEXShopController.Get().GetItemFromMyAssortment("landmine"));
	}

	[Fact]
	public void BoughtItemsReachTheNextBattlesSetupPhase()
	{
		EnterMap();
		Click("Canvas/GamePanel/Shop");
		Click("Canvas/ShopPanel/Pages/support_page/booze");
		Click("Canvas/ShopPanel/BuyingPanel/Buy");
		// Two booze purchases show up as 2 available in the setup phase's items category.
		Click("Canvas/ShopPanel/BuyingPanel/Buy");

		var setup = SetupPhaseTests.StartSetup("battle_2");
		var booze = setup.InventoryForPlayer1.GetItemsByCategory("items_category").Single(item => item.NameID == "booze");
		Assert.Equal(2, booze.TotalAvailableQuantity);
	}

	[Fact]
	public void AnAdWithoutALockerStillResumesTheNetworkMessagesOnceItHasPlayed()
	{
		Load("main_menu");
		// Without a locker prefab, showing the ad pauses the network message queue at once, and
		// the queue is expected to run again within 90 frames.
		ELVONEXPlatformController.Get().UILockerPrefab = null;
		UnityEngine.Advertisements.Advertisement.ready = true;
		ELVONEXPlatformController.ShowAd(true);
		Assert.False(PhotonNetwork.isMessageQueueRunning);
		EngineHost.Frames(90);
		Assert.True(PhotonNetwork.isMessageQueueRunning);
	}

	[Fact]
	public void AccountTurnsPremiumOnlyWhenTheStoreHoldsTheBalance()
	{
		EnterMap();
		GameObject premiumButton = GameObject.Find("Canvas/GamePanel/Premium");
		Click("Canvas/GamePanel/Premium");
		// Buying alone leaves the account free and the premium button shown. Only a store balance
		// of 1 for the premium item, picked up within 200 frames, makes the account premium, hides
		// the button and shows the badge.
		Click("Canvas/PremiumSummary/Buy");
		EngineHost.Frames(200);
		Assert.True(ELVONEXGameStateController.Get().IsFreeAccount());
		Assert.True(premiumButton.activeSelf);

		Soomla.Store.StoreInventory.SetBalanceForTest("premium_status_ID", 1);
		EngineHost.Frames(200);
		Assert.True(ELVONEXGameStateController.Get().IsPremiumAccount());
		Assert.False(premiumButton.activeSelf);
		Assert.True(GameObject.Find("Canvas/GamePanel/PremiumBadge").activeSelf);
	}
}
