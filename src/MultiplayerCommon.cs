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
	static int myKeys, opponentKeys;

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
	/// The dual level has started on this side: both key counts start from none.
	/// </summary>
	public static void onDualLevelStart()
	{
		myKeys = 0;
		opponentKeys = 0;
		isDualLevelRunning = true;
		showKeys("key_container", myKeys);
		showKeys("key_container2", opponentKeys);
	}

	/// <summary>
	/// The player found a key in the dual level: the opponent is told, and the last key wins.
	/// </summary>
	public static void onKeyFound()
	{
		if (!isDualLevelRunning || GameObject.Find("p_gameplay_dual") == null)
		{
			return;
		}
		myKeys++;
		sendMessageToAll("keys;" + myKeys, true);
		showKeys("key_container", myKeys);
		if (myKeys >= Levelmanager.LevelList[0].keys)
		{
			showResult(true);
		}
	}

	static void onOpponentKeys(int keys)
	{
		if (!isDualLevelRunning || GameObject.Find("p_gameplay_dual") == null)
		{
			return;
		}
		opponentKeys = keys;
		showKeys("key_container2", opponentKeys);
		if (opponentKeys >= Levelmanager.LevelList[0].keys)
		{
			showResult(false);
		}
	}

	/// <summary>
	/// The dual level's time is up: the side with more keys wins; a tie is lost on both sides.
	/// </summary>
	public static void onTimeUp()
	{
		if (isDualLevelRunning && GameObject.Find("p_gameplay_dual") != null)
		{
			showResult(myKeys > opponentKeys);
		}
	}

	static void showKeys(string container, int keys)
	{
		GameObject dual = GameObject.Find("p_gameplay_dual");
		if (dual != null)
		{
			dual.transform.Find(container + "/txt_keys").GetComponent<TextMesh>().text = keys + "/" + Levelmanager.LevelList[0].keys;
		}
	}

	static void showResult(bool isWin)
	{
		isDualLevelRunning = false;
		s_classic_gameplay gameplay = GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>();
		gameplay.stopTimerCall();
		gameplay.allowTouch = false;
		GameObject result = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_losewinscreen");
		PopupManager.sInstance.pushScreen(result);
		result.GetComponent<s_losewinscreen>().set_Data(isWin, Constants.COINS, 0, 0, 0, Constants.CURRENT_LEVEL, gameplay.time_value, myKeys);
		PopupManager.sInstance.UpdateGameCurrencyFromConstans();
	}
}
