// Losing a level and pausing one: the time's-up banner, the rescue, game over, the pause screen and the quit confirm.
using System;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class LosingTests : IDisposable {
	Game game = new Game();
	Host host;

	public LosingTests() {
		host = game.LaunchAgreed();
	}

	public void Dispose() {
		game.Dispose();
	}

	// From the map, as a person starts a level.
	void StartLevel(int level) {
		Constants.LAST_UNLOCKED_LEVEL = level;
		host.Run("tap btn_classic");
		host.Run("wait 4");
		if (GameObject.Find("p_mapEnergyHelp") != null) {
			host.Run("tap txt_Done");
			host.Run("wait 1");
		}
		host.Run("tap level_" + level);
		host.Run("wait 2");
		// A level's tutorial is closed with the back key, as a player may close it.
		if (s_classic_gameplay.isHelpRunning) {
			host.Run("back");
		}
		Assert.Equal("p_gameplay_classic", host.TopScreen);
	}

	// Runs the level's clock out and waits for the banner to make way for the rescue.
	void RunOutOfTime() {
		host.Run("wait " + (s_classic_gameplay.sInstance.time_value + 1));
		Assert.Equal("p_timeOut", host.TopScreen);
		host.Run("wait 4");
		Assert.Equal("p_rescuescreen", host.TopScreen);
	}

	void Pause() {
		host.Run("back");
		host.Run("wait 1");
		Assert.Equal("p_pauseScreen", host.TopScreen);
	}

	static int Timer {
		get { return s_classic_gameplay.sInstance.time_value; }
	}

	int Saved(string file, string element, string attribute) {
		return int.Parse(XDocument.Load(game.File(file)).Root.Element(element).Attribute(attribute).Value);
	}

	[Fact]
	public void GivingUpTheRescueEndsTheLevelAndPlayAgainStartsItOver() {
		StartLevel(1);
		RunOutOfTime();
		host.Run("tap btn_back");
		host.Run("wait 1");
		Assert.Equal("p_gameover", host.TopScreen);
		Assert.Equal(1, Saved("GameData.xml", "levelFailed", "failedCount"));
		Assert.Equal(90, Saved("LevelManager.xml", "level", "time"));
		host.Run("wait 1");
		Assert.Contains("failedCount=\"1\"", System.IO.File.ReadAllText(game.File("cloud_0.txt")));
		host.Run("tap btn_playagain");
		host.Run("wait 1");
		// Level 1 starts over under its first-move hint.
		Assert.Equal("p_inGameHelp", host.TopScreen);
		Assert.InRange(Timer, 88, 90);
	}

	[Fact]
	public void ContinuingWithCoinsPaysAndAddsAMinute() {
		StartLevel(1);
		RunOutOfTime();
		host.Run("tap btn_continue");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Equal(300, Saved("GameData.xml", "coins", "value"));
		Assert.InRange(Timer, 59, 60);
		host.Run("wait 10");
		Assert.InRange(Timer, 49, 50);
	}

	[Fact]
	public void TooFewCoinsOpenTheShopOverTheRescue() {
		StartLevel(1);
		RunOutOfTime();
		Constants.COINS = 150;
		host.Run("tap btn_continue");
		Assert.Equal("p_shopscreen", host.TopScreen);
		Assert.Equal(150, Constants.COINS);
		host.Run("tap btnshop_Close");
		host.Run("wait 1");
		Assert.Equal("p_rescuescreen", host.TopScreen);
		Assert.Equal(0, Timer);
	}

	[Fact]
	public void AVideoAddsTenSeconds() {
		StartLevel(1);
		RunOutOfTime();
		host.Run("tap WatchVideo");
		host.Run("wait 4");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.InRange(Timer, 9, 10);
		Assert.Equal(500, Constants.COINS);
	}

	[Fact]
	public void ThePauseStopsTheTimerUntilResumedAndSavesTheSoundSettings() {
		StartLevel(1);
		Pause();
		int paused = Timer;
		host.Run("wait 5");
		Assert.Equal(paused, Timer);
		host.Run("tap music");
		Assert.Equal(0, Saved("GameData.xml", "musicStatus", "value"));
		host.Run("tap btn_resume");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		host.Run("wait 5");
		Assert.InRange(Timer, paused - 6, paused - 4);
	}

	[Theory]
	[InlineData(5, "200")]
	[InlineData(16, "400")]
	[InlineData(31, "500")]
	[InlineData(41, "750")]
	public void TheRescuePriceGrowsWithTheLevel(int level, string price) {
		StartLevel(level);
		RunOutOfTime();
		Assert.Equal(price, GameObject.Find("p_rescuescreen").transform.Find("buttons/btn_continue/txt_coin").GetComponent<EasyFontTextMesh>().Text);
	}

	// Above level 5 a level left before any bubble was tapped gives its life back, with no question.
	[Fact]
	public void LeavingALevelBeforeATapRefundsTheLife() {
		Constants.energy = 3;
		StartLevel(6);
		int lives = Constants.energy;
		Pause();
		host.Run("tap btn_back");
		Assert.Equal("p_levelScreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_gameplay_classic"));
		Assert.Equal(lives + 1, Constants.energy);
	}

	[Fact]
	public void AfterATapAboveLevel5QuittingAsksFirst() {
		StartLevel(6);
		foreach (Transform bubble in s_classic_gameplay.sInstance.Container) {
			if (bubble.tag == "normal-active") {
				host.Run("tap " + bubble.name);
				break;
			}
		}
		int lives = Constants.energy;
		Pause();
		host.Run("tap btn_back");
		Assert.Equal("p_quitConfirm", host.TopScreen);
		host.Run("tap btn_no");
		Assert.Equal("p_pauseScreen", host.TopScreen);
		host.Run("tap btn_back");
		Assert.Equal("p_quitConfirm", host.TopScreen);
		host.Run("tap btn_yes");
		Assert.Null(GameObject.Find("p_gameplay_classic"));
		Assert.Equal(lives, Constants.energy);
	}

	// The back key on the rescue gives up as its back button does; on game over it leaves the level.
	[Fact]
	public void BackOnTheRescueGivesUpAndOnGameOverLeavesTheLevel() {
		StartLevel(1);
		RunOutOfTime();
		host.Run("back");
		host.Run("wait 1");
		Assert.Equal("p_gameover", host.TopScreen);
		Assert.Equal(1f, Time.timeScale);
		host.Run("back");
		Assert.Equal("p_levelScreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_gameover"));
		Assert.Null(GameObject.Find("p_gameplay_classic"));
	}
}
