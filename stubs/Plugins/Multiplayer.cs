// Stand-in for the real-time multiplayer service behind the game's MultiplayerCommon: there are no other players here, so a match request finds no opponent and no room is ever in progress; messages are printed, not delivered.
using UnityEngine;

public static class MultiplayerCommon {
	public static bool _isGameInProgress;
	public static string playerInfoName = string.Empty;
	public static string playerInfoUrl = string.Empty;

	public static void autoMatch(int minOpponents, int maxOpponents) {
		_isGameInProgress = false;
		Debug.Log("Multiplayer stand-in: auto-match for " + minOpponents + "-" + maxOpponents + " opponents: no opponent found");
	}

	public static void leaveRoom() {
		_isGameInProgress = false;
		Debug.Log("Multiplayer stand-in: left the room");
	}

	public static void sendMessageToAll(string message, bool reliable = false) {
		Debug.Log("Multiplayer stand-in: message not delivered (no other players): " + message);
	}
}
