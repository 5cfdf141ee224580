/*
 * Drives the episode map: on Start it clamps the last unlocked level, lights up unlocked level
 * buttons, their episode boards, connecting lines and earned stars across twelve checkpoints,
 * tweens the map to the checkpoint holding the last unlocked level, and starts the friend-photo
 * and unlock-announcement coroutines. Taps arrive through Gesture events into shortTapEvent, which
 * raycasts from the UI camera and dispatches on the hit object's name to level start, energy,
 * shop, power-help, close and Facebook handlers. Each handled tap first goes through
 * onButtonClick, which clears allow_touch until Enable_Click runs on a timer, so taps in between
 * are ignored. Display_LevelInfo places friend photos on level buttons, and their object names
 * encode data that onFBFriendPhotoClick parses back. Open popups and help overlays are held in
 * smallPopup, go_power and go_energy so later taps can remove them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

public class s_levelscreen : MonoBehaviour
{
    /// <summary>
    /// Base timing value, in seconds, passed to Invoke and to PopupManager's click-disable and
    /// tap-effect calls.
    /// </summary>
    int delay = 1;
    Transform LevelContainer;
    /// <summary>
    /// Reused for each tap's raycast in shortTapEvent; hit holds the last object struck.
    /// </summary>
    Ray ray;
    RaycastHit hit;

    /// <summary>
    /// Id of the friend chosen from a photo popup; it is set to string.Empty when the tapped photo
    /// is the player's own.
    /// </summary>
    string FB_HelpFriendId = string.Empty;
    /// <summary>
    /// Copy of Constants.LAST_UNLOCKED_LEVEL, taken in Start after clamping; levels numbered up to
    /// it are drawn as unlocked.
    /// </summary>
    int last_unlock_level = 50;

    /// <summary>
    /// Tap gate: onButtonClick sets it false and Enable_Click sets it back, and every tap branch in
    /// shortTapEvent requires it to be true.
    /// </summary>
    bool allow_touch;

    /// <summary>
    /// Set by onDragging and cleared at the end of shortTapEvent, so the touch-up that ends a drag
    /// is not handled as a tap.
    /// </summary>
    bool isSwiping = false;

    Transform eye;
    Transform btnEnergy;

    /// <summary>
    /// Raised with true when the map starts up in Start and on the first drag event of each swipe.
    /// </summary>
    public static event Action<bool> OnScrolling;

    void Start()
    {
        // Frees unused assets and runs a forced generation-0 collection as the map loads, before
        // the sprites below are changed.
        Resources.UnloadUnusedAssets();
        System.GC.Collect(0, GCCollectionMode.Forced);

        // Clamps the saved unlock level so it never exceeds the game's last level; everything
        // below reads the clamped value.
        if (Constants.LAST_UNLOCKED_LEVEL > Constants.LAST_LEVEL)
            Constants.LAST_UNLOCKED_LEVEL = Constants.LAST_LEVEL;

        last_unlock_level = Constants.LAST_UNLOCKED_LEVEL;
        Debug.Log("Last Level unlock.." + last_unlock_level);
        // The message badge starts hidden; Display_LevelInfo and Update_Message_Tag show it when
        // there are app requests.
        transform.Find("BG/btn_message/btn_message_tag").gameObject.SetActive(false); // Hide Tag

        btnEnergy = transform.Find("BG/btn_energy");
        // The energy button is shown only once the player has unlocked past level 5.
        if (Constants.LAST_UNLOCKED_LEVEL > 5)
        {
            btnEnergy.gameObject.SetActive(true);
        }

        allow_touch = true;
        LevelContainer = transform.Find("levelContainer");
        // Paths of locked checkpoints are drawn at 40 percent opacity and switched to full opacity
        // when their checkpoint has an unlocked level.
        Color alpha = new Color(1f, 1f, 1f, 0.4f);
        Color noalpha = new Color(1f, 1f, 1f, 1);
        // Walks the checkpoint groups checkpoint_1 to checkpoint_12; each is expected to have
        // container, container/cardBoard, lineContainer and container/levelContainer children.
        for (int containet_Counter = 1; containet_Counter <= 12; containet_Counter++)
        {
            Transform checkPoint = LevelContainer.Find("checkpoint_" + containet_Counter);
            Transform container = checkPoint.Find("container");
            Transform cardboard = checkPoint.Find("container/cardBoard");
            Transform lineContainer = checkPoint.Find("lineContainer");
            Transform levelContainer = container.Find("levelContainer");
            // Dims every connecting line first; any unlocked level in the same checkpoint restores
            // them further down.
            foreach (Transform line in lineContainer)
            {
                tk2dSprite lineSprite = ((tk2dSprite)line.GetComponent(typeof(tk2dSprite)));
                lineSprite.color = alpha;
            }

            foreach (Transform child in levelContainer)
            {
                // A power_ child has its collider enabled and ends the scan of this container, so
                // children after it in hierarchy order are not processed.
                if (child.name.Contains("power_"))
                {
                    child.GetComponent<BoxCollider>().enabled = true;
                    break;
                }

                // Children are named level_N; for level_12 the split gives 12. The rating for that
                // number is then read from the level data document.
                int levelNo = int.Parse(child.name.Split('_')[1]);
                Debug.Log("Level_no==" + last_unlock_level);
                int levelStars = GameDataManager.sInstance.getStatus(GameDataManager.xDocLevelData,"level","ratings", levelNo);
                // For an unlocked level, the button and the checkpoint's board swap their disable
                // sprites for the matching active ones, the board's check image is shown and the
                // lines go to full opacity.
                if (last_unlock_level >= levelNo)
                {
                    tk2dSprite spr = ((tk2dSprite)child.GetComponent(typeof(tk2dSprite)));
                    spr.spriteId = spr.GetSpriteIdByName(spr.CurrentSprite.name.Replace("circle-disable", "circle-active"));

                    tk2dSprite spr_CB = ((tk2dSprite)cardboard.GetComponent(typeof(tk2dSprite)));
                    spr_CB.spriteId = spr_CB.GetSpriteIdByName(spr_CB.CurrentSprite.name.Replace("episod-disable", "episod-active"));
                    cardboard.Find("checkImage").GetComponent<Renderer>().enabled = true;

                    foreach (Transform line in lineContainer)
                    {
                        tk2dSprite lineSprite = ((tk2dSprite)line.GetComponent(typeof(tk2dSprite)));
                        lineSprite.color = noalpha;
                    }

                    //Hack for last_unlock_level
                    if (levelNo < last_unlock_level && levelStars == 0)
                    {
                        // Levels below the last unlocked one with no stored rating are shown with
                        // 1 to 3 stars at random, since the int overload of Random.Range excludes
                        // the upper bound 4. The value is used only for the star display here.
                        levelStars = UnityEngine.Random.Range(1, 4);
                        Debug.Log("Level_No==>" + levelNo + "Start==>" + levelStars);
                    }

                    // Unlocked level buttons get their collider enabled here so the tap raycast
                    // can hit them.
                    child.GetComponent<BoxCollider>().enabled = true;
                    foreach (Transform stars in child)
                    {
                        // Every child renderer of the button is shown, then children whose name
                        // contains star are lit according to the rating.
                        stars.GetComponent<Renderer>().enabled = true;
                        Debug.Log("LeveStart==" + levelStars + "  LEVELnO===" + levelNo);
                        if (stars.transform.name.Contains("star"))
                        {
                            tk2dSprite star_Sprite = ((tk2dSprite)stars.GetComponent(typeof(tk2dSprite)));
                            // Stars are lit cumulatively: a rating of 2 activates star1 and star2,
                            // a rating of 3 activates all three, and 0 or any other value leaves
                            // them all disabled.
                            switch (levelStars)
                            {
                                case 1:
                                    if (stars.transform.name.Contains("star1"))                                    
                                        star_Sprite.spriteId = star_Sprite.GetSpriteIdByName(star_Sprite.CurrentSprite.name.Replace("star-disable", "star-active"));                                    
                                    break;
                                case 2:
                                    if (stars.transform.name.Contains("star1") || stars.transform.name.Contains("star2"))
                                        star_Sprite.spriteId = star_Sprite.GetSpriteIdByName(star_Sprite.CurrentSprite.name.Replace("star-disable", "star-active"));                                    
                                    break;
                                case 3:
                                    if (stars.transform.name.Contains("star1") || stars.transform.name.Contains("star2") || stars.transform.name.Contains("star3"))
                                        star_Sprite.spriteId = star_Sprite.GetSpriteIdByName(star_Sprite.CurrentSprite.name.Replace("star-disable", "star-active"));
                                    break;
                            }
                        }
                    }
                }
            }
        }

        //Start Winding
        int targetCheckpoint = (int) Mathf.Ceil(last_unlock_level/5f);
        // The target checkpoint is ceil(last unlocked / 5), with five levels per checkpoint. For
        // level 12 that is ceil(2.4) = 3, and the map tweens to y = (3 - 1) * 4 = 8. Checkpoint 1
        // needs no scroll.
        if (targetCheckpoint != 1)
        {
            // The screen collider stays off during the 3 second tween, and startScroll, named as
            // the oncomplete callback, turns it back on.
            transform.GetComponent<BoxCollider>().enabled = false;
            iTween.MoveTo(LevelContainer.gameObject, iTween.Hash("y", ((targetCheckpoint - 1) * 4), "time", 3f, "easeType", iTween.EaseType.easeOutQuad, "oncomplete", "startScroll", "oncompletetarget", gameObject));
        }
        // Raised whether or not a tween was started above.
        OnScrolling(true);
		

        // Friend photos load only when both Facebook flags are on; otherwise the message button is
        // hidden entirely.
        if (Constants.EnableFacebook && Constants.EnableFacebookFriendList)
        {
            StartCoroutine("Display_LevelInfo"); //Load Friends Photo
        }
        else
        {
            transform.Find("BG/btn_message").gameObject.SetActive(false);
        }

        // The energy help is shown once, after level 5, and isMapEnergyHelp is stored as 1 so
        // later visits skip it. It also resets levelCompleteShowSpotAd before checkUnlockPopup
        // starts, so no ad or other-games screen follows on this visit.
        if (Constants.LAST_UNLOCKED_LEVEL > 5 && PlayerPrefs.GetInt("isMapEnergyHelp",0) == 0)
        {
            PlayerPrefs.SetInt("levelCompleteShowSpotAd",0);
            go_energy = PopupManager.sInstance.SpawnObjectFromResource("prefabs/Help", "p_mapEnergyHelp");
            // The help is parented beside the energy button, and the button is moved to z -2;
            // closeHelp and the txt_Done tap restore it to -1.6 when the help is removed.
            go_energy.transform.parent = btnEnergy.transform.parent;
            btnEnergy.transform.position = new Vector3(btnEnergy.transform.position.x, btnEnergy.transform.position.y, -2f);
            go_energy.transform.Find("bg/txt_desc").transform.GetComponent<TextMesh>().text = "Each Level Uses 1 Life, Complete Level To Get Life Back";
            LocaleManager.instance.SetLocaleTextID(go_energy.transform.Find("bg/txt_desc").gameObject, "inst_5");
            PlayerPrefs.SetInt("isMapEnergyHelp",1);

            GameObject arrow = go_energy.transform.Find("bg/arrow").gameObject;
            // The help arrow bobs 0.5 units down and back every 0.5 seconds for as long as the
            // help exists.
            iTween.MoveTo(arrow, iTween.Hash("y", arrow.transform.position.y - 0.5f, "time", 0.5f, "loopType", iTween.LoopType.pingPong, "EaseType", iTween.EaseType.linear));

        }
        // Runs the unlock-announcement and ad checks after the map has been set up.
        StartCoroutine (checkUnlockPopup ());
    }
    void OnScrollEvent()
    {
    }
    

    /// <summary>
    /// The multiplayerUnlocked and funModeUnlocked prefs are read as 1 for a pending announcement
    /// and written as 2 once it has been handled, so each message shows once. At most one of the
    /// top-level branches below runs per call.
    /// </summary>
    System.Collections.IEnumerator checkUnlockPopup()
    {
        // When both are pending, the multiplayer message shows first. In English, the fun-mode
        // dialog follows only if the top screen of the popup stack is one of the listed screens,
        // and the flag is still set to 2 when it is not. Other locales get the tiny fun-mode
        // message after 4.1 seconds.
        if (PlayerPrefs.GetInt ("multiplayerUnlocked") == 1 && PlayerPrefs.GetInt ("funModeUnlocked") == 1) {
            PopupManager.sInstance.Show_tiny_Message ("multiplayer_unlocked");
			PlayerPrefs.SetInt ("multiplayerUnlocked", 2); 
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN) {
				if(PopupManager.sInstance.getItemOnStack().Equals("p_mainscreen")||PopupManager.sInstance.getItemOnStack().Equals("p_levelComplete")||
				   PopupManager.sInstance.getItemOnStack().Equals("p_levelComplete_funMode")||PopupManager.sInstance.getItemOnStack().Equals("p_gameover")||
				   PopupManager.sInstance.getItemOnStack().Equals("p_levelScreen")) {
						PopupManager.sInstance.ShowMessage("fun_en_msg", string.Empty, string.Empty, 0);
				}

			} else {
			// Yielding suspends the coroutine, so funModeUnlocked is written only after the wait;
			// if this object is disabled or destroyed in the meantime, the coroutine stops and the
			// flag stays 1.
			yield return new WaitForSeconds (4.1f);
				PopupManager.sInstance.Show_tiny_Message ("funMode_unlocked");
			}
            PlayerPrefs.SetInt ("funModeUnlocked", 2);
        }
		else {
		// Multiplayer alone is announced only for the listed market places; elsewhere control
		// falls through to the fun-mode and ad checks.
		if (PlayerPrefs.GetInt ("multiplayerUnlocked") == 1 && (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung" || Constants.MarketPlace == "google" || Constants.MarketPlace == "ios")) {
				PopupManager.sInstance.Show_tiny_Message ("multiplayer_unlocked"); 
				PlayerPrefs.SetInt ("multiplayerUnlocked", 2);
			}
			else {
				// Fun mode alone follows the same rule as above: English shows the dialog only
				// over the listed screens, other locales show the tiny message at once, and the
				// flag becomes 2 either way.
				if (PlayerPrefs.GetInt ("funModeUnlocked") == 1) {
					if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN) {
						if(PopupManager.sInstance.getItemOnStack().Equals("p_mainscreen")||PopupManager.sInstance.getItemOnStack().Equals("p_levelComplete")||
						   PopupManager.sInstance.getItemOnStack().Equals("p_levelComplete_funMode")||PopupManager.sInstance.getItemOnStack().Equals("p_gameover")||
				   		PopupManager.sInstance.getItemOnStack().Equals("p_levelScreen")) {
							PopupManager.sInstance.ShowMessage("fun_en_msg", string.Empty, string.Empty, 0);
						}

					} else {
					PopupManager.sInstance.Show_tiny_Message ("funMode_unlocked");}
					PlayerPrefs.SetInt ("funModeUnlocked", 2); 
				} else if(PlayerPrefs.GetInt ("levelCompleteShowSpotAd",0)==1){
					if(PlayerPrefs.GetInt ("SpotAdSingle" ,0)==1 && SuperSonicController.Instance.IsInterstitialAvailable(true)){
						SuperSonicController.Instance.ShowInterstitial(0f);
					}else{
						PlayerPrefs.SetInt("SpotAdSingle",1);
						GameObject go = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "TryOtherGamesScreenLC");
						PopupManager.sInstance.pushScreen(go);
					}
				}
			}
		}
        // Cleared whenever the coroutine runs to its end, so the ad path needs the flag to be set
        // again before it can fire.
        PlayerPrefs.SetInt("levelCompleteShowSpotAd",0);
    }
    /// <summary>
    /// Callback from the map tween in Start; it restores the screen collider that was disabled for
    /// the scroll.
    /// </summary>
    void startScroll()
    {
        transform.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Refreshes the coin text first, then subscribes to tap, mouse-up, drag and currency events.
    /// OnDisable removes the same four handlers, so none stays attached to these events while the
    /// screen is inactive.
    /// </summary>
    void OnEnable()
    {
        oncurrancyupdate();
        Gesture.onTouchUpE += shortTapEvent;
        Gesture.onMouse1UpE += shortTapEvent;
        Gesture.onDraggingE += onDragging;
        PopupManager.OnCurrencyUpdated += oncurrancyupdate;
    }

    void OnDisable()
    {
        Gesture.onTouchUpE -= shortTapEvent;
        Gesture.onMouse1UpE -= shortTapEvent;
        Gesture.onDraggingE -= onDragging;
        PopupManager.OnCurrencyUpdated -= oncurrancyupdate;
    }

    /// <summary>
    /// Handles touch-up and mouse-up positions. The first branch whose name test matches wins, so
    /// the order of the tests matters.
    /// </summary>
    void shortTapEvent(Vector2 pos)
    {
        if (!isSwiping)
        {
            ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
            // 1 << 9 selects layer 9 and ~mask inverts it, so the ray, up to 20 units long, hits
            // every layer except 9.
            int mask = 1 << 9;
            if (Physics.Raycast(ray, out hit, 20.0f, ~mask))
            {
                // Any hit other than the friend list or the friend popup itself dismisses an open
                // small popup before the tap is handled.
                if (hit.transform.name != "FBUserScrollList" && hit.transform.name != "MapFBPopup")
                    DestorySmallPopup();

                if (hit.transform.name.Contains("FBLevelFRImg_") && allow_touch)
                {
                    onButtonClick(hit.transform.gameObject);
                    onFBFriendPhotoClick(hit.transform);
                }
                else if (hit.transform.name.Contains("FB_LevelFriendContainer_") && allow_touch)
                {
                    onButtonClick(hit.transform.gameObject);
                    onMultiFriendPhoto(hit.transform);
                }
                else if (hit.transform.name.Contains("btn_message") && allow_touch)
                {
                    onButtonClick(hit.transform.gameObject);
                    Invoke("OnFBMessageClick", (delay / 2));
                }
                else if (hit.transform.name.Contains("level_") && allow_touch)
                {
                    onButtonClick(hit.transform.gameObject);
                    // Starting a level needs at least one energy. CURRENT_LEVEL comes from the
                    // button name, so level_7 sets 7.
                    if (Constants.energy > 0)
                    {
                        Constants.CURRENT_LEVEL = int.Parse(hit.transform.name.Split('_')[1]);

						// Levels above 5 spawn the life loss effect just above the button and in
						// front of it.
						if(Constants.CURRENT_LEVEL>5)
						{
							Transform lifeEffect = PopupManager.sInstance.SpawnObjectFromResource("Particles","life loss").transform;
							lifeEffect.transform.parent = transform;
							lifeEffect.transform.position = new Vector3(hit.transform.position.x, hit.transform.position.y + 0.2f, hit.transform.position.z - 0.1f);
						}
                        // OnLevelClick runs after delay seconds, so the tap effect plays first.
                        Invoke("OnLevelClick", (float)delay);
                    }
                    else
                    {
                        GameObject goNoEnergy = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_No_Energy_Left");
                        PopupManager.sInstance.pushScreen(goNoEnergy);
                        // Location is set on the pushed popup's component after the push.
                        goNoEnergy.GetComponent<s_no_energy_left>().Location = "Energy_Complete";
                    }
                }
                else if (hit.transform.name == "btn_energy" && allow_touch)
                {
                    onButtonClick(hit.transform.gameObject);
                    PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_Want_More_Life"));
                }
                else if (hit.transform.name == "btn_close" && allow_touch)
                {
                    Debug.Log("CloseButton");
                    onButtonClick(hit.transform.gameObject);
                    Invoke("closePopup", (delay / 2));
                }
                else if (hit.transform.name.Contains("power_") && allow_touch)
                {
                    onButtonClick(hit.transform.gameObject);
                    onPowerClick(hit.transform.gameObject);
                }
                else if (hit.transform.name.Contains("txt_ok") && allow_touch)
                {
                    // Dismissing the power help re-enables all four power colliders, including the
                    // one that onPowerClick disabled.
                    GameObject.Find("power_1").GetComponent<BoxCollider>().enabled = true;
                    GameObject.Find("power_2").GetComponent<BoxCollider>().enabled = true;
                    GameObject.Find("power_3").GetComponent<BoxCollider>().enabled = true;
                    GameObject.Find("power_4").GetComponent<BoxCollider>().enabled = true;
                    onButtonClick(hit.transform.gameObject);
                    Destroy(go_power);
                }
                else if (hit.transform.name.Contains("txt_Done") && allow_touch)
                {
                    onButtonClick(hit.transform.gameObject);
                    btnEnergy.transform.position = new Vector3(btnEnergy.transform.position.x, btnEnergy.transform.position.y, -1.6f);
                    Destroy(go_energy);
                }
                else if (hit.transform.name.Contains("common_score_level") && allow_touch)
                {
                    onButtonClick(hit.transform.gameObject);
                    // Tapping the coin area closes any power help and opens the shop after 0.2
                    // seconds.
                    closeHelp(1);
                    Invoke("OnShopClick", 0.2f);


                }
            }
        }
        // Reset on every touch-up, whether or not the tap was handled, so the next tap after a
        // drag is processed.
        isSwiping = false;
    }

    /// <summary>
    /// Fires OnScrolling only on the first drag event of a swipe; isSwiping then stays true until
    /// the next touch-up.
    /// </summary>
    void onDragging(DragInfo dragInfo)
    {
        if (!isSwiping)
        {
            OnScrolling(true);
        }
        isSwiping = true;
    }

    /// <summary>
    /// Current power help and energy help overlays; they are null or destroyed when not shown.
    /// </summary>
    GameObject go_power;
    GameObject go_energy;

    /// <summary>
    /// All power colliders are re-enabled and the tapped one is disabled, so it cannot be tapped
    /// again while its own help is open; any previous help is destroyed before a new one is
    /// spawned.
    /// </summary>
    void onPowerClick(GameObject powerButton)
    {
        GameObject.Find("power_1").GetComponent<BoxCollider>().enabled = true;
        GameObject.Find("power_2").GetComponent<BoxCollider>().enabled = true;
        GameObject.Find("power_3").GetComponent<BoxCollider>().enabled = true;
        GameObject.Find("power_4").GetComponent<BoxCollider>().enabled = true;
        powerButton.GetComponent<BoxCollider>().enabled = false;

        if (go_power != null)
        {
            Destroy(go_power);
        }

        // Strips the non-digits from the name, so power_3 becomes 3.
        int powerNo = int.Parse(Regex.Replace(powerButton.transform.name, "[^0-9]+", string.Empty));
        if (powerNo == 1)
        {
            // Each case spawns the same help prefab 0.6 units above the button and slightly in
            // front of it, then swaps p3 in the icon sprite name for the power's number, so the
            // prefab's icon sprite name must contain p3.
            go_power = PopupManager.sInstance.SpawnObjectFromResource("prefabs/Help", "p_mapPowerHelp");
            go_power.transform.parent = powerButton.transform.parent;
            go_power.transform.position = new Vector3(powerButton.transform.position.x, powerButton.transform.position.y + 0.6f, powerButton.transform.position.z - 0.01f);
            tk2dSprite img = go_power.transform.Find("bg/icon").transform.GetComponent<tk2dSprite>();
            img.spriteId = img.GetSpriteIdByName(img.CurrentSprite.name.Replace("p3", "p1"));

            go_power.transform.Find("bg/txt_title").transform.GetComponent<TextMesh>().text = "UNICORN";
            go_power.transform.Find("bg/txt_desc").transform.GetComponent<TextMesh>().text = "Drag & Destroy Everything On Board";
            // The English title and description are set first, then a locale key is attached to
            // each text object.
            LocaleManager.instance.SetLocaleTextID(go_power.transform.Find("bg/txt_title").gameObject, "power_1_a");
            LocaleManager.instance.SetLocaleTextID(go_power.transform.Find("bg/txt_desc").gameObject, "power_1_b");
        }
        else if (powerNo == 2)
        {
            go_power = PopupManager.sInstance.SpawnObjectFromResource("prefabs/Help", "p_mapPowerHelp");
            go_power.transform.parent = powerButton.transform.parent;
            go_power.transform.position = new Vector3(powerButton.transform.position.x, powerButton.transform.position.y + 0.6f, powerButton.transform.position.z - 0.01f);
            tk2dSprite img = go_power.transform.Find("bg/icon").transform.GetComponent<tk2dSprite>();
            img.spriteId = img.GetSpriteIdByName(img.CurrentSprite.name.Replace("p3", "p2"));

            go_power.transform.Find("bg/txt_title").transform.GetComponent<TextMesh>().text = "FREEZE";
            go_power.transform.Find("bg/txt_desc").transform.GetComponent<TextMesh>().text = "Freeze Time For Few Seconds";
            LocaleManager.instance.SetLocaleTextID(go_power.transform.Find("bg/txt_title").gameObject, "power_2_a");
            LocaleManager.instance.SetLocaleTextID(go_power.transform.Find("bg/txt_desc").gameObject, "power_2_b");
        }
        else if (powerNo == 3)
        {
            go_power = PopupManager.sInstance.SpawnObjectFromResource("prefabs/Help", "p_mapPowerHelp");
            go_power.transform.parent = powerButton.transform.parent;
            go_power.transform.position = new Vector3(powerButton.transform.position.x, powerButton.transform.position.y + 0.6f, powerButton.transform.position.z - 0.01f);
            tk2dSprite img = go_power.transform.Find("bg/icon").transform.GetComponent<tk2dSprite>();
            img.spriteId = img.GetSpriteIdByName(img.CurrentSprite.name.Replace("p3", "p3"));

            go_power.transform.Find("bg/txt_title").transform.GetComponent<TextMesh>().text = "Mighty Mace";
            go_power.transform.Find("bg/txt_desc").transform.GetComponent<TextMesh>().text = "Explodes Bubbles & Breaks Freeze Bubbles";
            LocaleManager.instance.SetLocaleTextID(go_power.transform.Find("bg/txt_title").gameObject, "power_3_a");
            LocaleManager.instance.SetLocaleTextID(go_power.transform.Find("bg/txt_desc").gameObject, "power_3_b");
        }
        else if (powerNo == 4)
        {
            go_power = PopupManager.sInstance.SpawnObjectFromResource("prefabs/Help", "p_mapPowerHelp");
            go_power.transform.parent = powerButton.transform.parent;
            go_power.transform.position = new Vector3(powerButton.transform.position.x, powerButton.transform.position.y + 0.6f, powerButton.transform.position.z - 0.01f);
            tk2dSprite img = go_power.transform.Find("bg/icon").transform.GetComponent<tk2dSprite>();
            img.spriteId = img.GetSpriteIdByName(img.CurrentSprite.name.Replace("p3", "p4"));

            go_power.transform.Find("bg/txt_title").transform.GetComponent<TextMesh>().text = "KEY LOCATOR";
            go_power.transform.Find("bg/txt_desc").transform.GetComponent<TextMesh>().text = "Provides Hint To Locate Key Easily";
            LocaleManager.instance.SetLocaleTextID(go_power.transform.Find("bg/txt_title").gameObject, "power_4_a");
            LocaleManager.instance.SetLocaleTextID(go_power.transform.Find("bg/txt_desc").gameObject, "power_4_b");
        }

        // Rewraps the description after its text has changed, when the prefab carries a TextWrap
        // component.
        if (go_power.transform.Find("bg/txt_desc").transform.GetComponent<TextWrap>() != null)
        {
            go_power.transform.Find("bg/txt_desc").transform.GetComponent<TextWrap>().Wrapping();
        }
    }

    /// <summary>
    /// Invoked after a level tap. Any friend popup is popped and destroyed first, so the popScreen
    /// that follows removes the screen beneath it rather than the popup.
    /// </summary>
    void OnLevelClick()
    {
        if (smallPopup != null)
        {
            Destroy(smallPopup);
            smallPopup = null;
            PopupManager.sInstance.popScreen();
        }
        // Clicks are blocked for delay seconds while the top screen is popped and destroyed, and
        // the level then starts with game mode type 1.
        PopupManager.sInstance.disableClick(delay);
        Destroy(PopupManager.sInstance.popScreen());
        Constants.GAMEMODETYPE = 1;
        // Starting level 12 resets the bar_help pref to 0.
        if (Constants.CURRENT_LEVEL == 12)
        {
            PlayerPrefs.SetInt("bar_help", 0);
        }
        Levelmanager.startLevel();
    }

    /// <summary>
    /// Closes any power help, blocks clicks for 1 second and sends the back action after 0.3
    /// seconds through callOnBack.
    /// </summary>
    void closePopup()
    {
        closeHelp(1);
        StartCoroutine("callOnBack");
        PopupManager.sInstance.disableClick(1);
    }
    IEnumerator callOnBack()
    {
        yield return new WaitForSeconds(0.3f);
        PopupManager.sInstance.onBackButtonPressed();
    }
    /// <summary>
    /// Tag 1 removes the power help and re-enables all four power colliders; any other tag removes
    /// the energy help and moves the energy button back to z -1.6.
    /// </summary>
    public void closeHelp(int tag = 1)
    {
        if (tag == 1)
        {
            GameObject.Find("power_1").GetComponent<BoxCollider>().enabled = true;
            GameObject.Find("power_2").GetComponent<BoxCollider>().enabled = true;
            GameObject.Find("power_3").GetComponent<BoxCollider>().enabled = true;
            GameObject.Find("power_4").GetComponent<BoxCollider>().enabled = true;
            Destroy(go_power);
        }
        else
        {
            btnEnergy.transform.position = new Vector3(btnEnergy.transform.position.x, btnEnergy.transform.position.y, -1.6f);
            Destroy(go_energy);
        }
    }

    /// <summary>
    /// Common tap lock: clears allow_touch, disables touch in PopupManager and plays the tap
    /// effect. While energy is below full, the energy button's collider is turned off as well.
    /// Level taps stay locked for 2.5 seconds and all other taps for delay seconds before
    /// Enable_Click runs.
    /// </summary>
    void onButtonClick(GameObject Go)
    {
        allow_touch = false;
        PopupManager.sInstance.disableTouchAvailable();
        if (Constants.energy < Constants.FULL_ENERGY)
        {
            transform.Find("BG").Find("btn_energy").GetComponent<Collider>().enabled = false;
        }
        PopupManager.sInstance.AddButtonTapEffect(Go, delay / 2);
        PopupManager.sInstance.disableClick(delay);
        if (Go.name.Contains("level_"))
        {
            Invoke("Enable_Click", 2.5f);
        }
        else
        {
            Invoke("Enable_Click", delay);
        }
    }

    /// <summary>
    /// Re-enables the energy collider only if energy is still below full.
    /// </summary>
    void Enable_Click()
    {
        allow_touch = true;
        if (Constants.energy < Constants.FULL_ENERGY)
        {
            transform.Find("BG").Find("btn_energy").GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Yields once, then places friend photos on level buttons. The player's own entry is raised to
    /// LAST_UNLOCKED_LEVEL and capped at LAST_LEVEL before the list is sorted by level, highest
    /// first.
    /// </summary>
    IEnumerator Display_LevelInfo()
    {
        yield return new WaitForSeconds(0f);
        if (FacebookHelper.fb_Data.Count > 0)
        {

            int IncrementValue = 5; //Group of level
            int groupCount;
            int last_Level = 0;
            GameObject fbPhoto_go;
            Transform levelContainer = transform.Find("levelContainer");
            // Finds the player's own entry by MeId; the index is looked up again after the sort.
            int fb_index = FacebookHelper.fb_Data.FindIndex(f => f.id == FacebookHelper.MeId);
            if (Constants.LAST_UNLOCKED_LEVEL > FacebookHelper.fb_Data[fb_index].level)
            {
                FacebookHelper.fb_Data[fb_index].level = Constants.LAST_UNLOCKED_LEVEL;
            }
            if (FacebookHelper.fb_Data[fb_index].level > Constants.LAST_LEVEL)
            {
                FacebookHelper.fb_Data[fb_index].level = Constants.LAST_LEVEL;
            }

            FacebookHelper.fb_Data = FacebookHelper.fb_Data.OrderByDescending(data => data.level).ToList();
            fb_index = FacebookHelper.fb_Data.FindIndex(f => f.id == FacebookHelper.MeId);
            // Levels are grouped five per checkpoint: group i covers levels above (i - 1) * 5 up
            // to i * 5. Group 3 therefore holds levels 11 to 15, and its photos go under
            // checkpoint_3.
            groupCount = (Constants.LAST_LEVEL / IncrementValue);
            for (int i = 1; i <= groupCount; i++)
            {
                int EndLevel = i * IncrementValue;
                int StartLevel = EndLevel - IncrementValue;
                List<FacebookHelper.FacebookFriendsData> groupFriends = FacebookHelper.fb_Data.FindAll(data => data.level > StartLevel && data.level <= EndLevel);
                foreach (FacebookHelper.FacebookFriendsData friendData in groupFriends)
                {
                    // The list is sorted by level, so friends on the same level are adjacent;
                    // last_Level lets only the first of them create a photo, which stands for all
                    // friends on that level.
                    if (last_Level != friendData.level)
                    {
                        last_Level = friendData.level;
                        int friendsOnLevel = FacebookHelper.fb_Data.FindAll(data => data.level == friendData.level).Count;
                        int fb_index_inside = FacebookHelper.fb_Data.FindIndex(f => f.id == friendData.id);

                        // Names encode what a later tap needs. A group photo is named
                        // FBLevelFRImg_count_level, such as FBLevelFRImg_3_20 for three friends on
                        // level 20. A single photo is named FBLevelFRImg_1_index, where index is
                        // the friend's position in the sorted fb_Data and stays valid only while
                        // fb_Data keeps this order.
                        if (friendsOnLevel > 1)
                        {
                            fbPhoto_go = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "FBLevelMultiFRImg");
                            fbPhoto_go.name = "FBLevelFRImg_" + friendsOnLevel + "_" + friendData.level;
                            // Photos are textured only when the friend's image has loaded;
                            // otherwise the prefab's default texture stays.
                            if (friendData.isImageLoaded)
                            {
                                fbPhoto_go.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = friendData.photoTexture;
                            }
                        }
                        else
                        {
                            fbPhoto_go = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "FBLevelFRImg");
                            fbPhoto_go.name = "FBLevelFRImg_" + 1 + "_" + fb_index_inside;
                            if (friendData.isImageLoaded)
                            {
                                fbPhoto_go.transform.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = friendData.photoTexture;
                            }
                        }
                        // The photo is parented to the level_N button inside checkpoint_i, and its
                        // spawn position becomes its offset from that button.
                        Transform parentLevel = levelContainer.Find("checkpoint_" + i + "/container/levelContainer/level_" + friendData.level);
                        fbPhoto_go.transform.parent = parentLevel;
                        fbPhoto_go.transform.localPosition = fbPhoto_go.transform.position;
                        fbPhoto_go = null;
                    }
                }
            }
            // When the user is logged in, the message badge shows the app-request count now and is
            // refreshed once after 3 seconds by Update_Message_Tag.
            if (FacebookHelper.facebookInstance.IsUserLogedIn())
            {
                if (FacebookHelper.appRequestsData.Count > 0)
                {
                    transform.Find("BG/btn_message/btn_message_tag").gameObject.SetActive(true);
                    transform.Find("BG/btn_message/btn_message_tag/txt_badge").GetComponent<TextMesh>().text = FacebookHelper.appRequestsData.Count.ToString();
                }
                Invoke("Update_Message_Tag", 3f);
            }
        }
    }

    /// <summary>
    /// Shows the badge with the current request count, or hides it when there are no requests.
    /// </summary>
    public void Update_Message_Tag()
    {
        if (FacebookHelper.appRequestsData.Count > 0)
        {
            transform.Find("BG/btn_message/btn_message_tag").gameObject.SetActive(true);
            transform.Find("BG/btn_message/btn_message_tag/txt_badge").GetComponent<TextMesh>().text = FacebookHelper.appRequestsData.Count.ToString();
        }
        else
        {
            transform.Find("BG/btn_message/btn_message_tag").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The one friend popup currently open. It is pushed onto the popup stack when created, and
    /// DestorySmallPopup pops and destroys it.
    /// </summary>
    GameObject smallPopup;
    void onFBFriendPhotoClick(Transform hitObject)
    {
        string[] nameParts = hitObject.name.Split('_');
        // A count above 1 means a group photo. In that case nameParts[2] is a level number for the friend
        // list popup, not a list index.
        if (int.Parse(nameParts[1]) > 1)
        {
            DestorySmallPopup();
            // A group photo opens the friend list popup for that level, parented next to the
            // photo. It opens to the right when the photo is in the left half (x < 0) and to the
            // left otherwise, and the border's first child is moved to the opposite side.
            smallPopup = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "MapFBFriendPopup");
            smallPopup.transform.parent = hitObject.parent;
            smallPopup.GetComponent<s_MapFBFriendPopup>().MapFBFriend(int.Parse(nameParts[2]));
            smallPopup.transform.localScale = new Vector3(1f, 1f, 0.1f);
            if (int.Parse(nameParts[2]) > 5)
            {
                if (hitObject.position.x < 0)
                {
                    smallPopup.transform.localPosition = new Vector3(0.75f, 1.9f, -0.5f);
                    smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(-0.55f, -0.75f, -0.01f);
                }
                else
                {
                    smallPopup.transform.localPosition = new Vector3(-0.9f, 1.9f, -0.5f);
                    smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(0.55f, -0.75f, -0.01f);
                }
            }
            else
            {
                if (hitObject.position.x < 0)
                {
                    smallPopup.transform.localPosition = new Vector3(0.75f, 1.9f, -0.5f);
                    smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(-0.55f, -0.75f, -0.01f);
                }
                else
                {
                    smallPopup.transform.localPosition = new Vector3(-0.9f, 1.9f, -0.5f);
                    smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(0.55f, -0.75f, -0.01f);
                }

            }
            PopupManager.sInstance.pushScreen(smallPopup);
        }
        else
        {
            // A single photo reacts only when the user is logged in; tapping the player's own
            // photo clears FB_HelpFriendId and opens nothing.
            if (FacebookHelper.facebookInstance.IsUserLogedIn())
            {
                // nameParts[2] is the fb_Data index written into the name when the photo was
                // placed.
                FB_HelpFriendId = FacebookHelper.fb_Data[int.Parse(nameParts[2])].id;
                if (FB_HelpFriendId != FacebookHelper.MeId)
                {
                    DestorySmallPopup();
                    smallPopup = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "MapFBPopup");
                    smallPopup.transform.parent = hitObject.parent;
                    smallPopup.transform.localScale = new Vector3(1f, 1f, 0.1f);
                    smallPopup.GetComponent<s_MapFBPopup>().Set_DisplayData(FB_HelpFriendId);
                    // Above level 5 the popup opens above the photo. At level 5 or below, the
                    // border is rotated 180 degrees and the popup opens below the photo, at y -1.2
                    // instead of 2.2.
                    if (FacebookHelper.fb_Data[int.Parse(nameParts[2])].level > 5)
                    {
                        if (hitObject.position.x < 0)
                        {
                            smallPopup.transform.localPosition = new Vector3(1.25f, 2.2f, -0.5f);
                            smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(-1.1f, -1f, -0.01f);
                        }
                        else
                        {
                            smallPopup.transform.localPosition = new Vector3(-0.9f, 2.2f, -0.5f);
                            smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(1.1f, -1f, -0.01f);
                        }
                    }
                    else
                    {
                        smallPopup.transform.Find("00_bg-mainborder").localEulerAngles = new Vector3(0f, 0f, 180f);
                        if (hitObject.position.x < 0)
                        {
                            smallPopup.transform.localPosition = new Vector3(1.25f, -1.2f, -0.5f);
                            smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(0.9f, -1f, -0.01f);
                        }
                        else
                        {
                            smallPopup.transform.localPosition = new Vector3(-0.9f, -1.2f, -0.5f);
                            smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(-1.1f, -1f, -0.01f);
                        }
                    }
                    PopupManager.sInstance.pushScreen(smallPopup);
                }
                else
                {
                    FB_HelpFriendId = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Handles a friend entry named FB_LevelFriendContainer_x_index, whose third part indexes
    /// fb_Data. shortTapEvent has already closed any open popup for this hit, so the new one
    /// replaces it.
    /// </summary>
    void onMultiFriendPhoto(Transform hitObject)
    {
        string[] nameParts = hitObject.name.Split('_');
        FB_HelpFriendId = FacebookHelper.fb_Data[int.Parse(nameParts[2])].id;
        if (FB_HelpFriendId != FacebookHelper.MeId)
        {
            // The popup is parented four levels above the tapped entry, and its local offsets are
            // relative to that ancestor.
            Transform popupParent = hitObject.parent.parent.parent.parent;
            Debug.Log(popupParent.name);
            smallPopup = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "MapFBPopup");
            smallPopup.transform.parent = popupParent;
            smallPopup.transform.localScale = new Vector3(1f, 1f, 0.1f);
            smallPopup.GetComponent<s_MapFBPopup>().Set_DisplayData(FB_HelpFriendId);
            if (hitObject.position.x < 0)
            {
                smallPopup.transform.localPosition = new Vector3(1.25f, 2.2f, -0.5f);
                smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(-1.1f, -1f, -0.01f);
            }
            else
            {
                smallPopup.transform.localPosition = new Vector3(-1.4f, 2.2f, -0.5f);
                smallPopup.transform.Find("00_bg-mainborder").GetChild(0).localPosition = new Vector3(1.1f, -1f, -0.01f);
            }
            PopupManager.sInstance.pushScreen(smallPopup);
        }
        else
        {
            FB_HelpFriendId = string.Empty;
        }

    }

    /// <summary>
    /// Pops the stack before destroying, matching the push made when the popup was created; does
    /// nothing when no popup is open.
    /// </summary>
    void DestorySmallPopup()
    {
        if (smallPopup != null)
        {
            PopupManager.sInstance.popScreen();
            Destroy(smallPopup);
            smallPopup = null;
        }
    }

    /// <summary>
    /// With internet access, a logged-in user gets the message screen and any other user is sent
    /// through login; without it, the NoInternet message shows.
    /// </summary>
    void OnFBMessageClick()
    {
        if (PopupManager.sInstance.isInternetAvailable())
        {
            if (FacebookHelper.facebookInstance.IsUserLogedIn())
                PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_messagescreen"));
            else
                OnFBLogin();
        }
        else
        {
            PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
        }
    }

    /// <summary>
    /// A loading overlay sits in front of this screen during login. The callback finds it again by
    /// the child name Loading and destroys it, and on success reloads the friend photos.
    /// </summary>
    void OnFBLogin()
    {
        if (PopupManager.sInstance.isInternetAvailable())
        {
            GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
            FBLoadingbar.transform.parent = transform;
            FBLoadingbar.transform.localPosition = new Vector3(0, 0, -1f);
            PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().Login(
                delegate (bool IsUserLogedIn)
                {
                    FBLoadingbar = transform.Find("Loading").gameObject;
                    if (FBLoadingbar != null) //Destroy Loading bar
                    {
                        Destroy(FBLoadingbar);
                        FBLoadingbar = null;
                    }
                    if (IsUserLogedIn)
                    {
                        StartCoroutine("Display_LevelInfo");
                    }
                });
        }
        else
        {
            PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
        }
    }


    /// <summary>
    /// Opens the shop and tags it with Episod_Screen as the place it was opened from.
    /// </summary>
    void OnShopClick()
    {
        GameObject GoShop = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_shopscreen");
        PopupManager.sInstance.pushScreen(GoShop);
        GoShop.GetComponent<s_shopscreen>().Location = "Episod_Screen";
    }

    /// <summary>
    /// Fills fb_Data with seven fixed offline entries and sets MeId to one of them. It then applies
    /// the same cap at LAST_LEVEL and the same descending sort that Display_LevelInfo relies on.
    /// </summary>
    void AddDataInFacebook()
    {
        FacebookHelper.FacebookFriendsData tempObj = new FacebookHelper.FacebookFriendsData();
        tempObj.OfflineSet("2", "12343215", "Alex", false);
        FacebookHelper.fb_Data.Add(tempObj);
        tempObj = null;

        tempObj = new FacebookHelper.FacebookFriendsData();
        tempObj.OfflineSet("5", "12343551", "Sam", false);
        FacebookHelper.fb_Data.Add(tempObj);
        tempObj = null;


        tempObj = new FacebookHelper.FacebookFriendsData();
        tempObj.OfflineSet("5", "1234352", "Robin", false);
        FacebookHelper.fb_Data.Add(tempObj);
        tempObj = null;

        tempObj = new FacebookHelper.FacebookFriendsData();
        tempObj.OfflineSet("5", "123455", "Casey", false);
        FacebookHelper.fb_Data.Add(tempObj);
        tempObj = null;

        tempObj = new FacebookHelper.FacebookFriendsData();
        tempObj.OfflineSet("2", "1234599", "Jordan", false);
        FacebookHelper.fb_Data.Add(tempObj);
        tempObj = null;

        tempObj = new FacebookHelper.FacebookFriendsData();
        tempObj.OfflineSet("2", "123431", "Taylor", false);
        FacebookHelper.fb_Data.Add(tempObj);
        tempObj = null;

        tempObj = new FacebookHelper.FacebookFriendsData();
        tempObj.OfflineSet("51", "12343524122", "Morgan", false);
        FacebookHelper.fb_Data.Add(tempObj);
        tempObj = null;

        FacebookHelper.MeId = "123455";
        // Entries above LAST_LEVEL are lowered to it before sorting.
        List<FacebookHelper.FacebookFriendsData> pastLastLevel = FacebookHelper.fb_Data.FindAll(data => data.level > Constants.LAST_LEVEL);
        foreach (FacebookHelper.FacebookFriendsData friendData in pastLastLevel)
        {
            friendData.level = Constants.LAST_LEVEL;
        }
        FacebookHelper.fb_Data = FacebookHelper.fb_Data.OrderByDescending(data => data.level).ToList();
    }

    /// <summary>
    /// Zero is written directly because the custom format ##,# renders 0 as an empty string. Other
    /// values get invariant-culture thousands separators, so 12345 shows as 12,345.
    /// </summary>
    private void oncurrancyupdate()
    {
        EasyFontTextMesh coinText = transform.Find("BG/common_score_level/coin_text").GetComponent<EasyFontTextMesh>();
        if (Constants.COINS == 0)
        {
            coinText.Text = "0";
        }
        else
        {
            coinText.Text = Constants.COINS.ToString("##,#", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
