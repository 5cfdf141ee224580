// Lives and bonuses: the refill timer, out of lives, the free refill, want more lives and the mega bonus, driven as a person drives the game.
using System;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets its own Game, and `host` stays unset until a test calls Launch, so every test
/// launches before it runs commands through Do. A relaunch keeps the same Game, so prefs and the
/// saved GameData.xml carry over from the earlier run.
/// </summary>
public class LivesAndBonusTests : IDisposable {
	Game game = new Game();
	/// <summary>
	/// Reassigned on every Launch, so Do and host.TopScreen always refer to the most recent launch.
	/// </summary>
	Host host;

	/// <summary>
	/// xUnit calls this after each test, so every test releases its own Game.
	/// </summary>
	public void Dispose() {
		game.Dispose();
	}

	// A device past the consent and the language prompt, at the given level, with these saved prefs (key, value pairs).
	Host Launch(int level, params object[] prefs) {
		// The data path is set before any pref is written, so the prefs and GameData.xml written
		// below belong to this game's data folder.
		EngineHost.SetDataPath(game.data);
		// The defaults are written before the caller's pairs, so a caller key such as
		// "launchCount" overrides its default rather than being overwritten.
		Set("AgreePolicy", 1, "launchCount", 3, "AppLaunchCount", 1, "rateusDone", 1);
		Set(prefs);
		// Flushed before launching so the game reads these values at startup.
		PlayerPrefs.Save();
		// GameData.xml is written only when it is absent. On a relaunch within one test, the file
		// saved by the earlier run (coins, power counts) is kept, and `level` is then ignored.
		if (!File.Exists(game.File("GameData.xml"))) {
			XDocument data = XDocument.Load(Path.Combine(EngineHost.ResourcesRoot, "DataFiles/GameDataXML/GameData.xml"));
			data.Root.Element("lastcompleted").SetAttributeValue("levelid", level);
			data.Save(game.File("GameData.xml"));
		}
		host = game.Launch();
		host.Run("wait 1");
		// A signed-out device is offered the sign-in at launch when nothing else shows: the player says later.
		if (host.TopScreen == "google_signIn") {
			host.Run("tap btn_google_close");
			host.Run("wait 1");
		}
		return host;
	}

	// Lives lost in play (the level's part): the count drops and the refill clock starts, as a loss does.
	static void LoseLivesTo(int left) {
		// The count is set first, then the refill timer on the main camera's s_Energy starts, so
		// the timer begins from the new, lower count.
		Constants.energy = left;
		Camera.main.GetComponent<s_Energy>().StartTimer();
	}

	// The screen stack, top first.
	static string[] Screens() {
		return Array.ConvertAll(PopupManager.sScreenFlowStack.ToArray(), s => s.name);
	}

	/// <summary>
	/// Commands run one after another, each finishing before the next.
	/// </summary>
	void Do(params string[] commands) {
		foreach (string command in commands) {
			host.Run(command);
		}
	}

	/// <summary>
	/// Expects key, value pairs. An int value is saved with SetInt and any other value is cast to
	/// string. An odd count of items fails on prefs[i + 1], and a value that is neither int nor
	/// string fails its cast.
	/// </summary>
	static void Set(params object[] prefs) {
		for (int i = 0; i < prefs.Length; i += 2) {
			if (prefs[i + 1] is int n) {
				PlayerPrefs.SetInt((string)prefs[i], n);
			} else {
				PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
			}
		}
	}

	// The mega bonus stamps of a first launch that was this many seconds ago.
	static object[] FirstLaunchAgo(double seconds) {
		// The time is truncated to whole seconds. Each stamp is `first` plus n days, so
		// FirstLaunchAgo(3 * 86400 + 60) puts day3_Time 60 s in the past and day7_Time about four
		// days ahead.
		int first = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - seconds);
		return new object[] { "FirstLaunchTime", 1, "LastLaunchTime", first.ToString(), "day1_unlock", (first + 86400).ToString(), "day2_unlock", (first + 2 * 86400).ToString(),
			"day3_Time", (first + 3 * 86400).ToString(), "day7_Time", (first + 7 * 86400).ToString(), "day14_Time", (first + 14 * 86400).ToString(), "day28_Time", (first + 28 * 86400).ToString() };
	}

	// "root/child/path": the child of an active root object.
	static Transform Find(string path) {
		// Splits at the first '/'. GameObject.Find locates only active roots, and Transform.Find
		// takes the rest as a nested path. A path with no '/' makes Substring(0, -1) throw.
		return GameObject.Find(path.Substring(0, path.IndexOf('/'))).transform.Find(path.Substring(path.IndexOf('/') + 1));
	}

	static string Text(string path) {
		Transform t = Find(path);
		// Prefers a TextMesh and falls back to EasyFontTextMesh when the object has none.
		return t.GetComponent<TextMesh>() != null ? t.GetComponent<TextMesh>().text : t.GetComponent<EasyFontTextMesh>().Text;
	}

	static bool Shown(string path) {
		// activeSelf is the object's own flag, so a child can read as shown under an inactive
		// parent.
		return Find(path).gameObject.activeSelf;
	}

	/// <summary>
	/// Reads the file on disk, so it sees only what the game has saved. Returns -1 when no element
	/// has that id, and the int cast throws when the attribute is missing.
	/// </summary>
	int Saved(string node, string attribute, int id) {
		foreach (XElement e in XDocument.Load(game.File("GameData.xml")).Root.Elements(node)) {
			if ((string)e.Attribute("id") == id.ToString()) {
				return (int)e.Attribute(attribute);
			}
		}
		return -1;
	}

	[Fact]
	public void LivesComeBackOneEveryTenMinutesAcrossARelaunchAndShowOnTheEnergyButton() {
		Launch(10, "energy", 2, "LocalTime", DateTime.Now.AddMinutes(-25).ToBinary().ToString());
		// 25 minutes at ten minutes a life gives 2 + 2 = 4, with 5 minutes already spent on the
		// next life. That leaves 04:5x on the timer.
		Assert.Equal(4, Constants.energy);
		Do("wait 1");
		Assert.Equal("4", Text("p_mainscreen/buttons/upper_panel/btn_energy/txt_energy"));
		Assert.StartsWith("04:5", Text("p_mainscreen/buttons/upper_panel/btn_energy/txt-EnergyTimer"));
		Do("quit");

		// Two hours later the lives are full, and no more.
		Launch(10, "LocalTime", DateTime.Now.AddHours(-2).ToBinary().ToString());
		// Two hours would give twelve lives, but the count stops at seven and the timer text is
		// empty.
		Assert.Equal(7, Constants.energy);
		Assert.Equal("7", Text("p_mainscreen/buttons/upper_panel/btn_energy/txt_energy"));
		Assert.Equal("", Text("p_mainscreen/buttons/upper_panel/btn_energy/txt-EnergyTimer"));
	}

	[Fact]
	public void TheEnergyButtonStillShowsTheLivesAfterTheMap() {
		Launch(10, "energy", 3);
		Do("tap btn_classic", "wait 2", "tap btn_close", "wait 2");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Equal("3", Text("p_mainscreen/buttons/upper_panel/btn_energy/txt_energy"));
		// One life below the cap was just lost, so a fresh ten-minute countdown reads 09:xx.
		Assert.Matches("^09:[0-5][0-9]$", Text("p_mainscreen/buttons/upper_panel/btn_energy/txt-EnergyTimer"));
	}

	// An hour at full lives, then one lost and the game quit at once: the relaunch gives nothing for the hour.
	[Fact]
	public void TimeSpentWithFullLivesEarnsNone() {
		Launch(10);
		// The stamp is backdated before LoseLivesTo, so the hour passes at full lives, before the
		// loss.
		PlayerPrefs.SetString("LocalTime", DateTime.Now.AddHours(-1).ToBinary().ToString());
		LoseLivesTo(6);
		Do("quit");
		Launch(10);
		Assert.Equal(6, Constants.energy);
	}

	[Fact]
	public void TheLastLifeRefillsOnTheHourAndTheButtonGoesQuietWhenFull() {
		Launch(10, "energy", 6, "LocalTime", DateTime.Now.AddMinutes(-9).ToBinary().ToString());
		Assert.Equal(6, Constants.energy);
		// 9 minutes plus 55 seconds is still under ten minutes, so no life yet.
		Do("wait 55");
		Assert.Equal(6, Constants.energy);
		// Now 9 min 63 s, past ten minutes, so the seventh life arrives.
		Do("wait 8");
		Assert.Equal(7, Constants.energy);
		Assert.Equal("7", Text("p_mainscreen/buttons/upper_panel/btn_energy/txt_energy"));
		// At full lives the energy button's collider is off and takes no tap.
		Assert.False(Find("p_mainscreen/buttons/upper_panel/btn_energy").GetComponent<Collider>().enabled);
	}

	[Fact]
	public void OutOfLivesRefillsWithCoinsOrAVideo() {
		// freeEnergy_given is preset, so the free-refill popup is not among the screens below.
		Launch(1, "energy", 0, "freeEnergy_given", 1);
		// The popup checks the lives every half second and closes itself once they are full: the refill comes between two checks.
		Do("tap btn_classic", "wait 2", "tap level_1", "wait 1.2");
		Assert.Equal(new[] { "p_No_Energy_Left", "p_levelScreen" }, Screens());
		Assert.Equal("Energy_Complete", GameObject.Find("p_No_Energy_Left").GetComponent<s_no_energy_left>().Location);
		Assert.Equal("Refill all 7 lives for 200 coins", Text("p_No_Energy_Left/txt"));
		Assert.True(Shown("p_No_Energy_Left/watchVideo"));
		Do("tap Reload_Energy", "wait 1");
		Assert.Equal(7, Constants.energy);
		// The saved coins start at 500 (see the free-refill test), so 500 - 200 = 300.
		Assert.Equal(300, Saved("coins", "value", 1));
		Assert.Equal("p_levelScreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_No_Energy_Left"));

		LoseLivesTo(0);
		Do("tap level_1", "wait 1", "tap WatchVideo", "wait 2");
		Assert.Equal(7, Constants.energy);
		Assert.Equal("p_levelScreen", host.TopScreen);
		// The video refill spends no coins, so the count stays at 300.
		Assert.Equal(300, Saved("coins", "value", 1));
	}

	[Fact]
	public void TooFewCoinsForARefillOpenTheShop() {
		Launch(45, "energy", 0, "freeEnergy_given", 2, "funModeUnlocked", 1);
		Do("tap btn_funMode", "wait 1");
		// At level 45 the refill costs 750, more than the 500 coins held.
		Assert.Equal("750", Text("p_No_Energy_Left/Reload_Energy/20bg/20"));
		Do("tap Reload_Energy", "wait 1");
		Assert.Equal(new[] { "p_shopscreen", "p_mainscreen" }, Screens());
		Assert.Equal("Not_Enough_Energy", GameObject.Find("p_shopscreen").GetComponent<s_shopscreen>().Location);
		Do("tap btnshop_Close", "wait 1");

		// Want more lives keeps its popup under the shop.
		LoseLivesTo(3);
		Do("wait 1", "tap btn_energy", "wait 1", "tap Refil_Energy", "wait 1");
		Assert.Equal(new[] { "p_shopscreen", "p_Want_More_Life", "p_mainscreen" }, Screens());
		Assert.Equal(3, Constants.energy);
		// Want more lives costs 750 at level 45 too, so it opens the shop and neither lives nor
		// coins change.
		Assert.Equal(500, Saved("coins", "value", 1));
	}

	[Fact]
	public void TheFreeRefillComesOnlyTheFirstTimeLivesRunOut() {
		Launch(1, "energy", 0, "funModeUnlocked", 1);
		Do("tap btn_funMode", "wait 1");
		// With no freeEnergy_given saved, the free-refill popup stacks over the out-of-lives
		// popup.
		Assert.Equal(new[] { "p_freeEnergyReload", "p_No_Energy_Left", "p_mainscreen" }, Screens());
		Do("tap btn_rifill", "wait 1");
		Assert.Equal(7, Constants.energy);
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Equal(500, Saved("coins", "value", 1));

		// The lives run out again: now the popup itself, offline without the video.
		LoseLivesTo(0);
		Do("offline", "tap btn_funMode", "wait 1");
		Assert.Equal("p_No_Energy_Left", host.TopScreen);
		// The run-out count is now past the free refill, so only the plain popup appears.
		Assert.Equal(2, PlayerPrefs.GetInt("freeEnergy_given"));
		Assert.False(Shown("p_No_Energy_Left/watchVideo"));
		Assert.Equal("0", Text("p_No_Energy_Left/vedioalternate/txtEnergy"));
		Assert.Matches("^  09:[0-5][0-9]$", Text("p_No_Energy_Left/vedioalternate/txtTimer"));
		Do("tap btn_close", "wait 1");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Equal(0, Constants.energy);
	}

	[Fact]
	public void TheEnergyButtonOffersMoreLivesForCoins() {
		Launch(10, "energy", 3);
		Do("tap btn_energy", "wait 1");
		Assert.Equal("p_Want_More_Life", host.TopScreen);
		Assert.Equal("You have 3 lives left. Watch a video to get a free life!", Text("p_Want_More_Life/txt1"));
		// Level 10 falls in the 200-coin band, between levels 3 and 20 in the price table below.
		Assert.Equal("200", Text("p_Want_More_Life/refilBG/txt_2"));
		Do("tap Refil_Energy", "wait 1");
		Assert.Equal(7, Constants.energy);
		Assert.Equal(300, Saved("coins", "value", 1));
		Assert.Equal("p_mainscreen", host.TopScreen);
	}

	// The video fills the lives, and the popup closes itself once they are full.
	[Fact]
	public void AVideoFillsTheLivesWhenOneIsAvailable() {
		Launch(10, "energy", 3);
		Do("offline", "tap btn_energy", "wait 1", "tap WatchVideo", "wait 1");
		// Offline, the video request shows a message popup instead and the lives stay at 3.
		Assert.Equal("p_commonPopUp", host.TopScreen);
		Assert.Equal(3, Constants.energy);
		Do("tap btn_msgOk", "online", "wait 1", "tap WatchVideo", "wait 2");
		Assert.Equal(7, Constants.energy);
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Equal(500, Saved("coins", "value", 1));
	}

	[Fact]
	public void TheRefillPriceGrowsWithTheLevel() {
		Launch(1, "energy", 0, "freeEnergy_given", 2);
		foreach (int[] levelPrice in new[] { new[] { 3, 200 }, new[] { 20, 400 }, new[] { 35, 500 }, new[] { 45, 750 } }) {
			Constants.LAST_UNLOCKED_LEVEL = levelPrice[0];
			foreach (string popup in new[] { "p_No_Energy_Left", "p_Want_More_Life" }) {
				// Popups are spawned straight from the prefabs here, without going through the
				// game's flow.
				GameObject go = PopupManager.sInstance.SpawnObjectFromResource("prefabs", popup);
				Assert.Equal(levelPrice[1].ToString(), Text(popup == "p_No_Energy_Left" ? popup + "/Reload_Energy/20bg/20" : popup + "/refilBG/txt_2"));
				UnityEngine.Object.Destroy(go);
				// Destroy takes effect at the end of a frame, so a frame runs before the next
				// spawn to keep Find from returning the old popup.
				EngineHost.RunFrame();
			}
		}
	}

	[Fact]
	public void OutOfLivesShowsItsMessageInEveryLanguage() {
		Launch(1, "energy", 0, "freeEnergy_given", 2);
		Do("offline");
		foreach (LocaleManager.Locales locale in Enum.GetValues(typeof(LocaleManager.Locales))) {
			LocaleManager.instance.ChangeLocale(locale);
			GameObject go = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_No_Energy_Left");
			// A frame runs after each locale's popup is spawned and before its texts are read.
			EngineHost.RunFrame();
			Assert.NotEqual("", Text("p_No_Energy_Left/vedioalternate/txt1"));
			Assert.Matches("^  09:[0-5][0-9]$", Text("p_No_Energy_Left/vedioalternate/txtTimer"));
			UnityEngine.Object.Destroy(go);
			EngineHost.RunFrame();
		}
	}

	[Fact]
	public void OnTheThirdDayTheBonusComesAtLaunchAndClaimingAddsTwoFreezePowers() {
		Launch(1, FirstLaunchAgo(3 * 86400 + 60));
		Assert.Equal("p_bonusTinyPopup", host.TopScreen);
		Assert.True(Shown("p_bonusTinyPopup/bonus_container_1"));
		Do("tap Bonus_btn_Claim", "wait 1");
		// The freeze power (id 2) starts at 2 and the claim adds 2.
		Assert.Equal(4, Saved("powerCount", "count", 2));
		Assert.Equal(2, PlayerPrefs.GetInt("reward_Day_3_got"));
		Assert.Equal("p_mainscreen", host.TopScreen);
		Do("quit");
		// The claim is remembered, so a relaunch opens on the main menu with no bonus popup.
		Assert.Equal("p_mainscreen", Launch(1).TopScreen);
	}

	[Fact]
	public void ABonusClosedAtLaunchIsClaimedThroughTheBonusButton() {
		Launch(1, FirstLaunchAgo(3 * 86400 + 60));
		Do("tap closeBtn", "wait 1", "tap btn_bonus", "wait 1");
		Assert.Equal("p_bonusPopup", host.TopScreen);
		Assert.True(Shown("p_bonusPopup/claim_bonus"));
		Assert.True(Shown("p_bonusPopup/bonus_container_1/bonus_design/bg_gift_3"));
		Do("tap claim_bonus", "wait 1");
		Assert.Equal(new[] { "p_bonusTinyPopup", "p_mainscreen" }, Screens());
		Do("tap Bonus_btn_Claim", "wait 1");
		Assert.Equal(4, Saved("powerCount", "count", 2));
	}

	[Fact]
	public void TheBonusPopupCountsDownToEachDayAndMarksAMissedOne() {
		Launch(1, FirstLaunchAgo(86400 + 60));
		Do("tap btn_bonus", "wait 1");
		Assert.Equal("p_bonusPopup", host.TopScreen);
		Assert.Equal("Day 3", Text("p_bonusPopup/bonus_container_1/daytext"));
		// Day 3 is 2 days minus 60 s away, which is 47 h 59 min, and shows as whole days and
		// hours: 1 Days 23 Hrs.
		Assert.Equal("1 Days 23 Hrs", Text("p_bonusPopup/timertext"));
		Assert.False(Shown("p_bonusPopup/claim_bonus"));

		// Twelve hours before the day: the clock ticks.
		Set(FirstLaunchAgo(2.5 * 86400 + 60));
		// Pause and resume make the popup read the rewritten stamps. 12 hours minus 60 s reads as
		// 11:59:00.
		Do("pause", "resume");
		Assert.True(Shown("p_bonusPopup/timertext_2"));
		Assert.Matches("^11:5[89]:[0-5][0-9]$", Text("p_bonusPopup/timertext_2"));
		// A countdown that runs out with the popup up leaves the next one ticking: two and a half days on, the seventh day's.
		Set(FirstLaunchAgo(3 * 86400 - 2));
		// The day-3 stamp passes 2 s after being set, while the popup is up.
		Do("wait 1", "pause", "resume", "wait 3");
		Set(FirstLaunchAgo(6.5 * 86400 + 60));
		Do("pause", "resume");
		string clock = Text("p_bonusPopup/timertext_2");
		Do("wait 2");
		// The clock changing over two seconds shows the day-7 countdown is ticking.
		Assert.NotEqual(clock, Text("p_bonusPopup/timertext_2"));
		Do("tap close_bonus", "wait 1", "quit");

		// Four days on, the third day's bonus was missed; the seventh is next.
		Launch(1, FirstLaunchAgo(4 * 86400 + 60));
		Do("tap btn_bonus", "wait 1");
		Assert.Equal("btn_disable", Find("p_bonusPopup/bonus_container_1/bonus_design/over_btn").GetComponent<tk2dSprite>().spriteName);
		// Day 7 is 3 days minus 60 s away, so the popup shows 2 Days 23 Hrs.
		Assert.Equal("2 Days 23 Hrs", Text("p_bonusPopup/timertext"));
		Assert.False(Shown("p_bonusPopup/claim_bonus"));
	}

	// A day that opens while the game is away comes on resume; over the shop it waits until the shop closes.
	[Fact]
	public void TheBonusOfADayThatOpensWhileTheGameIsAwayComesOnResume() {
		Launch(1, FirstLaunchAgo(2 * 86400));
		// At exactly two days, day 3 is still a day off, so nothing opens at launch.
		Assert.Equal("p_mainscreen", host.TopScreen);
		Do("pause");
		PlayerPrefs.SetString("day3_Time", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60).ToString());
		Do("resume", "wait 1");
		Assert.Equal("p_bonusTinyPopup", host.TopScreen);
		Assert.Equal(3, GameObject.Find("p_bonusTinyPopup").GetComponent<s_bonusTinypopup>().bonus_idToShow);
		Do("tap closeBtn", "wait 1");

		// Paused with the shop open, so the day-7 bonus opens over the shop on resume.
		Do("tap btn_shop", "wait 1", "pause");
		PlayerPrefs.SetString("day7_Time", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60).ToString());
		Do("resume", "wait 1");
		Assert.Equal("p_shopscreen", host.TopScreen);
		Do("tap btnshop_Close", "wait 1");
		Assert.Equal("p_bonusTinyPopup", host.TopScreen);
		Assert.Equal(7, GameObject.Find("p_bonusTinyPopup").GetComponent<s_bonusTinypopup>().bonus_idToShow);
	}

	[Fact]
	public void EachDayGivesItsRewardAndAfterTheLastTheBonusButtonGoes() {
		foreach (int day in new[] { 7, 14, 28 }) {
			// Only the first launch writes GameData.xml, so the rewards of the three claims add up
			// in the saved file.
			Launch(30, FirstLaunchAgo(day * 86400 + 60));
			Assert.Equal("p_bonusTinyPopup", host.TopScreen);
			Assert.True(Shown("p_mainscreen/buttons/bottom_panel/btn_bonus"));
			Do("tap Bonus_btn_Claim", "wait 1", "quit");
		}
		// Each count starts at 2 plus its claims, and the coins are the 500 start plus 1000.
		Assert.Equal(2 + 2 + 4, Saved("powerCount", "count", 1));
		Assert.Equal(2 + 3, Saved("powerCount", "count", 3));
		Assert.Equal(2 + 5, Saved("powerCount", "count", 4));
		Assert.Equal(500 + 1000, Saved("coins", "value", 1));
		// The prefs from the day-28 launch remain, so every day has passed and the bonus button is
		// gone.
		Launch(30);
		Assert.False(Shown("p_mainscreen/buttons/bottom_panel/btn_bonus"));
	}

	[Fact]
	public void ALaunchFromTheFunModeNotificationUnlocksFunMode() {
		LocalNotificationPlugin.opened = "1|FUNMODE|1";
		// A device that stays signed in to Play Games, so the launch offers no sign-in.
		Directory.CreateDirectory(game.data);
		File.WriteAllText(game.File("signed_in.txt"), "local");
		Launch(1);
		Do("wait 1");
		Assert.Equal("fun-mode", Find("p_mainscreen/buttons/middle_plane/btn_funMode/icon").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal(2, PlayerPrefs.GetInt("funModeUnlocked"));
		Assert.Equal("p_commonPopUp", host.TopScreen);
		Assert.Equal("Fun Mode is unlocked! Play it from the main menu.", Text("p_commonPopUp/message"));
	}
}
