using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Screen flow of the game: the stack of open screens and popups, the device back key, the message
/// popup, the tap blocker, the loading indicator, the coin total save and the analytics log.
/// </summary>
public class PopupManager : MonoBehaviour
{
	public static PopupManager sInstance = null;
	public static Stack<GameObject> sScreenFlowStack = new Stack<GameObject>();
	public static bool isTouchAvailable = true;
	public static bool isbackButtonAvailable = true;
	public static event Action OnCurrencyUpdated;

	public Camera UICamera;
	public GameObject SoundObj;
	public AudioClip Main_bg_sound;
	public bool disableBackButton = false;

	// Taps are blocked until this real time; a screen that stops time (the shop) must not keep them blocked.
	float clickEnabledTime;
	GameObject clickBlocker;
	GameObject loadingIndicator;

	void Awake()
	{
		sInstance = this;
		sScreenFlowStack.Clear();
		isTouchAvailable = true;
		isbackButtonAvailable = true;
		Constants.SetMarketPlaceLinks();
	}

	// The background music starts with the game when music is on.
	void Start()
	{
		AudioSource music = SoundObj.GetComponent<AudioSource>();
		music.clip = Main_bg_sound;
		music.loop = true;
		if (Constants.MUSIC_STATUS == 1)
		{
			music.Play();
		}
	}

	void Update()
	{
		if (clickBlocker != null && clickBlocker.activeSelf && Time.realtimeSinceStartup >= clickEnabledTime)
		{
			clickBlocker.SetActive(false);
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameObject top = getTopScreen();
			// In a level the back key pauses it (not during a tutorial) instead of closing it.
			if (top != null && top.name.StartsWith("p_gameplay_"))
			{
				if (isbackButtonAvailable && !disableBackButton && GameObject.Find("p_pauseScreen") == null && s_classic_gameplay.sInstance.allowTouch && !s_classic_gameplay.isHelpRunning)
				{
					pushScreen(SpawnObjectFromResource("prefabs", "p_pauseScreen"));
				}
			}
			else if (top != null && top.name == "p_Alllevelcomplete")
			{
				// Back after the last level leaves as the screen's menu button does: it and the finished level close.
				top.SendMessage("OnYesClick");
			}
			// The bar tutorial takes the back key itself (s_barHelp.Update), also after a pause over it turned back on;
			// the level's result is left only through its buttons.
			else if (top == null || top.name != "p_BarHelp" && !top.name.StartsWith("p_levelComplete"))
			{
				onBackButtonPressed();
			}
		}
	}

	#region Screen stack
	public void pushScreen(GameObject go)
	{
		if (go != null)
		{
			sScreenFlowStack.Push(go);
		}
	}

	/// <summary>
	/// Takes the top screen off the stack and returns it; the caller destroys it.
	/// </summary>
	public GameObject popScreen()
	{
		GameObject top = getTopScreen();
		if (top != null)
		{
			sScreenFlowStack.Pop();
		}
		return top;
	}

	public string getItemOnStack()
	{
		GameObject top = getTopScreen();
		return top != null ? top.name : string.Empty;
	}

	/// <summary>
	/// The top screen, or null; screens destroyed without a pop (self-destroying popups) are dropped from the top first.
	/// </summary>
	public GameObject getTopScreen()
	{
		while (sScreenFlowStack.Count > 0 && sScreenFlowStack.Peek() == null)
		{
			sScreenFlowStack.Pop();
		}
		return sScreenFlowStack.Count > 0 ? sScreenFlowStack.Peek() : null;
	}

	/// <summary>
	/// Closes the top screen while back is allowed. On the main menu it asks whether to quit instead.
	/// </summary>
	public void onBackButtonPressed()
	{
		if (!isbackButtonAvailable || disableBackButton)
		{
			return;
		}
		if (getItemOnStack() == "p_mainscreen")
		{
			if (GameObject.Find("p_QuitGame") == null)
			{
				SpawnObjectFromResource("prefabs", "p_QuitGame");
			}
			return;
		}
		if (getItemOnStack() == "p_rescuescreen")
		{
			// Back on the rescue gives the level up, as its back button does.
			Time.timeScale = 1;
			getTopScreen().SendMessage("OnGameoverButton");
			return;
		}
		if (getItemOnStack() == "p_gameover")
		{
			// Leaving a lost level closes it with its game over, as the pause screen's quit does.
			Destroy(popScreen());
			Destroy(popScreen());
			Constants.isGamePlayMode = false;
			pushScreen(SpawnObjectFromResource("prefabs", Constants.GAMEMODETYPE == GameMode.CLASSIC ? "p_levelScreen" : "p_mainscreen"));
			return;
		}
		onCloseButtonPressed();
	}

	/// <summary>
	/// Closes the top screen; when none is left the main menu comes back.
	/// </summary>
	public void onCloseButtonPressed()
	{
		GameObject top = popScreen();
		if (top == null)
		{
			return;
		}
		Destroy(top);
		if (getTopScreen() == null)
		{
			pushScreen(SpawnObjectFromResource("prefabs", "p_mainscreen"));
		}
	}

	public GameObject SpawnObjectFromResource(string folder, string name)
	{
		UnityEngine.Object prefab = Resources.Load(folder + "/" + name);
		if (prefab == null)
		{
			Debug.LogError("No prefab " + folder + "/" + name);
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		go.name = name;
		return go;
	}

	public void callpopuponDelay(string name)
	{
		StartCoroutine(spawnAfter(name, 0.5f));
	}

	IEnumerator spawnAfter(string name, float delay)
	{
		float end = Time.realtimeSinceStartup + delay;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
		pushScreen(SpawnObjectFromResource("prefabs", name));
	}

	public void Call_freeLifePopup()
	{
		pushScreen(SpawnObjectFromResource("prefabs", "p_freeEnergyReload"));
	}
	#endregion

	#region Messages
	/// <summary>
	/// Shows the message popup. msg is a text id of the locale files or, when it is none, the text itself;
	/// title heads it and extra is a second line under it.
	/// </summary>
	public void ShowMessage(string msg, string title = "", string extra = "", int type = (int)MESSAGETYPE.Ok)
	{
		string text = getMessageText(msg);
		if (!string.IsNullOrEmpty(extra))
		{
			text += "\n" + extra;
		}
		pushScreen(showCommonPopUp(text, title, 0f));
	}

	/// <summary>
	/// A short notice in the message popup that closes by itself after four seconds.
	/// </summary>
	public void Show_tiny_Message(string msgId)
	{
		showCommonPopUp(getMessageText(msgId), string.Empty, 4f);
	}

	GameObject showCommonPopUp(string text, string title, float closeAfter)
	{
		GameObject popup = SpawnObjectFromResource("prefabs", "p_commonPopUp");
		popup.GetComponent<s_commonPopUp>().Show(text, title, closeAfter);
		return popup;
	}

	// GetLocaleString gives an unknown id back as itself, so plain text passes through.
	string getMessageText(string msg)
	{
		return LocaleManager.instance != null ? LocaleManager.instance.GetLocaleString(msg) : msg;
	}
	#endregion

	#region Taps
	public void AddButtonTapEffect(GameObject go, float delay)
	{
		if (go != null)
		{
			iTween.PunchScale(go, iTween.Hash("x", 0.2f, "y", 0.2f, "time", delay > 0 ? delay : 0.5f, "ignoretimescale", true));
		}
		if (Constants.SOUND_STATUS == 1 && Camera.main != null && Camera.main.GetComponent<AudioSource>() != null)
		{
			Camera.main.GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Blocks every tap for delay seconds: a screen-wide collider in front of the UI camera catches them.
	/// Every screen that listens to the tap being handled still gets it: blocking starts with the next tap.
	/// </summary>
	public void disableClick(float delay = 1f)
	{
		clickEnabledTime = Mathf.Max(clickEnabledTime, Time.realtimeSinceStartup + delay);
		StartCoroutine(blockClicks());
	}

	IEnumerator blockClicks()
	{
		yield return new WaitForEndOfFrame();
		if (clickBlocker == null)
		{
			clickBlocker = new GameObject("ClickBlocker");
			clickBlocker.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0.1f);
			clickBlocker.transform.parent = UICamera.transform;
			clickBlocker.transform.localPosition = new Vector3(0f, 0f, 1f);
		}
		clickBlocker.SetActive(true);
	}

	public void disableClick_Coins(float delay)
	{
		disableClick(delay);
	}

	public void disableTouchAvailable()
	{
		isTouchAvailable = false;
	}
	#endregion

	public bool isInternetAvailable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// Saves Constants.COINS as the coin total and tells the screens that show it.
	/// </summary>
	public void UpdateGameCurrencyFromConstans()
	{
		GameDataManager.sInstance.setStatus_Gamedata("coins", "value", 1, Constants.COINS);
		if (OnCurrencyUpdated != null)
		{
			OnCurrencyUpdated();
		}
	}

	public void startLoadingIndicator()
	{
		if (loadingIndicator == null)
		{
			// Named "Loading(Clone)", as s_megaBonusManager looks for it.
			loadingIndicator = (GameObject)Instantiate(Resources.Load("prefabs/Loading"));
		}
	}

	public void stopLoadingIndicator()
	{
		if (loadingIndicator != null)
		{
			Destroy(loadingIndicator);
			loadingIndicator = null;
		}
	}

	/// <summary>
	/// Analytics event; there is no analytics service, so it is only logged.
	/// </summary>
	public static void logFlurryEvent(string eventName, string key, string value)
	{
		Debug.Log("Analytics: " + eventName + " [" + key + " = " + value + "]");
	}
}
