// The level: the board, taps, keys, timer, score and bar, and winning it, driven as a person plays it.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : IDisposable {
	Game game = new Game();
	Host host;

	public GameplayTests() {
		host = game.Launch();
		host.Run("tap btn_agree");
		host.Run("wait 2");
		for (int i = 0; i < 5 && host.TopScreen != "p_mainscreen"; i++) {
			host.Run("back");
		}
	}

	public void Dispose() {
		game.Dispose();
	}

	// Starts a level as the map does.
	void Start(int level) {
		Constants.CURRENT_LEVEL = level;
		Constants.GAMEMODETYPE = 1;
		Destroy(PopupManager.sInstance.popScreen());
		Levelmanager.startLevel();
		host.Run("wait 1");
	}

	static void Destroy(GameObject go) {
		UnityEngine.Object.Destroy(go);
	}

	static Transform Board {
		get { return s_classic_gameplay.sInstance.Container; }
	}

	// Taps the board's bubbles in order until the level is won.
	void TapUntilWon() {
		for (int n = 1; n <= 48 && host.TopScreen == "p_gameplay_classic"; n++) {
			if (Board.Find("bubble_" + n).GetComponent<Collider>().enabled) {
				host.Run("tap bubble_" + n);
			}
		}
	}

	[Fact]
	public void ALevelIsWonByTappingBubblesUntilTheKeysAreFound() {
		Start(1);
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Equal(48, Board.childCount);
		TapUntilWon();
		Assert.Equal("p_allKeysFound", host.TopScreen);
		host.Run("wait 4");
		Assert.Equal("p_levelComplete", host.TopScreen);
		XElement level = XDocument.Load(game.File("LevelManager.xml")).Descendants("level").First(l => l.Attribute("id").Value == "1");
		Assert.Equal("1", level.Attribute("status").Value);
		Assert.Equal(2, Constants.LAST_UNLOCKED_LEVEL);
	}
}
