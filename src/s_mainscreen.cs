/*
 * Drives the game's main menu: it keeps a single live instance, lays out its buttons for the
 * current marketplace, sign-in state and unlocked modes, and turns taps into menu actions. Start
 * animates the logo and mode buttons, registers the menu on PopupManager's screen stack and clears
 * the loading screen. Once the privacy policy is accepted, it runs CallPopups to show at most one
 * of the rate-us and bonus popups, plus the language and sign-in prompts. Taps arrive through
 * Gesture.onShortTapE, are raycast against the UI camera and matched by object name; each match
 * locks input for delay seconds and invokes its handler half-way through. Handlers push popups,
 * open URLs, request game-service sign-in or start a level, while login responses, ad-video
 * completions and locale changes feed back into the layout, the coin balance and the English-only
 * banner.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class s_mainscreen : MonoBehaviour
{

	/// <summary>
	/// Set by the first menu to wake; any later copy finds it already set and destroys itself.
	/// </summary>
	public static s_mainscreen instance = null;
	public Transform Buttons;
	/// <summary>
	/// SpotAdsImgs picks from this with a random index from 0 to 3, so all four slots need a
	/// sprite.
	/// </summary>
	public Sprite[] SpotAdsSprite = new Sprite[4];
	/// <summary>
	/// Reused by every tap's raycast in shortTapEvent.
	/// </summary>
	Ray ray;
	RaycastHit hit;
	/// <summary>
	/// Gate checked by every tap branch: false until Enable_Click runs 0.5 s after Start, and
	/// cleared again by onButtonClick for delay seconds after each accepted tap.
	/// </summary>
	bool allow_touch = false;
	/// <summary>
	/// Added to the Facebook button's x position to leave room for the bonus button; it becomes 0
	/// once the mega bonus passes day 28 and that button is hidden. For example, the signed-in
	/// Google layout puts Facebook at -2.8 + 0.7 = -2.1.
	/// </summary>
	float bonus_offset = 0.7f;
	/// <summary>
	/// Seconds of input lock after a tap; handlers run after half of it (0.5 s), and the tap effect
	/// plays for the same half.
	/// </summary>
	float delay = 1.0f;
	public string ModeName = string.Empty;
	/// <summary>
	/// Coins added by RewardGiven for each completed rewarded video.
	/// </summary>
	int rewardValue = 35;
    TextMesh txtTimer;
    GameObject bannerObject;
    /// <summary>
    /// isVideoClicked marks a reward video started from this menu; isVideoEndCalled blocks a second
    /// completion event from paying again until RewardGiven resets it.
    /// </summary>
    bool isVideoClicked;
    bool isVideoEndCalled;
    List<string> friendId;

    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // A menu spawned again (back from the map) hands its energy button to s_Energy, which shows the lives on it.
            s_Energy energy = Camera.main.GetComponent<s_Energy>();
            energy.txtEnergyButton = transform.Find("buttons/upper_panel/btn_energy/txt_energy").GetComponent<TextMesh>();
            // Fills the label with the current energy count straight away.
            energy.txtEnergyButton.text = Constants.energy.ToString();
        }
        else
        {
            // A second copy is destroyed, leaving the existing instance in charge.
            Destroy(gameObject);
            return;
        }
    }

    /// <summary>
    /// Runs on every enable: resets the rematch counter, adjusts the layout for Amazon and
    /// single-language copies, and subscribes the handlers that OnDisable removes, so the two lists
    /// must stay paired.
    /// </summary>
    void OnEnable()
	{
		// Past day 28 the bonus button is gone, so the Facebook button drops the 0.7 shift; this
		// must happen before that position is set below.
		if (s_megaBonusManager.currentDay > 28) {
			bonus_offset = 0f;
		}
		PlayerPrefs.SetInt ("rematchCount", 0);
		// Amazon and single-language copies hide Google sign-in and the dual-mode button and move
		// Facebook to -2.7 + bonus_offset. Amazon keeps the game-service icon but swaps its
		// sprite, while a single-language copy hides it.
		if (Constants.MarketPlace == "amazon" || LocaleManager.isSingleLanguageCopy) {
			Buttons.Find ("bottom_panel/btn_login").gameObject.SetActive (false);
			transform.Find ("buttons/bottom_panel/btn_login").gameObject.SetActive (false);
			transform.Find ("buttons/bottom_panel/btn_fb").transform.localPosition = new Vector3 (-2.7f + bonus_offset, 0, -0.15f);
			transform.Find ("buttons/middle_plane/btn_dual").gameObject.SetActive (false);
			if (!LocaleManager.isSingleLanguageCopy)
				transform.Find ("buttons/bottom_panel/icon_g+").GetComponent<tk2dSprite> ().spriteId = transform.Find ("buttons/bottom_panel/icon_g+").GetComponent<tk2dSprite> ().GetSpriteIdByName ("game-circle-icon-amazon");
			else
				transform.Find ("buttons/bottom_panel/icon_g+").gameObject.SetActive (false);

		}
		// OnDisable unsubscribes with a new delegate for the same method; C# delegate equality
		// compares target and method, so that removal matches this subscription.
		GooglePlayGameServices.OnLoginResponse += new Action<bool,string> (onLoginResposeEvent);
		// The free-coins button hides once MoreCoinsCount reaches 3 or more.
		if(PlayerPrefs.GetInt("MoreCoinsCount",0)>2)
		{
			transform.Find("buttons/upper_panel/btn_freeCoins").gameObject.SetActive(false);
		}
		Debug.Log ("Initialize..");
		// Started by name, so a random spot-ad image is chosen on each enable.
		StartCoroutine ("SpotAdsImgs");

		Gesture.onShortTapE += shortTapEvent;
		SuperSonicController.OnAdVideoCompleted += VideoEndEvent;
		LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
		// The text backing on the spot ad shows only for the EN locale; OnLocaleChanged repeats
		// this check when the language changes later.
		if(transform.Find ("SpotAd/btn-SpotAd/img-txtbg")!=null)
		{
			transform.Find ("SpotAd/btn-SpotAd/img-txtbg").gameObject.SetActive(false);
			if(LocaleManager.instance.currentLocale.ToString()=="EN")
			{
				transform.Find ("SpotAd/btn-SpotAd/img-txtbg").gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Uses the locale passed by the event, and does nothing when the spot ad has no text backing.
	/// </summary>
	void OnLocaleChanged(LocaleManager.Locales locale)
	{
		if(transform.Find ("SpotAd/btn-SpotAd/img-txtbg")!=null)
		{
			transform.Find ("SpotAd/btn-SpotAd/img-txtbg").gameObject.SetActive(false);
			if(locale.ToString()=="EN")
			{
				transform.Find ("SpotAd/btn-SpotAd/img-txtbg").gameObject.SetActive(true);
			}
		}
	}

	IEnumerator SpotAdsImgs(){
		// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to 3 and
		// matches the four SpotAdsSprite slots.
		int RandomAdImg = UnityEngine.Random.Range (0, 4);
		Transform SpotAd = transform.Find ("SpotAd/btn-SpotAd/img-Main").transform;
		SpotAd.GetComponent<SpriteRenderer> ().sprite = SpotAdsSprite [RandomAdImg];

		yield return new WaitForSeconds(0.1f);
	}

    /// <summary>
    /// Runs 0.5 s after the tap that already set isVideoClicked; when no video is available the
    /// flag is cleared, so a later completion event grants no reward.
    /// </summary>
    void OnWatchVideoBtnClick()
    {
        if (SuperSonicController.Instance.IsVideoAvailable(true))
        {
            SuperSonicController.Instance.ShowVideoAd(0, false, true);
        }
        else
        {
            isVideoClicked = false;
            PopupManager.sInstance.ShowMessage("NoVideo");
        }
    }
    /// <summary>
    /// Receives every completion event from SuperSonicController while the menu is enabled, but
    /// pays only for a video started here when no reward is already in progress.
    /// </summary>
    void VideoEndEvent()
    {
        if (!isVideoEndCalled && isVideoClicked)
        {
            isVideoClicked = false;
            isVideoEndCalled = true;
            RewardGiven();
        }
    }

    /// <summary>
    /// Adds rewardValue (100 coins become 135), refreshes the shown balance, re-arms
    /// isVideoEndCalled for the next video and shows the Coins_reward popup below the centre.
    /// </summary>
    void RewardGiven()
    {
        Constants.COINS += rewardValue;
        PopupManager.sInstance.UpdateGameCurrencyFromConstans();
        isVideoEndCalled = false;
        GameObject rewardPopup = PopupManager.sInstance.SpawnObjectFromResource("UIPrefabs", "Coins_reward");
        rewardPopup.transform.localPosition = new Vector3(0, -2f, -0.2f);
    }

    void OnSpotAdBtnClick()
    {
        GameObject comingSoonPopup = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "TryOtherGamesScreen");
        PopupManager.sInstance.pushScreen(comingSoonPopup);
    }

    /// <summary>
    /// Removes the four subscriptions made in OnEnable, so a disabled menu gets no more taps,
    /// login, video or locale events.
    /// </summary>
    void OnDisable()
	{
		GooglePlayGameServices.OnLoginResponse -= new Action<bool,string> (onLoginResposeEvent);


		Gesture.onShortTapE -= shortTapEvent;
		SuperSonicController.OnAdVideoCompleted -= VideoEndEvent;
		LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
	}

    /// <summary>
    /// Clearing the reference after Destroy makes repeated calls do nothing.
    /// </summary>
    public void Destroy_BannerObject()
    {
        if (bannerObject != null)
        {
            Destroy(bannerObject);
            bannerObject = null;
        }
    }

    /// <summary>
    /// Runs as a coroutine: setup happens at once, then after 0.5 s the loading screen is removed
    /// and the policy check decides whether the start-up popups run.
    /// </summary>
    IEnumerator Start()
    {
        GameObject Loading_Screen;
        GameObject logo = transform.Find("BG/logo").transform.gameObject;
        // The logo swings to 5 degrees on z and back without end; the three mode buttons pulse in
        // scale at slightly different speeds, so they drift out of step.
        iTween.RotateTo(logo, iTween.Hash("z", 5f, "speed", 3, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.easeInOutQuad));
        iTween.ScaleTo(Buttons.Find("middle_plane/btn_classic").transform.gameObject, iTween.Hash("x", 1.02f, "y", 0.99f, "speed", 0.06f, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.linear));
        // Taps stay ignored until this fires, half a second after start.
        Invoke("Enable_Click", 0.5f);

        // The menu pushes itself as the base screen only when the stack is still empty.
        if (PopupManager.sScreenFlowStack.Count == 0)
        {
            PopupManager.sInstance.pushScreen(transform.gameObject);
        }
        iTween.ScaleTo(Buttons.Find("middle_plane/btn_dual").transform.gameObject, iTween.Hash("x", 1.02f, "y", 0.99f, "speed", 0.05f, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.linear));
        iTween.ScaleTo(Buttons.Find("middle_plane/btn_funMode").transform.gameObject, iTween.Hash("x", 1.02f, "y", 0.99f, "speed", 0.07f, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.linear));
        // Sets the lock icons, login and Facebook placement and the energy button for the current
        // state.
        manage_buttons();

        Loading_Screen = GameObject.Find("loadingScreen");

		yield return new WaitForSeconds (0.5f);
		if (Loading_Screen != null) {
			Destroy (Loading_Screen);
		}
        // Without an AgreePolicy key the GDPR popup is pushed. CallPopups runs here only when the
        // stored value is 1, so until the policy is agreed Start shows no start-up popups.
        if (!PlayerPrefs.HasKey("AgreePolicy"))
        {
            GameObject policyPopup = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_GDPRpopup");
            PopupManager.sInstance.pushScreen(policyPopup);
        }
        if (PlayerPrefs.GetInt("AgreePolicy", 0) == 1)
        {
            CallPopups();
        }
    }

    public void CallPopups()
    {
        // Read before ad_showed is set on the next line; swapping the two would stop the sign-in
        // prompt from ever being offered.
        bool offerSignIn = GameDataManager.ad_showed == 0 && PlayerPrefs.GetInt("AppLaunchCount", 0) != 0;
        GameDataManager.ad_showed = 1;
        // On the first launch, Google and Samsung builds that are not single-language copies store
        // AppLaunchCount 1 and request sign-in if the player is signed out and online; other
        // builds leave the count at 0.
        if (PlayerPrefs.GetInt("AppLaunchCount", 0) == 0)
        {
            if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
            {
                if (!LocaleManager.isSingleLanguageCopy)
                {
                    PlayerPrefs.SetInt("AppLaunchCount", 1);
                    if (!PlayGameServices.isSignedIn() && PopupManager.sInstance.isInternetAvailable())
                    {
                        GooglePlayGameServices.sinstance.RequestManager("FirstLaunch");
                    }
                }
            }
        }
        // Rate-us needs a level above 15, a review launch count divisible by 3 (0, 3, 6 and so
        // on), no rating yet and no earlier showing this session. Otherwise the bonus popup
        // appears if a reward is pending and no common popup is open.
        if (Constants.LAST_UNLOCKED_LEVEL > 15 && PlayerPrefs.GetInt("AppLaunchCountForReview", 0) % 3 == 0 && PlayerPrefs.GetInt("rateusDone", 0) == 0 && GameDataManager.rate_us_showed == 0)
        {
            GameDataManager.rate_us_showed = 1;
            GameObject rateus = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_reviewGame");
            PopupManager.sInstance.pushScreen(rateus);//rate us
            rateus.GetComponent<s_reviewGame>().Location = "Popup";
        }
        else if (s_megaBonusManager.sInstance.rewardPopUp != 0 && GameObject.Find("p_commonPopUp") == null)
        {
            GameObject bonusPopup = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_bonusTinyPopup");
            bonusPopup.GetComponent<s_bonusTinypopup>().bonus_idToShow = s_megaBonusManager.sInstance.rewardPopUp;
            PopupManager.sInstance.pushScreen(bonusPopup);
        }
        // Set even when rate-us was not shown, so it is considered only on the first call of a
        // session.
        GameDataManager.rate_us_showed = 1;		
		
		
        // The language popup flag is cleared whether or not the popup was shown, so it fires at
        // most once.
        if (LocaleManager.instance.showLanguagePopup == 1)
        {
            LocaleManager.instance.showLanugage_Popup();
        }
        LocaleManager.instance.showLanguagePopup = 0;
        // Later launches offer the sign-in prompt (google_signIn) once a session while signed out and no
        // other popup came; its sign-in is logged as coming from the app launch.
        if (offerSignIn && PopupManager.sInstance.getItemOnStack() == "p_mainscreen" && (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") && !PlayGameServices.isSignedIn() && PopupManager.sInstance.isInternetAvailable())
        {
            PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "google_signIn"));
        }
        // The Facebook button hides when Facebook is disabled or the user is already logged in;
        // otherwise it keeps its current state.
        if (Constants.EnableFacebook)
        {
            if (FacebookHelper.facebookInstance.IsUserLogedIn())
            {
                transform.Find("buttons/bottom_panel/btn_fb").gameObject.SetActive(false);
            }
        }
        else
        {
            transform.Find("buttons/bottom_panel/btn_fb").gameObject.SetActive(false);
        }
    }
	/// <summary>
	/// isUnlockAnimation chooses which mode gets the unlock effect: 0 for none, 1 for dual mode, 2
	/// for fun mode. Start and every login response call this to refresh the layout.
	/// </summary>
	public void manage_buttons(int isUnlockAnimation=0)
	{
		// Same day-28 rule as OnEnable; this path also hides the bonus button.
		if(s_megaBonusManager.currentDay > 28)
		{
			bonus_offset = 0f;
			Buttons.Find("bottom_panel/btn_bonus").gameObject.SetActive(false);
		}
		if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") {
			if (!LocaleManager.isSingleLanguageCopy) {
				// Falls back to the child named buttons when the field is unset.
				if (Buttons == null) {
					Buttons = transform.Find ("buttons");
				}

				tk2dSprite dualMode_sprite = Buttons.Find ("middle_plane").Find ("btn_dual").Find ("icon").GetComponent<tk2dSprite> ();
				// Each mode shows the lock icon until its unlocked pref is non-zero. OnDualClick
				// and OnFunModeClick later compare this icon with lock to decide whether the mode
				// is locked.
				dualMode_sprite.spriteId = dualMode_sprite.GetSpriteIdByName (PlayerPrefs.GetInt ("multiplayerUnlocked") != 0 ? "multiplayer" : "lock");

				tk2dSprite funMode_sprite = Buttons.Find ("middle_plane").Find ("btn_funMode").Find ("icon").GetComponent<tk2dSprite> ();
				funMode_sprite.spriteId = funMode_sprite.GetSpriteIdByName (PlayerPrefs.GetInt ("funModeUnlocked") != 0 ? "fun-mode" : "lock");

				// Switching unlock_mode off and then on moves it onto the newly unlocked icon and
				// re-activates it, even if it was already active.
				if (isUnlockAnimation == 1) {
					Transform unlock_mode = Buttons.Find ("middle_plane/unlock_mode").transform;
					unlock_mode.position = dualMode_sprite.transform.position;
					unlock_mode.gameObject.SetActive (false);
					unlock_mode.gameObject.SetActive (true);
				} else if (isUnlockAnimation == 2) {
					Transform unlock_mode = Buttons.Find ("middle_plane/unlock_mode").transform;
					unlock_mode.position = funMode_sprite.transform.position;
					unlock_mode.gameObject.SetActive (false);
					unlock_mode.gameObject.SetActive (true);
				}

				// The day_unlock_responce prefs unlock an icon whatever the prefs above say: 2 for
				// dual mode, 1 for fun mode.
				if (PlayerPrefs.GetInt ("day_unlock_responce2", 0) == 1)
					dualMode_sprite.spriteId = dualMode_sprite.GetSpriteIdByName ("multiplayer");
				if (PlayerPrefs.GetInt ("day_unlock_responce1", 0) == 1)
					funMode_sprite.spriteId = funMode_sprite.GetSpriteIdByName ("fun-mode");

				// Signed in, the login button hides and Facebook moves to -2.8 + bonus_offset;
				// signed out, login shows and Facebook sits at -2 + bonus_offset, which is -1.3
				// while the bonus button is present.
				if (PlayGameServices.isSignedIn ()) {
					Buttons.Find ("bottom_panel").Find ("btn_fb").localPosition = new Vector3 (-2.8f + bonus_offset, 0.027f, -0.15f);				
					Buttons.Find ("bottom_panel").Find ("btn_login").gameObject.SetActive (false);
				} else {
					Buttons.Find ("bottom_panel").Find ("btn_fb").localPosition = new Vector3 (-2f + bonus_offset, 0.027f, -0.15f);				
					Buttons.Find ("bottom_panel").Find ("btn_login").gameObject.SetActive (true);
				}
			}
		} else if (Constants.MarketPlace == "amazon" || LocaleManager.isSingleLanguageCopy) {

		} else if (Constants.MarketPlace == "ios") {
			if (Buttons == null) {
				Buttons = transform.Find ("buttons");
			}

			tk2dSprite dualMode_sprite = Buttons.Find ("middle_plane").Find ("btn_dual").Find ("icon").GetComponent<tk2dSprite> ();
			dualMode_sprite.spriteId = dualMode_sprite.GetSpriteIdByName (PlayerPrefs.GetInt ("multiplayerUnlocked") != 0 ? "multiplayer" : "lock");

			tk2dSprite funMode_sprite = Buttons.Find ("middle_plane").Find ("btn_funMode").Find ("icon").GetComponent<tk2dSprite> ();
			funMode_sprite.spriteId = funMode_sprite.GetSpriteIdByName (PlayerPrefs.GetInt ("funModeUnlocked") != 0 ? "fun-mode" : "lock");

			if (PlayerPrefs.GetInt ("day_unlock_responce2", 0) == 1)
				dualMode_sprite.spriteId = dualMode_sprite.GetSpriteIdByName ("multiplayer");
			if (PlayerPrefs.GetInt ("day_unlock_responce1", 0) == 1)
				funMode_sprite.spriteId = funMode_sprite.GetSpriteIdByName ("fun-mode");

			// iOS has no login button, so Facebook always takes the signed-in position.
			Buttons.Find ("bottom_panel").Find ("btn_fb").localPosition = new Vector3 (-2.8f + bonus_offset, 0.027f, -0.15f);				
			Buttons.Find ("bottom_panel").Find ("btn_login").gameObject.SetActive (false);
		}

		// The energy button appears only once the last unlocked level is above 5.
		if (Constants.LAST_UNLOCKED_LEVEL <= 5) {
			Buttons.Find ("upper_panel").Find ("btn_energy").gameObject.SetActive (false);
		} else {
			Buttons.Find ("upper_panel").Find ("btn_energy").gameObject.SetActive (true);
		}
	}

	public void google_UpdateDatails ()
	{
	}




	public void Update_Leaderboard_FriendImg ()
	{
	}




	/// <summary>
	/// Raycasts up to 20 units from the UI camera and acts on the first branch whose name test
	/// matches. Most tests use Contains, so branch order matters when one name contains another,
	/// and every branch needs allow_touch.
	/// </summary>
	void shortTapEvent (Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		if (Physics.Raycast (ray, out hit, 20f)) {
			if (hit.transform.name.Contains ("btn_classic") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnClassicClick", delay / 2);
			} else if (hit.transform.name == "btn-SpotAd" && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnSpotAdBtnClick", delay / 2);
			}else if (hit.transform.name == "btn-WatchVideo" && allow_touch == true) {
                onButtonClick(hit.transform.gameObject);
                // Set before the delayed call so VideoEndEvent accepts the coming completion.
                isVideoClicked = true;
                Invoke("OnWatchVideoBtnClick", delay / 2);
            }else if (hit.transform.name.Contains ("btn_achievements") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnAchievementsClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_dual") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				PopupManager.logFlurryEvent ("Multiplayer", "4_Tap_Multiplayer_From", "Main_Menu");
				Invoke ("OnDualClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_funMode") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnFunModeClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_settings") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnSettingsClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_shop") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnShopClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_fb") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnFBClick", delay / 2);
			} else if ((hit.transform.name.Contains ("btn_g+") || hit.transform.name.Contains ("btn_login")) && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnGPlusClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_leaderboard") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnLeaderBoardClick", delay / 2);
			} else if (hit.transform.name.Contains ("rv_logo") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnMoreClick", delay / 2);
			} else if (hit.transform.name.Contains ("CookieBanner") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnBannerClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_rate") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnRateClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_help") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnHelpClick", delay / 2);
			} else if (hit.transform.name.Contains ("rv_logo") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnRvLogoClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_freeCoins") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnFreeCoinsClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_energy") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnEnergyClick", delay / 2);
			} else if (hit.transform.name.Contains ("btn_bonus") && allow_touch == true) {
				onButtonClick (hit.transform.gameObject);
				Invoke ("OnBonusClick", delay / 2);
			}

		}
	}





	void OnBonusClick ()
	{
		
		GameObject bonus_popup = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_bonusPopup");
		PopupManager.sInstance.pushScreen (bonus_popup);
	}

	void OnEnergyClick ()
	{
		PopupManager.sInstance.pushScreen (PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_Want_More_Life"));
	}

	/// <summary>
	/// Requests sign-in, tagged mainScreen, only when online and signed out; a signed-in player
	/// gets no response.
	/// </summary>
	void OnGPlusClick ()
	{
		if (PopupManager.sInstance.isInternetAvailable()) {
			if (!PlayGameServices.isSignedIn ()) {
				GooglePlayGameServices.sinstance.RequestManager ("mainScreen");
				PopupManager.logFlurryEvent ("Social", "2_Connect_G+", "Main_Screen");
			}
		} else {
			PopupManager.sInstance.ShowMessage ("NoInternet");
		}
	}

	void OnHelpClick ()
	{
	}

	void OnRateClick ()
	{
		// Marking rateusDone before opening the store keeps CallPopups from offering the rate-us
		// popup again.
		PlayerPrefs.SetInt ("rateusDone", 1);
		Application.OpenURL (Constants.RATE_US_URL);
	}

	/// <summary>
	/// Chooses a settings variant: language-only for single-language copies or Amazon without
	/// Facebook, the Google variant when Facebook is off, and the full screen otherwise. The first
	/// two are renamed to the resource name of the full variant.
	/// </summary>
	void OnSettingsClick ()
	{
		if ((!Constants.EnableFacebook && Constants.MarketPlace == "amazon") || LocaleManager.isSingleLanguageCopy) {
			GameObject settings_popup = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_settingscreen_language");
			settings_popup.name = "p_settingscreen";
			PopupManager.sInstance.pushScreen (settings_popup);
		} else if (!Constants.EnableFacebook) {
			GameObject settings_popup = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_settingscreen_google");
			settings_popup.name = "p_settingscreen";
			PopupManager.sInstance.pushScreen (settings_popup);
		} else {
			PopupManager.sInstance.pushScreen (PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_settingscreen"));
		}
	}

	void OnShopClick ()
	{
		GameObject shop_popup = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_shopscreen");
		PopupManager.sInstance.pushScreen (shop_popup);
		// Location is set after the push and tells the shop it came from the main menu.
		shop_popup.GetComponent<s_shopscreen> ().Location = "Main_Menu";
	}

	void OnMoreClick ()
	{
		Application.OpenURL (Constants.MORE_APPS_URL);
	}

	void OnBannerClick ()
	{
		Application.OpenURL (Constants.Banner_URL);
	}

	void OnRvLogoClick ()
	{
		Application.OpenURL (Constants.MORE_APPS_URL);
	}

	void OnFreeCoinsClick ()
	{
		GameObject moreCoins_popup = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_morecoinscreen");
		PopupManager.sInstance.pushScreen (moreCoins_popup);
		// Location is set after the push, as for the shop.
		moreCoins_popup.GetComponent<s_freecoinsScreen> ().Location = "mainscreen";
		moreCoins_popup = null;
	}
		
	// called when gplus login response comes to mainscreen
	private void onLoginResposeEvent (bool LoginCompleted, string loginLocation)
	{
		if (LoginCompleted) {
			if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") {
				if (loginLocation != null && loginLocation != string.Empty) {
					if (loginLocation.Contains ("leaderboards")) {
						PlayGameServices.showLeaderboards ();
					} else if (loginLocation.Contains ("achievements")) {
						PlayGameServices.showAchievements ();
					}
				}
			} else if (Constants.MarketPlace == "amazon") {
				
			}
		}
		manage_buttons ();
	}

	/// <summary>
	/// Shows leaderboards directly when signed in; otherwise it requests sign-in tagged
	/// leaderboards so onLoginResposeEvent opens them afterwards. Amazon does nothing, and offline
	/// shows NoInternet.
	/// </summary>
	void OnLeaderBoardClick ()
	{
		if (PopupManager.sInstance.isInternetAvailable()) {
			if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") {
				if (PlayGameServices.isSignedIn ()) {
					PlayGameServices.showLeaderboards ();
				} else {
					GooglePlayGameServices.sinstance.RequestManager ("leaderboards");
				}
			} else if (Constants.MarketPlace == "amazon") {
				
			}
		} else {
			PopupManager.sInstance.ShowMessage ("NoInternet");
		}
	}

	/// <summary>
	/// Same flow as OnLeaderBoardClick, for achievements.
	/// </summary>
	void OnAchievementsClick ()
	{
		if (PopupManager.sInstance.isInternetAvailable()) {
			if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") {
				if (PlayGameServices.isSignedIn ()) {
					PlayGameServices.showAchievements ();
				} else {
					GooglePlayGameServices.sinstance.RequestManager ("achievements");
				}
			} else if (Constants.MarketPlace == "amazon") {
				
			}
		} else {
			PopupManager.sInstance.ShowMessage ("NoInternet");
		}
	}

	/// <summary>
	/// Does nothing if the user is already logged in. Otherwise it puts a spinner under the menu at
	/// z -1, starts the login, then removes the spinner and shows the Facebook button only when
	/// login failed.
	/// </summary>
	void OnFBClick ()
	{
		if (PopupManager.sInstance.isInternetAvailable()) {
			if (FacebookHelper.facebookInstance.IsUserLogedIn ()) {

			} else {
				GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource ("Prefabs", "Loading");
				FBLoadingbar.transform.parent = transform;
				FBLoadingbar.transform.localPosition = new Vector3 (0f, 0f, -1f);
				PopupManager.sInstance.UICamera.GetComponent<FacebookHelper> ().Login (delegate(bool IsUserLogedIn) {

					// The callback looks up the spinner again as a child named Loading instead of
					// using the captured reference.
					FBLoadingbar = transform.Find ("Loading").gameObject;
					if (FBLoadingbar != null) {
						Destroy (FBLoadingbar);
						FBLoadingbar = null;
					}

					if (IsUserLogedIn) {
						transform.Find ("buttons/bottom_panel/btn_fb").gameObject.SetActive (false);
					} else {
						transform.Find ("buttons/bottom_panel/btn_fb").gameObject.SetActive (true);
					}
				});

			}
		} else {
			PopupManager.sInstance.ShowMessage ("NoInternet");
		}
	}


	/// <summary>
	/// A lock icon opens the unlock popup with ModeName FunMode. With no energy the out-of-energy
	/// popup opens; otherwise the top screen is popped and destroyed and a fun-mode level starts.
	/// </summary>
	void OnFunModeClick ()
	{
		tk2dSprite funModeIcon = Buttons.Find ("middle_plane").Find ("btn_funMode").Find ("icon").GetComponent<tk2dSprite> ();
		if (funModeIcon.spriteId == funModeIcon.GetSpriteIdByName ("lock")) {
			ModeName = "FunMode";
			GameObject popmsg = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "ModeUnlockPopUp");
			PopupManager.sInstance.pushScreen (popmsg);
		} else if (Constants.energy <= 0) {
			GameObject no_ener = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_No_Energy_Left");
			PopupManager.sInstance.pushScreen (no_ener);
			no_ener.GetComponent<s_no_energy_left>().Location="Energy_Complete";
		} else {
			PopupManager.logFlurryEvent ("Game Play", "9_Mode", "Fun Mode");
			PopupManager.sInstance.disableClick (delay);
			Destroy (PopupManager.sInstance.popScreen ());
			Constants.GAMEMODETYPE = 3;
			Constants.CURRENT_LEVEL = 601;
			// levelfun holds the next fun level; stored values below 100 are reset to 601.
			if (PlayerPrefs.GetInt ("levelfun", 601) < 100) {
				PlayerPrefs.SetInt ("levelfun", 601);
			}

			Constants.CURRENT_LEVEL = UnityEngine.Random.Range (601, 606);
			Constants.CURRENT_LEVEL = PlayerPrefs.GetInt ("levelfun", 601);

			// Levels cycle from 601 to 605: with levelfun 605, level 605 plays and 606 is stored;
			// next time 606 exceeds 605, so level 601 plays and 602 is stored.
			if (PlayerPrefs.GetInt ("levelfun", 601) > 605) {
				Constants.CURRENT_LEVEL = 601;
				PlayerPrefs.SetInt ("levelfun", (Constants.CURRENT_LEVEL + 1));
			} else {
				PlayerPrefs.SetInt ("levelfun", (Constants.CURRENT_LEVEL + 1));
			}

			Levelmanager.startLevel ();

			PopupManager.logFlurryEvent ("Fun Mode", "1_Fun_Mode_Played", "Count");
		}
	}

	/// <summary>
	/// Pops and destroys the top screen, then pushes the level-select screen; clicks stay disabled
	/// for delay seconds during the swap.
	/// </summary>
	void OnClassicClick ()
	{
		PopupManager.logFlurryEvent ("Game Play", "9_Mode", "Classic");
		PopupManager.logFlurryEvent ("Game Play", "10_Tap_Classic_From", "Main_Menu");
		PopupManager.sInstance.disableClick (delay);
		Destroy (PopupManager.sInstance.popScreen ());
		GameObject palyerLevelScreen = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_levelScreen");
		PopupManager.sInstance.pushScreen (palyerLevelScreen);
	}

	/// <summary>
	/// An open p_Want_More_Life popup is closed first through the back-button path. Online only: a
	/// lock icon opens the unlock popup, no energy opens the out-of-energy popup, too few coins
	/// opens the shop, and a signed-out player goes to OnGPlusClick.
	/// </summary>
	void OnDualClick ()
	{
		if (GameObject.Find ("p_Want_More_Life")) {
			PopupManager.sInstance.onBackButtonPressed ();
		}
		if (PopupManager.sInstance.isInternetAvailable()) {
			tk2dSprite dualModeIcon = Buttons.Find ("middle_plane").Find ("btn_dual").Find ("icon").GetComponent<tk2dSprite> ();
			if (dualModeIcon.spriteId == dualModeIcon.GetSpriteIdByName ("lock")) {
				this.ModeName = "MultiPlayerMode";
				GameObject popmsg = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "ModeUnlockPopUp");
				PopupManager.sInstance.pushScreen (popmsg);
			} else if (Constants.energy <= 0) {
				GameObject no_ener = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_No_Energy_Left");
				PopupManager.sInstance.pushScreen (no_ener);
				no_ener.GetComponent<s_no_energy_left>().Location="Energy_Complete";
			} else {
				if (Constants.COINS >= Constants.MULTIPLAYER_COINS) {
					PopupManager.logFlurryEvent ("Game Play", "9_Mode", "Multiplayer");

					if (PlayGameServices.isSignedIn ()) {
						// Signed in with enough coins: a loading screen with s_DestroyLoading
						// attached is pushed, clicks are blocked for 5 s and automatch starts with
						// arguments 1 and 1.
						GameObject loading = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "Loading1");
						PopupManager.sInstance.pushScreen (loading);
						loading.AddComponent<s_DestroyLoading> ();
						PopupManager.sInstance.disableClick (5f);
						MultiplayerCommon.autoMatch (1, 1);
					} else {
						OnGPlusClick ();
					}
				} else {
					GameObject shop_popup = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_shopscreen");
					PopupManager.sInstance.pushScreen (shop_popup);
					shop_popup.GetComponent<s_shopscreen>().Location = "Main_Menu";
				}
			}
		} else {
			PopupManager.sInstance.ShowMessage ("NoInternet");
		}
	}

	void OnXDualClick ()
	{
		// Runs OnDualClick after 0.2 s.
		Invoke ("OnDualClick", 0.2f);
	}

	#region other event methods
	/// <summary>
	/// Shared by every tap branch: it locks this menu's touches and PopupManager's, plays the tap
	/// effect for half the delay and re-enables allow_touch after the full delay, so at most one
	/// handler fires per second.
	/// </summary>
	void onButtonClick (GameObject Go)
	{
		allow_touch = false;
		PopupManager.sInstance.disableTouchAvailable ();
		PopupManager.sInstance.AddButtonTapEffect (Go, delay / 2);
		PopupManager.sInstance.disableClick (delay);
		Invoke ("Enable_Click", delay);
	}

	void Enable_Click ()
	{
		allow_touch = true;
	}

	/// <summary>
	/// Ticks every 0.5 s and shows s_FreeCashTimer.StartTime as minutes and seconds, so 125 becomes
	/// "02m 05s.". When the time reaches zero or below, it clears the text, calls
	/// FreeCash_RewardCompleted and leaves the loop.
	/// </summary>
	IEnumerator UpdateDailyRewardTimer() {
		for (;;) {
			yield return new WaitForSeconds(0.5f);

			TimeSpan DateDiff = TimeSpan.FromSeconds(s_FreeCashTimer.StartTime);
			string TimeLeft = string.Format("{0:D2}m {1:D2}s", DateDiff.Minutes, DateDiff.Seconds) + ".";

			txtTimer.text = TimeLeft;
			if(s_FreeCashTimer.StartTime <= 0) {
				txtTimer.text = string.Empty;
				FreeCash_RewardCompleted();
				break;
			}
		}
		StopCoroutine("UpdateDailyRewardTimer");
	}

	public void Start_Timer_Reward()
	{

		// Stopping before starting keeps a single timer loop running when this is called again.
		StopCoroutine("UpdateDailyRewardTimer");
		StartCoroutine("UpdateDailyRewardTimer");
	}

	public void StopLoadingBar()
	{
	}
	#endregion
	/// <summary>
	/// Stops the timer loop by name; the loop also calls this itself when time runs out.
	/// </summary>
	public void FreeCash_RewardCompleted()
	{
		StopCoroutine("UpdateDailyRewardTimer");
	}



}
