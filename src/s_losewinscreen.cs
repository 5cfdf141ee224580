/*
 * Shows the multiplayer result screen and the leaderboard beside it. set_Data fills names,
 * avatars, header, reward and sound for one finished match, and updates energy, coins and saved
 * win counters. Taps come in through the Gesture short-tap event, which is subscribed in OnEnable
 * and removed in OnDisable, and a UI-camera raycast routes them by object name to the rematch,
 * quit, share, close/automatch or tab handlers. A rematch request messages the other players and
 * runs a countdown (startTimer with waiting or waiting2), which ends either in a gameplay reset,
 * when both sides asked, or back in the idle state. ShowleaderBoardData fills three tabs from
 * fetched rows and reschedules itself until every tab has data, while allow_touch gates input
 * across all these flows.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;

public class s_losewinscreen : MonoBehaviour
{

	/// <summary>
	/// Found in OnEnable. The winner panel also hosts txt_message and the reward text, and the
	/// local player's name goes into either panel depending on the result.
	/// </summary>
	Transform Player_Loser;
	Transform Player_Winner;
	TextMesh txt_loser_name;
	TextMesh txt_winner_name;
	TextMesh txt_message;
	/// <summary>
	/// Spinner spawned during a share or login; the post handlers or the login callback destroy it
	/// and null the field.
	/// </summary>
	GameObject FBLoadingbar;

	/// <summary>
	/// Reused by shortTapEvent for every tap raycast.
	/// </summary>
	Ray ray;
	RaycastHit hit;

	/// <summary>
	/// Gate for all tap handling. onButtonClick and Change_tab clear it, and Enable_Click restores
	/// it after an Invoke delay.
	/// </summary>
	bool allow_touch;
	/// <summary>
	/// Set once a rematch request is pending from either side. A second request arriving while it
	/// is set resets the game instead of waiting.
	/// </summary>
	bool isRematch;
	bool isWaiting;
	/// <summary>
	/// Button lock time in seconds. delay / 2 is integer division, so with delay at 1 those Invoke
	/// calls get a zero wait.
	/// </summary>
	int delay = 1;
	/// <summary>
	/// Set to 0 by rematch and share taps and read only in OnDisable.
	/// </summary>
	int willGoToMap = 1;


	public AudioClip lose1;
	public AudioClip lose2;
	public AudioClip win1;
	public AudioClip win2;
	public AudioClip win3;
	public AudioClip win4;
	public AudioClip win5;
	/// <summary>
	/// Counts this player's own rematch requests, incremented in setMultiplayerMessage. When it
	/// reaches 3, the waiting timeout hides the rematch button.
	/// </summary>
	int myrematch_counter;

	/// <summary>
	/// Runs after OnEnable, so Loading_Screen is already cached when the leaderboard coroutine
	/// starts. Without Facebook, share is hidden and rematch is centred at x 0.
	/// </summary>
	void Start()
	{
		allow_touch = true;
		if (!Constants.EnableFacebook)
		{
			transform.Find("btn_share").gameObject.SetActive(false);
			transform.Find("btn_rematch").localPosition = new Vector3(0, transform.Find("btn_rematch").localPosition.y, transform.Find("btn_rematch").localPosition.z);
		}
		// Started by name so callDataFetch can stop and restart it through the string overloads.
		StartCoroutine("ShowleaderBoardData", 0f);

	}

	#region Audio
	/// <summary>
	/// Integer Random.Range excludes its upper bound, so (1, 6) picks one of five win clips and (1,
	/// 3) one of two lose clips. The loss branch also hides share and centres rematch, but because
	/// it sits inside the sound check it does so only when sound status is 1.
	/// </summary>
	void playMyAudio(bool isWin)
	{
		if (Constants.SOUND_STATUS == 1)
		{
			if (isWin)
			{
				switch (UnityEngine.Random.Range(1, 6))
				{
					case 1:
						transform.GetComponent<AudioSource>().clip = win1;
						break;
					case 2:
						transform.GetComponent<AudioSource>().clip = win2;
						break;
					case 3:
						transform.GetComponent<AudioSource>().clip = win3;
						break;
					case 4:
						transform.GetComponent<AudioSource>().clip = win4;
						break;
					case 5:
						transform.GetComponent<AudioSource>().clip = win5;
						break;
				}
				transform.GetComponent<AudioSource>().Play();
			}
			else
			{

				transform.Find("btn_share").gameObject.SetActive(false);
				Transform rematchButton = transform.Find("btn_rematch");
				rematchButton.localPosition = new Vector3(0, rematchButton.localPosition.y, rematchButton.localPosition.z);
				switch (UnityEngine.Random.Range(1, 3))
				{
					case 1:
						transform.GetComponent<AudioSource>().clip = lose1;
						break;
					case 2:
						transform.GetComponent<AudioSource>().clip = lose2;
						break;
				}
				transform.GetComponent<AudioSource>().Play();
			}
		}
	}
	#endregion

	/// <summary>
	/// Hides rematch and share once the match is no longer in progress; callers clear the flag
	/// before invoking it.
	/// </summary>
	public void setButtons()
	{
		if (!MultiplayerCommon._isGameInProgress)
		{
			transform.Find("btn_rematch").gameObject.SetActive(false);
			transform.Find("btn_share").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// On resume, SetMessage runs after 0.2 s and treats the match as ended.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			this.Invoke("SetMessage", 0.2f);
		}
	}

	void SetMessage()
	{
		// Must precede setMessage, because message 5 makes it call setButtons, which hides the
		// buttons only while this flag is false.
		MultiplayerCommon._isGameInProgress = false;
		setMessage(LocaleManager.instance.GetLocaleString("multiplayer_message_5"));
		this.Invoke("setButtons", 0.5f);
	}

	/// <summary>
	/// Started from set_Data when energy reaches 0. It leaves the room, hides buttons after 0.5 s
	/// and shows the out-of-energy title after 1 s. setMessage and setBtnMsg skip writing while
	/// energy is 0 or below, so this text stays.
	/// </summary>
	IEnumerator SetNoEnergyMessage()
	{
		yield return new WaitForSeconds(0.1f);
		MultiplayerCommon.leaveRoom();
		MultiplayerCommon._isGameInProgress = false;
		this.Invoke("setButtons", 0.5f);
		this.Invoke("setEnergyText", 1f);
	}

	void setEnergyText()
	{
		txt_message.text = string.Empty + LocaleManager.instance.GetLocaleString("out_of_energy_title");
	}

	/// <summary>
	/// Player_1's texture goes to the same panel as the local name in set_Data and Player_2's to
	/// the other. Each is applied only when its availability flag is set; otherwise the prefab
	/// image remains.
	/// </summary>
	void SetWinImages()
	{
		if (s_classic_gameplay.isPlayer_1_Avaiable)
		{
			Player_Winner.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = s_classic_gameplay.Player_1;
		}
		if (s_classic_gameplay.isPlayer_2_Avaiable)
		{
			Player_Loser.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = s_classic_gameplay.Player_2;
		}

	}

	/// <summary>
	/// Mirror of SetWinImages for a loss: Player_2 goes to the winner panel and Player_1 to the
	/// loser panel.
	/// </summary>
	void SetLostImages()
	{
		if (s_classic_gameplay.isPlayer_2_Avaiable)
		{
			Player_Winner.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = s_classic_gameplay.Player_2;
		}
		if (s_classic_gameplay.isPlayer_1_Avaiable)
		{
			Player_Loser.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = s_classic_gameplay.Player_1;
		}
	}

	/// <summary>
	/// Value the rematch countdown shows next; it is reset to 7 wherever the countdown is stopped.
	/// </summary>
	int counter = 7;

	/// <summary>
	/// Caches child references used by set_Data, setMessage and the leaderboard, so it must run
	/// before them. The message pulses with a ping-pong scale tween. The three tab flags are
	/// cleared so the leaderboard is rebuilt on each enable.
	/// </summary>
	void OnEnable()
	{
		Loading_Screen = transform.Find("leaderboard_container/Mask_container").GetComponent<MeshRenderer>();
		// Paired with the removal in OnDisable; each enable adds one handler.
		Gesture.onShortTapE += new Gesture.ShortTapHandler(shortTapEvent);
		Player_Loser = transform.Find("player_loser").transform;
		Player_Winner = transform.Find("player_winner").transform;
		txt_loser_name = Player_Loser.Find("txt_name").GetComponent<TextMesh>();
		txt_winner_name = Player_Winner.Find("txt_name").GetComponent<TextMesh>();
		txt_message = Player_Winner.Find("txt_message").GetComponent<TextMesh>();
		iTween.ScaleTo(txt_message.gameObject, iTween.Hash("x", 1.05f, "y", 1.1, "time", 1f,
										  "easeType", "easeInOutQuad", "loopType", iTween.LoopType.pingPong));
		this.Invoke("setButtons", 1f);

		isTodaydata = false;
		isWeeklydata = false;
		isOverAllData = false;

	}

	public void showingPlusOneButton()
	{
		GameObject obj = GameObject.Find("p_losewinscreen");
		if (obj)
		{
		}

		if ((PlayerPrefs.GetInt("win_for_Gplus", 0) % 3 == 0) && PlayerPrefs.GetInt("win_for_rateus", 0) != 0)
		{
		}

	}

	/// <summary>
	/// Finds the screen by its global object name rather than through this transform.
	/// </summary>
	public void removingPlusOneButton()
	{
		GameObject.Find("p_losewinscreen").transform.Find("ButtonArrow").gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills the screen for one finished match. The opponent name is the first space-separated word
	/// of playerInfoName cut to 8 characters, so "Bartholomew X" shows "Bartholo". The local name
	/// is copied from the dual gameplay's title text. Both playerInfo fields are emptied at the
	/// end.
	/// </summary>
	public void set_Data(bool isWin, int coins, int bubbles, int badBubbles, int accuracy, int level, int remainingTime, int keys)
	{
		GameObject gameplayDual = GameObject.Find("p_gameplay_dual").gameObject;
		string opponentName = MultiplayerCommon.playerInfoName.Split(' ')[0];
		if (opponentName.Length > 8)
		{
			opponentName = opponentName.Substring(0, 8);
		}
		if (!isWin)
		{
			// A loss costs energy only above level 5. The timer starts when energy was at or above
			// full before the decrement: with FULL_ENERGY 5, going from 5 to 4 gives 4 + 1 >= 5
			// and starts it, while going from 4 to 3 does not.
			if (Constants.CURRENT_LEVEL > 5)
			{
				Constants.energy--;
				if (Constants.energy + 1 >= Constants.FULL_ENERGY)
				{
					((Camera.main).GetComponent<s_Energy>()).StartTimer();
				}


				if (Constants.energy <= 0)
				{
					StartCoroutine("SetNoEnergyMessage");
				}
			}
			playMyAudio(false);
			txt_loser_name.text = gameplayDual.transform.Find("key_container/txt_title1").GetComponent<TextMesh>().text;
			txt_winner_name.text = opponentName;

			transform.Find("BG/LOSE_header").gameObject.SetActive(true);
			transform.Find("BG/WIN_header").gameObject.SetActive(false);
			SetLostImages();
			// A loss resets the consecutive-win count that addBtnAuto checks for the review
			// prompt.
			PlayerPrefs.SetInt("win_for_rateus", 0);
		}
		else
		{
			PlayerPrefs.SetInt("win_for_rateus", PlayerPrefs.GetInt("win_for_rateus", 0) + 1);
			PlayerPrefs.SetInt("win_for_Gplus", PlayerPrefs.GetInt("win_for_Gplus", 0) + 1);
			playMyAudio(true);
			txt_loser_name.text = opponentName;
			txt_winner_name.text = gameplayDual.transform.Find("key_container/txt_title1").GetComponent<TextMesh>().text;

			transform.Find("BG/LOSE_header").gameObject.SetActive(false);
			transform.Find("BG/WIN_header").gameObject.SetActive(true);
			// The win reward is twice the match stake, the same figure written to txt_reward_value
			// for either outcome.
			Constants.COINS += Constants.MULTIPLAYER_COINS * 2;
			SetWinImages();
			// The won count is stored locally, mirrored to GameDataManager, and submitted to
			// leaderboard id 103 only for the google and samsung markets.
			int multiplayer_won = PlayerPrefs.GetInt("multiplayer_won");
			multiplayer_won = multiplayer_won + 1;
			PlayerPrefs.SetInt("multiplayer_won", multiplayer_won);
			GameDataManager.sInstance.setStatus_Gamedata("multiplayer_won", "value", 1, multiplayer_won);

			if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
			{
				PlayGameServices.submitScore(XMLParser.sInstance.getLeaderBoardId(103), multiplayer_won);
			}
			else if (Constants.MarketPlace == "amazon")
			{

			}
		}
		Player_Winner.Find("txt_reward_value").GetComponent<EasyFontTextMesh>().Text = string.Empty + (Constants.MULTIPLAYER_COINS * 2);
		MultiplayerCommon.playerInfoUrl = string.Empty;
		MultiplayerCommon.playerInfoName = string.Empty;
	}

	/// <summary>
	/// Spawns the same review popup as addBtnAuto, but without its rate-us checks or the Location
	/// assignment.
	/// </summary>
	void showReviewPopup()
	{
		GameObject p_reviewGame_popup = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_reviewGame");
		p_reviewGame_popup.transform.position = new Vector3(0, 0, -7.5f);
		PopupManager.sInstance.pushScreen(p_reviewGame_popup);
	}

	/// <summary>
	/// Writes only while energy is positive, so the out-of-energy text is not overwritten. Message
	/// 5 is matched by its localized text, so any caller passing that string leaves the room and
	/// updates the buttons.
	/// </summary>
	public void setMessage(string message)
	{
		if (Constants.energy > 0)
		{
			txt_message.text = message;
		}
		if (message == LocaleManager.instance.GetLocaleString("multiplayer_message_5"))
		{
			MultiplayerCommon.leaveRoom();
			setButtons();
		}
	}

	/// <summary>
	/// The active header decides the case: after a win only rematch is hidden and share stays;
	/// after a loss both are hidden.
	/// </summary>
	public void setBtnMsg(string message)
	{
		if (Constants.energy > 0)
		{
			txt_message.text = message;
		}
		if (transform.Find("BG/WIN_header").gameObject.activeSelf)
		{
			transform.Find("btn_rematch").gameObject.SetActive(false);
		}
		else
		{
			transform.Find("btn_share").gameObject.SetActive(false);
			transform.Find("btn_rematch").gameObject.SetActive(false);
		}
	}
	void OnDisable()
	{
		// A new delegate over the same instance method compares equal, so this removes the handler
		// added in OnEnable.
		Gesture.onShortTapE -= new Gesture.ShortTapHandler(shortTapEvent);
		if (willGoToMap == 1)
		{
		}
		removingPlusOneButton();
	}
	/// <summary>
	/// Set when ShowleaderBoardData builds rows for mode ids 103, 104 and 105 respectively;
	/// Change_tab shows the loading bar for a tab whose flag is false.
	/// </summary>
	bool isTodaydata, isWeeklydata, isOverAllData;
	/// <summary>
	/// Raycasts 20 units from the UI camera and dispatches on the hit object's name. Rematch, quit
	/// and share use Contains, so any name containing those words matches. Close and automatch need
	/// exact names, and tabs need "tab_" plus loaded data.
	/// </summary>
	private void shortTapEvent(Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray, out hit, 20f))
		{
			if (hit.transform.name.Contains("btn_rematch") && allow_touch)
			{
				// Rematch needs no loading popup open and coins of at least the stake. If the
				// match has already ended, the buttons are just hidden.
				if (GameObject.Find("Loading1") == null)
				{
					if (Constants.COINS >= Constants.MULTIPLAYER_COINS)
					{
						if (MultiplayerCommon._isGameInProgress)
						{
							onButtonClick(hit.transform.gameObject);
							this.Invoke("buttonRematchClick", delay / 2);
						}
						else
						{
							setButtons();
						}
					}
				}
				willGoToMap = 0;
			}
			if (hit.transform.name.Contains("btn_quit") && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				// The counter's own rematch button is active only after setMultiplayerMessage ran
				// with a non-empty message, meaning the opponent asked. Quitting then goes through
				// isNewQuit; otherwise this player's own request is cancelled and the rematch
				// collider comes back after 1 s.
				if (transform.Find("counter/btn_rematch").gameObject.activeSelf)
				{
					StopCoroutine("waiting");
					StopCoroutine("waiting2");
					StopCoroutine("startTimer");
					isNewQuit();
					MultiplayerCommon.sendMessageToAll("Quit;");
				}
				else
				{
					isRematch = false;
					StopCoroutine("waiting");
					StopCoroutine("waiting2");
					StopCoroutine("startTimer");
					transform.Find("counter/btn_quit").gameObject.SetActive(true);
					transform.Find("counter").gameObject.SetActive(false);
					counter = 7;
					txt_message.text = string.Empty;
					MultiplayerCommon.sendMessageToAll("Quit;");
					StartCoroutine("enablePlay");
				}
			}
			if (hit.transform.name.Contains("btn_share") && allow_touch)
			{
				if (GameObject.Find("Loading1") == null)
				{
					onButtonClick(hit.transform.gameObject);
					this.Invoke("buttonShareClick", delay / 2);
				}
				willGoToMap = 0;
			}
			else
			{
				if (hit.transform.name == "btn_close_losewin" || hit.transform.name == "btn_automatch")
				{
					if (allow_touch)
					{
						onButtonClick(hit.transform.gameObject);
						this.Invoke("closePopup", delay / 2);
					}
				}
				else
				{
					if (hit.transform.name.Contains("tab_") && allow_touch && isLeaderboardDataLoaded)
					{
						// The index is the text after the first underscore, so "tab_2" gives 2;
						// int.Parse throws FormatException when that text is not a number.
						int tab = int.Parse(hit.transform.name.Split('_')[1]);

						if (tab != current_tab)
						{
							allow_touch = false;
							Change_tab(tab);
						}
					}

				}
			}
		}
	}
	int current_tab;
	/// <summary>
	/// Swaps the old tab's sprite name from "enable" to "disable" and the new one's the other way,
	/// recolouring both labels; tab 0 means none is selected yet. It shows the matching data
	/// container, plus the loading bar if that tab has no rows. Touch returns after 1 s, or 0.5 s
	/// when the tab is unchanged.
	/// </summary>
	void Change_tab(int tab_no)
	{
		if (current_tab != tab_no)
		{
			PopupManager.sInstance.AddButtonTapEffect(null, delay / 2);
			tk2dSprite pre_tap_sprite = null;
			if (current_tab != 0)
			{
				pre_tap_sprite = transform.Find("leaderboard_container/tab_" + current_tab).GetComponent<tk2dSprite>();
				pre_tap_sprite.spriteId = pre_tap_sprite.GetSpriteIdByName(pre_tap_sprite.CurrentSprite.name.Replace("enable", "disable"));
				pre_tap_sprite.transform.GetChild(0).GetComponent<TextMesh>().color = new Color(0.392f, 0.215f, 0.011f);
				pre_tap_sprite = null;
			}

			current_tab = tab_no;

			pre_tap_sprite = transform.Find("leaderboard_container/tab_" + current_tab).GetComponent<tk2dSprite>();
			pre_tap_sprite.spriteId = pre_tap_sprite.GetSpriteIdByName(pre_tap_sprite.CurrentSprite.name.Replace("disable", "enable"));
			pre_tap_sprite.transform.GetChild(0).GetComponent<TextMesh>().color = new Color(0.642f, 0.086f, 0.054f);
			pre_tap_sprite = null;

			if (isLeaderboardDataLoaded)
			{
				loading_bar.gameObject.SetActive(false);
				switch (current_tab)
				{
					case 1:
						if (!isTodaydata)
						{
							loading_bar.gameObject.SetActive(true);
						}
						transform.Find("Data_container_53").gameObject.SetActive(true);
						transform.Find("Data_container_54").gameObject.SetActive(false);
						transform.Find("Data_container_55").gameObject.SetActive(false);
						break;
					case 2:
						if (!isWeeklydata)
						{
							loading_bar.gameObject.SetActive(true);
						}
						transform.Find("Data_container_54").gameObject.SetActive(true);
						transform.Find("Data_container_53").gameObject.SetActive(false);
						transform.Find("Data_container_55").gameObject.SetActive(false);
						break;
					case 3:
						if (!isOverAllData)
						{
							loading_bar.gameObject.SetActive(true);
						}
						transform.Find("Data_container_55").gameObject.SetActive(true);
						transform.Find("Data_container_53").gameObject.SetActive(false);
						transform.Find("Data_container_54").gameObject.SetActive(false);
						break;
				}
			}
			Invoke("Enable_Click", 1f);

		}
		else
		{
			Invoke("Enable_Click", 0.5f);
		}
	}

	/// <summary>
	/// Resets the dual gameplay and pops this screen without sending any message or checking
	/// rematch state.
	/// </summary>
	void buttonRematchClick1()
	{
		if (GameObject.Find("p_gameplay_dual") != null)
		{
			if (GameObject.Find("Loading1") != null)
			{
				Destroy(PopupManager.sInstance.popScreen());
			}
			GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>().callReset();
			Destroy(PopupManager.sInstance.popScreen());
		}
	}

	/// <summary>
	/// Always notifies the others first. If an opponent request already set isRematch in mode type
	/// 2 while the match is live, the game resets now. Otherwise this player becomes the requester,
	/// the countdown starts with an empty message, and waiting times it out.
	/// </summary>
	void buttonRematchClick()
	{
		MultiplayerCommon.sendMessageToAll("rematch;");
		if (Constants.GAMEMODETYPE == 2 && isRematch && MultiplayerCommon._isGameInProgress)
		{
			doNothingAfterPlay = true;
			if (GameObject.Find("p_gameplay_dual") != null)
			{
				if (GameObject.Find("Loading1") != null)
				{
					Destroy(PopupManager.sInstance.popScreen());
				}
				PopupManager.logFlurryEvent("Multiplayer", "2_Multiplayer_Rematch", "Count");
				GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>().callReset();
				Destroy(PopupManager.sInstance.popScreen());
			}
		}
		else
		{
			setMultiplayerMessage(string.Empty);
			isRematch = true;
			StartCoroutine("waiting");
			MultiplayerCommon.sendMessageToAll("message1; ");
		}
	}

	/// <summary>
	/// Timeout for this player's own request, matching a countdown that starts at 7. It clears
	/// rematch state, drops any loading popup, hides the counter and re-enables the rematch
	/// collider 1 s later. On the third own request it hides rematch and shows message 10.
	/// </summary>
	IEnumerator waiting()
	{
		yield return new WaitForSeconds(7f);

		isRematch = false;
		if (GameObject.Find("Loading1") != null)
		{
			Destroy(PopupManager.sInstance.popScreen());
		}
		StopCoroutine("startTimer");
		transform.Find("counter/btn_rematch").gameObject.SetActive(false);
		transform.Find("counter/btn_quit").gameObject.SetActive(true);
		transform.Find("counter").gameObject.SetActive(false);
		StartCoroutine("enablePlay");
		counter = 7;
		txt_message.text = string.Empty;
		if (myrematch_counter == 3)
		{
			transform.Find("btn_rematch").gameObject.SetActive(false);
			LocaleManager.instance.SetLocaleTextID(txt_message.gameObject, "multiplayer_message_10");
		}
	}

	/// <summary>
	/// Same timeout for a request received from the opponent, 6.5 s long and without the
	/// three-request limit.
	/// </summary>
	IEnumerator waiting2()
	{
		yield return new WaitForSeconds(6.5f);
		isRematch = false;
		if (GameObject.Find("Loading1") != null)
		{
			Destroy(PopupManager.sInstance.popScreen());
		}
		StopCoroutine("startTimer");
		transform.Find("counter/btn_rematch").gameObject.SetActive(false);
		transform.Find("counter/btn_quit").gameObject.SetActive(true);
		transform.Find("counter").gameObject.SetActive(false);
		StartCoroutine("enablePlay");
		counter = 7;
		txt_message.text = string.Empty;
	}

	/// <summary>
	/// Reached from startTimer. activeSelf ignores the parent just hidden, so this branch runs when
	/// the counter's rematch button was off, that is, for this player's own request: message 8 is
	/// shown and automatch is offered.
	/// </summary>
	void isQuit()
	{
		isRematch = false;
		StopCoroutine("startTimer");
		StopCoroutine("waiting");
		StopCoroutine("waiting2");
		transform.Find("counter/btn_quit").gameObject.SetActive(true);
		transform.Find("counter").gameObject.SetActive(false);
		counter = 7;
		if (!transform.Find("counter/btn_rematch").gameObject.activeSelf)
		{
			LocaleManager.instance.SetLocaleTextID(txt_message.gameObject, "multiplayer_message_8");
			Invoke("addBtnAuto", (delay / 2));
		}

	}

	/// <summary>
	/// Like isQuit, but it clears the message and always moves to automatch; it is used when this
	/// player quits while the opponent's request is shown.
	/// </summary>
	void isNewQuit()
	{
		isRematch = false;
		StopCoroutine("startTimer");
		StopCoroutine("waiting");
		StopCoroutine("waiting2");
		transform.Find("counter/btn_quit").gameObject.SetActive(true);
		transform.Find("counter").gameObject.SetActive(false);
		counter = 7;
		txt_message.text = string.Empty;
		Invoke("addBtnAuto", (delay / 2));
	}

	/// <summary>
	/// If this player had already asked, in mode type 2, both sides agree and the dual gameplay
	/// resets. Otherwise the incoming request is recorded and waiting2 starts the timeout.
	/// </summary>
	void callOnReceiveMatch()
	{
		if (Constants.GAMEMODETYPE == 2 && isRematch)
		{
			if (GameObject.Find("p_gameplay_dual") != null)
			{
				if (GameObject.Find("Loading1") != null)
				{
					Destroy(PopupManager.sInstance.popScreen());
				}
				PopupManager.logFlurryEvent("Multiplayer", "2_Multiplayer_Rematch", "Count");
				GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>().callReset();
				Destroy(PopupManager.sInstance.popScreen());
			}
		}
		else
		{
			isRematch = true;
			StartCoroutine("waiting2");
		}
	}

	/// <summary>
	/// Needs internet. A logged-out user goes through OnFBLogin, which calls back here after a
	/// successful login. The spinner is parented under this screen and removed by PostHandler1.
	/// </summary>
	void buttonShareClick()
	{
		if (PopupManager.sInstance.isInternetAvailable())
		{
			if (FacebookHelper.facebookInstance.IsUserLogedIn())
			{
				FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
				FBLoadingbar.transform.parent = transform;
				FBLoadingbar.transform.localPosition = new Vector3(0, 0, -1);
				string facebookPostMessage = "I've just defeated an opponent in Multiplayer Mode of Bubble Crusher 2 by finding all keys first.";

				string facebookPostTitle = "Bubble Crusher 2";
				FacebookHelper.facebookInstance.PostDialog(facebookPostMessage, Constants.FB_StoreLink, "Bubble Crusher 2", "http://www.game-studio.example/images/finger-slayer-iphone.jpg", facebookPostTitle, PostHandler1);
			}
			else
			{
				OnFBLogin();
			}
		}
		else
		{
			PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
		}
	}

	void PostHandler(string PostId)
	{
		if (FBLoadingbar != null)
		{
			Destroy(FBLoadingbar);
			FBLoadingbar = null;
		}
		if (PostId.Trim().Length > 0)
		{
		}
	}

	void PostHandler1(bool isresult)
	{
		if (FBLoadingbar != null)
		{
			Destroy(FBLoadingbar);
			FBLoadingbar = null;
		}
		if (isresult)
		{
		}
	}

	/// <summary>
	/// Shows a spinner during login. The callback looks it up again by the child name "Loading"
	/// rather than through the field, then removes it.
	/// </summary>
	void OnFBLogin()
	{
		if (PopupManager.sInstance.isInternetAvailable())
		{
			FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
			FBLoadingbar.transform.parent = transform;
			FBLoadingbar.transform.localPosition = new Vector3(0, 0, -1);

			PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().Login(delegate (bool IsUserLogedIn)
			{
				FBLoadingbar = transform.Find("Loading").gameObject;
				if (FBLoadingbar != null)
				{
					Destroy(FBLoadingbar);
					FBLoadingbar = null;
				}
				if (IsUserLogedIn)
				{
					buttonShareClick();
				}
			});
		}
		else
		{
			PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
		}
	}

	/// <summary>
	/// Destroys the top two screens on the popup stack, pushes a fresh main screen and asks it to
	/// run OnXDualClick.
	/// </summary>
	void closePopup()
	{
		Destroy(PopupManager.sInstance.popScreen());
		Destroy(PopupManager.sInstance.popScreen());

		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_mainscreen"));
		GameObject.Find("p_mainscreen").SendMessage("OnXDualClick");
	}

	/// <summary>
	/// Replaces rematch with automatch, and shows automatch only for the English locale. The review
	/// popup appears when the game is not yet rated, there are at least 2 consecutive wins and the
	/// frequency manager allows it this session; the session is then marked.
	/// </summary>
	void addBtnAuto()
	{
		transform.Find("btn_rematch").gameObject.SetActive(false);
		if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
		{
			transform.Find("btn_automatch").gameObject.SetActive(true);
		}

		if (
			PlayerPrefs.GetInt("rateusDone", 0) == 0 &&
			PlayerPrefs.GetInt("win_for_rateus", 0) >= 2 &&
			FrequencyManager_BC2.instance.IsRateUsInSession())
		{
			FrequencyManager_BC2.instance.RateUsInSession = 1;
			GameObject p_reviewGame_popup = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_reviewGame");
			p_reviewGame_popup.transform.position = new Vector3(0, 0, -7.5f);
			PopupManager.sInstance.pushScreen(p_reviewGame_popup);
			p_reviewGame_popup.GetComponent<s_reviewGame>().Location = "Popup";
		}
	}

	/// <summary>
	/// Locks input for delay seconds both here and in PopupManager; Enable_Click restores
	/// allow_touch.
	/// </summary>
	void onButtonClick(GameObject Go)
	{
		allow_touch = false;
		PopupManager.sInstance.AddButtonTapEffect(Go, delay / 2);
		PopupManager.sInstance.disableClick(delay);
		this.Invoke("Enable_Click", delay);
	}

	void Enable_Click()
	{
		allow_touch = true;
	}

	/// <summary>
	/// An empty message means this player's request: waiting text, no counter buttons, centred icon
	/// and a higher request count. A non-empty one shows the opponent's request with an accept
	/// button and the icon shifted left by 1.
	/// </summary>
	void setMultiplayerMessage(string message)
	{
		if (message == string.Empty)
		{
			LocaleManager.instance.SetLocaleTextID(transform.Find("counter/bg/txt_desc").gameObject, "multiplayer_message_1");
			transform.Find("counter/btn_rematch").gameObject.SetActive(false);
			transform.Find("counter/btn_quit").gameObject.SetActive(false);
			Transform icon = transform.Find("counter/bg/icon").transform;
			icon.localPosition = new Vector3(0, icon.localPosition.y, icon.localPosition.z);
			myrematch_counter++;
		}
		else
		{
			transform.Find("counter/btn_rematch").gameObject.SetActive(true);
			LocaleManager.instance.SetLocaleTextID(transform.Find("counter/bg/txt_desc").gameObject, "multiplayer_message_9");
			Transform icon = transform.Find("counter/bg/icon").transform;
			icon.localPosition = new Vector3(-1, icon.localPosition.y, icon.localPosition.z);
		}

		txt_message.text = message;

		transform.Find("counter").gameObject.SetActive(true);
		StartCoroutine("startTimer", message);
	}

	/// <summary>
	/// Ticks once a second by restarting itself by name, so StopCoroutine("startTimer") ends the
	/// chain. Starting at 7, the count hits 3 about 4 s in and disables the main rematch collider,
	/// and it reaches the quit check at -2 about 9 s in. waiting and waiting2 stop it earlier, at 7
	/// s or 6.5 s, while they run.
	/// </summary>
	IEnumerator startTimer(string message)
	{
		txt_message.text = message + string.Empty;
		transform.Find("counter/bg/icon/txt_count").GetComponent<TextMesh>().text = counter.ToString();
		if (counter == 3)
		{
			transform.Find("btn_rematch").GetComponent<BoxCollider>().enabled = false;
		}
		if (counter < (-1))
		{
			isQuit();
		}
		counter--;
		yield return new WaitForSeconds(1f);
		StartCoroutine("startTimer", message);
	}

	/// <summary>
	/// Restores the rematch collider that startTimer disabled at count 3.
	/// </summary>
	IEnumerator enablePlay()
	{
		yield return new WaitForSeconds(1f);
		transform.Find("btn_rematch").GetComponent<BoxCollider>().enabled = true;
	}



	bool isLeaderboardDataLoaded;

	int data_Refetch_count;

	/// <summary>
	/// Only the first pass shows the spinner. An empty fetch is retried up to 4 times, 3 s apart.
	/// Rows are split by ModeId 103 to 105 into three containers; a tab whose flag is already set
	/// is skipped, so later passes fill only the missing tabs.
	/// </summary>
	public IEnumerator ShowleaderBoardData(float delay = 0)
	{
		yield return new WaitForSeconds(delay);

		if (data_Refetch_count == 0)
		{
			transform.Find("Dafault_container").gameObject.SetActive(false);
			loading_bar.gameObject.SetActive(true);
			Loading_Screen.enabled = true;
		}

		if (GooglePlayGameServices.isAllDataLoaded)
		{
			// When a single fetch is flagged, the board for mode 103 is requested and given 1 s
			// before reading.
			if (GooglePlayGameServices.isSingleDataFetch)
			{
				GooglePlayGameServices.sinstance.GetGoogleLeaderboard(103, true);
				yield return new WaitForSeconds(1f);
			}
		}

		yield return new WaitForSeconds(0.5f);
		List<GoogleFriendsData> google_Data = PopupManager.sInstance.UICamera.GetComponent<GooglePlayGameServices>().GoogleLeaderBoard_Fetchdate(0);
		for (int j = 0; j < 4; j++)
		{
			if (google_Data.Count < 1)
			{
				yield return new WaitForSeconds(3f);
				google_Data.Clear();
				google_Data = PopupManager.sInstance.UICamera.GetComponent<GooglePlayGameServices>().GoogleLeaderBoard_Fetchdate(0);
			}
			else
			{
				break;
			}
		}


		if (google_Data.Count > 0)
		{
			List<GoogleFriendsData> modeData = new List<GoogleFriendsData>();
			for (int i = 0; i < 3; i++)
			{
				Transform scrollcontainer = null;
				modeData.Clear();
				int mode_id = 103 + i;
				modeData = google_Data.FindAll(f => f.ModeId == mode_id);
				if (i == 0 && !isTodaydata)
				{

					if (modeData.Count > 0)
					{
						isTodaydata = true;
						scrollcontainer = transform.Find("Data_container_53/scroll_container").transform;
						scrollcontainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = 0f;
					}
				}
				else if (i == 1 && !isWeeklydata)
				{
					if (modeData.Count > 0)
					{
						isWeeklydata = true;
						scrollcontainer = transform.Find("Data_container_54/scroll_container").transform;
						scrollcontainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = 0f;
					}

				}
				else if (i == 2 && !isOverAllData)
				{
					if (modeData.Count > 0)
					{
						isOverAllData = true;
						scrollcontainer = transform.Find("Data_container_55/scroll_container").transform;
						scrollcontainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = 0f;
					}

				}
				else
				{
					modeData.Clear();
				}
				if (modeData.Count > 0)
				{
					// Rows are sorted by level, highest first, capped at 25, and placed 1 unit
					// apart downward from y 1.6; ContentLength equals the row count.
					modeData = modeData.OrderByDescending(data => data.level).ToList();
					float x_pos = 0, y_pos = y_pos_init;
					GameObject GoogleContainer;
					int j = 0, count = modeData.Count;
					if (count > 25)
						count = 25;
					scrollcontainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = count * 1;

					// Dense ranking: the rank rises only when the level changes, so levels 900,
					// 900, 750 get ranks 1, 1, 2. Ranks 1 to 3 get the trofi_ sprites, and a
					// leading level of 0 keeps rank 0 with the default trophy.
					int pre_level = 0, rank = 0;
					foreach (GoogleFriendsData item in modeData)
					{
						if (j >= 25)
							break;

						GoogleContainer = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "MainScreen_GoogleContainer");
						GoogleContainer.name = "GoogleContainer_" + j;
						GoogleContainer.transform.parent = scrollcontainer;
						GoogleContainer.transform.localPosition = new Vector3(x_pos, y_pos, -0.37f);

						// Uses the first word; one longer than 8 characters keeps 9 and gains
						// "..", so "Maximilian" becomes "Maximilia..".
						string friendName = item.name.Split(' ')[0];
						if (friendName.Length > 8)
						{
							friendName = friendName.Substring(0, 9) + "..";
						}
						GoogleContainer.transform.Find("name_txt").GetComponent<TextMesh>().text = friendName;

						GoogleContainer.transform.Find("troffy").gameObject.SetActive(false);
						string targetScore = string.Empty;
						if (pre_level != item.level)
						{
							rank++;
							pre_level = (int)item.level;
						}

						if (rank == 0)
						{
							GoogleContainer.transform.Find("troffy").gameObject.SetActive(true);
						}
						else if (rank < 4)
						{
							GoogleContainer.transform.Find("troffy").gameObject.SetActive(true);
							GoogleContainer.transform.Find("troffy").GetComponent<tk2dSprite>().spriteId = GoogleContainer.transform.Find("troffy").GetComponent<tk2dSprite>().GetSpriteIdByName("trofi_" + rank);
						}

						// "##,#" groups thousands with invariant commas, so 12345 gives "12,345";
						// that pattern turns 0 into an empty string, hence the plain ToString
						// branch.
						if (item.level != 0)
						{
							targetScore = item.level.ToString("##,#", CultureInfo.InvariantCulture);
						}
						else
						{
							targetScore = item.level.ToString();
						}

						GoogleContainer.transform.Find("score").GetComponent<EasyFontTextMesh>().Text = targetScore;

						if (item.isImageLoaded)
							GoogleContainer.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = item.photoTexture;
						j++;
						y_pos -= increment;
					}

					GoogleContainer = null;
				}
			}
			modeData = null;
		}
		isLeaderboardDataLoaded = true;
		google_Data = null;
		yield return new WaitForSeconds(0.2f);
		// Only the first pass selects the saved tab (default 1), so retries keep the user's
		// current choice.
		if (data_Refetch_count <= 0)
			Change_tab(PlayerPrefs.GetInt("Display_Leaderboard_Type", 1));
		loading_bar.gameObject.SetActive(false);
		Loading_Screen.enabled = false;



		// Any tab still empty schedules another pass 3 s later through callDataFetch.
		if ((!isTodaydata || !isWeeklydata || !isOverAllData))
		{
			callDataFetch();
		}
	}

	/// <summary>
	/// Stops any running pass by name before restarting; the raised refetch count keeps the spinner
	/// and tab reset from repeating.
	/// </summary>
	void callDataFetch()
	{
		data_Refetch_count++;
		StopCoroutine("ShowleaderBoardData");
		isLeaderboardDataCalled = true;
		StartCoroutine("ShowleaderBoardData", 3f);
	}

	const float y_pos_init = 1.6f, increment = 1f;
	bool doNothingAfterPlay;
	bool isLeaderboardDataCalled = true;

	public Transform loading_bar;
	MeshRenderer Loading_Screen;
}
