// The four powers and the special bubbles of a level, driven as a person plays them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpecialBubblesTests : IDisposable {
	Game game = new Game();
	Host host;

	public SpecialBubblesTests() {
		host = game.Launch();
		host.Run("tap btn_agree");
		host.Run("wait 2");
		for (int i = 0; i < 5 && host.TopScreen != "p_mainscreen"; i++) {
			host.Run("back");
		}
	}

	public void Dispose() {
		Constants.isGamePlayMode = false;
		Constants.CURRENT_LEVEL = 1;
		s_classic_gameplay.sInstance = null;
		game.Dispose();
	}

	// Starts a level as the map does, with the levels up to it unlocked (and so their powers).
	void Start(int level) {
		Constants.LAST_UNLOCKED_LEVEL = Math.Max(Constants.LAST_UNLOCKED_LEVEL, level);
		Constants.CURRENT_LEVEL = level;
		Constants.GAMEMODETYPE = 1;
		UnityEngine.Object.Destroy(PopupManager.sInstance.popScreen());
		Levelmanager.startLevel();
		host.Run("wait 1");
	}

	static s_classic_gameplay Level {
		get { return s_classic_gameplay.sInstance; }
	}

	static Transform Bubble(int n) {
		return Level.Container.Find("bubble_" + n);
	}

	static string Sprite(Transform bubble) {
		return bubble.GetComponent<tk2dSprite>().CurrentSprite.name;
	}

	static bool Plain(Transform b) {
		return b.tag == "normal-active" && Sprite(b).StartsWith("active_");
	}

	// A plain bubble with plain bubbles on each side, away from the board's edges.
	static Transform PlainInTheMiddle() {
		for (int n = 8; n <= 41; n++) {
			if (n % 6 > 1 && new[] { n, n - 1, n + 1, n - 6, n + 6 }.All(m => Plain(Bubble(m)))) {
				return Bubble(n);
			}
		}
		throw new Exception("no plain bubble in the middle");
	}

	void Tap(Transform bubble) {
		host.Run("tap " + bubble.name);
	}

	string PowerCount(int id) {
		return File.ReadAllLines(game.File("GameData.xml")).First(l => l.Contains("powerCount id=\"" + id + "\""));
	}

	[Fact]
	public void TheMaceSmashesTheBubblesAroundTheOneTappedAndIsUsedUp() {
		Start(20);
		Assert.True(Level.power_container.Find("power_3").gameObject.activeSelf);
		Transform target = PlainInTheMiddle();
		int n = int.Parse(target.name.Split('_')[1]);
		host.Run("tap power_3");
		Assert.Contains("count=\"1\"", PowerCount(3));
		Assert.Equal("1", Level.power_container.Find("power_3/txt_count").GetComponent<TextMesh>().text);
		Tap(target);
		foreach (int m in new[] { n, n - 1, n + 1, n - 6, n + 6 }) {
			Assert.Equal("normal-disable", Bubble(m).tag);
		}
		Assert.False(Level.hammerReady);
		// The next tap pops one bubble as usual.
		Transform other = Level.Container.Cast<Transform>().First(b => Plain(b) && Math.Abs(int.Parse(b.name.Split('_')[1]) - n) > 14);
		int popped = Level.Container.Cast<Transform>().Count(b => b.tag == "normal-disable");
		Tap(other);
		Assert.Equal(popped + 1, Level.Container.Cast<Transform>().Count(b => b.tag == "normal-disable"));
	}

	[Fact]
	public void OnFireEveryTapScoresDoubleUntilItBurnsOut() {
		Start(6);
		Assert.False(Level.power_container.Find("power_2").gameObject.activeSelf);
		host.Run("tap power_1");
		Tap(Level.Container.Cast<Transform>().First(Plain));
		// LevelScoring.xml: Normal 10, on fire 20.
		Assert.Equal(20, Constants.CLASSIC_CURRENTSCORE);
		host.Run("wait 10");
		Tap(Level.Container.Cast<Transform>().First(Plain));
		Assert.Equal(30, Constants.CLASSIC_CURRENTSCORE);
		Assert.Contains("count=\"1\"", PowerCount(1));
	}

	[Fact]
	public void FreezeTimeStopsTheClockForAWhile() {
		Start(15);
		host.Run("tap power_2");
		int time = Level.time_value;
		Assert.True(Level.timer_box.Find("timer_bg/freezeTimer").gameObject.activeSelf);
		host.Run("wait 9");
		Assert.Equal(time, Level.time_value);
		host.Run("wait 4");
		Assert.InRange(Level.time_value, time - 3, time - 2);
		Assert.False(Level.timer_box.Find("timer_bg/freezeTimer").gameObject.activeSelf);
	}

	[Fact]
	public void TheKeyLocatorMarksTheBubblesAroundAHiddenKey() {
		Start(24);
		host.Run("tap power_4");
		host.Run("wait 1");
		int k = Level.mlist_keyAdjecentBubble[0].ownerBubbleNumber;
		Transform key = Bubble(k);
		Assert.Equal("Keybubble", key.tag);
		List<int> marked = Level.Container.Cast<Transform>().Where(b => b.name.StartsWith("hint_bubble_")).Select(b => int.Parse(b.name.Split('_')[2])).ToList();
		Assert.InRange(marked.Count, 2, 5);
		Assert.Contains(k, marked);
		Assert.All(marked, m => Assert.Contains(Math.Abs(m - k), new[] { 0, 1, 2, 5, 6, 7, 12 }));
		Assert.Equal(marked.Count, Level.mlist_keyAdjecentBubble.Count);
		Tap(key);
		host.Run("wait 1");
		Assert.DoesNotContain(Level.Container.Cast<Transform>(), b => b.name.StartsWith("hint_bubble_"));
	}

	[Fact]
	public void APowerWithNoneLeftOpensTheShop() {
		Start(6);
		host.Run("tap power_1");
		host.Run("wait 11");
		host.Run("tap power_1");
		Assert.Contains("count=\"0\"", PowerCount(1));
		host.Run("tap power_1");
		Assert.Equal("p_shopscreen", host.TopScreen);
		Assert.Contains("count=\"0\"", PowerCount(1));
	}

	// Level 6 gives an on-fire power when the bar is half full (InGamePowers progress 50 of a bar of 26).
	[Fact]
	public void AnInLevelPowerIsGivenWhenTheBarReachesItsProgress() {
		Start(6);
		List<Transform> plain = Level.Container.Cast<Transform>().Where(Plain).ToList();
		for (int i = 0; i < 12; i++) {
			Level.onBubbleClick(plain[i], 0);
		}
		Assert.Contains("count=\"2\"", PowerCount(1));
		Level.onBubbleClick(plain[12], 0);
		host.Run("wait 0.1");
		Assert.Contains("count=\"3\"", PowerCount(1));
		Assert.NotNull(GameObject.Find("Power_reward"));
		Level.onBubbleClick(plain[13], 0);
		Assert.Contains("count=\"3\"", PowerCount(1));
	}
}
