// The screen stack, the back key and the message popup, driven as a person drives the game.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts on the main menu of a fresh launch that has accepted consent.
/// </summary>
public class PopupManagerTests : IDisposable {
	Game game = new Game();
	Host host;

	public PopupManagerTests() {
		host = game.Launch();
		host.Run("tap btn_agree");
		host.Run("wait 2");
		// The first launch may greet with popups (sign-in, language): back closes them.
		for (int i = 0; i < 5 && host.TopScreen != "p_mainscreen"; i++) {
			host.Run("back");
		}
	}

	public void Dispose() {
		game.Dispose();
	}

	static string Text(string path) {
		return GameObject.Find("p_commonPopUp").transform.Find(path).GetComponent<TextMesh>().text;
	}

	[Fact]
	public void BackClosesTheTopScreenAndOnTheMainMenuAsksOnceToQuit() {
		// Offline, the dual button shows the common popup instead of a match.
		host.Run("offline");
		host.Run("tap btn_dual");
		host.Run("wait 1");
		Assert.Equal("p_commonPopUp", host.TopScreen);
		host.Run("back");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_commonPopUp"));
		host.Run("back");
		// The first back on the main menu opens the quit prompt outside the stack, so the main
		// menu stays on top; Single checks that the second back did not add a second prompt.
		host.Run("back");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Single(EngineHost.RootObjects(), o => o.name == "p_QuitGame");
	}

	[Fact]
	public void BackDoesNothingWhileAScreenHoldsIt() {
		host.Run("offline");
		host.Run("tap btn_dual");
		host.Run("wait 1");
		// The flag is static, so it is set back to true before the OK tap, which must close the
		// popup normally.
		PopupManager.isbackButtonAvailable = false;
		host.Run("back");
		Assert.Equal("p_commonPopUp", host.TopScreen);
		PopupManager.isbackButtonAvailable = true;
		host.Run("tap btn_msgOk");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Null(GameObject.Find("p_commonPopUp"));
	}

	[Fact]
	public void AMessageIdShowsTheCurrentLanguageTextAndPlainTextShowsAsGiven() {
		// The locale changes before the popup opens, so its message id is looked up in French.
		LocaleManager.instance.ChangeLocale(LocaleManager.Locales.FR);
		host.Run("offline");
		host.Run("tap btn_dual");
		host.Run("wait 1");
		Assert.Equal(LocaleManager.instance.GetLocaleString("NoInternet"), Text("message"));
		// This catches a message that shows the raw id instead of the French text.
		Assert.NotEqual("NoInternet", Text("message"));
		host.Run("tap btn_msgOk");
		// Text that is not a message id is shown exactly as given, title included; the short wait
		// lets the popup appear.
		PopupManager.sInstance.ShowMessage("You've Earned FREE 20 Coins.", "Congratulations", string.Empty, (int)MESSAGETYPE.Ok);
		host.Run("wait 0.1");
		Assert.Equal("You've Earned FREE 20 Coins.", Text("message"));
		Assert.Equal("Congratulations", Text("title"));
	}

	[Fact]
	public void ATinyMessageClosesByItselfAndLeavesTheStackAlone() {
		// The tiny message appears over the main menu without becoming the top screen, and by five
		// seconds it has removed itself.
		PopupManager.sInstance.Show_tiny_Message("funMode_unlocked");
		host.Run("wait 1");
		Assert.Equal(LocaleManager.instance.GetLocaleString("funMode_unlocked"), Text("message"));
		Assert.Equal("p_mainscreen", host.TopScreen);
		host.Run("wait 4");
		Assert.Null(GameObject.Find("p_commonPopUp"));
	}
}
