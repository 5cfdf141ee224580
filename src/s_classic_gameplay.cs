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
	// The key locator's marker (an inspector reference to a prefab in the game).
	public Transform GO_hint;
	public AudioClip infection_die;
	// The infected bubbles with what they were before, and the bubbles next to one that s_chocolate finds.
	public List<bubbleDetails> mlist_ChocolateBubbles = new List<bubbleDetails>();
	public List<int> mlist_ChocolateAdjecentBubbles = new List<int>();
	// The bubbles a freeze bubble froze, and those the key locator marked, with what they were before.
	public List<bubbleDetails> mlist_FreezeAdjecentBubbles = new List<bubbleDetails>();
	public List<bubbleDetails> mlist_keyAdjecentBubble = new List<bubbleDetails>();
	// The bubbles the skulls step onto at their next move.
	public List<int> mlist_SkullGeneration = new List<int>();
	// Power 1 doubles the points while it lasts; power 2 stops the clock; power 3 waits for the bubble to smash.
	public bool onFire;
	public bool timerFrozen;
	public bool hammerReady;
	List<GamePowers> inGamePowersGiven = new List<GamePowers>();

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
		setSpecialBubbles(level);
		setPowers();
		if (Constants.GAMEMODETYPE != GameMode.MULTIPLAYER && Constants.CURRENT_LEVEL > 5)
		{
			useLife();
		}
		txt_level.text = Constants.CURRENT_LEVEL.ToString();
		showTexts();
		Loading.gameObject.SetActive(false);
		if (Constants.GAMEMODETYPE == GameMode.FUN)
		{
			showFunModeInstruction();
			return;
		}
		if (Constants.GAMEMODETYPE == GameMode.MULTIPLAYER)
		{
			MultiplayerCommon.onDualLevelStart();
		}
		if (!showLevelHelp() && !offerBoost())
		{
			startLevel();
		}
	}

	/// <summary>
	/// The level begins (also when a tutorial or the boost screen closes): taps count and the clock runs.
	/// </summary>
	public void startLevel()
	{
		allowTouch = true;
		// A tutorial may have hidden the bar while it showed.
		progress_bar.gameObject.SetActive(true);
		StartTimer();
		startSpecialBubbles();
	}

	/// <summary>
	/// One life is taken; when the lives were full the refill timer starts.
	/// </summary>
	public void useLife()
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
				setSprite(bubble, kind + "_" + Constants.GamePlay_theme);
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
		if (PopupManager.sInstance.getItemOnStack() == "p_funModeInstruction")
		{
			onFunModeInstructionTap(pos);
			return;
		}
		if (!allowTouch || isHelpRunning || Constants.isGamePaused || !boardOnTop())
		{
			return;
		}
		RaycastHit hit;
		if (Physics.Raycast(PopupManager.sInstance.UICamera.ScreenPointToRay(pos), out hit, 20f, ~(1 << 9)) && hit.transform.parent == Container && hit.transform.name.StartsWith("bubble_"))
		{
			onBubbleClick(hit.transform, 0);
		}
		else if (hit.transform != null && hit.transform.parent == power_container)
		{
			onPowerClick(int.Parse(hit.transform.name.Split('_')[1]));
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
		if (onSpecialBubbleClick(t, type))
		{
			return;
		}
		tk2dSprite sprite = t.GetComponent<tk2dSprite>();
		string kind = sprite.CurrentSprite.name;
		string column = type == 0 ? (onFire ? "onfire" : "default") : "onpower";
		bubbleTapped = true;
		Constants.CLASSIC_BUBBLES++;
		int score = Constants.CLASSIC_CURRENTSCORE;
		// A blast bubble's wave (type 2) counts its goals itself (s_blastBubble).
		if (type != 2)
		{
			countGoal(7);
		}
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
			if (type != 2)
			{
				countGoal(6);
			}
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
		else if (!popSpecialBubble(t, tag, kind, column, type))
		{
			UpdateScore_xml("Normal", column, 1, 0);
		}
		showFloatingText(t, (Constants.CLASSIC_CURRENTSCORE - score) + ";0");
		StartCoroutine(OnDestroyBubblesEnabled(t, type == 0, Levelmanager.LevelList[0].barFillValue));
		afterPop(t, tag, type);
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
		checkInGamePowers(barFillValue);
		if (bar_value >= barFillValue)
		{
			bar_value = 0;
			if (Levelmanager.LevelList[0].refillBubble > 0)
			{
				refillBoard();
			}
			// The full bar sends a wave (s_destroyBubbles) along the row and the column of the bubble that filled it.
			spawnAt("Bar-wave", t, 2f);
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

	#region Powers
	const float ON_FIRE_TIME = 10f;
	const float FREEZE_TIME = 10f;
	// The level from which each power is offered: the level of its tutorial (and of the shop's unlock).
	static readonly int[] POWER_LEVEL = { 6, 15, 20, 24 };

	/// <summary>
	/// A new level: the powers of the last one end, and the buttons of the powers unlocked so far show their counts.
	/// </summary>
	void setPowers()
	{
		CancelInvoke("stopOnFire");
		CancelInvoke("stopFreezeTimer");
		onFire = false;
		timerFrozen = false;
		hammerReady = false;
		inGamePowersGiven.Clear();
		timer_box.Find("timer_bg/freezeTimer").gameObject.SetActive(false);
		for (int id = 1; id <= 4; id++)
		{
			power_container.Find("power_" + id).gameObject.SetActive(Constants.LAST_UNLOCKED_LEVEL >= POWER_LEVEL[id - 1]);
		}
		showPowerCounts();
	}

	/// <summary>
	/// Before a level from the unicorn's level on, with no unicorn left and a video to watch, the boost screen
	/// offers to start the level on fire for a video; the level starts when it closes.
	/// </summary>
	bool offerBoost()
	{
		if (Constants.GAMEMODETYPE != GameMode.CLASSIC || Constants.CURRENT_LEVEL < POWER_LEVEL[0] || XMLParser.sInstance.mlist_PowerDetails[0].count > 0 || !SuperSonicController.Instance.IsVideoAvailable(true))
		{
			return false;
		}
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "BoostScreen"));
		return true;
	}

	void showPowerCounts()
	{
		for (int id = 1; id <= 4; id++)
		{
			power_container.Find("power_" + id + "/txt_count").GetComponent<TextMesh>().text = XMLParser.sInstance.mlist_PowerDetails[id - 1].count.ToString();
		}
	}

	void setPowerCount(int id, int count)
	{
		XMLParser.sInstance.mlist_PowerDetails[id - 1].count = count;
		GameDataManager.sInstance.setStatus_Gamedata("powerCount", "count", id, count);
		showPowerCounts();
	}

	/// <summary>
	/// A power button (power_1..4): one of the power is used and the power starts; with none left the shop opens.
	/// A power that is still running is not used again.
	/// </summary>
	public void onPowerClick(int id)
	{
		int count = XMLParser.sInstance.mlist_PowerDetails[id - 1].count;
		if (count <= 0)
		{
			GameObject shop = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_shopscreen");
			shop.GetComponent<s_shopscreen>().Location = "GamePlay_Power_Purchase";
			// It opened on its first tab (OnEnable): it turns to the powers.
			shop.GetComponent<s_shopscreen>().tab_display = 2;
			shop.SendMessage("DisplayTab", 2);
			PopupManager.sInstance.pushScreen(shop);
			// The buttons show the powers bought there once it is closed.
			StartCoroutine(afterClosed(shop, showPowerCounts));
			return;
		}
		if ((id == 1 && onFire) || (id == 2 && timerFrozen) || (id == 3 && hammerReady))
		{
			return;
		}
		setPowerCount(id, count - 1);
		if (id == 1)
		{
			StartOnFire();
		}
		else if (id == 2)
		{
			startFreezeTimerPowerCall();
		}
		else if (id == 3)
		{
			StartHammer();
		}
		else
		{
			startHintPower();
		}
	}

	/// <summary>
	/// Power 1, the unicorn: the board is on fire for a while and every tap scores its onfire points.
	/// </summary>
	public void StartOnFire()
	{
		onFire = true;
		CancelInvoke("stopOnFire");
		Invoke("stopOnFire", ON_FIRE_TIME);
	}

	void stopOnFire()
	{
		onFire = false;
	}

	/// <summary>
	/// Power 2: the clock stops for a while (StartTimer waits for it too), with the frozen timer's sound.
	/// </summary>
	public void startFreezeTimerPowerCall()
	{
		timerFrozen = true;
		stopTimerCall();
		timer_box.Find("timer_bg/freezeTimer").gameObject.SetActive(true);
		CancelInvoke("stopFreezeTimer");
		Invoke("stopFreezeTimer", FREEZE_TIME);
	}

	void stopFreezeTimer()
	{
		timerFrozen = false;
		timer_box.Find("timer_bg/freezeTimer").gameObject.SetActive(false);
		if (allowTouch)
		{
			StartTimer();
		}
	}

	/// <summary>
	/// Power 3, the mace: the next bubble tapped is smashed with the bubbles around it.
	/// </summary>
	public void StartHammer()
	{
		hammerReady = true;
	}

	/// <summary>
	/// The mace comes down on t: its hitter (s_hammer) pops what it touches, breaks freeze bubbles and cures infection.
	/// </summary>
	void swingHammer(Transform t)
	{
		hammerReady = false;
		Transform hammer = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "Hammer-hitter").transform;
		hammer.parent = Container;
		hammer.position = t.position;
		hammer.Find("hitter").gameObject.SetActive(true);
		callParticle("hammer power", t, 0f, -0.2f);
		Destroy(hammer.gameObject, 1f);
	}

	/// <summary>
	/// Power 4, the key locator: s_hintPower, put on a hidden key (also one under an infected or a frozen
	/// bubble), marks the bubbles around one bubble next to it.
	/// </summary>
	public void startHintPower()
	{
		List<bubbleDetails> covered = new List<bubbleDetails>(mlist_ChocolateBubbles);
		covered.AddRange(mlist_FreezeAdjecentBubbles);
		List<Transform> keys = new List<Transform>();
		foreach (Transform bubble in Container)
		{
			if (bubble.tag == "Keybubble" || (bubble.name.StartsWith("bubble_") && covered.Exists(b => b.bubbleTag == "Keybubble" && b.bubbleNumber == bubbleNumber(bubble))))
			{
				keys.Add(bubble);
			}
		}
		if (keys.Count == 0)
		{
			return;
		}
		Transform locator = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "Key-locator").transform;
		locator.parent = Container;
		locator.position = keys[Random.Range(0, keys.Count)].position;
		Destroy(locator.gameObject, 1f);
	}

	/// <summary>
	/// A popped bubble loses its key locator mark; a found key takes all the marks it made.
	/// </summary>
	void removeHints(Transform t, string tag)
	{
		int number = bubbleNumber(t);
		for (int i = mlist_keyAdjecentBubble.Count - 1; i >= 0; i--)
		{
			bubbleDetails marked = mlist_keyAdjecentBubble[i];
			if (marked.bubbleNumber == number || (tag.Contains("Keybubble") && marked.ownerBubbleNumber == number))
			{
				Transform hint = Container.Find("hint_bubble_" + marked.bubbleNumber);
				if (hint != null)
				{
					Destroy(hint.gameObject);
				}
				mlist_keyAdjecentBubble.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// The in-level powers of Level.xml: each is given once the bar reaches its progress (a percentage).
	/// </summary>
	void checkInGamePowers(int barFillValue)
	{
		if (Levelmanager.inGamePowerList == null)
		{
			return;
		}
		foreach (GamePowers power in Levelmanager.inGamePowerList)
		{
			if (!inGamePowersGiven.Contains(power) && bar_value * 100 >= power.progress * barFillValue)
			{
				inGamePowersGiven.Add(power);
				setPowerCount(power.id, XMLParser.sInstance.mlist_PowerDetails[power.id - 1].count + 1);
				GameObject reward = PopupManager.sInstance.SpawnObjectFromResource("UIPrefabs", "Power_reward");
				reward.transform.localPosition = new Vector3(0f, -2f, -8.1f);
			}
		}
	}
	#endregion

	#region Special bubbles
	static int bubbleNumber(Transform bubble)
	{
		return int.Parse(bubble.name.Split('_')[1]);
	}

	/// <summary>
	/// What a special bubble or an armed power does instead of a plain pop; true when the pop is not to go on.
	/// </summary>
	bool onSpecialBubbleClick(Transform t, int type)
	{
		if (type == 0 && hammerReady)
		{
			swingHammer(t);
			return true;
		}
		if (t.tag.Contains("skull"))
		{
			if (type == 0)
			{
				onSkullClick(t);
			}
			return true;
		}
		// An infected bubble is cured, not popped, and a frozen one waits for a pop next to it.
		return t.tag.Contains("chocolate") || t.tag.Contains("freeze-active");
	}

	/// <summary>
	/// The points and the part of a special bubble that is popped; false for a plain one.
	/// </summary>
	bool popSpecialBubble(Transform t, string tag, string kind, string column, int type)
	{
		if (tag.Contains("blast-bubble"))
		{
			UpdateScore_xml("Blast", column, 1, 0);
			StartCoroutine(onBlastClick(t));
		}
		else if (tag.Contains("freeze-bubble"))
		{
			// Broken by the mace (type 10) it freezes nothing.
			UpdateScore_xml("Freeze", column, 1, 0);
			if (type != 10)
			{
				spawnAt("Freeze-detector", t, 0.3f).GetComponent<s_detectInfection>().freezeBubbleNumber = bubbleNumber(t);
			}
		}
		else if (tag.Contains("clown"))
		{
			// A tap scores by the mood the clown shows (help.xml, level 14): happy its full points, calm a plain
			// bubble's, sad costs its points and is a bad bubble. A power or a blast pops it for its points.
			int mood = type == 0 ? clownMood(kind) : 1;
			UpdateScore_xml(mood == 2 ? "Normal" : "Clown", column, 1, mood == 3 ? 1 : 0);
			if (mood == 3)
			{
				Constants.CLASSIC_BADBUBBLES++;
			}
			Destroy(t.GetComponent<tk2dSpriteAnimator>());
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// After a pop: its key locator marks go, the frozen bubbles around it thaw, and a tap next to infected
	/// bubbles cures them (s_detectInfection).
	/// </summary>
	void afterPop(Transform t, string tag, int type)
	{
		removeHints(t, tag);
		foreach (Transform bubble in around(t, true))
		{
			if (bubble.tag == "freeze-active")
			{
				thaw(bubble);
			}
		}
		if (type == 0 && mlist_ChocolateBubbles.Count > 0)
		{
			spawnAt("Infection-cure", t, 0.3f);
		}
	}

	/// <summary>
	/// A helper prefab with a trigger (its script does the rest) put on the board at bubble t for a while.
	/// </summary>
	Transform spawnAt(string prefab, Transform t, float lifetime)
	{
		Transform helper = PopupManager.sInstance.SpawnObjectFromResource("prefabs", prefab).transform;
		helper.parent = Container;
		helper.position = t.position;
		Destroy(helper.gameObject, lifetime);
		return helper;
	}

	/// <summary>
	/// The bubbles next to one: the four beside it, and with diagonals the eight around it.
	/// </summary>
	List<Transform> around(Transform bubble, bool diagonals)
	{
		List<Transform> found = new List<Transform>();
		int number = bubbleNumber(bubble) - 1;
		int row = number / COLUMNS, column = number % COLUMNS;
		for (int dr = -1; dr <= 1; dr++)
		{
			for (int dc = -1; dc <= 1; dc++)
			{
				if ((dr == 0 && dc == 0) || (!diagonals && dr != 0 && dc != 0) || column + dc < 0 || column + dc >= COLUMNS || row + dr < 0)
				{
					continue;
				}
				Transform next = Container.Find("bubble_" + ((row + dr) * COLUMNS + column + dc + 1));
				if (next != null)
				{
					found.Add(next);
				}
			}
		}
		return found;
	}

	void setSprite(Transform bubble, string name)
	{
		tk2dSprite sprite = bubble.GetComponent<tk2dSprite>();
		sprite.spriteId = sprite.GetSpriteIdByName(name);
	}

	/// <summary>
	/// A sprite animation (a blank placeholder here) playing on a bubble: the clowns' and the frozen bubbles'.
	/// </summary>
	void setAnimation(Transform bubble, string library)
	{
		tk2dSpriteAnimator animator = bubble.gameObject.AddComponent<tk2dSpriteAnimator>();
		animator.playAutomatically = true;
		animator.Library = Resources.Load(library, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		animator.DefaultClipId = animator.GetClipIdByName(animator.Library.clips[0].name);
	}

	/// <summary>
	/// Level.xml's special bubbles take the places of plain bubbles: skulls, dynamite (blast), freeze, clown
	/// and infected bubbles.
	/// </summary>
	void setSpecialBubbles(level_init_details level)
	{
		mlist_ChocolateBubbles.Clear();
		mlist_ChocolateAdjecentBubbles.Clear();
		mlist_FreezeAdjecentBubbles.Clear();
		mlist_keyAdjecentBubble.Clear();
		specialSeconds = 0;
		List<Transform> plain = new List<Transform>();
		foreach (Transform bubble in Container)
		{
			if (bubble.tag == "normal-active" && bubble.GetComponent<tk2dSprite>().CurrentSprite.name.StartsWith("active_"))
			{
				plain.Add(bubble);
			}
		}
		hideUnder(plain, level.skull, "skull", "skull");
		hideUnder(plain, level.blastBubble, "blast-bubble", "blast");
		hideUnder(plain, level.freezeBubble, "freeze-bubble", "freeze");
		// A clown shows its first face (below).
		hideUnder(plain, level.clownBubble, "clown", null);
		for (int i = 0; i < level.infectionBubble && plain.Count > 0; i++)
		{
			int index = Random.Range(0, plain.Count);
			infect(plain[index], bubbleNumber(plain[index]));
			plain.RemoveAt(index);
		}
		foreach (Transform bubble in Container)
		{
			if (bubble.tag == "clown")
			{
				setSprite(bubble, "bubbleClown-3");
				setAnimation(bubble, "Animations/clown_animation");
			}
		}
		chooseSkullSteps();
	}

	int specialSeconds;

	void startSpecialBubbles()
	{
		CancelInvoke("onSpecialSecond");
		InvokeRepeating("onSpecialSecond", 1f, 1f);
		CancelInvoke("stepClowns");
		InvokeRepeating("stepClowns", 0.8f, 0.8f);
	}

	/// <summary>
	/// Every 0.8 s a clown whose animation plays shows its next mood, as the level-14 help's clown does:
	/// bubbleClown-3, -2, -1, then -3 again.
	/// </summary>
	void stepClowns()
	{
		foreach (Transform bubble in Container)
		{
			tk2dSpriteAnimator animator = bubble.GetComponent<tk2dSpriteAnimator>();
			if (bubble.tag == "clown" && animator != null && animator.IsPlaying)
			{
				int mood = clownMood(bubble.GetComponent<tk2dSprite>().CurrentSprite.name) - 1;
				setSprite(bubble, "bubbleClown-" + (mood > 0 ? mood : 3));
			}
		}
	}

	/// <summary>
	/// The mood a clown's sprite shows, numbered as the help's texts: 1 happy, 2 calm, 3 sad.
	/// </summary>
	static int clownMood(string sprite)
	{
		return int.Parse(sprite.Split('-')[1]);
	}

	/// <summary>
	/// While the level runs, the skulls move every skullMove seconds and the infection spreads every infectionTime.
	/// </summary>
	void onSpecialSecond()
	{
		if (!allowTouch || rescueOnScreen || isHelpRunning || Constants.isGamePaused)
		{
			return;
		}
		specialSeconds++;
		level_init_details level = Levelmanager.LevelList[0];
		if (level.skullMove > 0 && specialSeconds % level.skullMove == 0)
		{
			moveSkulls();
		}
		if (level.infectionTime > 0 && specialSeconds % level.infectionTime == 0 && mlist_ChocolateBubbles.Count > 0)
		{
			StartCoroutine(spreadInfection());
		}
	}

	/// <summary>
	/// Each skull steps onto a bubble of mlist_SkullGeneration next to it (one still plain: the freeze and the key
	/// locator take their bubbles out of the list); the bubble it leaves takes the one it stepped on. Then the next
	/// steps are chosen.
	/// </summary>
	void moveSkulls()
	{
		List<Transform> moved = new List<Transform>();
		foreach (int number in mlist_SkullGeneration)
		{
			Transform target = Container.Find("bubble_" + number);
			if (target.tag != "normal-active")
			{
				continue;
			}
			Transform skull = around(target, false).Find(b => b.tag == "skull" && !moved.Contains(b));
			if (skull == null)
			{
				continue;
			}
			skull.GetComponent<tk2dSprite>().spriteId = target.GetComponent<tk2dSprite>().spriteId;
			skull.tag = "normal-active";
			target.tag = "skull";
			setSprite(target, "skull_" + Constants.GamePlay_theme);
			moved.Add(target);
		}
		chooseSkullSteps();
	}

	void chooseSkullSteps()
	{
		mlist_SkullGeneration.Clear();
		foreach (Transform skull in Container)
		{
			if (skull.tag != "skull")
			{
				continue;
			}
			List<Transform> free = around(skull, false).FindAll(b => b.tag == "normal-active" && !mlist_SkullGeneration.Contains(bubbleNumber(b)));
			if (free.Count > 0)
			{
				mlist_SkullGeneration.Add(bubbleNumber(free[Random.Range(0, free.Count)]));
			}
		}
	}

	/// <summary>
	/// A tapped skull bites: its points are taken away and the tap counts as a bad bubble.
	/// </summary>
	void onSkullClick(Transform t)
	{
		Constants.CLASSIC_BADBUBBLES++;
		UpdateScore_xml("Skull", "default", 1, 1);
		showFloatingText(t, "-" + XMLParser.sInstance.mlist_mode1_score.Find(s => s.object_type == "Skull").default_score + ";0");
	}

	/// <summary>
	/// A skull caught in a blast is blown off the board (Skull_Blast) and leaves a popped bubble; with
	/// scored set it wins its points.
	/// </summary>
	public void destroySkullOnBlast(Transform t, bool scored)
	{
		Transform blast = PopupManager.sInstance.SpawnObjectFromResource("Particles", "Skull_Blast").transform;
		blast.position = new Vector3(t.position.x, t.position.y, t.position.z - 1f);
		if (Constants.SOUND_STATUS == 1)
		{
			blast.GetComponent<AudioSource>().Play();
		}
		Destroy(blast.gameObject, 3.5f);
		t.tag = "normal-disable";
		setSprite(t, "disable_1_" + Constants.GamePlay_theme);
		if (scored)
		{
			UpdateScore_xml("Skull", "onpower", 1, 0);
		}
	}

	/// <summary>
	/// A dynamite bubble goes off: set off by another blast it pops first (and goes off from there); popped,
	/// its blast (s_blastBubble) pops the bubbles around it, blows up skulls, cures infection and sets off
	/// other dynamite.
	/// </summary>
	public IEnumerator onBlastClick(Transform t)
	{
		if (t.tag.Contains("blast-bubble"))
		{
			onBubbleClick(t, 2);
			yield break;
		}
		yield return new WaitForSeconds(0.1f);
		spawnAt("Dynamite-blast", t, 1f);
	}

	/// <summary>
	/// A bubble catches the infection: it keeps what it was (to be cured back to it) and shows chocolate.
	/// </summary>
	void infect(Transform bubble, int from)
	{
		tk2dSprite sprite = bubble.GetComponent<tk2dSprite>();
		mlist_ChocolateBubbles.Add(new bubbleDetails(from, bubble.tag, bubbleNumber(bubble), sprite.spriteId));
		Destroy(bubble.GetComponent<tk2dSpriteAnimator>());
		bubble.tag = "chocolate";
		sprite.spriteId = sprite.GetSpriteIdByName("bubble-chocolate");
	}

	/// <summary>
	/// One infected bubble passes the infection to a bubble beside it, found by s_chocolate's trigger.
	/// </summary>
	IEnumerator spreadInfection()
	{
		bubbleDetails source = mlist_ChocolateBubbles[Random.Range(0, mlist_ChocolateBubbles.Count)];
		Transform from = Container.Find("bubble_" + source.bubbleNumber);
		mlist_ChocolateAdjecentBubbles.Clear();
		spawnAt("Infection-spread", from, 0.25f).GetComponent<s_chocolate>().chocolate_bubble = from;
		yield return new WaitForSeconds(0.3f);
		List<int> free = mlist_ChocolateAdjecentBubbles.FindAll(n => !Container.Find("bubble_" + n).tag.Contains("skull") && !Container.Find("bubble_" + n).tag.Contains("freeze"));
		if (free.Count == 0 || from.tag != "chocolate" || !allowTouch)
		{
			yield break;
		}
		Transform next = Container.Find("bubble_" + free[Random.Range(0, free.Count)]);
		infect(next, source.bubbleNumber);
		callParticle("infected generate", next, 0f, -0.2f);
	}

	/// <summary>
	/// A frozen bubble thaws back to what it was, with the sound of breaking glass.
	/// </summary>
	void thaw(Transform bubble)
	{
		int index = mlist_FreezeAdjecentBubbles.FindIndex(frozen => frozen.bubbleNumber == bubbleNumber(bubble));
		bubbleDetails was = mlist_FreezeAdjecentBubbles[index];
		mlist_FreezeAdjecentBubbles.RemoveAt(index);
		Destroy(bubble.GetComponent<tk2dSpriteAnimator>());
		bubble.GetComponent<tk2dSprite>().spriteId = was.bubbleSprite;
		bubble.tag = was.bubbleTag;
		if (was.bubbleTag.Contains("clown"))
		{
			setAnimation(bubble, "Animations/clown_animation");
		}
		callParticle("glass break", bubble, 0f, -0.2f);
	}
	#endregion

	#region Help
	/// <summary>
	/// A classic level that help.xml names (XMLParser.getLevelNode keeps its entry in currentHelpNode)
	/// opens its tutorial over the board; the tutorial sets isHelpRunning and its close starts the level.
	/// Level 12 plays the bar tutorial on the "11-1" settings while bar_help is 0: the board takes taps
	/// between its steps and the clock stays stopped until it restarts the level. On level 1 the level
	/// starts and the first-move hint holds it (Time.timeScale 0) over the bubble to tap. Returns false
	/// when the level has no help.
	/// </summary>
	bool showLevelHelp()
	{
		string help = null;
		if (Constants.GAMEMODETYPE == GameMode.CLASSIC && XMLParser.sInstance.getLevelNode(Constants.CURRENT_LEVEL) == 1)
		{
			help = helpScreen(Constants.CURRENT_LEVEL);
		}
		if (help == null)
		{
			return false;
		}
		if (help == "p_inGameHelp")
		{
			startLevel();
		}
		else if (help == "p_BarHelp")
		{
			allowTouch = true;
		}
		GameObject screen = PopupManager.sInstance.SpawnObjectFromResource("prefabs/Help", help);
		PopupManager.sInstance.pushScreen(screen);
		if (help == "p_inGameHelp")
		{
			screen.SendMessage("setValue", firstMoveBubble());
		}
		return true;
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
		case 6:
		case 15:
		case 20:
		case 24:
			return "p_powerHelp";
		case 8:
			return "p_skullDynamiteHelp";
		case 10:
			return "p_infectionHelp";
		case 12:
			return PlayerPrefs.GetInt("bar_help", 0) == 0 ? "p_BarHelp" : null;
		case 14:
			return "p_behaviourHelp";
		case 18:
			return "p_freezeHelp";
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

	#region Fun mode
	/// <summary>
	/// A fun level begins behind its instruction, which starts it once closed (s_funModeInstruction).
	/// </summary>
	void showFunModeInstruction()
	{
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_funModeInstruction"));
	}

	void onFunModeInstructionTap(Vector2 pos)
	{
		RaycastHit hit;
		if (Physics.Raycast(PopupManager.sInstance.UICamera.ScreenPointToRay(pos), out hit, 20f, ~(1 << 9)) && hit.transform.name == "txt_continue")
		{
			PopupManager.sInstance.onCloseButtonPressed();
		}
	}

	public void startFunMode()
	{
		startLevel();
	}

	/// <summary>
	/// A fun level has no keys: it ends when its time is up and no rescue is taken, with the score on the fun level-complete screen.
	/// </summary>
	void showFunModeComplete()
	{
		stopTimerCall();
		allowTouch = false;
		GameObject levelComplete = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_levelComplete_funMode");
		PopupManager.sInstance.pushScreen(levelComplete);
		levelComplete.GetComponent<s_levelcomplete>().set_funModeData(Constants.CLASSIC_CURRENTSCORE, coins_earned);
	}
	#endregion

	#region Timer
	public void StartTimer()
	{
		CancelInvoke("onSecond");
		if (timerFrozen)
		{
			return;
		}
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
		GameObject banner = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_timeOut");
		PopupManager.sInstance.pushScreen(banner);
		StartCoroutine(afterClosed(banner, () => PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_rescuescreen"))));
	}

	/// <summary>
	/// Waits until the screen is gone, then does what comes next.
	/// </summary>
	IEnumerator afterClosed(GameObject screen, System.Action next)
	{
		while (screen != null)
		{
			yield return null;
		}
		next();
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
		if (Constants.GAMEMODETYPE == GameMode.FUN)
		{
			showFunModeComplete();
			return;
		}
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
