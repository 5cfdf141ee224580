/*
 * Runs the shop popup, which has three tabs: coins, powers and bundles. OnEnable freezes play by
 * setting the time scale to 0 and pausing gameplay audio, unless a rescue screen is present, and
 * OnDisable undoes this. OnEnable also subscribes to tap, currency and video-ad events and shows
 * the tab in tab_display. A tap is resolved by a raycast from the UI camera and by matching the
 * hit object's name. Buy buttons start a punch-scale tween whose completion callback, named by
 * string, receives the button transform. Powers are paid for with in-game coins, while coin packs
 * and bundles go through s_inapp_manager with a success or failure callback. allow_touch gates
 * every tap while a purchase or close is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
using System.Text.RegularExpressions;
public class s_shopscreen: MonoBehaviour
{
	
	/// <summary>
	/// Roots of the tab bar and of the three tab pages. OnEnable looks them up again each time the
	/// popup is enabled, so they are valid only after OnEnable has run.
	/// </summary>
	private Transform Common_Tab;
	private Transform Tab_BuyCoins;
	private Transform Tab_Power;
	private Transform Tab_Bundles;

	/// <summary>
	/// Reused by every tap in shortTapEvent. They hold only the latest raycast and its hit.
	/// </summary>
	private Ray ray;
	private RaycastHit hit;

	/// <summary>
	/// Every tap branch in shortTapEvent requires this flag. Purchase and close branches clear it
	/// before their tween, and each purchase outcome sets it back to true.
	/// </summary>
	private bool allow_touch;

	/// <summary>
	/// The tab opened by OnEnable. 1 is coins and 2 is powers; any other value falls through to the
	/// bundles branch of DisplayTab.
	/// </summary>
	public int tab_display=1;

	/// <summary>
	/// Where the shop was opened from. Start logs it when it is set, and LogFlurryForPowerBuy
	/// compares it to "GamePlay_Power_Purchase" to tag a purchase as coming from gameplay or from
	/// the shop.
	/// </summary>
	public string Location;
	public bool process;

	/// <summary>
	/// Set to 1 just before each in-app purchase request and back to 0 in both the success and the
	/// failure callback. onTimerComplete restores touch only while it is still 1.
	/// </summary>
	private int Inapp_Response;

	/// <summary>
	/// Coin prices, chosen by the number after the underscore in the tapped button's parent name.
	/// For example, "Container_3" maps to power_3_coins, which is 550.
	/// </summary>
	private int power_1_coins=700;
	private int power_2_coins=600;
	private int power_3_coins=550;
	private int power_4_coins=750;
	private int power_5_coins=1000;	

	/// <summary>
	/// Set on a successful purchase. OnDisable reads it to decide whether to push data to the cloud
	/// on Google or Samsung market builds.
	/// </summary>
	private bool has_purchased=false;
	/// <summary>
	/// Half of this value, 0.5, is passed as the duration of the button tap effect.
	/// </summary>
	private float delay = 1f;

	private tk2dSprite btn_buycoin;
	private tk2dSprite btn_power;
	private tk2dSprite btn_bundles;
	private TextMesh txtTimer;

	//video variables
	private bool showVideoAD=true;	
	/// <summary>
	/// Coins granted per completed video ad, and the number shown as "+75" in the reward popup.
	/// </summary>
	private int rewardValue=75;
	/// <summary>
	/// isVideoClicked is set when the WatchVideo button is tapped. isVideoEndCalled blocks a second
	/// reward until RewardGiven clears it. Together they make VideoEndEvent pay only for a video
	/// started from this screen.
	/// </summary>
	private bool isVideoClicked=false;
	private bool isVideoEndCalled=false;
	
	void startThreshold_inapp()
	{
	}
	
	/// <summary>
	/// Restores touch only when an in-app request is still pending (Inapp_Response is 1). If the
	/// response has already arrived, the purchase callback has handled touch itself.
	/// </summary>
	void onTimerComplete()
	{
		if (Inapp_Response == 1) 
		{		
			allow_touch=true;
		}
	}

	/// <summary>
	/// Frees unreferenced assets and forces a generation-0 collection when the shop first starts,
	/// then records where the shop was opened from, if Location was set.
	/// </summary>
	void Start () 
	{
		Resources.UnloadUnusedAssets();
		GC.Collect(0, GCCollectionMode.Forced);
		
		allow_touch=true;	
		
		if(Location!=null)
		{
			PopupManager.logFlurryEvent("Shop","1_Shop_Open_From",Location);
		}
	}

	void on_Complete()
	{
		allow_touch=true;
	}

	

	/// <summary>
	/// Without a rescue screen, the shop acts as a modal over gameplay. It blocks clicks below it,
	/// turns on back-button handling and sets time scale to 0. For that reason, every tween in
	/// shortTapEvent passes "ignoretimescale" as true. With a rescue screen present, only that
	/// screen's audio is muted, and OnDisable sets it back to 1.
	/// </summary>
	void OnEnable()
	{
		if(GameObject.Find("p_rescuescreen")==null)
		{
			s_classic_gameplay.isHelpRunning=true;
			PopupManager.sInstance.disableClick();
			PopupManager.isbackButtonAvailable=true;
			allow_touch=true;
			Time.timeScale=0;
		}
		else
		{
			GameObject.Find("p_rescuescreen").GetComponent<AudioSource>().volume=0;
		}

		// In gameplay mode, pauses the freeze-timer sound (only if that timer is visible), the
		// timer box sound, and the music when music is on. OnDisable resumes the freeze-timer or
		// music source.
		if(Constants.isGamePlayMode)
		{
			if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf)
			{
				s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.GetComponent<AudioSource>().Pause();
			}
			
			if(s_classic_gameplay.sInstance.timer_box.gameObject.GetComponent<AudioSource>().isPlaying)
			{
				s_classic_gameplay.sInstance.timer_box.gameObject.GetComponent<AudioSource>().Pause();
			}
			
			if(Constants.MUSIC_STATUS==1 && PopupManager.sInstance.SoundObj.GetComponent<AudioSource>()!=null)
			{
				PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Pause();
			}
		}
		
		
		
		
		// Draws the coin balance once before subscribing, so the label is right even if no
		// currency event arrives.
		oncurrancyupdate();
		// Each subscription here is removed in OnDisable. Without that, a disabled shop would keep
		// receiving taps and ad completions.
		Gesture.onShortTapE += shortTapEvent;	
		PopupManager.OnCurrencyUpdated += oncurrancyupdate;
		
		SuperSonicController.OnAdVideoCompleted += VideoEndEvent;

		Common_Tab = transform.Find("Common_Tabs").transform;
		Tab_BuyCoins = transform.Find("Tab_BuyCoins").transform;
		Tab_Power = transform.Find("Tab_Power").transform;
		Tab_Bundles = transform.Find("Tab_Bundles").transform;
		// Starts hidden. DisplayTab below sets the active state of all three pages anyway.
		Tab_Power.gameObject.SetActive(false);

		// These three tab buttons are reordered into selected and unselected slots by DisplayTab.
		// They must be found before DisplayTab is called.
		btn_buycoin = Common_Tab.Find("btn_buycoin").GetComponent<tk2dSprite>();
		btn_power = Common_Tab.Find("btn_power").GetComponent<tk2dSprite>();
		btn_bundles = Common_Tab.Find("btn_bundles").GetComponent<tk2dSprite>();

		DisplayTab(tab_display);
		
		if(GameObject.Find("p_gameplay_classic")!=null && s_classic_gameplay.sInstance.timer_box.gameObject.GetComponent<AudioSource>().isPlaying)
			
		{
			s_classic_gameplay.sInstance.timer_box.gameObject.GetComponent<AudioSource>().Pause();
		}
	}

	/// <summary>
	/// Picks the selected tab button and page plus the other two, then styles them all at once. The
	/// selected button gets the "active" sprite with its "disable" child shown, and the other two
	/// get the reverse. For example, tab_no 2 selects btn_power and Tab_Power and hides the coin
	/// and bundle pages. After the pages are switched, lock states are applied, and bundle titles
	/// are wrapped if the bundles page is visible.
	/// </summary>
	void DisplayTab(int tab_no)
	{
		tk2dSprite btn;
		tk2dSprite btn2;
		tk2dSprite btn3;

		Transform tab;
		Transform tab2;
		Transform tab3;

		if (tab_no == 1) 
		{
			// Button prices are refreshed only when the coins page is shown.
			InappPriceLocalized();
			//coins first tap

			if (PlayerPrefs.GetInt ("GiftUnlock", 0) == 1) 
			{
				Tab_BuyCoins.GetChild (0).Find ("Container_5/btn_disable").gameObject.SetActive (true);
				Tab_BuyCoins.GetChild (0).Find ("Container_5/btn_buy").gameObject.SetActive (false);
				Tab_BuyCoins.GetChild (0).Find ("Container_5/icon_Lock").gameObject.SetActive (false);
			}

			// Besides disabling the multiplier button (container 6), this re-applies
			// coinMultiplier 2 from the saved flag each time the coins tab opens.
			if (PlayerPrefs.GetInt ("coinMulti", 0) == 1) 
			{
				Constants.coinMultiplier=2;
				Tab_BuyCoins.GetChild (0).Find ("Container_6/btn_buy").gameObject.SetActive (false);
				Tab_BuyCoins.GetChild (0).Find ("Container_6/btn_disable").gameObject.SetActive (true);
			}

			btn = btn_buycoin;
			btn2 = btn_power;
			btn3 = btn_bundles;

			tab = Tab_BuyCoins;
			tab2 = Tab_Power;
			tab3 = Tab_Bundles;
		}
		else if (tab_no == 2) 
		{
			//power second tap
			btn = btn_power;
			btn2 = btn_buycoin;
			btn3 = btn_bundles;

			tab = Tab_Power;
			tab2 = Tab_BuyCoins;
			tab3 = Tab_Bundles;
		}
		else 
		{
			//bundles third tab

			if (PlayerPrefs.GetInt ("coinMulti", 0) == 1 && PlayerPrefs.GetInt ("GiftUnlock", 0) == 1) 
			{
				Tab_Bundles.GetChild (0).Find ("Container_6/btn_disable").gameObject.SetActive (true);
				Tab_Bundles.GetChild (0).Find ("Container_6/btnBundles").gameObject.SetActive (false);
				Tab_Bundles.GetChild (0).Find ("Container_6/icon_Lock").gameObject.SetActive (false);
			}

			btn = btn_bundles;
			btn2 = btn_power;
			btn3 = btn_buycoin;
			
			tab = Tab_Bundles;
			tab2 = Tab_Power;
			tab3 = Tab_BuyCoins;

			setbundles_text_localized ();
		}

		// The selected button shows the "active" sprite and its "disable" child. The unselected
		// buttons use the "disable" sprite with their "enable" child shown.
		btn.spriteId = btn.GetSpriteIdByName ("active");
		btn.transform.Find ("disable").gameObject.SetActive (true);
		btn.transform.Find ("enable").gameObject.SetActive (false);
		
		btn2.spriteId = btn2.GetSpriteIdByName ("disable");
		btn2.transform.Find ("enable").gameObject.SetActive (true);
		btn2.transform.Find ("disable").gameObject.SetActive (false);
		
		btn3.spriteId = btn3.GetSpriteIdByName ("disable");
		btn3.transform.Find ("enable").gameObject.SetActive (true);
		btn3.transform.Find ("disable").gameObject.SetActive (false);
		
		// Pages must be activated before call_Wrap, because call_Wrap checks
		// Tab_Bundles.activeSelf.
		tab.gameObject.SetActive (true);
		tab2.gameObject.SetActive (false);
		tab3.gameObject.SetActive (false);

		// Runs after any flag-based disabling above, so unlocks are applied on top of it. For
		// coins, SetPowerLockUnlock reapplies the GiftUnlock check so the owned state wins.
		SetPowerLockUnlock (tab_no);

		call_Wrap ();
	}

	//inapps localize
	void InappPriceLocalized()
	{
		EasyFontTextMesh buy_btn_txt = null;
		string inapp_clicked = string.Empty;
		for (int i=1; i<=6; i++) 
		{
			buy_btn_txt = Tab_BuyCoins.Find ("coins_container/Container_" + i + "/btn_buy/title_text").GetComponent<EasyFontTextMesh> ();
			inapp_clicked = XMLParser.sInstance.getInappId ("coin" + i + string.Empty);
			if(s_inapp_manager.Inappprice_localize!=null && s_inapp_manager.Inappprice_localize.ContainsKey (inapp_clicked)) 
			{
				buy_btn_txt.Text = s_inapp_manager.Inappprice_localize [inapp_clicked];
			}
			inapp_clicked=string.Empty;
			buy_btn_txt=null;

		}

		buy_btn_txt = Tab_BuyCoins.Find ("coins_container/Container_5/btn_buy/title_text").GetComponent<EasyFontTextMesh> ();
		inapp_clicked = XMLParser.sInstance.getInappId ("ingamepower");

		if(s_inapp_manager.Inappprice_localize!=null && s_inapp_manager.Inappprice_localize.ContainsKey (inapp_clicked)) 
		{	
			buy_btn_txt.Text = s_inapp_manager.Inappprice_localize [inapp_clicked];
		}
		inapp_clicked=string.Empty;

		buy_btn_txt = Tab_BuyCoins.Find ("coins_container/Container_6/btn_buy/title_text").GetComponent<EasyFontTextMesh> ();
		inapp_clicked = XMLParser.sInstance.getInappId ("multiplier");

		if(s_inapp_manager.Inappprice_localize!=null && s_inapp_manager.Inappprice_localize.ContainsKey (inapp_clicked)) 
		{	
			buy_btn_txt.Text = s_inapp_manager.Inappprice_localize [inapp_clicked];
		}
		inapp_clicked=string.Empty;
	}

	/// <summary>
	/// For bundles 1 to 6, builds the title from fixed counts joined to localized names, then sets
	/// the buy button's localized price for id "bundle"+i. For example, i of 2 gives "2
	/// &lt;inst_6_a&gt; + 3 &lt;inst_15_a&gt;". Each index from 1 to 6 has its own branch. An index
	/// outside that range would leave bundle_text null when it is used.
	/// </summary>
	void setbundles_text_localized()
	{
		string localized_text_string=string.Empty;
		for(int i=1;i<=6;i++)
		{
			TextMesh bundle_text=null;
			EasyFontTextMesh buy_btn_txt=null;
			string inapp_clicked=string.Empty;
			if(i==1)
			{
				bundle_text= Tab_Bundles.Find("bundle_container/Container_"+i+"/title_text").GetComponent<TextMesh>();
				localized_text_string="2 " + LocaleManager.instance.GetLocaleString("inst_6_a") + " + 2 " + LocaleManager.instance.GetLocaleString("inst_20_a");
				buy_btn_txt = Tab_Bundles.Find ("bundle_container/Container_" + i + "/btnBundles/title_text").GetComponent<EasyFontTextMesh> ();
			}
			else if(i==2)
			{
				bundle_text= Tab_Bundles.Find("bundle_container/Container_"+i+"/title_text").GetComponent<TextMesh>();
				localized_text_string="2 " + LocaleManager.instance.GetLocaleString("inst_6_a") + " + 3 " + LocaleManager.instance.GetLocaleString("inst_15_a");
				buy_btn_txt = Tab_Bundles.Find ("bundle_container/Container_" + i + "/btnBundles/title_text").GetComponent<EasyFontTextMesh> ();
			}
			else if(i==3)
			{
				bundle_text= Tab_Bundles.Find("bundle_container/Container_"+i+"/title_text").GetComponent<TextMesh>();
				localized_text_string="3 " + LocaleManager.instance.GetLocaleString("inst_15_a") + " + 3 " + LocaleManager.instance.GetLocaleString("inst_24_a");
				buy_btn_txt = Tab_Bundles.Find ("bundle_container/Container_" + i + "/btnBundles/title_text").GetComponent<EasyFontTextMesh> ();
			}	
			else if(i==4)
			{
				bundle_text= Tab_Bundles.Find("bundle_container/Container_"+i+"/title_text").GetComponent<TextMesh>();
				localized_text_string="3 " + LocaleManager.instance.GetLocaleString("inst_6_a") + " + 5 " + LocaleManager.instance.GetLocaleString("inst_24_a") + " + 3 " + LocaleManager.instance.GetLocaleString("inst_20_a");
				buy_btn_txt = Tab_Bundles.Find ("bundle_container/Container_" + i + "/btnBundles/title_text").GetComponent<EasyFontTextMesh> ();

				Debug.Log("4444");
			}
			else if(i==5)
			{
				bundle_text= Tab_Bundles.Find("bundle_container/Container_"+i+"/title_text").GetComponent<TextMesh>();
				localized_text_string="2 " + LocaleManager.instance.GetLocaleString("inst_15_a") + " + 1 " + LocaleManager.instance.GetLocaleString("time_Shop") + " " + LocaleManager.instance.GetLocaleString("shop_screen_6");
				buy_btn_txt = Tab_Bundles.Find ("bundle_container/Container_" + i + "/btnBundles/title_text").GetComponent<EasyFontTextMesh> ();
			}
			else if(i==6)
			{
				bundle_text= Tab_Bundles.Find("bundle_container/Container_"+i+"/title_text").GetComponent<TextMesh>();
				localized_text_string=string.Empty + LocaleManager.instance.GetLocaleString("shop_screen_5") + " + " + LocaleManager.instance.GetLocaleString("shop_screen_4");
				buy_btn_txt = Tab_Bundles.Find ("bundle_container/Container_" + i + "/btnBundles/title_text").GetComponent<EasyFontTextMesh> ();
			}
			// Titles are set here but not wrapped. Wrapping happens in call_Wrap once the page is
			// active.
			bundle_text.text=localized_text_string;
			inapp_clicked=XMLParser.sInstance.getInappId ("bundle"+i+string.Empty);

			if(s_inapp_manager.Inappprice_localize!=null && s_inapp_manager.Inappprice_localize.ContainsKey (inapp_clicked)) 
			{
				buy_btn_txt.Text = s_inapp_manager.Inappprice_localize [inapp_clicked];
			}
			inapp_clicked=string.Empty;
			buy_btn_txt=null;
			localized_text_string=string.Empty;
		}

	}

	/// <summary>
	/// Re-wraps the six bundle titles after their text changes. It does nothing while the bundles
	/// page is hidden.
	/// </summary>
	void call_Wrap()
	{
		if (Tab_Bundles.gameObject.activeSelf) 
		{
			for(int i=1;i<=6;i++)
			{
				Tab_Bundles.Find ("bundle_container/Container_" + i + "/title_text").GetComponent<WrapTextMesh>().Wrap();
			}
		}
	}




	/// <summary>
	/// Unlocks items by LAST_UNLOCKED_LEVEL. The coin container 5 unlocks at level 21. Power
	/// containers 1 to 4 unlock at levels 6, 15, 20 and 24. Bundle 2 and bundle 5 unlock at 15,
	/// bundle 1 at 20, and bundles 3, 4 and 6 at 24. For example, level 18 on the powers tab
	/// unlocks containers 1 and 2 only. This method only activates buttons and never re-locks them,
	/// so the locked look comes from the prefab's initial state.
	/// </summary>
	void SetPowerLockUnlock(int tab_no)
	{
		//coins
		if (tab_no == 1)  
		{
			if (Constants.LAST_UNLOCKED_LEVEL >= 21) 
			{
				Tab_BuyCoins.GetChild (0).Find ("Container_5/btn_buy").gameObject.SetActive (true);
				Tab_BuyCoins.GetChild (0).Find ("Container_5/icon_Lock").gameObject.SetActive (false);
			}

			// Applied after the level unlock, so an owned gift item shows the disabled button even
			// at level 21 or higher.
			if (PlayerPrefs.GetInt ("GiftUnlock", 0) == 1) 
			{
				Tab_BuyCoins.GetChild (0).Find ("Container_5/btn_disable").gameObject.SetActive (true);
				Tab_BuyCoins.GetChild (0).Find ("Container_5/btn_buy").gameObject.SetActive (false);	
			}
		} 
		else if (tab_no == 2) 
		{
			if (Constants.LAST_UNLOCKED_LEVEL >= 6) 
			{
				Tab_Power.GetChild (0).Find("Container_1/btnPower").gameObject.SetActive(true);
				Tab_Power.GetChild (0).Find("Container_1/icon_Lock").gameObject.SetActive(false);
			}
			if (Constants.LAST_UNLOCKED_LEVEL >= 15) 
			{
				Tab_Power.GetChild (0).Find("Container_2/btnPower").gameObject.SetActive(true);
				Tab_Power.GetChild (0).Find("Container_2/icon_Lock").gameObject.SetActive(false);
			}
			if (Constants.LAST_UNLOCKED_LEVEL >= 20) 
			{
				Tab_Power.GetChild (0).Find("Container_3/btnPower").gameObject.SetActive(true);
				Tab_Power.GetChild (0).Find("Container_3/icon_Lock").gameObject.SetActive(false);
			}
			if (Constants.LAST_UNLOCKED_LEVEL >= 24) 
			{
				Tab_Power.GetChild (0).Find("Container_4/btnPower").gameObject.SetActive(true);
				Tab_Power.GetChild (0).Find("Container_4/icon_Lock").gameObject.SetActive(false);
			}
		} 
		else if (tab_no == 3) 
		{
			if (Constants.LAST_UNLOCKED_LEVEL >= 20) 
			{
				Tab_Bundles.GetChild (0).Find("Container_1/btnBundles").gameObject.SetActive(true);
				Tab_Bundles.GetChild (0).Find("Container_1/icon_Lock").gameObject.SetActive(false);
			}
			if (Constants.LAST_UNLOCKED_LEVEL >= 15) 
			{
				Tab_Bundles.GetChild (0).Find("Container_2/btnBundles").gameObject.SetActive(true);
				Tab_Bundles.GetChild (0).Find("Container_2/icon_Lock").gameObject.SetActive(false);
				Tab_Bundles.GetChild (0).Find("Container_5/btnBundles").gameObject.SetActive(true);
				Tab_Bundles.GetChild (0).Find("Container_5/icon_Lock").gameObject.SetActive(false);
			}
			if (Constants.LAST_UNLOCKED_LEVEL >= 24) 
			{
				Tab_Bundles.GetChild (0).Find("Container_3/btnBundles").gameObject.SetActive(true);
				Tab_Bundles.GetChild (0).Find("Container_3/icon_Lock").gameObject.SetActive(false);
				Tab_Bundles.GetChild (0).Find("Container_4/btnBundles").gameObject.SetActive(true);
				Tab_Bundles.GetChild (0).Find("Container_4/icon_Lock").gameObject.SetActive(false);
				Tab_Bundles.GetChild (0).Find("Container_6/btnBundles").gameObject.SetActive(true);
				Tab_Bundles.GetChild (0).Find("Container_6/icon_Lock").gameObject.SetActive(false);

				// The owned check for bundle 6 is only reached at level 24 or higher, because
				// lower levels never activate its buy button.
				if (PlayerPrefs.GetInt ("coinMulti", 0) == 1 && PlayerPrefs.GetInt ("GiftUnlock", 0) == 1) {
					Tab_Bundles.GetChild (0).Find ("Container_6/btn_disable").gameObject.SetActive (true);
					Tab_Bundles.GetChild (0).Find ("Container_6/btnBundles").gameObject.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Shows Constants.COINS with comma grouping. For example, 12345 becomes "12,345". The "##,#"
	/// format has no required digits, so 0 would format as an empty string, which is why zero is
	/// written as "0" explicitly.
	/// </summary>
	void oncurrancyupdate()
	{
		EasyFontTextMesh curTextBox= transform.Find("Common_Tabs").Find("common_score").Find("coin_text").GetComponent<EasyFontTextMesh>();
		if(Constants.COINS==0)
		{
			curTextBox.Text = "0";
		}else{
			curTextBox.Text = Constants.COINS.ToString("##,#", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Mirrors OnEnable. Without a rescue screen, it resumes the freeze-timer sound if that timer
	/// is visible, otherwise the music, then clears the help flag and restores time scale 1. With a
	/// rescue screen, it sets that screen's volume back to 1. It then unsubscribes the handlers
	/// added in OnEnable, shows a pending mega-bonus popup outside gameplay, and syncs to the cloud
	/// after a purchase.
	/// </summary>
	void OnDisable()
	{
		if(GameObject.Find("p_rescuescreen")==null)
		{
			if(Constants.isGamePlayMode)
			{
				if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf)
				{
					s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.GetComponent<AudioSource>().Play();
					
				}else if (Constants.MUSIC_STATUS == 1 && PopupManager.sInstance.SoundObj.GetComponent<AudioSource>() != null)
				{
					PopupManager.sInstance.SoundObj.GetComponent<AudioSource> ().Play ();
				}
			}
			s_classic_gameplay.isHelpRunning=false;		
			Time.timeScale=1;
		}else{
			GameObject.Find("p_rescuescreen").GetComponent<AudioSource>().volume=1;
		}
		Gesture.onShortTapE -= shortTapEvent;
		PopupManager.OnCurrencyUpdated -= oncurrancyupdate;
		
		SuperSonicController.OnAdVideoCompleted -= VideoEndEvent;
		
		// A non-zero rewardPopUp value is the bonus id passed to the tiny bonus popup. This popup
		// is shown only outside gameplay mode.
		if(s_megaBonusManager.sInstance.rewardPopUp!=0 && !Constants.isGamePlayMode)
		{
			GameObject rewardsPopUp = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_bonusTinyPopup");
			rewardsPopUp.GetComponent<s_bonusTinypopup>().bonus_idToShow=s_megaBonusManager.sInstance.rewardPopUp;
			PopupManager.sInstance.pushScreen(rewardsPopUp);
		}
		

		
		if(Constants.MarketPlace=="google" || Constants.MarketPlace == "samsung"){
			if(PlayGameServices.isSignedIn() && has_purchased){
				CloudDataController.updateDataToCloud(0);
			}
		}
		
		// Once any in-app purchase is recorded, removes the banner from the first screen found,
		// checking in order the main screen, the game over screen and the level complete screen.
		if(PlayerPrefs.GetInt("AnyInAppDone",0)==1)
		{
			if(GameObject.Find("p_mainscreen"))
			{
				GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().Destroy_BannerObject();
			}
			else if(GameObject.Find("p_gameover"))
			{
				GameObject.Find("p_gameover").GetComponent<s_gameover>().Destroy_BannerObject();
			}
			else if(GameObject.Find("p_levelComplete"))
			{
				GameObject.Find("p_levelComplete").GetComponent<s_levelcomplete>().Destroy_BannerObject();
			}
		}
	}
	
	/// <summary>
	/// Called by the WatchVideo tween when it completes. If no video is available, it clears
	/// isVideoClicked so a later ad completion is not rewarded here, and it shows the no-video
	/// message.
	/// </summary>
	void OnWatchVideoBtnClick()
	{
		if(SuperSonicController.Instance.IsVideoAvailable(true))
		{
			SuperSonicController.Instance.ShowVideoAd(0,false,true);
		}
		else
		{
			isVideoClicked=false;
			PopupManager.sInstance.ShowMessage("NoVideo", string.Empty, string.Empty, 0);
		}
	}

	/// <summary>
	/// Ad completion handler. It rewards only once per click; RewardGiven clears isVideoEndCalled
	/// for the next video.
	/// </summary>
	void VideoEndEvent()
	{
		if(!isVideoEndCalled && isVideoClicked)
		{
			isVideoClicked=false;
			isVideoEndCalled=true;
			RewardGiven();
		}
	}
	
	
	/// <summary>
	/// Adds rewardValue (75) to the coins, updates the label and the shared currency display, then
	/// spawns a reward popup showing "+75" at a fixed position in front of the shop.
	/// </summary>
	void RewardGiven()
	{
		Constants.COINS+= rewardValue;
		EasyFontTextMesh curTextBox= transform.Find("Common_Tabs").Find("common_score").Find("coin_text").GetComponent<EasyFontTextMesh>();
		curTextBox.Text = Constants.COINS.ToString("##,#", CultureInfo.InvariantCulture);
		PopupManager.sInstance.UpdateGameCurrencyFromConstans();
		isVideoEndCalled=false;
		
		GameObject rewardsPopUp = PopupManager.sInstance.SpawnObjectFromResource("UIPrefabs","Coins_reward");
		rewardsPopUp.transform.localPosition=new Vector3(0,-2f,-8.1f);
		rewardsPopUp.transform.Find("txt-rewardCoin/txt_200").GetComponent<TextMesh>().text="+"+rewardValue;
	}

	/// <summary>
	/// Casts from the UI camera at the tap point, up to a distance of 20, against every layer
	/// except 9. It then dispatches on the hit object's name.
	/// </summary>
	void shortTapEvent(Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		// The 1 << 9 mask is inverted below, so the ray hits every layer except layer 9.
		int layerMask = 1 << 9;
		
		layerMask = ~layerMask;
		
		if (Physics.Raycast(ray, out hit, 20,layerMask)) 
		{
			// Name checks use Contains, so their order matters. "btn_buycoin" also contains
			// "btn_buy", so the tab check must come before the buy check, or tapping the coins tab
			// would start a purchase.
			if(hit.transform.name.Contains ("btn_buycoin") && allow_touch)
			{
				// The click sound plays only when switching to a tab that is not already visible.
				if (Constants.SOUND_STATUS == 1 && !Tab_BuyCoins.gameObject.activeSelf && GetComponent<AudioSource> ()!=null) 
				{
					GetComponent<AudioSource> ().Play ();
				}
				DisplayTab (1);
				showVideoAD=false;
			}else if(hit.transform.name.Contains ("btn_power") && allow_touch)
			{
				if (Constants.SOUND_STATUS == 1 && !Tab_Power.gameObject.activeSelf && GetComponent<AudioSource> ()!=null) 
				{
					GetComponent<AudioSource> ().Play ();
				}
				DisplayTab (2);
				showVideoAD=false;
			}else if(hit.transform.name.Contains ("btn_bundles") && allow_touch)
			{
				if (Constants.SOUND_STATUS == 1 && !Tab_Bundles.gameObject.activeSelf && GetComponent<AudioSource> ()!=null) 
				{
					GetComponent<AudioSource> ().Play ();
				}

				DisplayTab (3);
				showVideoAD=false;
			}
			else if(hit.transform.name.Contains ("btn_buy") && allow_touch)
			{
				allow_touch=true;
				PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject,(delay/2));
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x",-1.5f,"y",1.5f,"time", 0.5f,"ignoretimescale",true,"oncomplete","OnCoinBuyClick","oncompletetarget",this.transform.gameObject,"oncompleteparams",hit.transform));		
				showVideoAD=false;
			}else if(hit.transform.name.Contains ("btnPower") && allow_touch)
			{
				allow_touch=false;

				PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject,(delay/2));					
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x",-1.5f,"y",1.5f,"time", 0.5f,"ignoretimescale",true,"oncomplete","onPowerBuyClick","oncompletetarget",this.transform.gameObject,"oncompleteparams",hit.transform));				
				showVideoAD=false;	
			}else if(hit.transform.name.Contains ("btnBundles") && allow_touch)
			{
				allow_touch=false;
				PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject,(delay/2));
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x",-1.5f,"y",1.5f,"time", 0.5f,"ignoretimescale",true,"oncomplete","onBundlesBuyClick","oncompletetarget",this.transform.gameObject,"oncompleteparams",hit.transform));		
				showVideoAD=false;
			}
			else if(hit.transform.name.Contains ("WatchVideo")&& allow_touch)
			{
				isVideoClicked=true;								
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x",-1.5f,"y",1.5f,"time", 0.5f,"ignoretimescale",true,"oncomplete","OnWatchVideoBtnClick","oncompletetarget",this.transform.gameObject,"oncompleteparams",hit.transform));		
			}
			else if(hit.transform.name.Contains ("free_coins")&& allow_touch)
			{
				allow_touch=false;
				PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject,(delay/2));
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x",-1.5f,"y",1.5f,"time", 0.5f,"ignoretimescale",true,"oncomplete","onFreeCoinsClick","oncompletetarget",this.transform.gameObject));	
				showVideoAD=false;
			}
			else if(hit.transform.name.Contains ("common_score")&& allow_touch && !Tab_BuyCoins.gameObject.activeSelf)
			{
				if(hit.transform.GetComponent<iTween>()==null)
				{
					PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject,(delay/2));
				}
				DisplayTab(1);
				showVideoAD=false;
			}
			else if(hit.transform.name=="btnshop_Close"&& allow_touch)
			{
				allow_touch=false;
				PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject,(delay/2));
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x",-1.5f,"y",1.5f,"time", 0.5f,"ignoretimescale",true,"oncomplete","closePopup","oncompletetarget",this.transform.gameObject));		
			}
		}
	}

	/// <summary>
	/// Sends an analytics event for power numbers 1 to 4, tagged "From_Gameplay" when Location is
	/// "GamePlay_Power_Purchase" and "From_Shop" otherwise. Power 5 logs nothing.
	/// </summary>
	void LogFlurryForPowerBuy(int power_no)
	{
		if (power_no == 1) 
		{
			if(Location == "GamePlay_Power_Purchase")
			{
				PopupManager.logFlurryEvent("Shop","4_Purchase_OnFire_Power","From_Gameplay");
			}
			else
			{
				PopupManager.logFlurryEvent("Shop","4_Purchase_OnFire_Power","From_Shop");
			}
		}
		else if (power_no == 2) 
		{
			if(Location == "GamePlay_Power_Purchase")
			{
				PopupManager.logFlurryEvent("Shop","2_Purchase_Freeze_Timer_Power","From_Gameplay");
			}
			else
			{
				PopupManager.logFlurryEvent("Shop","2_Purchase_Freeze_Timer_Power","From_Shop");
			}
		}
		else if (power_no == 3)
		{
			if(Location == "GamePlay_Power_Purchase")
			{
				PopupManager.logFlurryEvent("Shop","5_Purchase_Hammer_Power","From_Gameplay");
			}
			else
			{
				PopupManager.logFlurryEvent("Shop","5_Purchase_Hammer_Power","From_Shop");
			}
		}
		else if (power_no == 4)
		{
			if(Location == "GamePlay_Power_Purchase")
			{
				PopupManager.logFlurryEvent("Shop","3_Purchase_Key_Locator_Power","From_Gameplay");
			}
			else
			{
				PopupManager.logFlurryEvent("Shop","3_Purchase_Key_Locator_Power","From_Shop");
			}
		}	
	}


	/// <summary>
	/// The id comes from the parent name after the underscore; for example, "Container_2" gives 2.
	/// int.Parse throws if that part is not a number. For ids 1 to 4, the price is checked, then
	/// deducted, then one power is added at list index id-1 and saved under id. For example, 800
	/// coins buying power 1 at 700 leaves 100. A shortfall, such as 500 coins against 550, switches
	/// to the coins tab and shows the not-enough message.
	/// </summary>
	void onPowerBuyClick(Transform Go)
	{
		int power_type_id=int.Parse(Go.parent.name.Split('_')[1]);
		if(power_type_id==1)
		{
			if(Constants.COINS>=power_1_coins)
			{
				has_purchased=true;
				int powerCount=1;
				Constants.COINS-=power_1_coins;
				// The list is zero-based while saved data uses the one-based id, so power 1 is
				// stored at index 0.
				XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count=XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count + powerCount;
				GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",power_type_id,XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count);
				string message_string=LocaleManager.instance.GetLocaleString("power_1_a");
				PopupManager.sInstance.ShowMessage ("powerPurchase", powerCount+" "+message_string, string.Empty, 0);
				PopupManager.isbackButtonAvailable=true;
				allow_touch=true;
				PopupManager.sInstance.UpdateGameCurrencyFromConstans();

				LogFlurryForPowerBuy(1);
			}else{
				DisplayTab(1);

				PopupManager.sInstance.ShowMessage ("NotEnoughCoins", string.Empty, string.Empty, 0);
				PopupManager.isbackButtonAvailable=true;
				allow_touch=true;
			}	
		}else if(power_type_id==2)
		{
			if(Constants.COINS>=power_2_coins)
			{
				has_purchased=true;
				int powerCount=1;
				Constants.COINS-=power_2_coins;
				XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count=XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count + powerCount;
				GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",power_type_id,XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count);
				string message_string=LocaleManager.instance.GetLocaleString("power_2_a");
				PopupManager.sInstance.ShowMessage ("powerPurchase", powerCount+" "+message_string, string.Empty, 0);
				PopupManager.sInstance.UpdateGameCurrencyFromConstans();
				PopupManager.isbackButtonAvailable=true;
				allow_touch=true;

				LogFlurryForPowerBuy(2);
			}else{
				DisplayTab(1);

				PopupManager.sInstance.ShowMessage ("NotEnoughCoins", string.Empty, string.Empty, 0);
				PopupManager.isbackButtonAvailable=true;
				allow_touch=true;
			}
		}else if(power_type_id==3)
		{
			if(Constants.COINS>=power_3_coins)
			{
				has_purchased=true;
				int powerCount=1;
				Constants.COINS-=power_3_coins;
				XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count=XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count + powerCount;
				GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",power_type_id,XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count);
				string message_string=LocaleManager.instance.GetLocaleString("power_3_a");
				PopupManager.sInstance.ShowMessage ("powerPurchase", powerCount+" "+message_string, string.Empty, 0);
				PopupManager.isbackButtonAvailable=true;
				allow_touch=true;
				PopupManager.sInstance.UpdateGameCurrencyFromConstans();

				LogFlurryForPowerBuy(3);
			}else{
				DisplayTab(1);

				PopupManager.sInstance.ShowMessage ("NotEnoughCoins", string.Empty, string.Empty, 0);
				PopupManager.isbackButtonAvailable=true;
				allow_touch=true;
			}
		}else if(power_type_id==4)
		{
			if(Constants.COINS>=power_4_coins)
			{
				has_purchased=true;
				int powerCount=1;
				Constants.COINS-=power_4_coins;
				XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count=XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count + powerCount;
				GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",power_type_id,XMLParser.sInstance.mlist_PowerDetails[power_type_id-1].count);
				string message_string=LocaleManager.instance.GetLocaleString("power_4_a");
				PopupManager.sInstance.ShowMessage ("powerPurchase", powerCount+" "+message_string, string.Empty, 0);
				PopupManager.isbackButtonAvailable=true;
				allow_touch=true;
				PopupManager.sInstance.UpdateGameCurrencyFromConstans();

				LogFlurryForPowerBuy(4);
			}else{
				DisplayTab(1);

				PopupManager.sInstance.ShowMessage ("NotEnoughCoins", string.Empty, string.Empty, 0);
				PopupManager.isbackButtonAvailable=true;
				allow_touch=true;
			}
		}else if(power_type_id==5)
		{
			if (PlayerPrefs.GetInt ("GiftUnlock", 0) == 0) 
			{
				if(Constants.COINS>=power_5_coins)
				{
					Constants.COINS-=power_5_coins;
					PlayerPrefs.SetInt("GiftUnlock",1);
					PopupManager.sInstance.ShowMessage ("powerPurchase", " Gift", string.Empty, 0);
					PopupManager.isbackButtonAvailable=true;
					allow_touch=true;
					PopupManager.sInstance.UpdateGameCurrencyFromConstans();
					has_purchased=true;
				} else {
					DisplayTab(1);
					
					PopupManager.sInstance.ShowMessage ("NotEnoughCoins", string.Empty, string.Empty, 0);
					PopupManager.isbackButtonAvailable=true;
					allow_touch=true;
				}	
			}
		}
	}

	/// <summary>
	/// Builds the analytics label for a bundle from its id. A tap logs
	/// "Tap_&lt;label&gt;_&lt;price&gt;", and a purchase logs
	/// "Successfully_Purchase_&lt;label&gt;_&lt;price&gt;". For example, an unpurchased bundle 3 at
	/// price text P logs "Tap_3_Freeze_Time_+_3_Key_Locator_P". An id outside 1 to 6 leaves the
	/// label empty.
	/// </summary>
	void logFlurryForBundles(int bundle_id,bool purchased,string bundle_price)
	{
		string flurryEvent_Tap_Button=string.Empty;
		if (bundle_id == 1) 
		{
			flurryEvent_Tap_Button = "2_Unicorn_+_2_Mighty_Mace";
		} else if (bundle_id == 2) {
			flurryEvent_Tap_Button = "2_Unicorn_+_3_Freeze_Time";
		}else if (bundle_id == 3) {
			flurryEvent_Tap_Button = "3_Freeze_Time_+_3_Key_Locator";
		}else if (bundle_id == 4) {
			flurryEvent_Tap_Button = "3_Unicorn_+_5_Key_Locator_+_3_Mighty_Mace";
		}else if (bundle_id == 5) {
			flurryEvent_Tap_Button = "2_Freeze_Timer_+_1_Time_Refill_Energy";
		}else if (bundle_id == 6) {
			flurryEvent_Tap_Button = "2x_Coins_Multiplier_+_3x_In_Game_Powers";
		}
		
		string flurryEvent;
		
		if(purchased)
		{
			flurryEvent_Tap_Button="Purchase_"+flurryEvent_Tap_Button;
			flurryEvent="Successfully_"+flurryEvent_Tap_Button+"_"+bundle_price;						
			PopupManager.logFlurryEvent("Shop","7_InApp_Bundle",flurryEvent);
		}
		else
		{
			flurryEvent="Tap_"+flurryEvent_Tap_Button+"_"+bundle_price;					
			PopupManager.logFlurryEvent("Shop","7_InApp_Bundle",flurryEvent);
		}
	}
	/// <summary>
	/// Takes the bundle id from the parent name, looks up the product id "bundle"+id, and reads the
	/// displayed price from the button's first child for analytics. It logs the tap, then asks
	/// s_inapp_manager to buy, passing false for bundle 6 and true for the others. Without internet
	/// access, it only shows a message and restores touch.
	/// </summary>
	void onBundlesBuyClick(Transform Go)
	{
		int bundle_id=int.Parse(Go.parent.name.Split('_')[1]);
		if(PopupManager.sInstance.isInternetAvailable())
		{
			string inapp_clicked=string.Empty;
			
			if(bundle_id==6)
			{
				string temp = "bundle6";
				// If the lookup returns an empty string, inapp_clicked stays empty and that empty
				// id is what gets requested.
				if ( XMLParser.sInstance.getInappId(temp) != string.Empty ) {
					inapp_clicked = XMLParser.sInstance.getInappId(temp);
				}
			}else{
				string temp = "bundle" + Go.parent.name.Split('_')[1];
				if ( XMLParser.sInstance.getInappId(temp) != string.Empty ) {
					inapp_clicked = XMLParser.sInstance.getInappId(temp);
				}
			}
			
			
			EasyFontTextMesh coin_text = Go.GetChild(0).GetComponent<EasyFontTextMesh>();
			string coin_price = coin_text.Text;
			
			allow_touch=true;
			logFlurryForBundles(bundle_id,false,coin_price);
			if(bundle_id==6)
			{
				allow_touch=true;
				Inapp_Response=1;					
				startThreshold_inapp();				
				
				// On success, the callback stops tweens on this object, clears the pending flag,
				// records that an in-app purchase happened, grants the bundle contents, saves the
				// purchase status, shows the success message and restores touch. Only this
				// bundle-6 branch sets has_purchased.
				s_inapp_manager.PurchaseProduct(inapp_clicked,false,delegate(bool didsucceded,string productID) 
				{
					if(didsucceded)
					{
						iTween.Stop(this.gameObject);
						Inapp_Response=0;
						
						PlayerPrefs.SetInt("AnyInAppDone",1);						
						
						onpurchaseSuccessofBundle(bundle_id);
						
						GameDataManager.sInstance.setStatus_Gamedata("purchaseStatus","value",1,1);						
						PopupManager.sInstance.ShowMessage ("purchaseSuccess", string.Empty, string.Empty, 0);
						
						has_purchased=true;
						
						PopupManager.isbackButtonAvailable=true;
						allow_touch=true;
						
						logFlurryForBundles(bundle_id,true,coin_price);						
					}
					else
					{
						iTween.Stop(this.gameObject);
						Inapp_Response=0;					
						PopupManager.sInstance.ShowMessage ("purchaseFailed", string.Empty, string.Empty, 0);
						PopupManager.isbackButtonAvailable=true;
						allow_touch=true;
						
						PopupManager.isbackButtonAvailable=true;
						PopupManager.sInstance.ShowMessage ("purchaseFailed", string.Empty, string.Empty, 0);
					}
				});
				
			}else{
				Inapp_Response=1;					
				startThreshold_inapp();					
				
				// The same flow as the bundle-6 branch, but without setting has_purchased.
				s_inapp_manager.PurchaseProduct(inapp_clicked,true,delegate(bool didsucceded,string productID) 
				{
					if(didsucceded)
					{
						iTween.Stop(this.gameObject);
						Inapp_Response=0;
						
						PlayerPrefs.SetInt("AnyInAppDone",1);						
						
						onpurchaseSuccessofBundle(bundle_id);
						
						GameDataManager.sInstance.setStatus_Gamedata("purchaseStatus","value",1,1);						
						PopupManager.sInstance.ShowMessage ("purchaseSuccess", string.Empty, string.Empty, 0);
						
						PopupManager.isbackButtonAvailable=true;
						allow_touch=true;
						
						logFlurryForBundles(bundle_id,true,coin_price);						
					}
					else
					{
						iTween.Stop(this.gameObject);
						Inapp_Response=0;					
						PopupManager.sInstance.ShowMessage ("purchaseFailed", string.Empty, string.Empty, 0);
						PopupManager.isbackButtonAvailable=true;
						allow_touch=true;
					}
				});
			}
			
		}else{				
			PopupManager.sInstance.ShowMessage ("NoInternet", string.Empty, string.Empty, 0);
			PopupManager.isbackButtonAvailable=true;
			allow_touch=true;
		}
	}
	
	/// <summary>
	/// Grants bundle contents. List index n corresponds to saved power id n+1. For example, bundle
	/// 4 adds 3 at index 0, 5 at index 3 and 3 at index 2, saving them as ids 1, 4 and 3. Bundle 5
	/// also refills energy to FULL_ENERGY. Bundle 6 sets both flags and the multiplier, then
	/// redraws the bundles tab so its button shows as owned.
	/// </summary>
	void onpurchaseSuccessofBundle(int bundle_id)
	{
		if(bundle_id==1)
		{
			XMLParser.sInstance.mlist_PowerDetails[0].count=XMLParser.sInstance.mlist_PowerDetails[0].count + 2;
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",1,XMLParser.sInstance.mlist_PowerDetails[0].count);						
			
			XMLParser.sInstance.mlist_PowerDetails[2].count=XMLParser.sInstance.mlist_PowerDetails[2].count + 2;
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",3,XMLParser.sInstance.mlist_PowerDetails[2].count);						
		}
		else if(bundle_id==2)
		{
			XMLParser.sInstance.mlist_PowerDetails[0].count=XMLParser.sInstance.mlist_PowerDetails[0].count + 2;
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",1,XMLParser.sInstance.mlist_PowerDetails[0].count);		
			
			XMLParser.sInstance.mlist_PowerDetails[1].count=XMLParser.sInstance.mlist_PowerDetails[1].count + 3;
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",2,XMLParser.sInstance.mlist_PowerDetails[1].count);						
		}
		else if(bundle_id==3)
		{
			XMLParser.sInstance.mlist_PowerDetails[1].count=XMLParser.sInstance.mlist_PowerDetails[1].count + 3;	
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",2,XMLParser.sInstance.mlist_PowerDetails[1].count);						
			
			XMLParser.sInstance.mlist_PowerDetails[3].count=XMLParser.sInstance.mlist_PowerDetails[3].count + 3;	
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",4,XMLParser.sInstance.mlist_PowerDetails[3].count);						
		}
		else if(bundle_id==4)
		{
			XMLParser.sInstance.mlist_PowerDetails[0].count=XMLParser.sInstance.mlist_PowerDetails[0].count + 3;
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",1,XMLParser.sInstance.mlist_PowerDetails[0].count);						
			
			XMLParser.sInstance.mlist_PowerDetails[3].count=XMLParser.sInstance.mlist_PowerDetails[3].count + 5;
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",4,XMLParser.sInstance.mlist_PowerDetails[3].count);						
			
			XMLParser.sInstance.mlist_PowerDetails[2].count=XMLParser.sInstance.mlist_PowerDetails[2].count + 3;
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",3,XMLParser.sInstance.mlist_PowerDetails[2].count);						
			
		}
		else if(bundle_id==5)
		{
			XMLParser.sInstance.mlist_PowerDetails[1].count=XMLParser.sInstance.mlist_PowerDetails[1].count + 2;	
			GameDataManager.sInstance.setStatus_Gamedata("powerCount","count",2,XMLParser.sInstance.mlist_PowerDetails[1].count);						
			
			Constants.energy=Constants.FULL_ENERGY;
		}
		else if(bundle_id==6)
		{
			Constants.coinMultiplier=2;
			PlayerPrefs.SetInt("GiftUnlock",1);
			PlayerPrefs.SetInt ("coinMulti", 1);
			DisplayTab (3);
		}
		// Refreshes the shared currency display for every bundle, including those that only change
		// power counts.
		PopupManager.sInstance.UpdateGameCurrencyFromConstans();
	}
	
	
	/// <summary>
	/// Logs a coin-shop analytics event of the form "Successful_" or "Tap_" followed by the item
	/// and the price text.
	/// </summary>
	void LogFLurryForCoins(string coin_value, string coins_price, bool purchased){
		string flurryEvent = string.Empty;
		if(purchased){
			flurryEvent = "Successful_"+coin_value+"_"+coins_price;
		} else {
			flurryEvent = "Tap_"+coin_value+"_"+coins_price;
		}
		if(flurryEvent!=string.Empty){
			PopupManager.logFlurryEvent("Shop","6_InApp_Coins",flurryEvent);
		}
	}
	
	
	/// <summary>
	/// Item 5 maps to product "ingamepower", item 6 to "multiplier", and other items to "coin"+n.
	/// Items 5 and 6 are one-time unlocks bought with false as the second argument. Coin packs are
	/// bought with true and add the amount shown on the pack's value label. Without internet
	/// access, the method only shows a message and restores touch.
	/// </summary>
	void OnCoinBuyClick(Transform GO)
	{
		if(PopupManager.sInstance.isInternetAvailable())
		{
			int coin_index=int.Parse(GO.parent.name.Split('_')[1]);
			
			string inapp_clicked=string.Empty;
			string inapp_name = string.Empty;
			if(coin_index==5)
			{
				inapp_name = "ingamepower";
				if(XMLParser.sInstance.getInappId(inapp_name)!=string.Empty)
				{
					inapp_clicked=XMLParser.sInstance.getInappId(inapp_name);
				}
			}else if(coin_index==6)
			{
				inapp_name = "multiplier";
				if(XMLParser.sInstance.getInappId (inapp_name)!=string.Empty)
				{
					inapp_clicked=XMLParser.sInstance.getInappId (inapp_name);
				}	
				Debug.Log ("6666");
			}else{
				// inapp_name is set only when the coin id is found. Otherwise the purchase is
				// requested with an empty id.
				if(XMLParser.sInstance.getInappId("coin"+GO.parent.name.Split('_')[1])!=string.Empty)
				{
					inapp_clicked=XMLParser.sInstance.getInappId("coin"+GO.parent.name.Split('_')[1]);
					
					inapp_name = "coin" + GO.parent.name.Split('_')[1];
				}
			}
			
			
			
			EasyFontTextMesh coin_text = GO.GetChild(0).GetComponent<EasyFontTextMesh>();
			string coin_price = coin_text.Text;
			
			if(coin_index==5 || coin_index == 6)
			{
				if(coin_index==5)
				{
					LogFLurryForCoins("3X_Ingame_Power",coin_price,false);
				}	
				else
				{
					LogFLurryForCoins("2X_Coin_Multiplier",coin_price,false);
				}
				Inapp_Response=1;					
				startThreshold_inapp();					
				
				s_inapp_manager.PurchaseProduct(inapp_clicked,false,delegate(bool didsucceded,string productID) 
				{
					Debug.Log ("DidSuccess"+didsucceded);
					if(didsucceded)
					{
						iTween.Stop(this.gameObject);
						Inapp_Response=0;
						
						// Marks the item as owned right away: it hides the tapped buy button,
						// shows the disabled button, and stores the flag that DisplayTab checks on
						// later visits.
						if(inapp_name == "ingamepower"){
							
							PlayerPrefs.SetInt("GiftUnlock",1);
							GO.gameObject.SetActive(false);
							Tab_BuyCoins.GetChild (0).Find ("Container_5/btn_disable").gameObject.SetActive (true);

							LogFLurryForCoins("Purchase_3X_Ingame_Power",coin_price,true);							
						}else if(inapp_name == "multiplier"){
							
							PlayerPrefs.SetInt("coinMulti",1);
							Constants.coinMultiplier=2;
							GO.gameObject.SetActive(false);
							Tab_BuyCoins.GetChild (0).Find ("Container_6/btn_disable").gameObject.SetActive (true);

							LogFLurryForCoins("Purchase_2X_Coin_Multiplier",coin_price,true);

						}
						has_purchased=true;
						
						PopupManager.sInstance.UpdateGameCurrencyFromConstans();
						PlayerPrefs.SetInt("AnyInAppDone",1);
						PopupManager.sInstance.ShowMessage ("purchaseSuccess", string.Empty, string.Empty, 0);
						GameDataManager.sInstance.setStatus_Gamedata("purchaseStatus","value",1,1);
						
						PopupManager.isbackButtonAvailable=true;
						allow_touch=true;
					}
					else
					{
						iTween.Stop(this.gameObject);
						Inapp_Response=0;							
						PopupManager.sInstance.ShowMessage ("purchaseFailed", string.Empty, string.Empty, 0);
						PopupManager.isbackButtonAvailable=true;
						allow_touch=true;
					}
				});
			}
			else
			{
				// Reads the coin amount by stripping all non-digits from the value label; for
				// example, "1,500 Coins" becomes 1500. A label with no digits leaves an empty
				// string, and int.Parse throws on it.
				int coins_value=int.Parse(Regex.Replace(GO.parent.Find ("value_text").GetComponent<TextMesh>().text, "[^0-9]+", string.Empty));
				LogFLurryForCoins(string.Empty+coins_value+"_Coins",coin_price,false);

				Inapp_Response=1;					
				startThreshold_inapp();					
				
				s_inapp_manager.PurchaseProduct(inapp_clicked,true,delegate(bool didsucceded,string productID) 
				{
					Debug.Log("Hello");
					if(didsucceded)
					{
						iTween.Stop(this.gameObject);
						Inapp_Response=0;
						
						// The amount is parsed from the label again at success time, so it
						// reflects the label text when the purchase completes, not the earlier
						// coins_value.
						Constants.COINS+= int.Parse(Regex.Replace(GO.parent.Find ("value_text").GetComponent<TextMesh>().text, "[^0-9]+", string.Empty));
						PopupManager.sInstance.UpdateGameCurrencyFromConstans();
						has_purchased=true;
						PlayerPrefs.SetInt("AnyInAppDone",1);
						
						PopupManager.sInstance.ShowMessage ("purchaseSuccess", string.Empty, string.Empty, 0);
						GameDataManager.sInstance.setStatus_Gamedata("purchaseStatus","value",1,1);
						
						PopupManager.isbackButtonAvailable=true;
						allow_touch=true;

						LogFLurryForCoins(string.Empty+coins_value+"_Coins",coin_price,true);
					}
					else
					{
						iTween.Stop(this.gameObject);
						Inapp_Response=0;					
						PopupManager.sInstance.ShowMessage ("purchaseFailed", string.Empty, string.Empty, 0);
						PopupManager.isbackButtonAvailable=true;
						allow_touch=true;
					}
				});		
			}
		}else{	
			PopupManager.sInstance.ShowMessage ("NoInternet", string.Empty, string.Empty, 0);
			PopupManager.isbackButtonAvailable=true;
			allow_touch=true;
		}
	}

	/// <summary>
	/// Buys a fixed product id without checking a per-item table. On success, it records that an
	/// in-app purchase happened and saves the purchase status. Touch is set true at the start and
	/// is not changed in either callback.
	/// </summary>
	void onRemoveAds()
	{
		allow_touch=true;
		if(PopupManager.sInstance.isInternetAvailable())
		{
			string inapp_clicked="com.example.game.removeads";
			
			
			Inapp_Response=1;					
			startThreshold_inapp();					
			
			s_inapp_manager.PurchaseProduct(inapp_clicked,false,delegate(bool didsucceded,string productID) 
			{
				if(didsucceded)
				{
					iTween.Stop(this.gameObject);
					Inapp_Response=0;
					PlayerPrefs.SetInt("AnyInAppDone",1);
					GameDataManager.sInstance.setStatus_Gamedata("purchaseStatus","value",1,1);
					PopupManager.sInstance.ShowMessage ("purchaseSuccess", string.Empty, string.Empty, 0);
				}
				else
				{
					iTween.Stop(this.gameObject);
					Inapp_Response=0;					
					PopupManager.sInstance.ShowMessage ("purchaseFailed", string.Empty, string.Empty, 0);
				}
			});		
		}else{	
			PopupManager.sInstance.ShowMessage ("NoInternet", string.Empty, string.Empty, 0);
			PopupManager.isbackButtonAvailable=true;
			allow_touch=true;
		}
	}

	/// <summary>
	/// Opens the free-coins screen above the shop. Its z is -7, so it sits in front, and its
	/// Location is set to "shopscreen" so that screen can tell where it was opened from. Touch is
	/// then restored.
	/// </summary>
	void onFreeCoinsClick()
	{
		GameObject gold_freecoins = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_morecoinscreen");
		PopupManager.sInstance.pushScreen(gold_freecoins);
		gold_freecoins.transform.position = new Vector3(0,0,-7);
		gold_freecoins.GetComponent<s_freecoinsScreen>().Location= "shopscreen";
		gold_freecoins=null;										
		
		allow_touch=true;
	}
	

	
	/// <summary>
	/// Closes the shop through the popup manager's back handling instead of disabling the object
	/// directly.
	/// </summary>
	void closePopup()
	{
		PopupManager.sInstance.onBackButtonPressed();
	}
	
	
	/// <summary>
	/// Every 0.5 seconds, shows s_FreeCashTimer.StartTime as minutes and seconds; for example, 125
	/// becomes "02m 05s.". Only the minutes component is shown, so 3725 also shows "02m 05s.".
	/// WaitForSeconds uses scaled time, so while OnEnable has time scale at 0 the display does not
	/// advance. When the time reaches zero or less, it clears the text, calls the completion method
	/// and leaves the loop.
	/// </summary>
	private IEnumerator UpdateDailyRewardTimer()
	{
		
		for(;;) 
		{
			yield return new WaitForSeconds(0.5f);						
			TimeSpan DateDiff = TimeSpan.FromSeconds(s_FreeCashTimer.StartTime);
			txtTimer.text = string.Format("{0:D2}m {1:D2}s",DateDiff.Minutes, DateDiff.Seconds )+".";
			
			if (s_FreeCashTimer.StartTime <= 0)
			{
				txtTimer.text = string.Empty;
				
				FreeCash_RewardCompleted();
				break;
			}
		}
		StopCoroutine("UpdateDailyRewardTimer");
		
	}
	
	/// <summary>
	/// Stops any running copy before starting a new one, so only one timer loop updates the text.
	/// Both calls use the method's name as a string, so the string must match the coroutine's name.
	/// </summary>
	public void Start_Timer_Reward()
	{
		StopCoroutine("UpdateDailyRewardTimer");
		StartCoroutine("UpdateDailyRewardTimer");
	}
	
	
	public void StopLoadingBar()
	{
	}
	
	/// <summary>
	/// Ends the timer coroutine by name. The coroutine calls this itself when the countdown reaches
	/// zero.
	/// </summary>
	public void FreeCash_RewardCompleted()
	{
		StopCoroutine("UpdateDailyRewardTimer");
	}
	
}
