// The tutorials that open over a level before it starts (help.xml), driven as a person plays them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelpTests : IDisposable {
	Game game = new Game();
	Host host;

	public HelpTests() {
		host = game.LaunchAgreed();
	}

	public void Dispose() {
		game.Dispose();
	}

	static s_classic_gameplay Level {
		get { return s_classic_gameplay.sInstance; }
	}

	static List<Transform> Bubbles(string tag) {
		List<Transform> found = new List<Transform>();
		foreach (Transform b in Level.Container) {
			if (b.tag == tag) {
				found.Add(b);
			}
		}
		return found;
	}

	// Level 1 starts held under its first-move hint; the hinted bubble's tap pops it and the clock runs.
	[Fact]
	public void LevelOneOpensTheFirstMoveHintAndItsTapStartsTheClock() {
		game.StartLevel(host, 1);
		Assert.Equal("p_inGameHelp", host.TopScreen);
		Assert.True(s_classic_gameplay.isHelpRunning);
		Transform mask = GameObject.Find("p_inGameHelp").transform.Find("helpContainer_3/mask_2");
		Transform hinted = Bubbles("normal-active").Find(b => b.position.x == mask.position.x && b.position.y == mask.position.y);
		Assert.NotNull(hinted);
		Assert.Equal(LocaleManager.instance.GetLocaleString("inst_1_e"), GameObject.Find("p_inGameHelp").transform.Find("helpContainer_3/bg/text_1").GetComponent<TextMesh>().text);
		host.Run("wait 3");
		Assert.Equal(90, Level.time_value);
		host.Run("tap bubble_1");
		Assert.Empty(Bubbles("normal-disable"));
		host.Run("tap mask_2");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.False(s_classic_gameplay.isHelpRunning);
		Assert.Equal(new[] { hinted }, Bubbles("normal-disable"));
		host.Run("wait 2");
		Assert.InRange(Level.time_value, 87, 88);
	}

	// Level 14, the first with clown bubbles, opens their help; its continue starts the clock.
	[Fact]
	public void TheClownHelpOpensBeforeItsLevelAndContinueStartsIt() {
		game.StartLevel(host, 14);
		Assert.Equal("p_behaviourHelp", host.TopScreen);
		Assert.Equal("Leave the sad bubbles alone: they cost you points!", GameObject.Find("p_behaviourHelp").transform.Find("helpContainer/text_3").GetComponent<TextMesh>().text);
		host.Run("wait 2");
		Assert.Equal(83, Level.time_value);
		host.Run("tap txt_continue");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.False(s_classic_gameplay.isHelpRunning);
		host.Run("wait 2");
		Assert.InRange(Level.time_value, 81, 82);
	}

	// Level 3's help swipes a thumb over its bubbles, which burn as it passes; any tap closes it and starts the level.
	[Fact]
	public void TheOnFireHelpBurnsTheBubblesItsThumbCrossesAndAnyTapStartsTheLevel() {
		game.StartLevel(host, 3);
		Assert.Equal("p_onfireHelp", host.TopScreen);
		Transform help = GameObject.Find("p_onfireHelp").transform;
		Assert.Equal("Pop bubbles quickly to set the board on fire and double your points!", help.Find("helpContainer/text_1").GetComponent<TextMesh>().text);
		host.Run("wait 3");
		Func<int, string> sprite = n => help.Find("bubble_container/bubble_fire_" + n).GetComponent<tk2dSprite>().CurrentSprite.name;
		Assert.Equal(new[] { "disable_1_0", "disable_1_0", "active_1_0" }, new[] { sprite(2), sprite(12), sprite(8) });
		Assert.Equal(89, Level.time_value);
		host.Run("tap bubble_fire_8");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		host.Run("wait 2");
		Assert.InRange(Level.time_value, 87, 88);
	}

	// Level 12 plays the bar tutorial on the "11-1" settings while bar_help is 0, then restarts with its own.
	[Fact]
	public void TheBarTutorialPlaysOnTheElevenOneSettingsThenLevelTwelveRestarts() {
		PlayerPrefs.SetInt("bar_help", 0);
		game.StartLevel(host, 12);
		Assert.Equal("p_BarHelp", host.TopScreen);
		Assert.Equal(31, Levelmanager.LevelList[0].barFillValue);
		Assert.False(Level.timer_box.gameObject.activeSelf);
		Transform help = GameObject.Find("p_BarHelp").transform;
		Assert.Equal("This bar fills as you pop bubbles.", help.Find("helpContainer_1/text_1").GetComponent<TextMesh>().text);
		host.Run("wait 1");
		host.Run("tap nextbutton");
		host.Run("wait 1");
		host.Run("tap " + Bubbles("normal-active")[0].name);
		Assert.True(help.Find("helpContainer_2").gameObject.activeSelf);
		host.Run("tap " + Bubbles("normal-active")[0].name);
		Assert.Equal(1, Level.bar_value);
		host.Run("tap nextbutton");
		host.Run("wait 1");
		host.Run("tap " + Bubbles("normal-active")[0].name);
		Assert.True(help.Find("helpContainer_3").gameObject.activeSelf);
		Assert.Equal(Level.Container.Find("bubble_22").position.x, help.Find("helpContainer_3/mask_2").position.x);
		host.Run("tap thumb_obj");
		Assert.Equal("normal-disable", Level.Container.Find("bubble_22").tag);
		Assert.Equal(3, Level.bar_value);
		int time = Level.time_value;
		host.Run("wait 2");
		Assert.Equal(time, Level.time_value);
		host.Run("tap nextbutton");
		host.Run("wait 1");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Equal(1, PlayerPrefs.GetInt("bar_help"));
		Assert.True(PopupManager.isbackButtonAvailable);
		Assert.Equal(32, Levelmanager.LevelList[0].barFillValue);
		Assert.Equal(0, Level.bar_value);
		Assert.True(Level.timer_box.gameObject.activeSelf);
		host.Run("wait 2");
		Assert.InRange(Level.time_value, 81, 83);
		game.StartLevel(host, 12);
		Assert.Equal("p_gameplay_classic", host.TopScreen);
	}

	// While the bar tutorial is open, back is its own, also once a pause over it has closed: back takes its next step.
	[Fact]
	public void TheBarTutorialKeepsTheBackKeyAfterAPause() {
		PlayerPrefs.SetInt("bar_help", 0);
		game.StartLevel(host, 12);
		Transform help = GameObject.Find("p_BarHelp").transform;
		host.Run("back");
		host.Run("wait 1");
		host.Run("back");
		host.Run("wait 1");
		host.Run("tap btn_resume");
		host.Run("wait 2");
		host.Run("tap " + Bubbles("normal-active")[0].name);
		Assert.True(help.Find("helpContainer_2").gameObject.activeSelf);
		host.Run("back");
		Assert.Equal("p_BarHelp", host.TopScreen);
		Assert.False(help.Find("helpContainer_2").gameObject.activeSelf);
	}

	// In another language the clown help takes its texts from their ids and its clown still steps through its faces.
	[Fact]
	public void TheClownHelpInGermanShowsItsTextsAndMovesItsClown() {
		LocaleManager.instance.ChangeLocale(LocaleManager.Locales.DE);
		game.StartLevel(host, 14);
		Transform help = GameObject.Find("p_behaviourHelp").transform;
		Assert.Equal(LocaleManager.instance.GetLocaleString("help_clown_1"), help.Find("helpContainer/text_1").GetComponent<TextMesh>().text);
		host.Run("wait 1");
		Assert.Equal("bubbleClown-2", help.Find("bg/icon").GetComponent<tk2dSprite>().CurrentSprite.name);
	}

	// The special-bubble helps play their demo until it has run once, then continue starts the level.
	[Theory]
	[InlineData(8, "p_skullDynamiteHelp")]
	[InlineData(10, "p_infectionHelp")]
	[InlineData(18, "p_freezeHelp")]
	public void ASpecialBubbleHelpShowsContinueAfterItsDemoAndContinueStartsTheLevel(int level, string help) {
		game.StartLevel(host, level);
		Assert.Equal(help, host.TopScreen);
		Assert.False(Level.progress_bar.gameObject.activeSelf && level != 18);
		Assert.Null(GameObject.Find("txt_continue"));
		int time = Level.time_value;
		host.Run("wait 12");
		Assert.Equal(time, Level.time_value);
		host.Run("tap txt_continue");
		host.Run("wait 1");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.False(s_classic_gameplay.isHelpRunning);
		Assert.True(Level.progress_bar.gameObject.activeSelf);
		host.Run("wait 2");
		Assert.InRange(Level.time_value, time - 3, time - 2);
	}

	// A power help shows its power; continue points at the power's button, and a tap there fires it (on fire, the frozen clock).
	[Theory]
	[InlineData(6, "onfire_power", -2.8f)]
	[InlineData(15, "freeze_Power", -1.95f)]
	public void ThePowerHelpFiresItsPowerFromItsButtonAndStartsTheLevel(int level, string panel, float button) {
		game.StartLevel(host, level);
		Assert.Equal("p_powerHelp", host.TopScreen);
		Transform help = GameObject.Find("p_powerHelp").transform;
		Assert.True(help.Find(panel).gameObject.activeSelf);
		Assert.False(help.Find("hammer_power").gameObject.activeSelf);
		host.Run("wait 12");
		host.Run("tap txt_continue");
		Assert.False(help.Find(panel).gameObject.activeSelf);
		Assert.Equal(button, help.Find("button_next/mask").localPosition.x);
		host.Run("tap mask");
		host.Run("wait 1");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.True(level == 6 ? Level.onFire : Level.timerFrozen);
		Assert.True(Level.allowTouch);
	}
}
