using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The gameplay screen's controller (p_gameplay_classic, p_gameplay_fun, p_gameplay_dual): the board of
/// bubbles built from Level-design.xml under Container as bubble_N (row by row, 6 a row), the taps on it,
/// the keys hidden under bubbles, the level timer, the score from LevelScoring.xml, the progress bar
/// that refills the popped bubbles from the next board, and winning the level once every key is found.
/// </summary>
public class s_classic_gameplay : MonoBehaviour
{
	public static s_classic_gameplay sInstance;
	public static bool isHelpRunning;
	public Transform Loading;
	public Transform timer_box;
	public Transform Container;
	public Transform progress_bar;
	public Transform power_container;
	public Transform extra_bubbles;
	public SpawnPool ParticlePool;
	public TextMesh txt_timer;
	public TextMesh txt_score;
	public TextMesh txt_keys;
	public TextMesh txt_level;
	public bool rescueOnScreen;
	public bool allowTouch;
	public bool bubbleTapped;
	// The two players' photos of a multiplayer match, kept for the result screen.
	public static Texture2D Player_1, Player_2;
	public static bool isPlayer_1_Avaiable, isPlayer_2_Avaiable;
	public int time_value;
	public int keys_found;
	public int coins_earned;
	// The progress bar: the bubbles popped since it was last full (it is full at the level's barFillValue).
	public int bar_value;
	int currentBoard;

	const int COLUMNS = 6;
	const float BUBBLE_SPACE = 0.9f;

	void Awake()
	{
		sInstance = this;
	}

	/// <summary>
	/// Called by Levelmanager once the level lists are read: the board is laid out, a level above 5
	/// costs a life, and the level starts.
	/// </summary>
	public void onLevelStart()
	{
		level_init_details level = Levelmanager.LevelList[0];
		stopTimerCall();
		time_value = level.time;
		keys_found = 0;
		coins_earned = 0;
		bar_value = 0;
		showBar(level.barFillValue);
		Constants.CLASSIC_CURRENTSCORE = 0;
		Constants.CLASSIC_BUBBLES = 0;
		Constants.CLASSIC_BADBUBBLES = 0;
		PlayerPrefs.SetInt("extraTime", 0);
		bubbleTapped = false;
		rescueOnScreen = false;
		buildBoard(level);
		if (Constants.GAMEMODETYPE != GameMode.MULTIPLAYER && Constants.CURRENT_LEVEL > 5)
		{
			useLife();
		}
		txt_level.text = Constants.CURRENT_LEVEL.ToString();
		showTexts();
		Loading.gameObject.SetActive(false);
		if (Constants.GAMEMODETYPE == GameMode.MULTIPLAYER)
		{
			MultiplayerCommon.onDualLevelStart();
		}
		startLevelOrHelp();
	}

	/// <summary>
	/// The level begins (also when a tutorial or the boost screen closes): taps count and the clock runs.
	/// </summary>
	public void startLevel()
	{
		allowTouch = true;
		StartTimer();
	}

	/// <summary>
	/// One life is taken; when the lives were full the refill timer starts.
	/// </summary>
	void useLife()
	{
		bool wasFull = Constants.energy >= Constants.FULL_ENERGY;
		Constants.energy = Mathf.Max(Constants.energy - 1, 0);
		PlayerPrefs.SetInt("energy", Constants.energy);
		if (wasFull)
		{
			Camera.main.GetComponent<s_Energy>().StartTimer();
		}
	}

	#region Board
	/// <summary>
	/// Lays out the level's starting board (statBoard) and hides the keys and the plain bubble kinds of
	/// Level.xml under random bubbles.
	/// </summary>
	void buildBoard(level_init_details level)
	{
		// The old board goes at once, so the new bubble_N are the only ones of that name.
		while (Container.childCount > 0)
		{
			Transform old = Container.GetChild(0);
			old.parent = null;
			Destroy(old.gameObject);
		}
		currentBoard = Mathf.Min(Mathf.Max(level.statBoard, 1), Levelmanager.leveldesignList.Count) - 1;
		string[] rows = Levelmanager.leveldesignList[currentBoard].board.Split('|');
		List<Transform> bubbles = new List<Transform>();
		for (int row = 0; row < rows.Length; row++)
		{
			for (int column = 0; column < rows[row].Length; column++)
			{
				int number = row * COLUMNS + column + 1;
				GameObject bubble = new GameObject("bubble_" + number);
				bubble.transform.parent = Container;
				bubble.transform.localPosition = new Vector3((column - (COLUMNS - 1) / 2f) * BUBBLE_SPACE, ((rows.Length - 1) / 2f - row) * BUBBLE_SPACE, 0f);
				bubble.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.2f);
				bubble.AddComponent<tk2dSprite>();
				setBubble(bubble.transform, rows[row][column] - '0');
				if (bubble.tag == "normal-active")
				{
					bubbles.Add(bubble.transform);
				}
			}
		}
		hideUnder(bubbles, level.keys, "Keybubble", null);
		hideUnder(bubbles, level.doublebubble, "normal-active", "double");
		hideUnder(bubbles, level.timeaddbubble, "normal-active", "time");
		hideUnder(bubbles, level.coinBubble, "normal-active", "coin");
		hideUnder(bubbles, level.joker, "joker", "joker");
	}

	/// <summary>
	/// A board code: 0 leaves a gap, 1 to 5 is a bubble of that colour.
	/// </summary>
	void setBubble(Transform bubble, int colour)
	{
		tk2dSprite sprite = bubble.GetComponent<tk2dSprite>();
		if (colour <= 0)
		{
			bubble.tag = "bubble-gap";
			sprite.spriteId = sprite.GetSpriteIdByName(string.Empty);
			bubble.GetComponent<Collider>().enabled = false;
		}
		else
		{
			bubble.tag = "normal-active";
			sprite.spriteId = sprite.GetSpriteIdByName("active_" + colour + "_" + Constants.GamePlay_theme);
			bubble.GetComponent<Collider>().enabled = true;
		}
	}

	/// <summary>
	/// Gives count random bubbles of the list the tag and, when kind is set, that kind's sprite; they leave the list.
	/// </summary>
	void hideUnder(List<Transform> bubbles, int count, string tag, string kind)
	{
		for (int i = 0; i < count && bubbles.Count > 0; i++)
		{
			int index = Random.Range(0, bubbles.Count);
			Transform bubble = bubbles[index];
			bubbles.RemoveAt(index);
			bubble.tag = tag;
			if (kind != null)
			{
				tk2dSprite sprite = bubble.GetComponent<tk2dSprite>();
				sprite.spriteId = sprite.GetSpriteIdByName(kind + "_" + Constants.GamePlay_theme);
			}
		}
	}
	#endregion

	#region Taps
	void OnEnable()
	{
		Gesture.onTouchDownE += onTouchDown;
		Gesture.onMouse1DownE += onTouchDown;
	}

	void OnDisable()
	{
		Gesture.onTouchDownE -= onTouchDown;
		Gesture.onMouse1DownE -= onTouchDown;
	}

	void onTouchDown(Vector2 pos)
	{
		if (!allowTouch || isHelpRunning || Constants.isGamePaused || !boardOnTop())
		{
			return;
		}
		RaycastHit hit;
		if (Physics.Raycast(PopupManager.sInstance.UICamera.ScreenPointToRay(pos), out hit, 20f, ~(1 << 9)) && hit.transform.parent == Container && hit.transform.name.StartsWith("bubble_"))
		{
			onBubbleClick(hit.transform, 0);
		}
	}

	/// <summary>
	/// Pops a bubble. type 0 is the player's tap, 1 a bubble destroyed by a power or a blast wave, 2 by a
	/// blast bubble, 10 a frozen bubble broken by the hammer; only a tap fills the bar.
	/// </summary>
	public void onBubbleClick(Transform t, int type)
	{
		string tag = t.tag;
		if (tag.Contains("disable") || tag.Contains("bubble-gap") || (!allowTouch && type == 0))
		{
			return;
		}
		tk2dSprite sprite = t.GetComponent<tk2dSprite>();
		string kind = sprite.CurrentSprite.name;
		string column = type == 0 ? "default" : "onpower";
		bubbleTapped = true;
		Constants.CLASSIC_BUBBLES++;
		int score = Constants.CLASSIC_CURRENTSCORE;
		countGoal(7);
		t.tag = "normal-disable";
		sprite.spriteId = sprite.GetSpriteIdByName("disable_1_" + Constants.GamePlay_theme);
		if (tag.Contains("Keybubble"))
		{
			// The key stays on the board where it was found.
			t.tag = "disable";
			sprite.spriteId = sprite.GetSpriteIdByName("key");
			keys_found++;
			UpdateScore_xml("Key", column, 1, 0);
			if (Constants.GAMEMODETYPE == GameMode.MULTIPLAYER)
			{
				MultiplayerCommon.onKeyFound(keys_found);
			}
		}
		else if (tag.Contains("joker"))
		{
			countGoal(6);
			UpdateScore_xml("Joker", column, 1, 0);
		}
		else if (kind.StartsWith("double"))
		{
			UpdateScore_xml("Double", column, 1, 0);
		}
		else if (kind.StartsWith("time"))
		{
			// The extra seconds are counted so the time played can be worked out (s_gameover, s_pauseScreen).
			time_value += Levelmanager.LevelList[0].timeontap;
			PlayerPrefs.SetInt("extraTime", PlayerPrefs.GetInt("extraTime", 0) + 1);
			UpdateScore_xml("Time", column, 1, 0);
		}
		else if (kind.StartsWith("coin"))
		{
			int coins = Levelmanager.LevelList[0].coinValue * Constants.coinMultiplier;
			coins_earned += coins;
			Constants.COINS += coins;
			PopupManager.sInstance.UpdateGameCurrencyFromConstans();
			showFloatingText(t, coins + ";1");
			UpdateScore_xml("Coin", column, 1, 0);
		}
		else
		{
			UpdateScore_xml("Normal", column, 1, 0);
		}
		showFloatingText(t, (Constants.CLASSIC_CURRENTSCORE - score) + ";0");
		StartCoroutine(OnDestroyBubblesEnabled(t, type == 0, Levelmanager.LevelList[0].barFillValue));
		showTexts();
		if (tag.Contains("Keybubble") && keys_found == Levelmanager.LevelList[0].keys)
		{
			onAllKeysFound();
		}
		else if (type == 0)
		{
			nextBarHelp();
		}
	}

	/// <summary>
	/// The popped bubble's effect plays; with fillBar the bar grows by one pop, and once barFillValue pops
	/// fill it, the popped bubbles come back from the next board when the level refills (refillBubble).
	/// </summary>
	public IEnumerator OnDestroyBubblesEnabled(Transform t, bool fillBar, int barFillValue)
	{
		callParticle("pop effect", t, 0f, -0.2f);
		if (!fillBar || !allowTouch)
		{
			yield break;
		}
		bar_value++;
		if (bar_value >= barFillValue)
		{
			bar_value = 0;
			if (Levelmanager.LevelList[0].refillBubble > 0)
			{
				refillBoard();
			}
		}
		showBar(barFillValue);
	}

	/// <summary>
	/// Every popped bubble takes the bubble of the next board at its place.
	/// </summary>
	void refillBoard()
	{
		currentBoard = (currentBoard + 1) % Levelmanager.leveldesignList.Count;
		string board = Levelmanager.leveldesignList[currentBoard].board.Replace("|", string.Empty);
		foreach (Transform bubble in Container)
		{
			int number;
			if (bubble.tag == "normal-disable" && int.TryParse(bubble.name.Replace("bubble_", string.Empty), out number) && number <= board.Length)
			{
				setBubble(bubble, board[number - 1] - '0');
			}
		}
	}
	#endregion

	#region Score
	/// <summary>
	/// In classic levels a popped bubble counts for the goals of that type (7 bubbles, 6 jokers); the
	/// goal banner drops in when one is reached.
	/// </summary>
	void countGoal(int goalType)
	{
		if (Constants.GAMEMODETYPE != GameMode.CLASSIC)
		{
			return;
		}
		int reached = GameDataManager.mList_GamePlay_GoalList.FindAll(g => g.status == 1).Count;
		GameDataManager.setGameplayGoals(goalType, 1);
		if (GameDataManager.mList_GamePlay_GoalList.FindAll(g => g.status == 1).Count > reached)
		{
			GameObject banner = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_goalCompleted");
			// It drops in, stays three seconds and moves off the screen.
			Destroy(banner, 5f);
		}
	}

	/// <summary>
	/// Adds count times the points of the named entry of LevelScoring.xml in the given column (default,
	/// onfire, onpower); with negative set the points are taken away.
	/// </summary>
	public void UpdateScore_xml(string name, string column, int count, int negative)
	{
		score_details entry = XMLParser.sInstance.mlist_mode1_score.Find(s => s.object_type == name);
		int points = count * (column == "onfire" ? entry.onfire_score : column == "onpower" ? entry.onpower_score : entry.default_score);
		Constants.CLASSIC_CURRENTSCORE = Mathf.Max(0, Constants.CLASSIC_CURRENTSCORE + (negative == 0 ? points : -points));
		showTexts();
	}

	void showTexts()
	{
		txt_score.text = Constants.CLASSIC_CURRENTSCORE.ToString();
		txt_keys.text = keys_found + "/" + Levelmanager.LevelList[0].keys;
		txt_timer.text = Mathf.Max(time_value, 0).ToString();
	}

	void showBar(int barFillValue)
	{
		Transform bar = progress_bar.Find("bar");
		bar.localScale = new Vector3((float)bar_value / barFillValue, 1f, 1f);
	}

	void showFloatingText(Transform at, string value)
	{
		GameObject text = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_txt_anim");
		text.transform.position = new Vector3(at.position.x, at.position.y, at.position.z - 0.5f);
		text.SendMessage("setValue", value);
	}

	/// <summary>
	/// A pooled effect at t, moved by dx and dz, given back to the pool after a second.
	/// </summary>
	public void callParticle(string name, Transform t, float dx, float dz)
	{
		Transform particle = ParticlePool.Spawn(ParticlePool.prefabs[name]);
		particle.position = new Vector3(t.position.x + dx, t.position.y, t.position.z + dz);
		despawnParticleForFreezeHelp(particle);
	}

	public void despawnParticleForFreezeHelp(Transform t)
	{
		StartCoroutine(despawnAfter(t, 1f));
	}

	IEnumerator despawnAfter(Transform t, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (t != null)
		{
			ParticlePool.Despawn(t);
		}
	}
	#endregion

	#region Help
	/// <summary>
	/// A classic level that help.xml names (XMLParser.getLevelNode keeps its entry in currentHelpNode)
	/// opens its tutorial over the board; the tutorial sets isHelpRunning and its close starts the level.
	/// Level 12 plays the bar tutorial on the "11-1" settings while bar_help is 0: the board takes taps
	/// between its steps and the clock stays stopped until it restarts the level. On level 1 the level
	/// starts and the first-move hint holds it (Time.timeScale 0) over the bubble to tap.
	/// </summary>
	void startLevelOrHelp()
	{
		string help = null;
		if (Constants.GAMEMODETYPE == GameMode.CLASSIC && XMLParser.sInstance.getLevelNode(Constants.CURRENT_LEVEL) == 1)
		{
			help = helpScreen(Constants.CURRENT_LEVEL);
		}
		if (help == null || help == "p_inGameHelp")
		{
			startLevel();
		}
		else if (help == "p_BarHelp")
		{
			allowTouch = true;
		}
		if (help == null)
		{
			return;
		}
		GameObject screen = PopupManager.sInstance.SpawnObjectFromResource("prefabs/Help", help);
		PopupManager.sInstance.pushScreen(screen);
		if (help == "p_inGameHelp")
		{
			screen.SendMessage("setValue", firstMoveBubble());
		}
	}

	/// <summary>
	/// The tutorial of each level with a help.xml entry: the new bubble kind or power of that level.
	/// </summary>
	static string helpScreen(int level)
	{
		switch (level)
		{
		case 1:
			return "p_inGameHelp";
		case 3:
			return "p_onfireHelp";
		case 12:
			return PlayerPrefs.GetInt("bar_help", 0) == 0 ? "p_BarHelp" : null;
		case 14:
			return "p_behaviourHelp";
		}
		return null;
	}

	/// <summary>
	/// The bubble the first-move hint points at: a plain bubble near the middle of the board.
	/// </summary>
	GameObject firstMoveBubble()
	{
		Transform best = null;
		foreach (Transform bubble in Container)
		{
			if (bubble.tag == "normal-active" && (best == null || bubble.localPosition.magnitude < best.localPosition.magnitude))
			{
				best = bubble;
			}
		}
		return best.gameObject;
	}

	/// <summary>
	/// The board takes taps when it is the top screen, or under the bar tutorial between its steps.
	/// </summary>
	bool boardOnTop()
	{
		GameObject top = PopupManager.sInstance.getTopScreen();
		return top == gameObject || (top != null && top.name == "p_BarHelp");
	}

	/// <summary>
	/// The bar tutorial shows its next step at the player's next pop once a step is closed.
	/// </summary>
	void nextBarHelp()
	{
		GameObject barHelp = GameObject.Find("p_BarHelp");
		if (barHelp != null && !isHelpRunning)
		{
			barHelp.GetComponent<s_barHelp>().enable_help();
		}
	}
	#endregion

	#region Winning
	/// <summary>
	/// The last key is found: the clock stops, the all-keys banner plays, then the level is complete
	/// (in a match, the match is won).
	/// </summary>
	void onAllKeysFound()
	{
		allowTouch = false;
		stopTimerCall();
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_allKeysFound"));
		StartCoroutine(Constants.GAMEMODETYPE == GameMode.MULTIPLAYER ? showDualResult(true) : showLevelComplete());
	}

	/// <summary>
	/// The opponent found every key first: the clock stops, the banner says the opponent wins, then the
	/// match is lost.
	/// </summary>
	public void onOpponentAllKeysFound()
	{
		allowTouch = false;
		stopTimerCall();
		GameObject banner = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_allKeysFound");
		PopupManager.sInstance.pushScreen(banner);
		banner.GetComponent<s_AllKeyFoundAnim>().changeRibbon();
		StartCoroutine(showDualResult(false));
	}

	IEnumerator showDualResult(bool isWin)
	{
		yield return new WaitForSeconds(3.2f);
		MultiplayerCommon.showResult(isWin);
	}

	IEnumerator showLevelComplete()
	{
		// The banner closes itself after about 3.1 seconds.
		yield return new WaitForSeconds(3.2f);
		GameObject levelComplete = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_levelComplete");
		PopupManager.sInstance.pushScreen(levelComplete);
		int timeTaken = Levelmanager.LevelList[0].time + PlayerPrefs.GetInt("extraTime", 0) * Levelmanager.LevelList[0].timeontap - time_value;
		levelComplete.GetComponent<s_levelcomplete>().set_data(Constants.CLASSIC_CURRENTSCORE, keys_found, timeTaken, time_value, coins_earned);
	}
	#endregion

	#region Timer
	public void StartTimer()
	{
		CancelInvoke("onSecond");
		InvokeRepeating("onSecond", 1f, 1f);
	}

	public void stopTimerCall()
	{
		CancelInvoke("onSecond");
	}

	void onSecond()
	{
		time_value--;
		showTexts();
		if (time_value <= 0 && Constants.GAMEMODETYPE == GameMode.MULTIPLAYER)
		{
			MultiplayerCommon.onTimeUp(keys_found);
		}
		else if (time_value <= 0)
		{
			onTimeOut();
		}
	}
	#endregion

	/// <summary>
	/// The time is up: the time's-up banner plays, and once it has closed itself the rescue is offered.
	/// </summary>
	void onTimeOut()
	{
		stopTimerCall();
		allowTouch = false;
		StartCoroutine(showRescueAfter(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_timeOut")));
	}

	IEnumerator showRescueAfter(GameObject banner)
	{
		PopupManager.sInstance.pushScreen(banner);
		while (banner != null)
		{
			yield return null;
		}
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_rescuescreen"));
	}

	/// <summary>
	/// Replays the level in Constants.CURRENT_LEVEL on this screen.
	/// </summary>
	public void callReset()
	{
		stopTimerCall();
		if (Constants.GAMEMODETYPE == GameMode.MULTIPLAYER)
		{
			callRematch();
			return;
		}
		Levelmanager.startLevel();
	}

	/// <summary>
	/// A rematch plays the next dual level: its match screen comes on the next frame, once the
	/// result screen that asked for it is closed.
	/// </summary>
	void callRematch()
	{
		PlayerPrefs.SetInt("rematchCount", PlayerPrefs.GetInt("rematchCount", 0) + 1);
		Invoke("startDualLevel", 0f);
	}

	void startDualLevel()
	{
		Levelmanager.startLevel();
	}

	public void CallMyGameOver()
	{
		stopTimerCall();
		allowTouch = false;
		GameObject gameover = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_gameover");
		PopupManager.sInstance.pushScreen(gameover);
		gameover.GetComponent<s_gameover>().set_data("", Mathf.Max(time_value, 0));
	}

	/// <summary>
	/// The rescue popup is open: the level waits for its answer.
	/// </summary>
	public void start_move_skull()
	{
		stopTimerCall();
		rescueOnScreen = true;
	}

	/// <summary>
	/// Rescue reward: the timer gets the given seconds and runs again.
	/// </summary>
	public void timerblastaniamation(int seconds)
	{
		time_value += seconds;
		Time.timeScale = 1;
		allowTouch = true;
		showTexts();
		StartTimer();
	}

	/// <summary>
	/// Rescue reward against the spider: it is blasted and the timer runs again.
	/// </summary>
	public void spiderblastaniamation(Transform go)
	{
		Destroy(go.gameObject);
		StartTimer();
	}
}
