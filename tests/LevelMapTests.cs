// The level map: opened from the main menu's Play button, a level started from it, and the rules it rests on.
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class LevelMapTests : IDisposable {
	Game game = new Game();
	Host host;

	public LevelMapTests() {
		host = game.LaunchAgreed();
	}

	public void Dispose() {
		game.Dispose();
	}

	static Transform Level(int n) {
		return GameObject.Find("level_" + n).transform;
	}

	static string Sprite(Transform t) {
		return t.GetComponent<tk2dSprite>().spriteName;
	}

	[Fact]
	public void PlayOpensTheMapAndATapOnLevelOneStartsIt() {
		host.Run("tap btn_classic");
		host.Run("wait 2");
		Assert.Equal("p_levelScreen", host.TopScreen);
		Assert.Equal("circle-active", Sprite(Level(1)));
		host.Run("tap level_1");
		host.Run("wait 1");
		// Level 1 opens under its first-move hint, which back closes.
		Assert.Equal("p_inGameHelp", host.TopScreen);
		host.Run("back");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Null(GameObject.Find("p_levelScreen"));
		Assert.Equal(1, Constants.CURRENT_LEVEL);
		XElement level = XDocument.Parse(Resources.Load("DataFiles/LevelXML/Level").ToString()).Root.Elements("Level").First(l => (string)l.Attribute("id") == "1");
		host.Run("wait 2");
		Assert.Equal((int)level.Attribute("time") - 2, s_classic_gameplay.sInstance.time_value);
		Assert.False(s_classic_gameplay.sInstance.Loading.gameObject.activeSelf);
	}

	void OpenMap(int lastUnlockedLevel) {
		Constants.LAST_UNLOCKED_LEVEL = lastUnlockedLevel;
		host.Run("tap btn_classic");
		host.Run("wait 4");
	}

	static string[] Stars(int n) {
		return new[] { "star1", "star2", "star3" }.Select(s => Level(n).Find(s)).Select(s => s.GetComponent<Renderer>().enabled ? Sprite(s) : "hidden").ToArray();
	}

	[Fact]
	public void OpenLevelsShowTheirSavedStarsAndLockedLevelsTakeNoTap() {
		GameDataManager.xDocLevelData.Root.Elements("level").First(l => (string)l.Attribute("id") == "1").SetAttributeValue("ratings", 2);
		OpenMap(3);
		Assert.Equal(new[] { "star-active", "star-active", "star-disable" }, Stars(1));
		Assert.Equal(new[] { "star-disable", "star-disable", "star-disable" }, Stars(3));
		Assert.Equal(new[] { "hidden", "hidden", "hidden" }, Stars(4));
		Assert.Equal("circle-disable", Sprite(Level(4)));
		Assert.Equal("episod-disable", Sprite(GameObject.Find("checkpoint_2").transform.Find("container/cardBoard")));
		host.Run("tap level_4");
		host.Run("wait 2");
		Assert.Equal("p_levelScreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_gameplay_classic"));
	}

	[Fact]
	public void CloseAndTheBackKeyReturnToTheMainMenu() {
		OpenMap(1);
		host.Run("tap btn_close");
		host.Run("wait 1");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_levelScreen"));
		host.Run("wait 1");
		OpenMap(1);
		host.Run("back");
		Assert.Equal("p_mainscreen", host.TopScreen);
	}

	// The drag swings the map's hanging boards; the finger lifting at its end is no tap, and the next tap counts.
	[Fact]
	public void ADragSwingsTheMapAndLeavesItTappable() {
		OpenMap(1);
		Rigidbody board = GameObject.Find("checkpoint_1").transform.Find("container/cardBoard").GetComponent<Rigidbody>();
		host.Run("drag p_levelScreen 0 -300");
		Assert.NotEqual(0f, board.angularVelocity.z);
		Assert.Equal("p_levelScreen", host.TopScreen);
		host.Run("tap level_1");
		host.Run("wait 1");
		Assert.Equal("p_inGameHelp", host.TopScreen);
	}

	[Fact]
	public void APowerTipOpensOnItsPowerAndClosesOnOk() {
		OpenMap(1);
		host.Run("tap power_3");
		Transform tip = GameObject.Find("p_mapPowerHelp").transform;
		Assert.Equal(LocaleManager.instance.GetLocaleString("power_3_a"), tip.Find("bg/txt_title").GetComponent<TextMesh>().text);
		Assert.False(GameObject.Find("power_3").GetComponent<BoxCollider>().enabled);
		host.Run("wait 1");
		host.Run("tap txt_ok");
		host.Run("wait 1");
		Assert.Null(GameObject.Find("p_mapPowerHelp"));
		Assert.True(GameObject.Find("power_3").GetComponent<BoxCollider>().enabled);
		Assert.Equal("p_levelScreen", host.TopScreen);
	}

	// Past level five the map shows the lives tip once, and a level's start takes a life with an effect on it.
	[Fact]
	public void PastLevelFiveTheLivesTipComesOnceAndALevelStartShowsTheLifeLoss() {
		OpenMap(6);
		Transform tip = GameObject.Find("p_mapEnergyHelp").transform;
		Assert.Equal(LocaleManager.instance.GetLocaleString("inst_5"), tip.Find("bg/txt_desc").GetComponent<TextMesh>().text);
		Assert.NotNull(GameObject.Find("btn_energy"));
		Assert.Equal(1, PlayerPrefs.GetInt("isMapEnergyHelp"));
		host.Run("tap txt_Done");
		host.Run("wait 1");
		Assert.Null(GameObject.Find("p_mapEnergyHelp"));
		host.Run("tap btn_close");
		host.Run("wait 2");
		OpenMap(6);
		Assert.Null(GameObject.Find("p_mapEnergyHelp"));
		host.Run("tap level_6");
		Assert.NotNull(GameObject.Find("p_levelScreen").transform.Find("life loss"));
		host.Run("wait 1");
		// Level 6 opens under its power help.
		Assert.Equal("p_powerHelp", host.TopScreen);
		Assert.Equal(6, Constants.CURRENT_LEVEL);
	}

	// A level completed with an ad due brings the other-games screen over the map, once; back closes it.
	[Fact]
	public void AnAdDueShowsTheOtherGamesScreenOverTheMapOnce() {
		PlayerPrefs.SetInt("levelCompleteShowSpotAd", 1);
		OpenMap(1);
		Assert.Equal("TryOtherGamesScreenLC", host.TopScreen);
		Assert.Equal(1, PlayerPrefs.GetInt("SpotAdSingle"));
		Assert.Equal(0, PlayerPrefs.GetInt("levelCompleteShowSpotAd"));
		// Its backdrop takes a tap on the map under it.
		host.Run("tap level_1");
		host.Run("wait 2");
		Assert.Equal("TryOtherGamesScreenLC", host.TopScreen);
		Assert.Null(GameObject.Find("p_gameplay_classic"));
		host.Run("back");
		Assert.Equal("p_levelScreen", host.TopScreen);
	}

	// While lives are short the map's energy button offers more lives, as the main menu's does.
	[Fact]
	public void TheMapsEnergyButtonOpensWantMoreLives() {
		PlayerPrefs.SetInt("isMapEnergyHelp", 1);
		OpenMap(6);
		Constants.energy = 3;
		host.Run("tap btn_energy");
		host.Run("wait 1");
		Assert.Equal("p_Want_More_Life", host.TopScreen);
	}
}
