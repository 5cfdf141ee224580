// Settings (toggles, restore, consent, stats), the language switch from settings, the rate prompt and the main menu's links.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test owns one Game whose save files outlive a quit, so tests launch it several times to
/// check what GameData.xml and PlayerPrefs keep.
/// </summary>
public class SettingsTests : IDisposable {
	Game game = new Game();

	public void Dispose() {
		game.Dispose();
	}

	// A launch that has answered the consent popup and closed what the launch greets with.
	Host ToMainMenu(string answer = "tap btn_agree") {
		Host host = game.Launch();
		// Only a launch that has not yet answered consent shows the consent popup; the answer
		// parameter lets a test decline it instead.
		if (host.TopScreen == "p_GDPRpopup") {
			host.Run(answer);
			host.Run("wait 2");
		}
		// Up to five backs close the popups a launch may greet with, so a popup that never closes
		// on back cannot loop forever.
		for (int i = 0; i < 5 && host.TopScreen != "p_mainscreen"; i++) {
			host.Run("back");
		}
		return host;
	}

	Host ToSettings(string answer = "tap btn_agree") {
		Host host = ToMainMenu(answer);
		host.Run("tap btn_settings");
		host.Run("wait 1");
		Assert.Equal("p_settingscreen", host.TopScreen);
		return host;
	}

	static string Sprite(string path) {
		return GameObject.Find("p_settingscreen").transform.Find(path).GetComponent<tk2dSprite>().spriteName;
	}

	static string Text(string screen, string path) {
		return GameObject.Find(screen).transform.Find(path).GetComponent<TextMesh>().text;
	}

	/// <summary>
	/// Only the first element with this name changes; tests call this between a quit and the next
	/// launch, so that launch loads the edit.
	/// </summary>
	void SaveData(string node, string attribute, string value) {
		XDocument doc = XDocument.Load(game.File("GameData.xml"));
		doc.Root.Element(node).SetAttributeValue(attribute, value);
		doc.Save(game.File("GameData.xml"));
	}

	[Fact]
	public void SoundAndMusicTurnedOffStayOffAfterARestart() {
		Host host = ToSettings();
		host.Run("tap sound");
		host.Run("wait 1");
		host.Run("tap music");
		Assert.Equal("sound_disable", Sprite("buttons/sound"));
		Assert.False(PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().isPlaying);
		// Quitting writes both statuses to GameData.xml as "0".
		host.Run("quit");
		XDocument saved = XDocument.Load(game.File("GameData.xml"));
		Assert.Equal("0", saved.Root.Element("soundStatus").Attribute("value").Value);
		Assert.Equal("0", saved.Root.Element("musicStatus").Attribute("value").Value);

		// The next launch reads the statuses back from the file, so both buttons start disabled
		// and one tap turns sound back to 1.
		host = ToSettings();
		Assert.Equal(0, Constants.SOUND_STATUS);
		Assert.Equal("sound_disable", Sprite("buttons/sound"));
		Assert.Equal("music_disable", Sprite("buttons/music"));
		host.Run("wait 1");
		host.Run("tap sound");
		Assert.Equal("sound_active", Sprite("buttons/sound"));
		Assert.Equal(1, Constants.SOUND_STATUS);
	}

	[Fact]
	public void TheStatsShowTheSavedProgress() {
		// The first launch creates the save files; editing them only after quit keeps the launch
		// from writing over the edits.
		ToMainMenu().Run("quit");
		SaveData("lastcompleted", "levelid", "75");
		SaveData("levelFailed", "failedCount", "4");
		XDocument levels = XDocument.Load(game.File("LevelManager.xml"));
		// The two level times add up to 3000 + 725 = 3725 seconds, which is 1 h 2 min 5 s, shown
		// as "01h:02m".
		levels.Root.Elements("level").First().SetAttributeValue("time", "3000");
		levels.Root.Elements("level").Skip(1).First().SetAttributeValue("time", "725");
		levels.Save(game.File("LevelManager.xml"));

		ToSettings();
		Assert.Equal("60", Text("p_settingscreen", "text_container/levelCount"));
		Assert.Equal("4", Text("p_settingscreen", "text_container/levelfailedCount"));
		Assert.Equal("01h:02m", Text("p_settingscreen", "text_container/timePlayedCount"));
	}

	[Fact]
	public void RestoreSaysNothingWasFoundOrWhyItCannotRun() {
		Host host = ToSettings();
		// Online, with nothing to restore, the popup says so, no loading overlay stays behind,
		// back stays usable and the restore button stays enabled.
		host.Run("tap restore");
		host.Run("wait 0.5");
		Assert.Equal(LocaleManager.instance.GetLocaleString("restore_NothingFound"), Text("p_commonPopUp", "message"));
		Assert.Null(GameObject.Find("Loading(Clone)"));
		Assert.True(PopupManager.isbackButtonAvailable);
		Assert.Equal("enable", Sprite("buttons/restore_text/restore"));
		host.Run("wait 5");

		// Offline, restore shows the no-internet message instead.
		host.Run("offline");
		host.Run("tap restore");
		host.Run("wait 0.5");
		Assert.Equal(LocaleManager.instance.GetLocaleString("NoInternet"), Text("p_commonPopUp", "message"));
		host.Run("back");
		host.Run("online");
		// A restore_status of 1 marks a restore as done, so the next tap reports that.
		PlayerPrefs.SetInt("restore_status", 1);
		host.Run("wait 3");
		host.Run("tap restore");
		host.Run("wait 0.5");
		Assert.Equal(LocaleManager.instance.GetLocaleString("restore_AlreadyDone"), Text("p_commonPopUp", "message"));
	}

	[Fact]
	public void ConsentTurnedBackOnAsksAgainAndTurnedOffDoesNot() {
		// Consent was declined at launch, yet the toggle shows "enable"; its first tap sets
		// AgreePolicy to 1 and reopens the consent popup.
		Host host = ToSettings("tap btn_decline");
		Assert.Equal("enable", Sprite("buttons/gdpr_tab/gdpr"));
		host.Run("tap gdpr");
		Assert.Equal(1, PlayerPrefs.GetInt("AgreePolicy"));
		Assert.Equal("p_GDPRpopup", host.TopScreen);
		host.Run("tap btn_agree");
		host.Run("wait 2");
		for (int i = 0; i < 5 && host.TopScreen != "p_settingscreen"; i++) {
			host.Run("back");
		}
		// The second tap sets AgreePolicy back to 0 without any popup.
		host.Run("tap gdpr");
		Assert.Equal(0, PlayerPrefs.GetInt("AgreePolicy"));
		Assert.Equal("enable", Sprite("buttons/gdpr_tab/gdpr"));
		Assert.Equal("p_settingscreen", host.TopScreen);
	}

	[Fact]
	public void ALanguagePickedInSettingsRelabelsSettingsAndTheMainMenu() {
		Host host = ToSettings();
		host.Run("tap changeLnaguage");
		host.Run("wait 1");
		Assert.Equal("p_selectLanguage", host.TopScreen);
		host.Run("tap btn_DE");
		host.Run("wait 1");
		// Picking German relabels the settings screen beneath the picker straight away.
		Assert.Equal("Einstellungen", Text("p_settingscreen", "BG/title"));
		Assert.Equal("Ton", Text("p_settingscreen", "buttons/sound/txt"));
		host.Run("back");
		Assert.Equal("DE", Sprite("buttons/changeLnaguage/flag"));
		host.Run("back");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Equal("Spielen", Text("p_mainscreen", "buttons/middle_plane/btn_classic/txt"));
	}

	// The main menu asks past level 15 while the game is not rated, once a session at one launch in three; yes rates, and then it asks no more.
	[Fact]
	public void TheRatePromptComesPastLevel15UntilTheGameIsRated() {
		// This is launch 1; launch 2 comes before any level past 15 is saved, so it does not
		// prompt.
		ToMainMenu().Run("quit");
		Host host = game.Launch();
		Assert.DoesNotContain(PopupManager.sScreenFlowStack, s => s.name == "p_reviewGame");
		host.Run("quit");
		SaveData("lastcompleted", "levelid", "16");

		// Launch 3, now past level 15, puts the prompt on the stack; other popups may sit over it,
		// so backs bring it to the top.
		host = game.Launch();
		Assert.Contains(PopupManager.sScreenFlowStack, s => s.name == "p_reviewGame");
		for (int i = 0; i < 5 && host.TopScreen != "p_reviewGame"; i++) {
			host.Run("back");
		}
		host.Run("tap btn_no");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Equal(0, PlayerPrefs.GetInt("rateusDone"));
		// After a no, calling the popups again in the same session does not bring the prompt back.
		GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().CallPopups();
		Assert.Equal("p_mainscreen", host.TopScreen);
		// Launches 4 and 5 open on the main menu with no prompt.
		for (int i = 0; i < 2; i++) {
			host.Run("quit");
			host = game.Launch();
			Assert.Equal("p_mainscreen", host.TopScreen);
		}
		host.Run("quit");

		// Launch 6, the next third launch, prompts again; yes opens the rate URL and sets
		// rateusDone, so launch 7 does not prompt.
		host = game.Launch();
		Assert.Equal("p_reviewGame", host.TopScreen);
		Assert.Contains(Constants.RATE_US_URL, Game.Logged(host, "tap btn_yes"));
		Assert.Equal(1, PlayerPrefs.GetInt("rateusDone"));
		Assert.Equal("p_mainscreen", host.TopScreen);
		host.Run("quit");
		game.Launch();
		Assert.DoesNotContain(PopupManager.sScreenFlowStack, s => s.name == "p_reviewGame");
	}

	[Fact]
	public void TheMainMenuOpensOtherGamesAndItsLinks() {
		// Consent is declined here, and the links below still open.
		Host host = ToMainMenu("tap btn_decline");
		host.Run("tap btn-SpotAd");
		Assert.Equal("TryOtherGamesScreen", host.TopScreen);
		Assert.Equal(LocaleManager.instance.GetLocaleString("coming_soon"), Text("TryOtherGamesScreen", "msg_txt"));
		host.Run("back");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Null(GameObject.Find("TryOtherGamesScreen"));
		host.Run("wait 1");
		// The engine stand-in logs each URL the game opens.
		string opened = Game.Logged(host, "tap rv_logo", "wait 1", "tap CookieBanner", "wait 1", "tap btn_rate");
		Assert.Contains("OpenURL: " + Constants.MORE_APPS_URL, opened);
		Assert.Contains("OpenURL: " + Constants.Banner_URL, opened);
		Assert.Contains("OpenURL: " + Constants.RATE_US_URL, opened);
		// The main menu's rate button also sets rateusDone, just as yes on the prompt does.
		Assert.Equal(1, PlayerPrefs.GetInt("rateusDone"));
	}
}
