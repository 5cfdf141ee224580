// Google Play from the screens: sign-in, the leaderboard and achievement lists, the sign-in prompt, the messages and the cloud save.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class GooglePlayTests : IDisposable {
	Game game = new Game();
	StringWriter log = new StringWriter();
	TextWriter stderr = Console.Error;

	public GooglePlayTests() {
		Console.SetError(log);
	}

	public void Dispose() {
		Console.SetError(stderr);
		game.Dispose();
	}

	// A device that agreed on its first launch while offline, so it never signed in; launched again online.
	Host SignedOutDevice() {
		Host host = game.Launch();
		host.Run("offline");
		host.Run("tap btn_agree");
		host.Run("wait 2");
		host.Run("quit");
		// The second launch offers the languages; the sign-in prompt comes on a launch that shows nothing else.
		host = game.Launch();
		while (host.TopScreen == "p_languageSelection") {
			host.Run("back");
		}
		host.Run("quit");
		return game.Launch();
	}

	Host SignedInDevice() {
		Host host = game.Launch();
		host.Run("tap btn_agree");
		host.Run("wait 2");
		host.Run("tap btn_msgOk");
		host.Run("wait 1");
		return host;
	}

	static string Message() {
		return GameObject.Find("p_commonPopUp").transform.Find("message").GetComponent<TextMesh>().text;
	}

	static string Text(string id) {
		return LocaleManager.instance.GetLocaleString(id);
	}

	static XDocument Saved(string path) {
		return XDocument.Load(path);
	}

	static int LastCompleted(XDocument gameData) {
		return int.Parse(gameData.Root.Element("lastcompleted").Attribute("levelid").Value);
	}

	// GameData and LevelManager as a run that reached level 'level' with 'coins' coins saves them.
	void Progress(XDocument gameData, XDocument levels, int level, int coins) {
		gameData.Root.Element("lastcompleted").SetAttributeValue("levelid", level);
		gameData.Root.Element("coins").SetAttributeValue("value", coins);
		foreach (XElement l in levels.Root.Elements("level").Where(l => int.Parse(l.Attribute("id").Value) < level)) {
			l.SetAttributeValue("status", 1);
		}
	}

	[Fact]
	public void SignedOutTheLeaderboardButtonSignsInAndThenOpensTheList() {
		Host host = SignedOutDevice();
		Assert.Equal("google_signIn", host.TopScreen);
		host.Run("back");
		host.Run("tap btn_leaderboard");
		Assert.DoesNotContain("leaderboards list", log.ToString());
		host.Run("wait 4");
		Assert.Contains("Play Games stand-in: leaderboards list", log.ToString());
		Assert.Equal(Text("g_LoginSuccess"), Message());
		host.Run("tap btn_msgOk");
		Assert.False(GameObject.Find("p_mainscreen").transform.Find("buttons/bottom_panel/btn_login").gameObject.activeSelf);
	}

	// A won level submits its score to the level's leaderboard: the list shows it, and the next start of the level fetches it.
	[Fact]
	public void AWonLevelsScoreReachesItsLeaderboard() {
		Host host = SignedInDevice();
		host.Run("tap btn_classic");
		host.Run("wait 2");
		host.Run("tap level_1");
		host.Run("wait 2");
		// Level 1 opens under its first-move hint; back closes it.
		host.Run("back");
		for (int n = 1; n <= 48 && host.TopScreen == "p_gameplay_classic"; n++) {
			host.Run("tap bubble_" + n);
		}
		host.Run("wait 4");
		string score = GameObject.Find("p_levelComplete").transform.Find("container/txt_score").GetComponent<TextMesh>().text;
		Assert.NotEqual("0", score);
		host.Run("tap btn_menu");
		host.Run("wait 2");
		host.Run("back");
		host.Run("wait 1");
		host.Run("tap level_1");
		host.Run("wait 2");
		// Level 1 opens under its first-move hint; back closes it.
		host.Run("back");
		Assert.Equal("p_gameplay_classic", host.TopScreen);
		Assert.Equal(score, GooglePlayGameServices.sinstance.GoogleLeaderBoard_Fetchdate(1).Single().level.ToString());
		host.Run("quit");

		host = game.Launch();
		host.Run("tap btn_leaderboard");
		Assert.Contains("Play Games stand-in: leaderboards list\nPlay Games stand-in: leaderboard leaderboard_level_1 best " + score + "\n", log.ToString().Replace("\r", ""));
	}

	[Fact]
	public void SignedInTheAchievementsButtonListsTheGoalsProgress() {
		Host host = SignedInDevice();
		GameDataManager.setGameplayGoals(7, 60);
		foreach (GamePlay_goalList goal in GameDataManager.mList_GamePlay_GoalList.Where(g => g.totalcount > 0)) {
			GameDataManager.setGoalDetails(goal.goalId, goal.totalcount, goal.status);
		}
		host.Run("tap btn_achievements");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.Contains("Play Games stand-in: achievements list\nPlay Games stand-in: achievement blast_100_bubbles steps 60\n", log.ToString().Replace("\r", ""));
		Assert.Contains("achievement blast_1000_bubbles steps 60\n", log.ToString().Replace("\r", ""));
	}

	[Fact]
	public void TheSettingsButtonSignsOutAndInAgain() {
		Host host = SignedInDevice();
		host.Run("tap btn_settings");
		host.Run("wait 1");
		Assert.Equal(Text("common_popup_message_5"), GameObject.Find("p_settingscreen").transform.Find("buttons/g+_login/txt").GetComponent<TextMesh>().text);
		host.Run("tap g+_login");
		Assert.Equal(Text("g_Logout"), Message());
		Assert.False(PlayGameServices.isSignedIn());
		Assert.Equal(Text("google_signin_screen_msg_7"), GameObject.Find("p_settingscreen").transform.Find("buttons/g+_login/txt").GetComponent<TextMesh>().text);
		host.Run("wait 1");
		host.Run("tap btn_msgOk");
		host.Run("wait 1");
		host.Run("tap g+_login");
		host.Run("wait 4");
		Assert.Equal(Text("g_LoginSuccess"), Message());
		Assert.True(PlayGameServices.isSignedIn());
		host.Run("tap btn_msgOk");
		host.Run("wait 1");
		host.Run("tap g+_login");
		host.Run("quit");

		// Signed out, the next launch stays signed out and offers the sign-in prompt (once the second launch's languages are past).
		host = game.Launch();
		host.Run("quit");
		host = game.Launch();
		Assert.False(PlayGameServices.isSignedIn());
		Assert.Contains(PopupManager.sScreenFlowStack, s => s.name == "google_signIn");
	}

	// Signed out, game over offers Play Games (btn_multiplayer, as btn_google): it goes to the main menu and signs in there.
	[Fact]
	public void GameOverSignsInFromTheMainMenu() {
		Host host = SignedOutDevice();
		host.Run("back");
		host.Run("tap btn_classic");
		host.Run("wait 4");
		host.Run("tap level_1");
		host.Run("wait 2");
		// Level 1 opens under its first-move hint; back closes it.
		host.Run("back");
		host.Run("wait " + (s_classic_gameplay.sInstance.time_value + 5));
		host.Run("tap btn_back");
		host.Run("wait 1");
		Assert.Equal("p_gameover", host.TopScreen);
		host.Run("tap btn_multiplayer");
		host.Run("wait 4");
		Assert.Equal(new[] { "p_commonPopUp", "p_mainscreen" }, Array.ConvertAll(PopupManager.sScreenFlowStack.ToArray(), s => s.name));
		Assert.Equal(Text("g_LoginSuccess"), Message());
		Assert.True(PlayGameServices.isSignedIn());
	}

	[Fact]
	public void OfflineTheButtonsAskForTheNetworkWithoutSigningIn() {
		Host host = SignedOutDevice();
		host.Run("back");
		host.Run("offline");
		host.Run("tap btn_achievements");
		Assert.Equal(Text("NoInternet"), Message());
		Assert.False(PlayGameServices.isSignedIn());
	}

	[Fact]
	public void TheSignInPromptOfALaterLaunchSignsInOrCloses() {
		Host host = SignedOutDevice();
		Assert.Equal("google_signIn", host.TopScreen);
		Assert.StartsWith(Text("google_signin_screen_msg_7"), GameObject.Find("google_signIn").transform.Find("sign_later").GetComponent<TextMesh>().text);
		host.Run("tap btn_google_close");
		Assert.Equal("p_mainscreen", host.TopScreen);
		Assert.False(PlayGameServices.isSignedIn());
		host.Run("quit");

		host = game.Launch();
		Assert.Equal("google_signIn", host.TopScreen);
		host.Run("tap btn_g+");
		host.Run("wait 4");
		Assert.True(PlayGameServices.isSignedIn());
		Assert.Equal(Text("g_LoginSuccess"), Message());
		Assert.DoesNotContain(PopupManager.sScreenFlowStack, s => s.name == "google_signIn");
		host.Run("quit");

		// Signed in, later launches sign in by themselves and do not ask again.
		host = game.Launch();
		Assert.True(PlayGameServices.isSignedIn());
		Assert.Equal("p_mainscreen", host.TopScreen);
	}

	// Another device reached level 5: signing in here takes its files, coins and level, keeping this device's powers.
	[Fact]
	public void SignInTakesTheCloudSaveWithFurtherProgress() {
		Host host = SignedOutDevice();
		XDocument gameData = Saved(game.File("GameData.xml")), levels = Saved(game.File("LevelManager.xml"));
		Progress(gameData, levels, 5, 900);
		gameData.Root.Elements("powerCount").First().SetAttributeValue("count", 7);
		File.WriteAllText(game.File("cloud_0.txt"), gameData.ToString());
		File.WriteAllText(game.File("cloud_1.txt"), levels.ToString());
		GameDataManager.sInstance.setStatus_Gamedata("powerCount", "count", 1, 3);
		host.Run("back");
		host.Run("tap btn_login");
		// The files are replaced within a frame: a quit at any frame keeps the progress.
		for (int frame = 0; frame < 150; frame++) {
			EngineHost.RunFrame();
			Assert.True(File.Exists(game.File("GameData.xml")) && File.Exists(game.File("LevelManager.xml")), "a data file is missing at frame " + frame);
		}
		Assert.Equal(Text("g_cloudSuccess"), Message());
		Assert.Equal(5, Constants.LAST_UNLOCKED_LEVEL);
		Assert.Equal(900, Constants.COINS);
		Assert.Equal(5, LastCompleted(Saved(game.File("GameData.xml"))));
		Assert.Equal("3", Saved(game.File("GameData.xml")).Root.Element("powerCount").Attribute("count").Value);
		Assert.Equal("1", Saved(game.File("LevelManager.xml")).Root.Elements("level").ElementAt(3).Attribute("status").Value);
		Assert.Equal(5, GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData, "lastcompleted", "levelid", 1));
	}

	// Signed in, a launch loads the cloud save by itself and takes the further progress without a message.
	[Fact]
	public void ALaunchSignedInTakesTheCloudSaveQuietly() {
		Host host = SignedInDevice();
		XDocument gameData = Saved(game.File("GameData.xml")), levels = Saved(game.File("LevelManager.xml"));
		Progress(gameData, levels, 3, 800);
		File.WriteAllText(game.File("cloud_0.txt"), gameData.ToString());
		File.WriteAllText(game.File("cloud_1.txt"), levels.ToString());
		host.Run("quit");

		host = game.Launch();
		host.Run("wait 5");
		Assert.Equal(3, LastCompleted(Saved(game.File("GameData.xml"))));
		Assert.Equal(3, Constants.LAST_UNLOCKED_LEVEL);
		Assert.Equal(800, Constants.COINS);
		Assert.Null(GameObject.Find("p_commonPopUp"));
	}

	[Fact]
	public void SignInUploadsTheLocalFilesOverACloudSaveWithLessProgress() {
		Host host = SignedOutDevice();
		File.WriteAllText(game.File("cloud_0.txt"), File.ReadAllText(game.File("GameData.xml")));
		File.WriteAllText(game.File("cloud_1.txt"), File.ReadAllText(game.File("LevelManager.xml")));
		host.Run("quit");
		XDocument gameData = Saved(game.File("GameData.xml")), levels = Saved(game.File("LevelManager.xml"));
		Progress(gameData, levels, 4, 650);
		gameData.Save(game.File("GameData.xml"));
		levels.Save(game.File("LevelManager.xml"));

		host = game.Launch();
		host.Run("tap btn_g+");
		host.Run("wait 5");
		Assert.Equal(Text("g_cloudSuccess"), Message());
		Assert.Equal(4, LastCompleted(XDocument.Parse(File.ReadAllText(game.File("cloud_0.txt")))));
		Assert.Equal("1", XDocument.Parse(File.ReadAllText(game.File("cloud_1.txt"))).Root.Elements("level").ElementAt(2).Attribute("status").Value);
		Assert.Equal(4, Constants.LAST_UNLOCKED_LEVEL);
		Assert.Equal(650, Constants.COINS);
	}

	// A cloud save with nothing in it for either key is not compared: the local progress stays, and nothing fails.
	[Fact]
	public void AnEmptyCloudSaveLeavesTheLocalProgress() {
		Host host = SignedOutDevice();
		File.WriteAllText(game.File("cloud_0.txt"), "");
		File.WriteAllText(game.File("cloud_1.txt"), "");
		host.Run("back");
		host.Run("tap btn_login");
		host.Run("wait 5");
		Assert.Equal(Text("g_cloudSuccess"), Message());
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.False(File.Exists(game.File("GameData_Temp.xml")) || File.Exists(game.File("LevelManager_Temp.xml")));
	}

	[Fact]
	public void ASignInThatFailsOrLoadsHalfTheCloudSaveSaysSo() {
		Host host = SignedOutDevice();
		host.Run("back");
		GooglePlayGameServices.sinstance.RequestManager("mainScreen");
		host.Run("offline");
		host.Run("wait 1");
		Assert.Equal(Text("g_LoginFailed"), Message());
		host.Run("tap btn_msgOk");
		host.Run("online");
		File.WriteAllText(game.File("cloud_0.txt"), File.ReadAllText(game.File("GameData.xml")));
		host.Run("tap btn_login");
		host.Run("wait 5");
		Assert.Equal(Text("g_cloudFailed"), Message());
	}

	// The goals count up in play; the achievement unlocks when its goal reaches its count, not before.
	[Fact]
	public void AnAchievementUnlocksAtItsGoalsCount() {
		Host host = SignedInDevice();
		File.WriteAllText(game.File("achievements.txt"), "blast_100_bubbles\t0 0 100\n");
		GameDataManager.setGameplayGoals(7, 99);
		GameDataManager.setGoalDetails("blast_100_bubbles", GameDataManager.mList_GamePlay_GoalList[0].totalcount, GameDataManager.mList_GamePlay_GoalList[0].status);
		Assert.Contains(PlayGameServices.getAllAchievementMetadata(), a => a.achievementId == "blast_100_bubbles" && a.completedSteps == 99 && a.progress == 0);
		GameDataManager.setGameplayGoals(7, 1);
		GameDataManager.setGoalDetails("blast_100_bubbles", GameDataManager.mList_GamePlay_GoalList[0].totalcount, GameDataManager.mList_GamePlay_GoalList[0].status);
		Assert.Contains(PlayGameServices.getAllAchievementMetadata(), a => a.achievementId == "blast_100_bubbles" && a.progress == 1);
		Assert.Equal("1", GameDataManager.sInstance.getGoalNode("blast_100_bubbles").Attribute("status").Value);
	}

	// At sign-in the goals and the achievements meet: the side that is ahead wins.
	[Fact]
	public void SignInSyncsTheGoalsWithTheAchievements() {
		Host host = SignedInDevice();
		host.Run("tap btn_settings");
		host.Run("wait 1");
		host.Run("tap g+_login");
		host.Run("wait 1");
		host.Run("tap btn_msgOk");
		File.WriteAllText(game.File("achievements.txt"), "blast_1000_bubbles\t300 0 1000\nblast_100_bubbles\t20 0 100\ncure_10_infections\t10 1 10\n");
		GameDataManager.sInstance.getGoalNode("blast_100_bubbles").SetAttributeValue("totalcount", 50);
		GameDataManager.xDocGoalData.Save(GameDataManager.goalDataURL);
		host.Run("tap g+_login");
		host.Run("wait 4");
		XDocument goals = Saved(game.File("GoalData.xml"));
		Func<string, XElement> goal = id => goals.Root.Elements("goal").First(g => g.Attribute("idgoogle").Value == id);
		Assert.Equal("300", goal("blast_1000_bubbles").Attribute("totalcount").Value);
		Assert.Equal("1", goal("cure_10_infections").Attribute("status").Value);
		Assert.Contains(PlayGameServices.getAllAchievementMetadata(), a => a.achievementId == "blast_100_bubbles" && a.completedSteps == 50);
		Assert.DoesNotContain(GameDataManager.mList_GamePlay_GoalList, g => g.goalId == "cure_10_infections");
	}
}
