// Multiplayer: the main menu's dual button, the auto-match, the dual level against the seated opponent, the result and the rematch.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MultiplayerTests : IDisposable {
	Game game = new Game();
	Host host;

	// Multiplayer unlocked, consent given and signed in by the first launch's sign-in, on the main menu.
	public MultiplayerTests() {
		Directory.CreateDirectory(game.data);
		File.WriteAllText(game.File("PlayerPrefs.txt"), "i\tmultiplayerUnlocked\t2\n");
		host = game.LaunchAgreed();
	}

	public void Dispose() {
		MultiplayerCommon.leaveRoom();
		game.Dispose();
	}

	static string Text(string screen, string path) {
		return GameObject.Find(screen).transform.Find(path).GetComponent<TextMesh>().text;
	}

	static bool Shown(string screen, string path) {
		return GameObject.Find(screen).transform.Find(path).gameObject.activeSelf;
	}

	// From the main menu to the match screen, then play: the dual level runs.
	string StartMatch() {
		host.Run("tap btn_dual");
		host.Run("wait 6");
		Assert.Equal("p_automatchscreen", host.TopScreen);
		string opponent = Text("p_automatchscreen", "player2/txt_name");
		host.Run("tap btn_play");
		host.Run("wait 2");
		Assert.Equal("p_gameplay_dual", host.TopScreen);
		return opponent;
	}

	// The player taps the board's bubbles in order until every key is found, faster than the opponent;
	// a second pass finds a key that was frozen when its turn came.
	[Fact]
	public void AMatchThePlayerTapsThroughIsWonForTheStakeTwiceOver() {
		int lives = Constants.energy, coins = Constants.COINS;
		string opponent = StartMatch();
		for (int n = 1; n <= 96 && host.TopScreen == "p_gameplay_dual"; n++) {
			Transform bubble = s_classic_gameplay.sInstance.Container.Find("bubble_" + ((n - 1) % 48 + 1));
			if (bubble != null && !bubble.tag.Contains("disable") && !bubble.tag.Contains("gap") && !bubble.tag.Contains("skull")) {
				host.Run("tap " + bubble.name);
			}
		}
		host.Run("wait 6");
		Assert.Equal("p_losewinscreen", host.TopScreen);
		Assert.True(Shown("p_losewinscreen", "BG/WIN_header"));
		Assert.Equal(opponent, Text("p_losewinscreen", "player_loser/txt_name"));
		// The stake of 50 comes back twice, beside the coin bubbles' coins.
		coins += 50 + s_classic_gameplay.sInstance.coins_earned;
		Assert.Equal(coins, Constants.COINS);
		Assert.Equal(lives, Constants.energy);
		Assert.Equal(1, PlayerPrefs.GetInt("multiplayer_won"));
		Assert.Equal(1, GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData, "multiplayer_won", "value", 1));
		Assert.Equal("1", GameObject.Find("p_losewinscreen").transform.Find("Data_container_53/scroll_container/GoogleContainer_0/score").GetComponent<EasyFontTextMesh>().Text);
		Assert.Contains("<coins id=\"1\" value=\"" + coins + "\"", File.ReadAllText(game.File("GameData.xml")));
	}

	[Fact]
	public void AMatchThePlayerWaitsThroughIsLostToTheOpponentAndCostsALife() {
		int lives = Constants.energy, coins = Constants.COINS;
		string opponent = StartMatch();
		Assert.NotEqual("Opponent", opponent);
		Assert.Equal(opponent, Text("p_gameplay_dual", "key_container2/txt_title1"));
		Assert.Equal(501, Constants.CURRENT_LEVEL);
		Assert.Equal("0/2", Text("p_gameplay_dual", "key_container2/txt_keys"));
		Assert.Equal(1, PlayerPrefs.GetInt("multiplayer_played"));

		host.Run("wait 29");
		Assert.Equal("p_allKeysFound", host.TopScreen);
		Assert.Equal(LocaleManager.instance.GetLocaleString("multiplayer_message_11"), GameObject.Find("p_allKeysFound").transform.Find("BG/ribbon/title_txt").GetComponent<EasyFontTextMesh>().Text);
		host.Run("wait 5");
		Assert.Equal("p_losewinscreen", host.TopScreen);
		Assert.True(Shown("p_losewinscreen", "BG/LOSE_header"));
		Assert.False(Shown("p_losewinscreen", "BG/WIN_header"));
		Assert.Equal(opponent, Text("p_losewinscreen", "player_winner/txt_name"));
		Assert.Equal(lives - 1, Constants.energy);
		Assert.Equal(coins - 50, Constants.COINS);
		Assert.Contains("<coins id=\"1\" value=\"" + (coins - 50) + "\"", File.ReadAllText(game.File("GameData.xml")));
		Assert.Equal(0, PlayerPrefs.GetInt("win_for_rateus"));
	}

	[Fact]
	public void ARematchPlaysTheNextDualLevelAgainstTheSameOpponent() {
		string opponent = StartMatch();
		host.Run("wait 40");
		host.Run("tap btn_rematch");
		host.Run("wait 5");
		Assert.Equal("p_automatchscreen", host.TopScreen);
		Assert.Equal(opponent, Text("p_automatchscreen", "player2/txt_name"));
		host.Run("tap btn_play");
		host.Run("wait 2");
		Assert.Equal("p_gameplay_dual", host.TopScreen);
		Assert.Equal(502, Constants.CURRENT_LEVEL);
		Assert.Equal("0/3", Text("p_gameplay_dual", "key_container2/txt_keys"));
	}

	// The opponent's quit and its leaving the room reach the result screen, which then offers a new match.
	[Fact]
	public void AfterFiveMatchesTheOpponentQuitsAndTheResultOffersANewMatch() {
		StartMatch();
		host.Run("wait 62");
		for (int level = 502; level <= 505; level++) {
			host.Run("tap btn_rematch");
			host.Run("wait 5");
			host.Run("tap btn_play");
			host.Run("wait 2");
			Assert.Equal(level, Constants.CURRENT_LEVEL);
			host.Run("wait 62");
		}
		host.Run("tap btn_rematch");
		host.Run("wait 5");
		Assert.Equal("p_losewinscreen", host.TopScreen);
		Assert.Equal(LocaleManager.instance.GetLocaleString("multiplayer_message_4"), Text("p_losewinscreen", "player_winner/txt_message"));
		Assert.False(Shown("p_losewinscreen", "btn_rematch"));
		Assert.False(MultiplayerCommon._isGameInProgress);
		host.Run("tap btn_automatch");
		host.Run("wait 6");
		Assert.Equal("p_automatchscreen", host.TopScreen);
		Assert.True(MultiplayerCommon._isGameInProgress);
	}

	// Back pauses the dual level; its back button asks with the multiplayer banner, and yes loses the match (the
	// opponent is told and the room left, a life goes and the stake stays taken, both saved) and seeks a new opponent.
	[Fact]
	public void LeavingAMatchAsksFirstThenLosesItAndSeeksANewOpponent() {
		int lives = Constants.energy, coins = Constants.COINS;
		string opponent = StartMatch();
		host.Run("tap bubble_1");
		host.Run("back");
		host.Run("wait 1");
		host.Run("tap btn_back");
		host.Run("wait 1");
		Assert.Equal("p_MultiplayerBanner", host.TopScreen);
		Assert.Equal(LocaleManager.instance.GetLocaleFormattedTextID_TextMesh("quit_game_message_2", "###", "1"), Text("p_MultiplayerBanner", "msg_txt"));
		string log = Game.Logged(host, "tap btn_Ok", "wait 1");
		Assert.Contains("Real-time stand-in: left the room of " + opponent, log);
		Assert.Contains("Real-time stand-in: " + opponent + " was told the player quit", log);
		Assert.Equal(lives - 1, PlayerPrefs.GetInt("energy"));
		Assert.Contains("<coins id=\"1\" value=\"" + (coins - 50) + "\"", File.ReadAllText(game.File("GameData.xml")));
		Assert.Null(GameObject.Find("p_gameplay_dual"));
		Assert.Equal("Loading1", host.TopScreen);
		host.Run("wait 6");
		Assert.Equal("p_automatchscreen", host.TopScreen);
	}

	[Fact]
	public void WhenTheNetworkDropsDuringTheSearchNoOpponentIsSeated() {
		host.Run("tap btn_dual");
		Assert.Equal("Loading1", host.TopScreen);
		host.Run("offline");
		host.Run("wait 6");
		Assert.Equal("p_commonPopUp", host.TopScreen);
		Assert.Equal(LocaleManager.instance.GetLocaleString("multiplayer_message_5"), Text("p_commonPopUp", "message"));
		Assert.Null(GameObject.Find("p_gameplay_dual"));
		Assert.False(MultiplayerCommon._isGameInProgress);
	}

	// Fewer than 50 coins or no sign-in: no match is sought.
	[Fact]
	public void TheDualButtonNeedsFiftyCoinsAndASignIn() {
		Constants.COINS = 49;
		host.Run("tap btn_dual");
		host.Run("wait 6");
		Assert.Null(GameObject.Find("Loading1"));
		Assert.Null(GameObject.Find("p_automatchscreen"));
		Assert.Equal("p_shopscreen", host.TopScreen);
		host.Run("back");
		host.Run("wait 2");
		Assert.Equal("p_mainscreen", host.TopScreen);

		Constants.COINS = 50;
		PlayGameServices.signOut();
		host.Run("tap btn_dual");
		host.Run("wait 6");
		Assert.Null(GameObject.Find("p_automatchscreen"));
		Assert.True(PlayGameServices.isSignedIn());
		Assert.Equal("p_commonPopUp", host.TopScreen);
	}
}
