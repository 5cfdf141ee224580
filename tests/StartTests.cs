// The start as a job: the Player run as a person runs it, on a fresh data folder.
using System;
using System.IO;
using Xunit;

/// <summary>
/// Runs the Player through scripted commands with game.Play and checks the printed text of each
/// "show" and the files left in the data folder. Each test gets a new Game, disposed afterwards. A
/// second Play on the same Game acts as the next launch on the same data.
/// </summary>
public class StartTests : IDisposable {
	Game game = new Game();

	public void Dispose() {
		game.Dispose();
	}

	[Fact]
	public void LaunchShowsTheMainMenuBehindTheConsentPopup() {
		// A screen list runs from bottom to top, joined by " > ", so the consent popup is the top
		// screen here.
		string output = game.Play("wait 3", "show");
		Assert.Contains("screens: p_mainscreen > p_GDPRpopup", output);
		Assert.Contains("button btn_agree", output);
		Assert.Contains("[p_mainscreen] behind, buttons: ", output);
		Assert.EndsWith("top: p_GDPRpopup", output.Trim());
		Assert.DoesNotContain("loadingScreen", output);
		Assert.False(File.Exists(game.File("GameData.xml")));
	}

	// Agreeing starts the first launch's sign-in, whose greeting comes over the main menu.
	[Fact]
	public void AgreeingSavesConsentAndCreatesTheGameData() {
		// Text before the first show sits at index 0, so shows[1] and shows[2] are the two shows
		// in order.
		string[] shows = game.Play("wait 3", "tap btn_agree", "show", "back", "wait 2", "show").Split("objects: ");
		Assert.Contains("screens: p_mainscreen > p_commonPopUp\n", shows[1]);
		Assert.Contains("message: \"Signed in to Google Play Games.\"", shows[1]);
		Assert.Contains("screens: p_mainscreen\n", shows[2]);
		Assert.True(File.Exists(game.File("GameData.xml")));
		Assert.True(File.Exists(game.File("LevelManager.xml")));
		Assert.Contains("AgreePolicy", File.ReadAllText(game.File("PlayerPrefs.txt")));
		// Consent was saved by the first run, so the next launch opens with no popup.
		Assert.DoesNotContain("p_GDPRpopup", game.Play("wait 3", "show"));
	}

	[Fact]
	public void DecliningClosesThePopupWithoutGameData() {
		string output = game.Play("wait 3", "tap btn_decline", "wait 2", "show");
		Assert.Contains("screens: p_mainscreen\n", output);
		Assert.False(File.Exists(game.File("GameData.xml")));
		Assert.DoesNotContain("p_GDPRpopup", game.Play("wait 3", "show"));
	}

	[Fact]
	public void BackOnTheMainMenuAsksBeforeQuitting() {
		string[] shows = game.Play("wait 3", "tap btn_decline", "back", "show", "tap btn_back", "show").Split("objects: ");
		Assert.Contains("[p_QuitGame]", shows[1]);
		Assert.DoesNotContain("p_QuitGame", shows[2]);
		// Once the game has quit, the final show prints nothing, so no "objects:" text appears.
		string output = game.Play("back", "tap btn_quit", "wait 5", "show");
		Assert.Contains("the game quit", output);
		Assert.DoesNotContain("objects:", output);
	}
}
