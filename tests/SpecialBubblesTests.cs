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
		host = game.LaunchAgreed();
	}

	public void Dispose() {
		game.Dispose();
	}

	// Starts a level as the map does, with the levels up to it unlocked (and so their powers).
	void Start(int level) {
		Constants.LAST_UNLOCKED_LEVEL = Math.Max(Constants.LAST_UNLOCKED_LEVEL, level);
		game.StartLevel(host, level);
		// A level's tutorial is closed with the back key, as a player may close it.
		if (s_classic_gameplay.isHelpRunning) {
			host.Run("back");
		}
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

	// A plain bubble with bubbles on each side (no key: that would win the level), away from the board's edges.
	static Transform PlainInTheMiddle() {
		for (int n = 8; n <= 41; n++) {
			if (n % 6 > 1 && Plain(Bubble(n)) && new[] { n - 1, n + 1, n - 6, n + 6 }.All(m => new[] { "normal-active", "joker" }.Contains(Bubble(m).tag)) && new[] { n - 7, n - 5, n + 5, n + 7 }.All(m => Bubble(m).tag != "Keybubble")) {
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
		// A level with no special bubbles, the mace unlocked.
		Constants.LAST_UNLOCKED_LEVEL = 20;
		Start(7);
		Assert.True(Level.power_container.Find("power_3").gameObject.activeSelf);
		Transform target = PlainInTheMiddle();
		int n = int.Parse(target.name.Split('_')[1]);
		host.Run("tap power_3");
		Assert.Contains("count=\"1\"", PowerCount(3));
		Assert.Equal("1", Level.power_container.Find("power_3/txt_count").GetComponent<TextMesh>().text);
		Tap(target);
		foreach (int m in new[] { n, n - 1, n + 1, n - 6, n + 6 }) {
			Assert.Contains("disable", Bubble(m).tag);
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
		List<int> marked = Level.Container.Cast<Transform>().Where(b => b.name.StartsWith("hint_bubble_")).Select(b => int.Parse(b.name.Split('_')[2])).ToList();
		Assert.InRange(marked.Count, 2, 5);
		int k = marked.First(m => Bubble(m).tag == "Keybubble");
		Assert.All(marked, m => Assert.Contains(Math.Abs(m - k), new[] { 0, 1, 2, 5, 6, 7, 12 }));
		Assert.Equal(marked.Count, Level.mlist_keyAdjecentBubble.Count);
		Tap(Bubble(Level.mlist_keyAdjecentBubble[0].ownerBubbleNumber));
		host.Run("wait 1");
		Assert.DoesNotContain(Level.Container.Cast<Transform>(), b => b.name.StartsWith("hint_bubble_"));
	}

	// Level 18: two keys and a freeze bubble. The keys, put beside the freeze bubble, are frozen when it pops.
	[Fact]
	public void TheKeyLocatorFindsAKeyUnderAFrozenBubble() {
		Constants.LAST_UNLOCKED_LEVEL = 24;
		Start(18);
		Transform freeze = Assert.Single(Tagged("freeze-bubble"));
		List<Transform> keys = Tagged("Keybubble");
		keys.ForEach(k => k.tag = "normal-active");
		keys = Around(freeze, true).Where(Plain).Take(2).ToList();
		keys.ForEach(k => k.tag = "Keybubble");
		Tap(freeze);
		host.Run("wait 0.5");
		Assert.All(keys, k => Assert.Equal("freeze-active", k.tag));
		host.Run("tap power_4");
		host.Run("wait 1");
		List<int> marked = Level.Container.Cast<Transform>().Where(b => b.name.StartsWith("hint_bubble_")).Select(b => int.Parse(b.name.Split('_')[2])).ToList();
		Assert.NotEmpty(marked);
		Assert.All(marked, m => Assert.Contains(keys, k => Math.Abs(m - int.Parse(k.name.Split('_')[1])) <= 12));
		Assert.Contains("count=\"1\"", PowerCount(4));
	}

	[Fact]
	public void APowerWithNoneLeftOpensTheShopOnItsPowersAndTheButtonShowsWhatWasBought() {
		Start(6);
		host.Run("tap power_1");
		host.Run("wait 11");
		host.Run("tap power_1");
		Assert.Contains("count=\"0\"", PowerCount(1));
		Constants.COINS = 1000;
		host.Run("tap power_1");
		Assert.Equal("p_shopscreen", host.TopScreen);
		Assert.True(GameObject.Find("p_shopscreen").transform.Find("Tab_Power").gameObject.activeSelf);
		Assert.False(GameObject.Find("p_shopscreen").transform.Find("Tab_BuyCoins").gameObject.activeSelf);
		// The shop takes taps a second after it opens; the purchase's message is closed with back.
		host.Run("wait 1");
		host.Run("tap btnPower");
		host.Run("wait 1");
		host.Run("back");
		host.Run("wait 1");
		Assert.Contains("count=\"1\"", PowerCount(1));
		host.Run("tap btnshop_Close");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Equal("1", Level.power_container.Find("power_1/txt_count").GetComponent<TextMesh>().text);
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

	static List<Transform> Tagged(string tag) {
		return Level.Container.Cast<Transform>().Where(b => b.name.StartsWith("bubble_") && b.tag == tag).ToList();
	}

	static List<Transform> Around(Transform bubble, bool diagonals) {
		int n = int.Parse(bubble.name.Split('_')[1]) - 1;
		List<Transform> found = new List<Transform>();
		for (int dr = -1; dr <= 1; dr++) {
			for (int dc = -1; dc <= 1; dc++) {
				if ((dr != 0 || dc != 0) && (diagonals || dr == 0 || dc == 0) && n % 6 + dc >= 0 && n % 6 + dc < 6 && n / 6 + dr >= 0 && n / 6 + dr < 8) {
					found.Add(Bubble((n / 6 + dr) * 6 + n % 6 + dc + 1));
				}
			}
		}
		return found;
	}

	// Level 13: a skull, a dynamite bubble and an infected bubble.
	[Fact]
	public void TheDynamiteBlowsUpTheBubblesAndTheSkullsAroundIt() {
		Start(13);
		Assert.Single(Tagged("skull"));
		Transform dynamite = Assert.Single(Tagged("blast-bubble"));
		List<Transform> around = Around(dynamite, true).Where(b => b.tag == "normal-active").ToList();
		// A skull steps next to the dynamite.
		around[0].tag = "skull";
		host.Run("tap " + dynamite.name);
		host.Run("wait 1");
		Assert.Equal("normal-disable", dynamite.tag);
		Assert.All(around, b => Assert.Equal("normal-disable", b.tag));
		Assert.NotNull(GameObject.Find("Skull_Blast"));
		// LevelScoring.xml: Blast 60, the skull 45 and each other bubble at least 15 when popped by a power.
		Assert.InRange(Constants.CLASSIC_CURRENTSCORE, 60 + 45 + 15 * (around.Count - 1), 1000);
		// Only the tap fills the bar.
		Assert.Equal(1, Level.bar_value);
	}

	[Fact]
	public void ASkullMovesToABubbleBesideItEverySkullMoveAndBitesWhenTapped() {
		Start(13);
		Transform skull = Tagged("skull")[0];
		Transform step = Bubble(Level.mlist_SkullGeneration[0]);
		Assert.Contains(step, Around(skull, false));
		string stepSprite = Sprite(step);
		host.Run("wait 7.5");
		Assert.Equal("skull", skull.tag);
		host.Run("wait 1.5");
		Assert.Equal("skull", step.tag);
		Assert.Equal("normal-active", skull.tag);
		Assert.Equal(stepSprite, Sprite(skull));
		for (int i = 0; i < 4; i++) {
			Tap(Level.Container.Cast<Transform>().First(b => Plain(b) && !Around(b, false).Any(x => x.tag == "chocolate")));
		}
		Tap(step);
		// Four bubbles of 10, less the skull's 30.
		Assert.Equal(10, Constants.CLASSIC_CURRENTSCORE);
		Assert.Equal("skull", step.tag);
	}

	[Fact]
	public void TheInfectionSpreadsEveryInfectionTimeAndAPopBesideItCuresIt() {
		Start(13);
		Transform first = Assert.Single(Tagged("chocolate"));
		host.Run("wait 9.5");
		Assert.Single(Tagged("chocolate"));
		host.Run("wait 1");
		List<Transform> infected = Tagged("chocolate");
		Assert.Equal(2, infected.Count);
		Assert.Contains(infected.First(b => b != first), Around(first, false));
		Assert.Equal(2, Level.mlist_ChocolateBubbles.Count);
		Transform cure = infected.SelectMany(b => Around(b, false)).First(Plain);
		int cured = infected.Count(b => Around(b, false).Contains(cure));
		Tap(cure);
		host.Run("wait 0.5");
		Assert.Equal(2 - cured, Tagged("chocolate").Count);
		// LevelScoring.xml: Normal 10, Infection 35.
		Assert.Equal(10 + 35 * cured, Constants.CLASSIC_CURRENTSCORE);
	}

	// Level 18: a freeze bubble and a clown.
	[Fact]
	public void AFreezeBubbleFreezesTheBubblesAroundItUntilAPopBesideThemThawsThem() {
		Start(18);
		Transform freeze = Assert.Single(Tagged("freeze-bubble"));
		host.Run("tap " + freeze.name);
		host.Run("wait 0.5");
		List<Transform> frozen = Around(freeze, true).Where(b => b.tag == "freeze-active").ToList();
		Assert.Equal(Around(freeze, true).Count(b => b.tag == "freeze-active" || b.tag == "skull" || b.tag == "bubble-gap") , Around(freeze, true).Count);
		Assert.Equal("freeze-active", freeze.tag);
		Assert.All(frozen, b => Assert.Equal("bubble-freeze-1", Sprite(b)));
		Func<Transform, string> was = b => Level.mlist_FreezeAdjecentBubbles.First(d => d.bubbleNumber == int.Parse(b.name.Split('_')[1])).bubbleTag;
		// (A frozen infected bubble that thaws is cured at once by the same pop beside it.)
		Transform ice = frozen.First(b => Around(b, true).Any(Plain) && was(b) != "chocolate");
		string before = was(ice);
		int score = Constants.CLASSIC_CURRENTSCORE;
		Tap(ice);
		Assert.Equal(score, Constants.CLASSIC_CURRENTSCORE);
		Tap(Around(ice, true).First(Plain));
		Assert.Equal(before, ice.tag);
		Assert.Equal(before == "clown", ice.GetComponent<tk2dSpriteAnimator>() != null);
	}

	// Level 14: a clown. Its face goes round as the level's help shows it (bubbleClown-3, -2, -1), and a tap
	// scores by the face: 1 happy (Clown 40), 2 calm (Normal 10), 3 sad (the clown's 40 taken away, a bad bubble).
	[Fact]
	public void AClownsMoodGoesRoundAndATapScoresByTheMoodItShows() {
		Start(14);
		Transform clown = Assert.Single(Tagged("clown"));
		Assert.True(clown.GetComponent<tk2dSpriteAnimator>().IsPlaying);
		List<string> faces = new List<string> { Sprite(clown) };
		for (int i = 0; i < 8; i++) {
			host.Run("wait 0.4");
			if (Sprite(clown) != faces.Last()) {
				faces.Add(Sprite(clown));
			}
		}
		string cycle = "bubbleClown-3 bubbleClown-2 bubbleClown-1 bubbleClown-3 bubbleClown-2 bubbleClown-1 ";
		Assert.Contains(string.Join(" ", faces.Take(4)) + " ", cycle);
		for (int i = 0; i < 5; i++) {
			Tap(Level.Container.Cast<Transform>().First(b => Plain(b) && !Around(b, false).Any(x => x.tag == "chocolate")));
		}
		for (int i = 0; i < 30 && Sprite(clown) != "bubbleClown-3"; i++) {
			host.Run("wait 0.1");
		}
		int cured = Around(clown, false).Count(b => b.tag == "chocolate");
		Tap(clown);
		host.Run("wait 0.1");
		// Five bubbles of 10, less the clown's 40, and 35 for each infected bubble beside it that the tap cures.
		Assert.Equal(50 - 40 + 35 * cured, Constants.CLASSIC_CURRENTSCORE);
		Assert.Equal(1, Constants.CLASSIC_BADBUBBLES);
		Assert.Null(clown.GetComponent<tk2dSpriteAnimator>());
	}

	// The bar full (level 1: 21 pops), a wave pops the row and the column of the bubble that filled it.
	[Fact]
	public void AFullBarSendsAWaveAlongTheRowAndColumnOfTheLastPop() {
		Start(1);
		List<Transform> plain = Level.Container.Cast<Transform>().Where(Plain).ToList();
		Transform last = plain.First(b => Around(b, false).Count == 4);
		plain.Remove(last);
		for (int i = 0; i < 20; i++) {
			Level.onBubbleClick(plain[i], 0);
		}
		Level.onBubbleClick(last, 0);
		host.Run("wait 1");
		int n = int.Parse(last.name.Split('_')[1]) - 1;
		List<Transform> cross = Level.Container.Cast<Transform>().Where(b => b.name.StartsWith("bubble_") && b.tag != "bubble-gap"
			&& ((int.Parse(b.name.Split('_')[1]) - 1) / 6 == n / 6 || (int.Parse(b.name.Split('_')[1]) - 1) % 6 == n % 6)).ToList();
		Assert.All(cross, b => Assert.Contains("disable", b.tag));
		Assert.Equal(cross.Count, Level.Container.Cast<Transform>().Count(b => b.tag.Contains("disable")));
	}

	[Fact]
	public void WithNoUnicornLeftTheBoostScreenOffersToStartTheLevelOnFireForAVideo() {
		XMLParser.sInstance.mlist_PowerDetails[0].count = 0;
		// Level 7: level 6 opens with the power help instead.
		Start(7);
		Assert.Equal("BoostScreen", host.TopScreen);
		Assert.False(Level.allowTouch);
		host.Run("tap black");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.True(Level.allowTouch);
		Assert.False(Level.onFire);
		Start(7);
		host.Run("tap btn_watchVideo");
		host.Run("wait 4");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.True(Level.onFire);
		Assert.True(Level.allowTouch);
	}
}
