// Fun mode: the main menu's fun button, the instruction, a fun level played until its time runs out, and the levelfun cycle.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class FunModeTests : IDisposable {
	Game game = new Game();
	Host host;

	public FunModeTests() {
		host = game.LaunchAgreed();
		// As the mode unlock popup leaves it once fun mode is unlocked.
		PlayerPrefs.SetInt("funModeUnlocked", 2);
		s_mainscreen.instance.manage_buttons();
	}

	public void Dispose() {
		PlayGameServices.signOut();
		game.Dispose();
	}

	void PlayFunMode(int levelfun) {
		PlayerPrefs.SetInt("levelfun", levelfun);
		host.Run("tap btn_funMode");
		host.Run("wait 2");
	}

	static string Text(string path) {
		return GameObject.Find("p_levelComplete_funMode").transform.Find(path).GetComponent<TextMesh>().text;
	}

	[Fact]
	public void AFunLevelEndsWhenItsTimeIsUpWithTheScoreOnTheFunLevelCompleteScreen() {
		host.Run("tap btn_login");
		host.Run("wait 2");
		PlayFunMode(603);
		Assert.Equal("p_funModeInstruction", host.TopScreen);
		Assert.Equal(603, Constants.CURRENT_LEVEL);
		Assert.Equal(604, PlayerPrefs.GetInt("levelfun"));
		Assert.NotNull(GameObject.Find("p_gameplay_fun"));
		// Behind the instruction the level waits: no tap counts and the clock stands still.
		host.Run("tap bubble_1");
		Assert.Equal(45, s_classic_gameplay.sInstance.time_value);
		Assert.Equal(0, Constants.CLASSIC_CURRENTSCORE);
		host.Run("tap txt_continue");
		Assert.Equal("p_gameplay_fun", host.TopScreen);
		// Plain bubbles only: a skull or a sad clown would take the points away.
		for (int n = 1; n <= 6; n++) {
			Transform bubble = s_classic_gameplay.sInstance.Container.Find("bubble_" + n);
			if (bubble.GetComponent<Collider>().enabled && bubble.tag == "normal-active") {
				host.Run("tap bubble_" + n);
			}
		}
		Assert.Equal("p_gameplay_fun", host.TopScreen);
		// Once the time is up the rescue is offered; given up, the level ends.
		host.Run("wait " + (s_classic_gameplay.sInstance.time_value + 5));
		Assert.Equal("p_rescuescreen", host.TopScreen);
		host.Run("tap btn_back");
		host.Run("wait 1");
		Assert.Equal("p_levelComplete_funMode", host.TopScreen);
		int score = Constants.CLASSIC_CURRENTSCORE;
		Assert.True(score > 0);
		Assert.Equal(score.ToString(), Text("container/txt_score"));
		Assert.Contains("leaderboard_fun_mode\t" + score, File.ReadAllText(game.File("scores.txt")));
		Assert.Equal(1, Constants.LAST_UNLOCKED_LEVEL);
		host.Run("tap btn_menu");
		host.Run("wait 1");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_gameplay_fun"));
		Assert.Null(GameObject.Find("p_levelScreen"));
	}

	// levelfun holds the next fun level: past 605 the cycle begins again at 601.
	[Fact]
	public void AfterTheLastFunLevelTheCycleBeginsAgain() {
		PlayFunMode(606);
		Assert.Equal(601, Constants.CURRENT_LEVEL);
		Assert.Equal(602, PlayerPrefs.GetInt("levelfun"));
		Assert.Equal(3, Constants.GAMEMODETYPE);
	}
}
