// Stand-in for the real-time multiplayer service (Play Games real-time rooms) under the game's MultiplayerCommon. There is no server and nobody else here: while online and signed in, a quick match seats one stand-in opponent on this machine after a short search.
// The opponent speaks the game's own message protocol ("kind;value"): it answers the player's name with its own, a play with its play (each starts a match), a rematch with its rematch (after its fifth match with a quit, and then it leaves the room), and while a level runs it finds a key every KeySeconds of real time and sends its count ("keys;N"). Messages reach the other side MessageSeconds later.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class RealTimeMultiplayer {
	public static event Action<bool> roomConnectedEvent;
	public static event Action<string, string> messageReceivedEvent;
	public static event Action<string> peerLeftEvent;

	public const float SearchSeconds = 2f, MessageSeconds = 0.2f, AnswerSeconds = 1.5f, KeySeconds = 14f;
	static StandInOpponent opponent;

	public static void createQuickGame(int minOpponents, int maxOpponents) {
		leaveRoom();
		Debug.Log("Real-time stand-in: quick match for " + minOpponents + "-" + maxOpponents + " opponents");
		GameObject go = new GameObject("StandInOpponent");
		UnityEngine.Object.DontDestroyOnLoad(go);
		opponent = go.AddComponent<StandInOpponent>();
		StandInOpponent seat = opponent;
		seat.After(SearchSeconds, () => {
			bool seated = ServiceRunner.Online && PlayGameServices.isSignedIn();
			if (!seated) {
				leaveRoom();
				Debug.Log("Real-time stand-in: quick match failed (" + (ServiceRunner.Online ? "not signed in" : "offline") + ")");
			} else {
				Debug.Log("Real-time stand-in: " + seat.playerName + " joined the room");
			}
			if (roomConnectedEvent != null) roomConnectedEvent(seated);
		});
	}

	public static void sendMessageToAll(bool reliable, string message) {
		StandInOpponent to = opponent;
		if (to != null) {
			to.After(MessageSeconds, () => to.Receive(message));
		}
	}

	public static void leaveRoom() {
		if (opponent != null) {
			Debug.Log("Real-time stand-in: left the room of " + opponent.playerName);
			// Messages already sent still reach it.
			StandInOpponent left = opponent;
			left.After(MessageSeconds, () => UnityEngine.Object.Destroy(left.gameObject));
			opponent = null;
		}
	}

	internal static void Deliver(StandInOpponent from, string message) {
		if (from == opponent && messageReceivedEvent != null) messageReceivedEvent(from.playerId, message);
	}

	internal static void Leave(StandInOpponent from) {
		if (from != opponent) return;
		opponent = null;
		UnityEngine.Object.Destroy(from.gameObject);
		Debug.Log("Real-time stand-in: " + from.playerName + " left the room");
		if (peerLeftEvent != null) peerLeftEvent(from.playerId);
	}
}

internal class StandInOpponent : MonoBehaviour {
	public string playerId, playerName;
	int matches, keys;
	readonly List<KeyValuePair<float, Action>> due = new List<KeyValuePair<float, Action>>();

	void Awake() {
		int n = UnityEngine.Random.Range(10, 100);
		playerId = "opponent" + n;
		playerName = "Player" + n;
	}

	public void After(float seconds, Action action) {
		due.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup + seconds, action));
	}

	// Real time: the other side of a match does not stop while this device pauses.
	void Update() {
		float now = Time.realtimeSinceStartup;
		List<KeyValuePair<float, Action>> ready = due.FindAll(d => d.Key <= now);
		due.RemoveAll(d => d.Key <= now);
		foreach (KeyValuePair<float, Action> d in ready) {
			d.Value();
		}
	}

	void Say(string message) {
		After(RealTimeMultiplayer.MessageSeconds, () => RealTimeMultiplayer.Deliver(this, message));
	}

	public void Receive(string message) {
		switch (message.Split(';')[0]) {
		case "playerInfoName":
			Say("playerInfoName;" + playerName);
			Say("playerInfoUrl;");
			break;
		case "playMulti":
			due.Clear();
			After(RealTimeMultiplayer.AnswerSeconds, Play);
			break;
		case "rematch":
			due.Clear();
			After(RealTimeMultiplayer.AnswerSeconds, () => {
				if (matches < 5) {
					Say("rematch;");
				} else {
					Say("Quit;");
					After(RealTimeMultiplayer.AnswerSeconds, () => RealTimeMultiplayer.Leave(this));
				}
			});
			break;
		case "Quit":
			Debug.Log("Real-time stand-in: " + playerName + " was told the player quit");
			due.Clear();
			break;
		}
	}

	void Play() {
		Say("playMulti;");
		matches++;
		keys = 0;
		After(RealTimeMultiplayer.KeySeconds, FindKey);
	}

	// It finds keys (nine at most) until the next play, rematch or quit; the game counts them against the level's keys.
	void FindKey() {
		keys++;
		Say("keys;" + keys);
		if (keys < 9) {
			After(RealTimeMultiplayer.KeySeconds, FindKey);
		}
	}
}
