using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The shop on the store stand-in, and the advert managers.
public class ShopTests : EngineTest
{
	ShopScript shop;

	public ShopTests()
	{
		// The store controller lives in static fields, as in a running game; each test is a new process.
		foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider", "m_OpenPurchaser", "m_StoreCanMakePayments" })
			typeof(PurchaserScript).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		PurchasingStandIn.Catalogue[PurchaserScript.kProductIDConsumableHints] = (0.99m, "USD");
		PurchasingStandIn.Catalogue[PurchaserScript.kProductIDNonConsumableUnlockLevels] = (2.99m, "EUR");
		PurchasingStandIn.Catalogue[PurchaserScript.kProductIDNonConsumableDisableAds] = (1.49m, "GBP");
	}

	void Open()
	{
		Load("Title", Scenes.Title);
		Load("Shoppe", () =>
		{
			Scenes.Persistent();
			Scenes.MainCamera();
			Scenes.Make<EventSystem>("EventSystem");
			Scenes.GhostPieces(2);
			shop = Scenes.Make<ShopScript>("Shop", null, typeof(PurchaserScript));
			shop.particlesDrag = Scenes.Particles("ParticlesDrag");
			shop.dialogReport = Scenes.Dialog("DialogReport");
			shop.dialogGel = Scenes.Dialog("DialogGel");
			shop.dialogText = Scenes.Ui<Text>("DialogText");
			shop.item1PriceText = Scenes.Ui<Text>("Item1Price");
			shop.item2PriceText = Scenes.Ui<Text>("Item2Price");
			shop.item3PriceText = Scenes.Ui<Text>("Item3Price");
			shop.item1Button = Scenes.UiButton("Item1");
			shop.item2Button = Scenes.UiButton("Item2");
			shop.item3Button = Scenes.UiButton("Item3");
			shop.item4Button = Scenes.UiButton("Item4");
			shop.backButton = Scenes.UiButton("Back");
		});
		EngineHost.Run(0.1f);
	}

	// The press, then the store's answer in a later frame.
	string Press(System.Action press)
	{
		shop.PressPopupClose();
		press();
		EngineHost.Run(0.1f);
		return shop.dialogText.text;
	}

	[Fact]
	public void TheShopShowsPricesAndBuysOnlyWhatIsPaid()
	{
		Open();
		Assert.Equal(("0.99 USD", "2.99 EUR", "1.49 GBP"), (shop.item1PriceText.text, shop.item2PriceText.text, shop.item3PriceText.text));
		LevelProgressControl progress = LevelProgressControl.control;

		progress.hintPotCount = 10;
		Assert.Equal("IAP Failed. There was a problem with the payment.", Press(shop.PressItem1));
		Assert.False(shop.item1Button.interactable);
		Assert.Equal(10, progress.hintPotCount);
		shop.PressPopupClose();
		Assert.True(shop.item1Button.interactable && shop.item4Button.interactable && shop.backButton.interactable);

		PurchasingStandIn.Pays = true;
		progress.hintPotCount = 80;
		Assert.StartsWith("Sorry, your purchase was prevented", Press(shop.PressItem1));
		Assert.Equal(80, progress.hintPotCount);
		progress.hintPotCount = 10;
		Assert.StartsWith("25 very useful hints purchased", Press(shop.PressItem1));
		Assert.Equal(35, progress.hintPotCount);
		Assert.Equal((35 ^ LevelProgressControl.CipherKey).ToString(), PlayerPrefs.GetString("PuzzleColorKey"));

		Assert.StartsWith("All puzzles are now unlocked", Press(shop.PressItem2));
		Assert.Equal(1, PlayerPrefs.GetInt("iapUnlockLevels"));
		Assert.StartsWith("No purchase necessary. It looks like you've already unlocked", Press(shop.PressItem2));
		progress.iapDisableAds = true;
		Assert.StartsWith("No purchase necessary. It looks like you've already disabled", Press(shop.PressItem3));

		shop.PressPopupClose();
		shop.PressItem4();
		Assert.True(shop.item1Button.interactable);
		Assert.Equal(1, TimesPlayed(AudioMgr.AudioClipId.CLIP_NULLPRESS));

		shop.GotoMenu();
		EngineHost.Step();
		Assert.Equal("Main-Menu", ActiveScene);
	}

	[Fact]
	public void ASecondVisitInOneRunGetsTheStoresAnswers()
	{
		// The store stays initialised from the first visit; the statics are cleared only once.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Open();
		Assert.Equal("IAP Failed. There was a problem with the payment.", Press(shop.PressItem3));
		shop.GotoMenu();
		EngineHost.Step();

		Open();
		Assert.True(shop.GetComponent<PurchaserScript>().canMakePayments);
		Assert.Equal("0.99 USD", shop.item1PriceText.text);
		Assert.Equal("IAP Failed. There was a problem with the payment.", Press(shop.PressItem1));
		PurchasingStandIn.Pays = true;
		Assert.StartsWith("Periodic adverts have been disabled", Press(shop.PressItem3));
		Assert.True(LevelProgressControl.control.iapDisableAds);
	}

	[Fact]
	public void AStoreThatFailsToStartIsReported()
	{
		PurchasingStandIn.InitFailure = InitializationFailureReason.NoProductsAvailable;
		Open();
		Assert.Equal("Sorry, the shop is currently experiencing technical issues.\nThe items aren't for sale at the moment", shop.dialogText.text);
		Assert.Null(shop.item1PriceText.text);
		Assert.False(shop.item2Button.interactable);
	}

	[Fact]
	public void AdvertsComeOnlyOncePlayTimePassesThePeriodFromWhereTheGameLeftIt()
	{
		Load("Title", Scenes.Title);
		AdsUnityMgr first = AdsUnityMgr.adMgr;
		GameObject second = null;
		Load("Title", () => second = Scenes.Persistent());
		EngineHost.Step();
		Assert.True(second == null);
		Assert.Same(first, AdsUnityMgr.adMgr);

		PlayerPrefs.SetInt("PuzzleStateId", 287462819 + 3 * 30);
		AdTimeScript adTime = Scenes.Make<AdTimeScript>("AdTime");
		EngineHost.Step();
		Assert.False(adTime.CheckAdTimePeriod());
		adTime.AddTime(30);
		Assert.False(adTime.CheckAdTimePeriod());
		adTime.AddTime(1);
		Assert.True(adTime.CheckAdTimePeriod());
		adTime.ResetAccumTime();
		Assert.False(adTime.CheckAdTimePeriod());
	}
}
