// The shop, the free coins popup, coins for a video on the main menu and the mode-unlock popup, driven as a person drives the game.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : IDisposable {
	Game game = new Game();
	Host host;

	public void Dispose() {
		game.Dispose();
	}

	// A device that has agreed and is on the main menu; a level above 1 or other coins stand for progress saved by earlier play.
	void Start(int level = 1, int coins = 500) {
		if (level != 1 || coins != 500) {
			XDocument saved = XDocument.Load(Path.Combine(EngineHost.ResourcesRoot, "DataFiles/GameDataXML/GameData.xml"));
			saved.Root.Element("lastcompleted").SetAttributeValue("levelid", level);
			saved.Root.Element("coins").SetAttributeValue("value", coins);
			Directory.CreateDirectory(game.data);
			saved.Save(game.File("GameData.xml"));
		}
		host = game.LaunchAgreed();
		Assert.Equal("p_mainscreen", host.TopScreen);
	}

	void Do(params string[] commands) {
		foreach (string command in commands) {
			host.Run(command);
			host.Run("wait 1.5");
		}
	}

	// The game goes to the background, as when a link opens in the browser, and comes back.
	void Away() {
		host.Run("pause");
		host.Run("resume");
	}

	int Saved(string node, string attribute, int id) {
		XElement element = XDocument.Load(game.File("GameData.xml")).Root.Elements(node).First(e => (string)e.Attribute("id") == id.ToString());
		return int.Parse(element.Attribute(attribute).Value);
	}

	static string Text(string screen, string path) {
		Transform t = GameObject.Find(screen).transform.Find(path);
		return t.GetComponent<TextMesh>() != null ? t.GetComponent<TextMesh>().text : t.GetComponent<EasyFontTextMesh>().Text;
	}

	static string Message() {
		return Text("p_commonPopUp", "message");
	}

	static bool Active(string screen, string path) {
		return GameObject.Find(screen).transform.Find(path).gameObject.activeInHierarchy;
	}

	[Fact]
	public void BuyingAPowerTakesItsPriceAndSavesOneMoreOfIt() {
		Start(24, 1000);
		Do("tap btn_shop", "tap btn_power", "tap btnPower");
		Assert.Equal("p_commonPopUp", host.TopScreen);
		Assert.Equal(LocaleManager.instance.GetLocaleString("powerPurchase"), Message());
		Assert.Equal("1 Unicorn", Text("p_commonPopUp", "title"));
		Assert.Equal("300", Text("p_shopscreen", "Common_Tabs/common_score/coin_text"));
		Assert.Equal(300, Saved("coins", "value", 1));
		Assert.Equal(3, Saved("powerCount", "count", 1));
		Assert.Equal(3, XMLParser.sInstance.mlist_PowerDetails[0].count);
	}

	// The rows share one button name; a path as show prints it reaches the fourth row's button.
	[Fact]
	public void APowerFurtherDownIsBoughtByItsPath() {
		Start(24, 1000);
		Do("tap btn_shop", "tap btn_power", "tap Container_4/btnPower");
		Assert.Equal("1 Key Locator", Text("p_commonPopUp", "title"));
		Assert.Equal(250, Saved("coins", "value", 1));
		Assert.Equal(new[] { 2, 2, 2, 3 }, new[] { 1, 2, 3, 4 }.Select(id => Saved("powerCount", "count", id)));
	}

	// Below level 6 only the gift is offered; with too few coins the shop says so, takes nothing and shows the coin packs.
	[Fact]
	public void LockedPowersAreNotOfferedAndTooFewCoinsBuyNothing() {
		Start();
		Do("tap btn_shop", "tap btn_power");
		Assert.False(Active("p_shopscreen", "Tab_Power/power_container/Container_1/btnPower"));
		Assert.True(Active("p_shopscreen", "Tab_Power/power_container/Container_1/icon_Lock"));
		Do("tap btnPower");
		Assert.Equal(LocaleManager.instance.GetLocaleString("NotEnoughCoins"), Message());
		Assert.True(Active("p_shopscreen", "Tab_BuyCoins"));
		Assert.Equal(500, Constants.COINS);
		Assert.Equal(0, PlayerPrefs.GetInt("GiftUnlock", 0));
	}

	// The billing stand-in answers unpaid: the game's failure message and nothing granted; only a paid answer grants the pack.
	[Fact]
	public void ACoinPackGrantsCoinsOnlyWhenPaid() {
		Start();
		Do("tap btn_shop", "tap btn_buy");
		Assert.Equal(LocaleManager.instance.GetLocaleString("purchaseFailed"), Message());
		Assert.Equal("500", Text("p_shopscreen", "Common_Tabs/common_score/coin_text"));
		Assert.Equal(0, PlayerPrefs.GetInt("AnyInAppDone", 0));
		Assert.Equal(0, Saved("purchaseStatus", "value", 1));

		s_inapp_manager.paidForTest = true;
		Do("tap btn_msgOk", "tap btn_buy");
		Assert.Equal(LocaleManager.instance.GetLocaleString("purchaseSuccess"), Message());
		Assert.Equal(1500, Saved("coins", "value", 1));
		Assert.Equal(1, PlayerPrefs.GetInt("AnyInAppDone", 0));
		Assert.Equal(1, Saved("purchaseStatus", "value", 1));
	}

	// A paid bundle adds its powers: the first is 2 Unicorn and 2 Mighty Mace.
	[Fact]
	public void APaidBundleAddsItsPowers() {
		Start(24);
		s_inapp_manager.paidForTest = true;
		Do("tap btn_shop", "tap btn_bundles", "tap btnBundles");
		Assert.Equal(LocaleManager.instance.GetLocaleString("purchaseSuccess"), Message());
		Assert.Equal(new[] { 4, 2, 4, 2 }, new[] { 1, 2, 3, 4 }.Select(id => Saved("powerCount", "count", id)));
		Assert.Equal(4, XMLParser.sInstance.mlist_PowerDetails[2].count);
	}

	[Fact]
	public void AVideoInTheShopGives75CoinsAndClosingGoesBack() {
		Start();
		host.Run("tap btn_shop");
		host.Run("wait 1.5");
		host.Run("tap WatchVideo");
		host.Run("wait 0.2");
		Assert.Equal("+75", Text("Coins_reward", "txt-rewardCoin/txt_200"));
		Assert.Equal("575", Text("p_shopscreen", "Common_Tabs/common_score/coin_text"));
		Do("wait 1", "tap btnshop_Close");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_shopscreen"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(575, Saved("coins", "value", 1));
	}

	// Following opens the link; the reward comes when the game comes back, once; the video pays its own 50.
	[Fact]
	public void FreeCoinsRewardEachTaskOnceAndTheVideo() {
		Start();
		Do("tap btn_freeCoins", "tap btn_follow_tw");
		Assert.Equal(500, Constants.COINS);
		Away();
		Assert.Equal(600, Saved("coins", "value", 1));
		Assert.True(Active("p_morecoinscreen", "Button_Container/btn_follow_tw/btn_disable"));
		Do("tap btn_follow_tw");
		Away();
		Assert.Equal(600, Constants.COINS);
		Assert.Equal(1, PlayerPrefs.GetInt("MoreCoinsCount", 0));

		Do("tap btn_video");
		Assert.Equal(650, Saved("coins", "value", 1));
		Assert.Equal(1, PlayerPrefs.GetInt("MoreCoinsCount", 0));
	}

	// Three tasks done: the free coins button leaves the main menu, now and at the next launch.
	[Fact]
	public void AfterThreeTasksTheFreeCoinsEntryIsHidden() {
		Start();
		Do("tap btn_freeCoins", "tap btn_share_tw", "tap btn_subscribe_youtube");
		Away();
		Do("tap btn_follow_tw");
		Away();
		Assert.Equal(800, Constants.COINS);
		Assert.Equal(3, PlayerPrefs.GetInt("MoreCoinsCount", 0));
		Do("tap btn_MoreClose");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.False(Active("p_mainscreen", "buttons/upper_panel/btn_freeCoins"));
		host.Run("quit");
		game.Launch();
		Assert.False(Active("p_mainscreen", "buttons/upper_panel/btn_freeCoins"));
	}

	[Fact]
	public void TheMainMenuVideoGives35CoinsAndOfflineSaysThereIsNone() {
		Start();
		host.Run("tap btn-WatchVideo");
		host.Run("wait 0.2");
		Assert.Equal("+35", Text("Coins_reward", "txt-rewardCoin/txt_200"));
		Assert.Equal(535, Saved("coins", "value", 1));
		Do("wait 1", "offline", "tap btn-WatchVideo");
		Assert.Equal(LocaleManager.instance.GetLocaleString("NoVideo"), Message());
		Assert.Equal(535, Constants.COINS);
	}

	// No closes the popup; a video unlocks the mode asked for, and only that one.
	[Fact]
	public void AVideoUnlocksTheLockedMode() {
		Start();
		Do("tap btn_funMode");
		Assert.Equal("ModeUnlockPopUp", host.TopScreen);
		Assert.Contains("level 7", Text("ModeUnlockPopUp", "msg_txt"));
		Do("tap btn_No");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Equal(0, PlayerPrefs.GetInt("funModeUnlocked", 0));

		// A second tap, on empty space, while the button's punch plays does not lose the first.
		Do("tap btn_funMode");
		EngineHost.FingerOn = GameObject.Find("ModeUnlockPopUp").transform.Find("btn_freeUnlock").gameObject;
		Gesture.RaiseTap(new Vector2(0, 0));
		EngineHost.RunFrame();
		EngineHost.FingerOn = null;
		Gesture.RaiseTap(new Vector2(0, 0));
		Do("wait 1");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Equal(2, PlayerPrefs.GetInt("funModeUnlocked", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("multiplayerUnlocked", 0));
		Assert.Equal("fun-mode", GameObject.Find("p_mainscreen").transform.Find("buttons/middle_plane/btn_funMode/icon").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("lock", GameObject.Find("p_mainscreen").transform.Find("buttons/middle_plane/btn_dual/icon").GetComponent<tk2dSprite>().spriteName);
	}

	[Fact]
	public void WithoutAVideoTheModeStaysLocked() {
		Start();
		Do("tap btn_dual", "offline", "tap btn_freeUnlock");
		Assert.Equal(LocaleManager.instance.GetLocaleString("NoVideo"), Message());
		Assert.Equal(0, PlayerPrefs.GetInt("multiplayerUnlocked", 0));
	}
}
