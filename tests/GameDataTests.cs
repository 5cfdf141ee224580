// The saved game data: what is written survives a restart of the game on the same device.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GameDataTests : IDisposable {
	Game game = new Game();

	public void Dispose() {
		game.Dispose();
	}

	[Fact]
	public void WrittenDataIsReadBackAfterARestart() {
		Host host = game.Launch();
		host.Run("tap btn_agree");
		// Power 2 gets a count of 9; after the restart it is read back through getStatus and also
		// from index 1 of the parsed power list.
		GameDataManager.sInstance.setStatus_Gamedata("powerCount", "count", 2, 9);
		Constants.COINS = 1234;
		PopupManager.sInstance.UpdateGameCurrencyFromConstans();
		// The quit comes before the second launch, which reuses the same data folder.
		host.Run("quit");

		game.Launch();
		Assert.Equal(9, GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData, "powerCount", "count", 2));
		Assert.Equal(9, XMLParser.sInstance.mlist_PowerDetails[1].count);
		Assert.Equal(1234, Constants.COINS);
	}

	[Fact]
	public void BeforeConsentTheBundledDataIsUsedAndNothingIsSaved() {
		// Coins start at 0, so the 500 seen after the launch can only come from the bundled data.
		Constants.COINS = 0;
		game.Launch();
		Assert.Equal(500, Constants.COINS);
		Assert.Equal(1, Constants.LAST_UNLOCKED_LEVEL);
		// No agree tap is made here, so the data folder must stay without GameData.xml.
		Assert.False(File.Exists(game.File("GameData.xml")));
	}

	[Fact]
	public void AGoalCountedInPlayIsSavedAsCompletedAndLeavesTheGoalList() {
		Host host = game.Launch();
		host.Run("tap btn_agree");
		GameDataManager.setGameplayGoals(7, 60);
		// Two counts of 60 for goal 7: after the restart blast_1000_bubbles must total 120, and
		// blast_100_bubbles must be marked completed and gone from the goal list.
		GameDataManager.setGameplayGoals(7, 60);
		foreach (GamePlay_goalList goal in GameDataManager.mList_GamePlay_GoalList) {
			// Each counted goal is written to the saved data with its total and status before the
			// quit.
			GameDataManager.setGoalDetails(goal.goalId, goal.totalcount, goal.status);
		}
		host.Run("quit");

		game.Launch();
		Assert.Equal("1", GameDataManager.sInstance.getGoalNode("blast_100_bubbles").Attribute("status").Value);
		Assert.Equal("120", GameDataManager.sInstance.getGoalNode("blast_1000_bubbles").Attribute("totalcount").Value);
		Assert.DoesNotContain(GameDataManager.mList_GamePlay_GoalList, g => g.goalId == "blast_100_bubbles");
	}
}
