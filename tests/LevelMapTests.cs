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
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Null(GameObject.Find("p_levelScreen"));
		Assert.Equal(1, Constants.CURRENT_LEVEL);
		XElement level = XDocument.Parse(Resources.Load("DataFiles/LevelXML/Level").ToString()).Root.Elements("Level").First(l => (string)l.Attribute("id") == "1");
		host.Run("wait 2");
		Assert.Equal((int)level.Attribute("time") - 2, s_classic_gameplay.sInstance.time_value);
		Assert.False(s_classic_gameplay.sInstance.Loading.gameObject.activeSelf);
	}
}
