using UnityEngine;

/// <summary>
/// The game's side of a real-time match: it asks the service for a quick match, starts the dual
/// level when an opponent is seated, hands each message of the game's protocol ("kind;value") to
/// the screen that handles it, and settles the dual level: the first side whose keys reach the
/// level's keys wins, and at time-up the side with more keys wins.
/// </summary>
public class MultiplayerCommon
{
	public static bool _isGameInProgress;
	public static string playerInfoName = string.Empty;
	public static string playerInfoUrl = string.Empty;

	static bool isListening;
	static bool isDualLevelRunning;
	static int opponentKeys;

	public static void autoMatch(int minOpponents, int maxOpponents)
	{
		if (!isListening)
		{
			isListening = true;
			RealTimeMultiplayer.roomConnectedEvent += onRoomConnected;
			RealTimeMultiplayer.messageReceivedEvent += onMessageReceived;
			RealTimeMultiplayer.peerLeftEvent += onPeerLeft;
		}
		_isGameInProgress = false;
		isDualLevelRunning = false;
		playerInfoName = string.Empty;
		RealTimeMultiplayer.createQuickGame(minOpponents, maxOpponents);
	}

	public static void leaveRoom()
	{
		_isGameInProgress = false;
		isDualLevelRunning = false;
		RealTimeMultiplayer.leaveRoom();
	}

	/// <summary>
	/// The player leaves the dual level mid-play: the match is lost on this side. The opponent is told
	/// and the room left; a life goes as for a lost match, and the coins, the stake taken, are saved.
	/// </summary>
	public static void quitMatch()
	{
		sendMessageToAll("Quit;", true);
		leaveRoom();
		GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>().useLife();
		PopupManager.sInstance.UpdateGameCurrencyFromConstans();
	}

	public static void sendMessageToAll(string message, bool reliable = false)
	{
		RealTimeMultiplayer.sendMessageToAll(reliable, message);
	}

	/// <summary>
	/// An opponent is seated: the loading screen and the main menu under it make way for the dual
	/// level and its match screen. With no opponent the loading screen closes with a message.
	/// </summary>
	static void onRoomConnected(bool success)
	{
		if (PopupManager.sInstance.getItemOnStack() == "Loading1")
		{
			Object.Destroy(PopupManager.sInstance.popScreen());
		}
		if (!success)
		{
			PopupManager.sInstance.ShowMessage("multiplayer_message_5");
			return;
		}
		_isGameInProgress = true;
		if (PopupManager.sInstance.getItemOnStack() == "p_mainscreen")
		{
			Object.Destroy(PopupManager.sInstance.popScreen());
		}
		Constants.GAMEMODETYPE = GameMode.MULTIPLAYER;
		Levelmanager.startLevel();
	}

	static void onMessageReceived(string senderId, string message)
	{
		int cut = message.IndexOf(';');
		string kind = cut < 0 ? message : message.Substring(0, cut);
		string value = cut < 0 ? string.Empty : message.Substring(cut + 1);
		switch (kind)
		{
		case "playerInfoName":
			playerInfoName = value;
			break;
		case "playerInfoUrl":
			playerInfoUrl = value;
			break;
		case "playMulti":
			tellScreen("p_automatchscreen", "callOnReceivePlay", null);
			break;
		case "message2":
			tellScreen("p_automatchscreen", "setMultiplayerMessage", value);
			break;
		case "message1":
			tellScreen("p_losewinscreen", "setMultiplayerMessage", value);
			break;
		case "rematch":
			tellScreen("p_losewinscreen", "callOnReceiveMatch", null);
			break;
		case "Quit":
			tellScreen("p_automatchscreen", "isQuit", null);
			tellScreen("p_losewinscreen", "isQuit", null);
			break;
		case "keys":
			onOpponentKeys(int.Parse(value));
			break;
		}
	}

	static void onPeerLeft(string participantId)
	{
		_isGameInProgress = false;
		string left = LocaleManager.instance.GetLocaleString("multiplayer_message_4");
		tellScreen("p_automatchscreen", "setBtnMsg", left);
		tellScreen("p_losewinscreen", "setBtnMsg", left);
	}

	static void tellScreen(string screen, string method, object value)
	{
		GameObject go = GameObject.Find(screen);
		if (go != null)
		{
			go.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The dual level has started on this side: the opponent's keys start from none.
	/// </summary>
	public static void onDualLevelStart()
	{
		opponentKeys = 0;
		isDualLevelRunning = true;
		showOpponentKeys();
	}

	static bool isDualLevelOn()
	{
		return isDualLevelRunning && GameObject.Find("p_gameplay_dual") != null;
	}

	/// <summary>
	/// The player found a key of the dual level: the opponent is told. With the last key the match is
	/// won, and the gameplay shows it.
	/// </summary>
	public static void onKeyFound(int keys)
	{
		if (isDualLevelOn())
		{
			sendMessageToAll("keys;" + keys, true);
			isDualLevelRunning = keys < Levelmanager.LevelList[0].keys;
		}
	}

	static void onOpponentKeys(int keys)
	{
		if (isDualLevelOn())
		{
			opponentKeys = keys;
			showOpponentKeys();
			if (opponentKeys >= Levelmanager.LevelList[0].keys)
			{
				isDualLevelRunning = false;
				GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>().onOpponentAllKeysFound();
			}
		}
	}

	/// <summary>
	/// The dual level's time is up: the side with more keys wins; a tie is lost on both sides.
	/// </summary>
	public static void onTimeUp(int keys)
	{
		if (isDualLevelOn())
		{
			isDualLevelRunning = false;
			showResult(keys > opponentKeys);
		}
	}

	static void showOpponentKeys()
	{
		GameObject.Find("p_gameplay_dual").transform.Find("key_container2/txt_keys").GetComponent<TextMesh>().text = opponentKeys + "/" + Levelmanager.LevelList[0].keys;
	}

	/// <summary>
	/// The result screen over the dual level; it settles the stake, the life and the scores.
	/// </summary>
	public static void showResult(bool isWin)
	{
		s_classic_gameplay gameplay = GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>();
		gameplay.stopTimerCall();
		gameplay.allowTouch = false;
		GameObject result = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_losewinscreen");
		PopupManager.sInstance.pushScreen(result);
		int bubbles = Constants.CLASSIC_BUBBLES;
		int accuracy = bubbles > 0 ? 100 * (bubbles - Constants.CLASSIC_BADBUBBLES) / bubbles : 0;
		result.GetComponent<s_losewinscreen>().set_Data(isWin, gameplay.coins_earned, bubbles, Constants.CLASSIC_BADBUBBLES, accuracy, Constants.CURRENT_LEVEL, gameplay.time_value, gameplay.keys_found);
		PopupManager.sInstance.UpdateGameCurrencyFromConstans();
	}
}
