/*
 * Shows the out-of-energy popup. On start it either logs analytics events or calls the free-life
 * popup, fills localized texts with the full-energy amount and the coin price of a refill, and
 * starts a coroutine that closes the popup once energy rises above zero. While enabled it listens
 * for taps and for the video-completed event. Each tap is raycast against the UI camera and routed
 * to close, ask-energy, coin refill or watch-video, and allow_touch debounces them. Energy is
 * restored here either by paying coins in OnReloadClick or by a completed video in RewardGiven,
 * and both set Constants.energy to FULL_ENERGY.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class s_no_energy_left : MonoBehaviour
{
	private Ray ray;							// The ray
	private RaycastHit hit;						// The raycast hit
	/// <summary>
	/// Cleared as a button is handled and set again by Enable_Click, OnReloadClick or Ask_Energy,
	/// so taps during a button animation are ignored.
	/// </summary>
	private bool allow_touch ;					// Touch allow flag

	/// <summary>
	/// Sent with the "5_Not_Enough_Energy_From" event in Start; when null that event is skipped.
	/// </summary>
	public string Location;
	/// <summary>
	/// Clicks stay disabled for this many seconds, and the tap effect and the video request use
	/// half of it.
	/// </summary>
	private float delay = 1f;

	TextMesh energyTimer;

	/// <summary>
	/// When true, OnDisable logs the close as a "Close" refill. Start clears it for the free-life
	/// case and OnReloadClick clears it for a coin refill.
	/// </summary>
	bool logCloseOnDisable = true;

	List<TextFormation> textFormations;

	/// <summary>
	/// Coin price of a refill; OnEnable sets it by tier before Start reads it.
	/// </summary>
	int requiredToReload = 200;

	void Start()
	{
		// A stored 0 means the free refill was not given yet, so the free-life popup is called
		// instead of logging. A stored 1 is advanced to 2, so the first-after-free event is logged
		// only once.
		if(PlayerPrefs.GetInt("freeEnergy_given", 0) == 0)
		{
			logCloseOnDisable= false;
			PopupManager.sInstance.Call_freeLifePopup();
		}
		else
		{
			if(PlayerPrefs.GetInt("freeEnergy_given", 0) == 1)
			{
				PlayerPrefs.SetInt("freeEnergy_given", 2);
				PopupManager.logFlurryEvent("Energy","3_No_Energy_After_First_Time_Free_Refill","Level_"+Constants.CURRENT_LEVEL);
			}
			PopupManager.logFlurryEvent("Energy","4_No_Energy_Left","Level_"+Constants.CURRENT_LEVEL);
			if(Location != null)
			{
				PopupManager.logFlurryEvent("Energy","5_Not_Enough_Energy_From",Location);
			}
			PopupManager.logFlurryEvent("Energy","1_Not_Enough_Energy","1");
		}
		allow_touch = true;

		// Without the friend list the layout is compacted: the reload button moves up and the
		// middle background shrinks to fill the gap.
		if(!Constants.EnableFacebook || !Constants.EnableFacebookFriendList)
		{
			transform.Find("Reload_Energy").localPosition = new Vector3(0f, -1.6f, -0.01f);
			transform.Find("BG/middle_image").GetComponent<tk2dTiledSprite>().dimensions = new Vector2(530f, 500f);
			transform.Find("BG/middle_image").localPosition = new Vector3(0f, 0.6f, 0.1f);
			transform.Find("BG/lower_border").localPosition = new Vector3(0f, -2.2f, 0.1f);
		}

		// ### and @@@ in the localized message become full energy and the refill price, e.g. 400
		// coins when the last unlocked level is 20.
		textFormations = new List<TextFormation>();
		textFormations.Add(new TextFormation("###", Constants.FULL_ENERGY.ToString()));
		textFormations.Add(new TextFormation("@@@", requiredToReload.ToString()));
		LocaleManager.instance.SetLocaleFormattedTextID(transform.Find("txt").gameObject, "out_of_energy_message_1", textFormations);
		textFormations.Clear(); textFormations = null;

		// For FR and EN the second message is shown as one centered, wrapped line; for other
		// locales it is split into two text meshes.
		textFormations = new List<TextFormation>();
		textFormations.Add(new TextFormation("###",  "0")); textFormations.Add(new TextFormation("@@@", "  "));
		string str = LocaleManager.instance.GetLocaleFormattedTextID_TextMesh("out_of_energy_message_2", textFormations);
		if(LocaleManager.instance.currentLocale == LocaleManager.Locales.FR || LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
		{
			transform.Find("vedioalternate/txt1").GetComponent<TextMesh>().text = str;
			transform.Find("vedioalternate/txt1").GetComponent<TextMesh>().anchor=TextAnchor.MiddleCenter;
			transform.Find("vedioalternate/txt1").GetComponent<TextMesh>().alignment = TextAlignment.Center;
			transform.Find("vedioalternate/txt1").localPosition = new Vector3(0f, 1.26f, 0f);
			transform.Find("vedioalternate/txt1").gameObject.AddComponent<WrapTextMesh>();
			transform.Find("vedioalternate/txt1").gameObject.GetComponent<WrapTextMesh>().desiredWidthOfMesh = 5f;
			transform.Find("vedioalternate/txt1").gameObject.GetComponent<WrapTextMesh>().Wrap();
			transform.Find("vedioalternate/txt2").gameObject.SetActive(false);
			transform.Find("vedioalternate/fb_login_text").gameObject.SetActive(false);
		}
		else
		{
			// Splits at each "1". The first piece loses any "+" and goes to txt1, and the trimmed
			// text after the first "1" goes to txt2.
			string[] spliting = System.Text.RegularExpressions.Regex.Split(str, "1");
			transform.Find("vedioalternate/txt1").GetComponent<TextMesh>().text = spliting[0].Replace("+",string.Empty);
			transform.Find("vedioalternate/txt2").GetComponent<TextMesh>().text = spliting[1].Trim();
			// A second piece under 6 characters moves both texts and the login label right.
			if(transform.Find("vedioalternate/txt2").GetComponent<TextMesh>().text.Length < 6)
			{
				transform.Find("vedioalternate/txt1").localPosition = new Vector3(0.9f, 1.26f, 0f);
				transform.Find("vedioalternate/txt2").localPosition = new Vector3(1.28f, 1.26f, 0f);
				transform.Find("vedioalternate/fb_login_text").localPosition = new Vector3(1.09f, 1.119f, 0.089f);
			}
		}

		energyTimer = transform.Find("vedioalternate/txtTimer").GetComponent<TextMesh>();
		transform.Find("vedioalternate/txtEnergy").GetComponent<TextMesh>().text = Constants.energy.ToString();
		energyTimer.text = "  "+s_Energy.txtDisplayTime;
		StartCoroutine("UpdateEnergyTimer");
	}

	/// <summary>
	/// Polls every half second of scaled time. Below full energy, a value of zero or less is
	/// clamped to 0 and the texts refresh, while any positive value closes the popup. At full
	/// energy it shows the full value and closes.
	/// </summary>
	IEnumerator UpdateEnergyTimer()
	{
		while(true)
		{			
			yield return new WaitForSeconds(0.5f);
			if(Constants.energy < Constants.FULL_ENERGY)
			{
				if(Constants.energy <= 0)
				{
					Constants.energy = 0;
				}
				else if(Constants.energy > 0)
				{
					PopupManager.sInstance.onBackButtonPressed();
					break;
				}
				transform.Find("vedioalternate/txtEnergy").GetComponent<TextMesh>().text = Constants.energy.ToString();
				energyTimer.text = "  "+s_Energy.txtDisplayTime;
			}
			else
			{
				transform.Find("vedioalternate/txtEnergy").GetComponent<TextMesh>().text = Constants.energy.ToString();
				energyTimer.text = Constants.FULL_ENERGY.ToString();
				PopupManager.sInstance.onBackButtonPressed();
				break;
			}
		}
		StopCoroutine("UpdateEnergyTimer");
	}

	void OnEnable()
	{
		// Tiers by last unlocked level: above 40 costs 750, above 30 costs 500, above 15 costs 400
		// and above 5 costs 200, so level 31 gives 500. Levels up to 5 keep the current value.
		if(Constants.LAST_UNLOCKED_LEVEL > 40) { requiredToReload = 750; }
		else if(Constants.LAST_UNLOCKED_LEVEL > 30) { requiredToReload = 500; }
		else if(Constants.LAST_UNLOCKED_LEVEL > 15) { requiredToReload = 400; }
		else if(Constants.LAST_UNLOCKED_LEVEL > 5) { requiredToReload = 200; }

		transform.Find("Reload_Energy/20bg/20").GetComponent<EasyFontTextMesh>().Text = requiredToReload.ToString();
		transform.Find("vedioalternate/refilBG/txt_2").GetComponent<TextMesh>().text=requiredToReload.ToString()+ string.Empty;

		// Registering to Events
		Gesture.onTouchDownE += new Gesture.TouchDownHandler(shortTapEvent);
		Gesture.onMouse1DownE += new Gesture.Mouse1DownHandler(shortTapEvent);
		// OnDisable removes these same three handlers, which keeps each one registered once per
		// enable.
		SuperSonicController.OnAdVideoCompleted += VideoEndEvent;

		// With internet and a google or samsung market, the prefab layout is kept; otherwise the
		// video button is hidden and the alternative block is shown.
		if(PopupManager.sInstance.isInternetAvailable() && (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")) { }
		else 
		{ 
			transform.Find("vedioalternate").gameObject.SetActive(true); 
			transform.Find("watchVideo").gameObject.SetActive(false); 
		}
	}

	void OnDisable()
	{
		// logCloseOnDisable is set to false before a coin refill, so only other closes are logged as
		// "Close".
		if(logCloseOnDisable)
		{
			PopupManager.logFlurryEvent("Energy","6_Energy_Refill_With","Close");
		}
		// Unregistering the Events
		Gesture.onTouchDownE  -= new Gesture.TouchDownHandler (shortTapEvent);
		Gesture.onMouse1DownE -= new Gesture.Mouse1DownHandler (shortTapEvent);
		SuperSonicController.OnAdVideoCompleted -= VideoEndEvent;
	}

	/// <summary>
	/// Short tap event for Touching android and IOS devices.
	/// </summary>
	/// <param name="pos">Position.</param>
	void shortTapEvent (Vector2 pos) 
	{
		// The first collider hit decides the action by a substring of its name, tested in this
		// order: close, ask energy, reload, video.
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);

		if (Physics.Raycast (ray, out hit)) {
			if(hit.transform.name.Contains("btn_close") && allow_touch == true) {
				allow_touch = false;
				onButtonClick(null);
				iTween.PunchScale (hit.transform.gameObject, iTween.Hash ("x", -1.5f, "y", 1.5, "time", .5f, "ignoretimescale", true, "oncomplete", "closePopup", "oncompletetarget", transform.gameObject));
			}
			else if(hit.transform.name.Contains("FB_AskEnergy") && allow_touch == true) {
				allow_touch = false;
				onButtonClick(hit.transform.gameObject);
				iTween.PunchScale (hit.transform.gameObject, iTween.Hash ("x", -1.5f, "y", 1.5, "time", .5f, "ignoretimescale", true, "oncomplete", "Ask_Energy", "oncompletetarget", transform.gameObject));
			}
			else if(hit.transform.name.Contains("Reload_Energy") && allow_touch == true) {
				allow_touch = false;
				iTween.PunchScale (hit.transform.gameObject, iTween.Hash ("x", -1.5f, "y", 1.5, "time", .5f, "ignoretimescale", true, "oncomplete", "OnReloadClick", "oncompletetarget", gameObject));
				onButtonClick(null);
			}
			else if(hit.transform.name.Contains("WatchVideo") && allow_touch == true) { 
				// isVideoClicked marks that this popup requested the video, so only then does
				// VideoEndEvent grant the reward.
				onButtonClick(hit.transform.gameObject); isVideoClicked = true;  Invoke("OnWatchVideoBtnClick", delay / 2f);
			}
		}
	}

	void OnWatchVideoBtnClick() 
	{
		// With no video available the flag is cleared again and a message is shown.
		if(SuperSonicController.Instance.IsVideoAvailable(true)) { SuperSonicController.Instance.ShowVideoAd(); }
		else  { isVideoClicked = false; PopupManager.sInstance.ShowMessage("NoVideo", string.Empty, string.Empty); }
	}
	bool isVideoClicked, isVideoEndCalled;

	/// <summary>
	/// Grants one reward per requested video; isVideoEndCalled blocks repeated completion events
	/// until RewardGiven clears it.
	/// </summary>
	void VideoEndEvent()
	{
		if(!isVideoEndCalled && isVideoClicked)
		{
			isVideoClicked = false;
			isVideoEndCalled = true;
			RewardGiven();
		}
	}
	void RewardGiven() {
		isVideoEndCalled = false;
		// Full energy lets UpdateEnergyTimer close the popup on its next tick.
		Constants.energy = Constants.FULL_ENERGY;
		GameObject lifeReward = PopupManager.sInstance.SpawnObjectFromResource("UIPrefabs", "Life_reward");
		lifeReward.transform.localPosition = new Vector3(0f, -2f, -8.1f);
	}

	/// <summary>
	/// Refills the energy with coins, or opens the shop when there are not enough coins.
	/// </summary>
	void OnReloadClick()
	{
		allow_touch = true;

		// E.g. 450 coins at a price of 400 leave 50 coins and refill energy; with 300 coins the
		// popup is removed and the shop opens, tagged with its source.
		if(Constants.COINS >= requiredToReload)
		{
			Constants.COINS -= 	requiredToReload;
			// Cleared before the destroy so OnDisable does not also log a close.
			logCloseOnDisable= false;
			PopupManager.logFlurryEvent("Energy","6_Energy_Refill_With","Coins");
			PopupManager.sInstance.UpdateGameCurrencyFromConstans();
			Constants.energy = Constants.FULL_ENERGY;
			Destroy(PopupManager.sInstance.popScreen());
		}
		else
		{
			Destroy(PopupManager.sInstance.popScreen());
			GameObject objShopPopup = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_shopscreen");
			PopupManager.sInstance.pushScreen(objShopPopup);
			objShopPopup.GetComponent<s_shopscreen>().Location = "Not_Enough_Energy";
		}
	}

	/// <summary>
	/// Closes the popup.
	/// </summary>
	void closePopup()
	{		
		PopupManager.sInstance.onBackButtonPressed ();
	}

	/// <summary>
	/// Raises the button click event.
	/// </summary>
	/// <param name="Go">Go.</param>
	void onButtonClick(GameObject Go)
	{
		// Enable_Click restores allow_touch after the same delay that clicks are disabled for.
		allow_touch = false;
		PopupManager.sInstance.AddButtonTapEffect (Go, delay / 2f);
		PopupManager.sInstance.disableClick (delay);
		Invoke ("Enable_Click", delay);
	}

	private void Ask_Energy()
	{
		allow_touch = true;
		// This popup is closed first, then the ask-energy screen is pushed.
		PopupManager.sInstance.onBackButtonPressed ();	
		GameObject askEnergyPopup = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_askenergyscreen");
		askEnergyPopup.GetComponent<s_FBAskEnergy>().called_screen="FreeCoins";
		PopupManager.sInstance.pushScreen (askEnergyPopup);
		askEnergyPopup = null; 
	}

	/// <summary>
	/// Enables the click.
	/// </summary>
	void Enable_Click()
	{
		allow_touch = true;
	}
}
