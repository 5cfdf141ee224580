// Languages: the prompt of the second launch, the picker, relabelled texts, placeholders, and the choice kept across launches.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LocaleTests : IDisposable {
	Game game = new Game();

	public void Dispose() {
		game.Dispose();
	}

	[Fact]
	public void TheSecondLaunchOffersTheLanguagesAndTheChoiceStays() {
		game.Play("wait 3", "tap btn_agree", "wait 2", "tap btn_msgOk", "wait 1", "quit");
		// Play runs one whole launch and returns its output; splitting at "objects: " puts the
		// first show's dump, taken with the picker open over the main menu, at index 1, and the
		// dump after French was picked and the picker closed at index 2.
		string[] shows = game.Play("wait 3", "show", "tap languageButton", "wait 1", "tap btn_FR", "wait 1", "tap closebtn", "wait 1", "show").Split("objects: ");
		Assert.Contains("screens: p_mainscreen > p_languageSelection\n", shows[1]);
		Assert.Contains("\"Choose Language\"", shows[1]);
		Assert.Contains("screens: p_mainscreen\n", shows[2]);
		Assert.Contains("btn_classic/txt: \"Jouer\"", shows[2]);
		// A third launch with no taps at all starts on the main menu, with no picker, and still
		// reads French.
		string again = game.Play("wait 3", "show");
		Assert.Contains("screens: p_mainscreen\n", again);
		Assert.Contains("btn_classic/txt: \"Jouer\"", again);
	}

	[Fact]
	public void PickingALanguageSwitchesTheStringsAndFillsPlaceholders() {
		Host host = game.Launch();
		host.Run("tap btn_agree");
		host.Run("wait 2");
		host.Run("quit");
		// The first launch ended after consent, so this Launch is the second, which the picker
		// test needs.
		host = game.Launch();
		host.Run("tap languageButton");
		host.Run("wait 1");
		// The stack lists the top screen first, so the picker sits over the main menu.
		Assert.Equal(new[] { "p_selectLanguage", "p_mainscreen" }, Array.ConvertAll(PopupManager.sScreenFlowStack.ToArray(), s => s.name));
		List<LocaleManager.Locales> raised = new List<LocaleManager.Locales>();
		Action<LocaleManager.Locales> listener = raised.Add;
		// The listener sits on a static event, so the finally removes it even when a tap throws,
		// and no later test sees it.
		LocaleManager.OnLocaleChangedEvent += listener;
		try {
			host.Run("tap btn_DE");
			host.Run("wait 1");
		} finally {
			LocaleManager.OnLocaleChangedEvent -= listener;
		}
		// One tap raises the event exactly once, with DE.
		Assert.Equal(new[] { LocaleManager.Locales.DE }, raised);
		LocaleManager locale = LocaleManager.instance;
		Assert.Equal("btn_DE", GameObject.Find("p_selectLanguage").GetComponent<s_selectLanguage>().check_mark.parent.name);
		Assert.Equal("Sprache", GameObject.Find("p_selectLanguage").transform.Find("title").GetComponent<TextMesh>().text);
		Assert.Equal("Keine Leben mehr!", locale.GetLocaleString("out_of_energy_title"));
		Assert.Equal("Level 12 nicht geschafft", locale.GetLocaleFormattedTextID_TextMesh("level_fail_1", "###", "12"));
		// Each pair swaps its marker for its value, so both "###" and "@@@" are filled in one
		// call.
		List<TextFormation> values = new List<TextFormation> { new TextFormation("###", "7"), new TextFormation("@@@", "200") };
		Assert.Equal("Fülle alle 7 Leben für 200 Münzen auf", locale.GetLocaleFormattedTextID_TextMesh("out_of_energy_message_1", values));
		// An id with no text comes back unchanged.
		Assert.Equal("no_such_text", locale.GetLocaleString("no_such_text"));
	}
}
