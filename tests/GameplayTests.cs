// The level: the board, taps, keys, timer, score and bar, and winning it, driven as a person plays it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : IDisposable {
	Game game = new Game();
	Host host;

	public GameplayTests() {
		host = game.LaunchAgreed();
	}

	public void Dispose() {
		game.Dispose();
	}

	// Starts a level as the map does once a level is tapped.
	void Start(int level) {
		game.StartLevel(host, level);
		// A level's tutorial is closed with the back key, as a player may close it.
		if (s_classic_gameplay.isHelpRunning) {
			host.Run("back");
		}
	}

	static s_classic_gameplay Level {
		get { return s_classic_gameplay.sInstance; }
	}

	static List<Transform> Bubbles(Func<Transform, bool> which) {
		List<Transform> found = new List<Transform>();
		foreach (Transform b in Level.Container) {
			if (which(b)) {
				found.Add(b);
			}
		}
		return found;
	}

	static string Sprite(Transform bubble) {
		return bubble.GetComponent<tk2dSprite>().CurrentSprite.name;
	}

	static bool Plain(Transform b) {
		return b.tag == "normal-active" && Sprite(b).StartsWith("active_");
	}

	void Tap(Transform bubble) {
		host.Run("tap " + bubble.name);
	}

	// Taps the board's bubbles in order until the level is won.
	void TapUntilWon() {
		for (int n = 1; n <= 48 && host.TopScreen == "p_gameplay_classic"; n++) {
			if (Level.Container.Find("bubble_" + n).GetComponent<Collider>().enabled) {
				host.Run("tap bubble_" + n);
			}
		}
		host.Run("wait 4");
	}

	void Win(int level) {
		Start(level);
		foreach (Transform key in Bubbles(b => b.tag == "Keybubble")) {
			Tap(key);
		}
		host.Run("wait 4");
	}

	XElement Saved(int level) {
		return XDocument.Load(game.File("LevelManager.xml")).Descendants("level").First(l => l.Attribute("id").Value == level.ToString());
	}

	static string Text(string screen, string path) {
		return GameObject.Find(screen).transform.Find(path).GetComponent<TextMesh>().text;
	}

	// Level 1 from the map, its bubbles tapped until the key is found, the result, and back to the map with level 2 open.
	[Fact]
	public void ALevelIsWonByTappingBubblesUntilTheKeysAreFound() {
		host.Run("tap btn_classic");
		host.Run("wait 2");
		host.Run("tap level_1");
		host.Run("wait 2");
		// Level 1 opens under its first-move hint; back closes it.
		host.Run("back");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Equal(48, Level.Container.childCount);
		Assert.Equal("0/1", Text("p_gameplay_classic", "key_box/txt_keys"));
		TapUntilWon();
		Assert.Equal("p_levelComplete", host.TopScreen);
		Assert.Equal(Constants.CLASSIC_CURRENTSCORE.ToString(), Text("p_levelComplete", "container/txt_score"));
		Assert.Equal("1/1", Text("p_levelComplete", "container/txt_keys"));
		Assert.Equal("1", Saved(1).Attribute("status").Value);
		Assert.Contains("lastcompleted id=\"1\" levelid=\"2\"", File.ReadAllText(game.File("GameData.xml")));
		Assert.Contains(XMLParser.sInstance.getLeaderBoardId(1) + "\t" + Constants.CLASSIC_CURRENTSCORE, File.ReadAllText(game.File("scores.txt")));
		host.Run("tap btn_menu");
		host.Run("wait 1");
		Assert.Null(GameObject.Find("p_gameplay_classic"));
		Assert.Equal("circle-active", Sprite(GameObject.Find("level_2").transform));
		Assert.False(Constants.isGamePlayMode);
	}

	[Fact]
	public void AGoalReachedInPlayShowsItsBannerAndIsSavedWithTheLevel() {
		Start(1);
		GameDataManager.mList_GamePlay_GoalList.First(g => g.goalId == "blast_100_bubbles").totalcount = 99;
		Tap(Bubbles(Plain)[0]);
		Assert.NotNull(GameObject.Find("p_goalCompleted"));
		Tap(Bubbles(b => b.tag == "Keybubble")[0]);
		host.Run("wait 4");
		Assert.Contains("idgoogle=\"blast_100_bubbles\" totalcount=\"100\" status=\"1\"", File.ReadAllText(game.File("GoalData.xml")));
		Assert.Null(GameObject.Find("p_goalCompleted"));
	}

	// Level 8: a skull. Each tap on it is a bad bubble, saved with the level and added to the game's total.
	[Fact]
	public void EachSkullTapIsABadBubbleSavedWithTheLevel() {
		Start(8);
		Transform skull = Bubbles(b => b.tag == "skull")[0];
		Tap(skull);
		Tap(skull);
		Tap(Bubbles(b => b.tag == "Keybubble")[0]);
		host.Run("wait 4");
		Assert.Equal("p_levelComplete", host.TopScreen);
		Assert.Equal("2", Saved(8).Attribute("badbubbles").Value);
		Assert.Contains("gamedata id=\"1\" bubbles=\"1\" badbubbles=\"2\"", File.ReadAllText(game.File("GameData.xml")));
	}

	// The board is Level-design.xml's board: 8 rows of 6, 0 a gap, 1-5 a colour.
	[Fact]
	public void TheBoardFollowsTheLevelDesignAndHidesTheLevelsKeys() {
		Start(15);
		string board = Levelmanager.leveldesignList[0].board.Replace("|", "");
		for (int n = 1; n <= 48; n++) {
			Transform bubble = Level.Container.Find("bubble_" + n);
			Assert.Equal(board[n - 1] == '0', bubble.tag == "bubble-gap");
			Assert.Equal(board[n - 1] != '0', bubble.GetComponent<Collider>().enabled);
		}
		Assert.Equal(2, Bubbles(b => b.tag == "Keybubble").Count);
	}

	[Fact]
	public void EachBubbleKindScoresItsPointsAndDoesItsPart() {
		Start(5);
		int coins = Constants.COINS;
		int[] scores = new int[6];
		Tap(Bubbles(Plain)[0]);
		scores[0] = Constants.CLASSIC_CURRENTSCORE;
		Tap(Bubbles(b => Sprite(b).StartsWith("double"))[0]);
		scores[1] = Constants.CLASSIC_CURRENTSCORE;
		Tap(Bubbles(b => b.tag == "joker")[0]);
		scores[2] = Constants.CLASSIC_CURRENTSCORE;
		int time = Level.time_value;
		Tap(Bubbles(b => Sprite(b).StartsWith("time"))[0]);
		scores[3] = Constants.CLASSIC_CURRENTSCORE;
		Assert.InRange(Level.time_value, time + 4, time + 5);
		Assert.Equal(1, PlayerPrefs.GetInt("extraTime"));
		Tap(Bubbles(b => Sprite(b).StartsWith("coin"))[0]);
		scores[4] = Constants.CLASSIC_CURRENTSCORE;
		Assert.Equal(coins + 5, Constants.COINS);
		Assert.Contains("coins id=\"1\" value=\"" + (coins + 5) + "\"", File.ReadAllText(game.File("GameData.xml")));
		// LevelScoring.xml: Normal 10, Double 20, Joker 50, Time 15, Coin 15.
		Assert.Equal(new[] { 10, 30, 80, 95, 110 }, scores.Take(5));
		Assert.Equal("110", Text("p_gameplay_classic", "score_box/txt_score"));
		Assert.Equal(5, Constants.CLASSIC_BUBBLES);
		Assert.Equal(1, GameDataManager.mList_GamePlay_GoalList.First(g => g.goalId == "blast_10_jokers").totalcount);
	}

	[Fact]
	public void APoppedBubbleAndAGapTakeNoTap() {
		Start(1);
		Transform bubble = Bubbles(Plain)[0];
		Tap(bubble);
		Assert.Equal("normal-disable", bubble.tag);
		Tap(bubble);
		Assert.Equal(10, Constants.CLASSIC_CURRENTSCORE);
		Assert.Equal(1, Level.bar_value);
		Level.onBubbleClick(Bubbles(b => b.tag == "bubble-gap").Concat(Bubbles(b => b.tag == "normal-disable")).First(), 0);
		Assert.Equal(10, Constants.CLASSIC_CURRENTSCORE);
	}

	[Fact]
	public void TheLevelIsWonOnlyOnceEveryKeyIsFound() {
		Start(15);
		List<Transform> keys = Bubbles(b => b.tag == "Keybubble");
		Tap(keys[0]);
		Assert.Equal("key", Sprite(keys[0]));
		Assert.Equal("1/2", Text("p_gameplay_classic", "key_box/txt_keys"));
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Tap(keys[1]);
		Assert.Equal("p_allKeysFound", host.TopScreen);
		int timeLeft = Level.time_value;
		host.Run("wait 4");
		Assert.Equal("p_levelComplete", host.TopScreen);
		Assert.Equal(timeLeft, Level.time_value);
	}

	// The bar fills with each popped bubble; full at barFillValue, the popped bubbles come back.
	[Fact]
	public void AFullBarRefillsThePoppedBubbles() {
		Start(1);
		List<Transform> plain = Bubbles(Plain);
		for (int i = 0; i < 20; i++) {
			Level.onBubbleClick(plain[i], 0);
		}
		Assert.Equal(20, Level.bar_value);
		Assert.Equal(20f / 21f, Level.progress_bar.Find("bar").localScale.x, 3);
		Assert.Equal(20, Bubbles(b => b.tag == "normal-disable").Count);
		Level.onBubbleClick(plain[20], 0);
		Assert.Equal(0, Level.bar_value);
		Assert.Empty(Bubbles(b => b.tag == "normal-disable"));
		Assert.Equal(21, Constants.CLASSIC_BUBBLES);
	}

	[Fact]
	public void TheClockRunsDownAndTheLevelEndsWhenItIsOut() {
		Start(1);
		host.Run("wait 10");
		Assert.InRange(Level.time_value, 79, 80);
		Assert.Equal(Level.time_value.ToString(), Text("p_gameplay_classic", "timer_box/timer_bg/txt_timer"));
		host.Run("wait 85");
		Assert.False(Level.allowTouch);
		Assert.Equal(0, Level.time_value);
		// The rescue is offered; giving up leaves no paused game to the next test's launch.
		Assert.Equal("p_rescuescreen", host.TopScreen);
		host.Run("tap btn_back");
		host.Run("wait 1");
	}

	[Fact]
	public void ALevelAboveFiveCostsALifeThatWinningGivesBack() {
		Start(5);
		Assert.Equal(7, Constants.energy);
		Start(6);
		Assert.Equal(6, PlayerPrefs.GetInt("energy"));
		host.Run("wait 2");
		Assert.InRange(s_Energy.StartTime, 590, 599);
		Tap(Bubbles(b => b.tag == "Keybubble")[0]);
		host.Run("wait 4");
		Assert.Equal(7, Constants.energy);
		Assert.Equal(7, PlayerPrefs.GetInt("energy"));
	}

	[Fact]
	public void AReplayKeepsTheBestResultsAndAddsTheTimeAndRetry() {
		Win(3);
		XElement first = Saved(3);
		Assert.Equal("3", first.Attribute("ratings").Value);
		Assert.Equal("0", first.Attribute("retry").Value);
		host.Run("tap btn_replay");
		host.Run("wait 1");
		// Level 3's tutorial opens again on a replay; back closes it and the clock starts.
		Assert.Equal("p_onfireHelp", host.TopScreen);
		host.Run("back");
		host.Run("wait 1");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Equal(0, Constants.CLASSIC_CURRENTSCORE);
		Tap(Bubbles(Plain)[0]);
		host.Run("wait 60");
		Tap(Bubbles(b => b.tag == "Keybubble")[0]);
		host.Run("wait 4");
		XElement second = Saved(3);
		// About 28 of 89 seconds were left: 2 stars this time (a half left gives 3, a quarter 2), the saved rating stays 3.
		Assert.Equal(new[] { "star-active", "star-active", "star-disable" }, new[] { 1, 2, 3 }.Select(i => Sprite(GameObject.Find("p_levelComplete").transform.Find("container/star" + i))));
		Assert.Equal("3", second.Attribute("ratings").Value);
		Assert.Equal("1", second.Attribute("retry").Value);
		Assert.Equal("110", second.Attribute("score").Value);
		Assert.Equal(Math.Max(110, int.Parse(first.Attribute("best").Value)).ToString(), second.Attribute("best").Value);
		Assert.True(int.Parse(second.Attribute("time").Value) > int.Parse(first.Attribute("time").Value) + 60);
		Assert.Equal("2", second.Attribute("bubbles").Value);
	}

	// The next level opens, never past the last; from level 10 multiplayer and from 7 fun mode are unlocked.
	[Fact]
	public void WinningUnlocksTheNextLevelAndTheModes() {
		Win(6);
		Assert.Equal(7, Constants.LAST_UNLOCKED_LEVEL);
		Assert.Equal(1, PlayerPrefs.GetInt("funModeUnlocked"));
		Assert.Equal(0, PlayerPrefs.GetInt("multiplayerUnlocked"));
		Assert.Equal(1, PlayerPrefs.GetInt("levelCompleteShowSpotAd"));
		host.Run("tap btn_next");
		host.Run("wait 1");
		Assert.Equal(7, Constants.CURRENT_LEVEL);
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Win(9);
		Assert.Equal(10, Constants.LAST_UNLOCKED_LEVEL);
		Assert.Equal(1, PlayerPrefs.GetInt("multiplayerUnlocked"));
		Win(2);
		Assert.Equal(10, Constants.LAST_UNLOCKED_LEVEL);
	}

	[Fact]
	public void AfterTheLastLevelTheAllLevelsCompleteScreenShows() {
		Win(60);
		Assert.Equal(60, Constants.LAST_UNLOCKED_LEVEL);
		host.Run("tap btn_next");
		Assert.Equal("p_Alllevelcomplete", host.TopScreen);
		host.Run("wait 1");
		host.Run("tap btn_menu");
		host.Run("wait 1");
		Assert.Equal("p_mainscreen", host.TopScreen);
	}

	// Back there leaves as its menu button does: the finished level closes with it.
	[Fact]
	public void BackAfterTheLastLevelLeavesTheLevelForTheMainMenu() {
		Win(60);
		host.Run("tap btn_next");
		host.Run("wait 1");
		host.Run("back");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_gameplay_classic"));
		Assert.False(Constants.isGamePlayMode);
	}

	// The bonus popup over the result closes as it does anywhere; back on the result itself does nothing.
	[Fact]
	public void TheBonusPopupOverTheResultClosesAndTheResultKeepsBack() {
		Win(2);
		host.Run("tap btn_bonus");
		host.Run("wait 1");
		host.Run("tap close_bonus");
		Assert.Equal("p_levelComplete", host.TopScreen);
		host.Run("wait 1");
		host.Run("tap btn_bonus");
		host.Run("wait 1");
		host.Run("back");
		host.Run("back");
		Assert.Equal("p_levelComplete", host.TopScreen);
	}
}
