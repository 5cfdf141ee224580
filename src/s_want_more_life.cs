/*
 * Runs the out-of-energy popup, which shows a localized energy message and a refill countdown and
 * handles three buttons: close, buy a full refill for coins, or watch a rewarded video. A
 * coroutine polls the shared Constants.energy every half second and closes the popup once energy
 * is full, which is how the video reward ends the popup. Taps go through a single allow_touch gate
 * and are deferred so the button's tap effect plays before the action.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class s_want_more_life : MonoBehaviour
{

	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Cleared by each handled tap and set again by Enable_Click one second (delay) later, so
	/// repeat taps in that window are ignored.
	/// </summary>
	bool allow_touch = true;
	float delay = 1;
	/// <summary>
	/// Coin price of a full refill, set by level tier in OnEnable; at level 5 or below it keeps its
	/// current value, 200 at first.
	/// </summary>
	int requiredCoins=200;
	private TextMesh energyTimer;
	/// <summary>
	/// Last energy value written into the message; the text is rebuilt only when Constants.energy
	/// differs from it.
	/// </summary>
	int current_energy;
	private TextMesh msg_txt;
	List<TextFormation> textFormations;
	/// <summary>
	/// isVideoClicked ties an ad-completion event to a video started here; isVideoEndCalled stops
	/// one completion from rewarding twice.
	/// </summary>
	bool isVideoClicked, isVideoEndCalled;

	IEnumerator UpdateEnergyTimer()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			// Below full: clamp negatives to zero, refresh the message on change, and keep the
			// countdown text current, padded with three spaces.
			if(Constants.energy < Constants.FULL_ENERGY)
			{
				if(Constants.energy < 0)
					Constants.energy = 0;
				if(Constants.energy != current_energy)
				{
					current_energy = Constants.energy;
					textFormations.Clear ();
                    textFormations.Add(new TextFormation("###", (current_energy).ToString()));
                    textFormations.Add(new TextFormation("@@@", " "));
                    LocaleManager.instance.SetLocaleFormattedTextID(msg_txt.gameObject, "out_of_energy_message_2", textFormations);
				}
				energyTimer.text = "   "+s_Energy.txtDisplayTime;
			}
			else
			{
				// At full: show the maximum, close the popup and leave the loop, so the popup
				// closes within half a second of energy filling.
				if(Constants.energy != current_energy)
				{
					current_energy = Constants.energy;
					textFormations.Clear ();
                    textFormations.Add(new TextFormation("###", (current_energy).ToString()));
                    textFormations.Add(new TextFormation("@@@", " "));
                    LocaleManager.instance.SetLocaleFormattedTextID(msg_txt.gameObject, "out_of_energy_message_2", textFormations);
				}
				energyTimer.text = Constants.FULL_ENERGY.ToString();
				PopupManager.sInstance.onBackButtonPressed();
				break;
			}
		}
		StopCoroutine("UpdateEnergyTimer");
	}

	// Use this for initialization
	void Start ()
	{
		energyTimer = transform.Find ("txtTimer").GetComponent<TextMesh> ();

		if(Constants.energy < 0)
			Constants.energy = 0;

		current_energy = Constants.energy;
		energyTimer.text = "   "+s_Energy.txtDisplayTime;

		textFormations = new List<TextFormation>();
		msg_txt = transform.Find ("txt1").GetComponent<TextMesh> ();
        // In the localized text, "###" is replaced by the energy count and "@@@" by a space.
        textFormations.Add(new TextFormation("###", (current_energy).ToString()));
        textFormations.Add(new TextFormation("@@@", " "));
        LocaleManager.instance.SetLocaleFormattedTextID(msg_txt.gameObject, "out_of_energy_message_2", textFormations);
		StartCoroutine ("UpdateEnergyTimer");
	}

	void OnEnable ()
	{
		Gesture.onTouchDownE += shortTapEvent;
		Gesture.onMouse1DownE += shortTapEvent;

		// Example: level 35 fails the 40 check and passes the 30 check, so the price is 500.
		if(Constants.LAST_UNLOCKED_LEVEL > 40)
		{
			requiredCoins = 750;
		}
		else if(Constants.LAST_UNLOCKED_LEVEL > 30)
		{
			requiredCoins = 500;
		}
		else if(Constants.LAST_UNLOCKED_LEVEL > 15)
		{
			requiredCoins = 400;
		}
		else if(Constants.LAST_UNLOCKED_LEVEL > 5)
		{
			requiredCoins = 200;
		}

		transform.Find ("refilBG/txt_2").GetComponent<TextMesh> ().text = requiredCoins.ToString();
		// Paired with the unsubscribes in OnDisable so a hidden popup neither reacts to taps nor
		// grants video rewards.
		SuperSonicController.OnAdVideoCompleted += this.VideoEndEvent;
	}

	void OnDisable ()
	{
		PopupManager.isTouchAvailable = true;
		Gesture.onTouchDownE -= shortTapEvent;
		Gesture.onMouse1DownE -= shortTapEvent;
		SuperSonicController.OnAdVideoCompleted -= this.VideoEndEvent;
	}

	void shortTapEvent(Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		if (Physics.Raycast (ray, out hit))
		{
			if (hit.transform.name.Contains ("btn_wantenergy_close") && allow_touch)
			{
				allow_touch = false;
				onButtonClick(hit.transform.gameObject);
				// Each action waits delay/2 (0.5 s), the same length as the tap effect, so the
				// effect plays first.
				Invoke("closePopup",delay/2);
			}		
			else if (hit.transform.name.Contains ("Refil_Energy") && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				Invoke("btnRefillClick",delay/2);
			}
			else if (hit.transform.name.Contains ("WatchVideo") && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				isVideoClicked = true;
				Invoke("OnWatchVideoBtnClick",delay/2);
			}
		}
	}

	void OnWatchVideoBtnClick()
	{
		// With no video, the click flag is cleared so a later completion event gives no reward
		// here.
		if (SuperSonicController.Instance.IsVideoAvailable (true))
		{
			SuperSonicController.Instance.ShowVideoAd(0f, false, true);
		}
		else
		{
			isVideoClicked = false;
			PopupManager.sInstance.ShowMessage ("NoVideo",string.Empty,string.Empty,0);
		}
	}

	void VideoEndEvent()
	{
		if (!isVideoEndCalled && isVideoClicked )
		{
			isVideoClicked = false;
			isVideoEndCalled = true;
			RewardGiven();
		}
	}

	void RewardGiven()
	{
		// Resets the guard so a later video from this popup can reward again.
		isVideoEndCalled = false;

		// Filling energy lets UpdateEnergyTimer close the popup on its next poll.
		Constants.energy = Constants.FULL_ENERGY;
		GameObject lifeReward = PopupManager.sInstance.SpawnObjectFromResource ("UIPrefabs", "Life_reward");
		lifeReward.transform.localPosition = new Vector3 (0f, -2f, -8.1f);
	}

	void closePopup()
	{
		PopupManager.sInstance.onBackButtonPressed();
	}

	void btnRefillClick()
	{
		// Example: 450 coins and a price of 400 leave 50 and fill energy; with 300 coins the shop
		// screen is pushed instead.
		if(Constants.COINS >= requiredCoins)
		{
			Constants.COINS -= requiredCoins;
			PopupManager.sInstance.UpdateGameCurrencyFromConstans();
			Constants.energy = Constants.FULL_ENERGY;
			Destroy(PopupManager.sInstance.popScreen());
		}
		else
		{
			GameObject shopScreen = PopupManager.sInstance.SpawnObjectFromResource ("prefabs","p_shopscreen");
			PopupManager.sInstance.pushScreen (shopScreen);
		}
	}

	void onButtonClick(GameObject Go)
	{
		allow_touch = false;
		PopupManager.sInstance.AddButtonTapEffect( Go,delay/2);
		// Popup clicks stay blocked for the full delay (1 s), the same moment Enable_Click reopens
		// this popup's own gate.
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click",delay);
	}
	void Enable_Click()
	{
		allow_touch = true;
	}
}
