/*
 * Handles a rate-the-game popup. While enabled it listens for short taps, and it logs analytics
 * events when opened and on each answer. Each tap is ray-cast from the UI camera. The first hit on
 * yes or no locks further taps, plays a sound when sound is on, and runs a punch-scale tween whose
 * completion calls OnYesClick or OnNoClick. Yes stores rateusDone in PlayerPrefs and opens
 * Constants.RATE_US_URL. Events are named differently when GAMEMODETYPE is 2 than in other modes.
 */
using UnityEngine;

public class s_reviewGame : MonoBehaviour {
	Ray ray;
	RaycastHit hit;
	/// <summary>
	/// Where the popup was opened from. It is logged on Start outside mode 2 and skipped when
	/// empty.
	/// </summary>
	public string Location;
	TextMesh msg_txt;
	bool allow_touch=true;



	void OnEnable () {
		Gesture.onShortTapE+=shortTapEvent;
	}
	void OnDisable(){
		Gesture.onShortTapE-=shortTapEvent;
	}
	void Start()
	{
		if(Constants.GAMEMODETYPE==2)
		{
		PopupManager.logFlurryEvent("Rate_Us", "5_Rate_Open_From_Multiplayer", "1");
		}
		else
		{
			if(Location!=string.Empty)
			{
			PopupManager.logFlurryEvent("Rate_Us", "1_Rate_Us_Location", Location);
			}
		}
	}

	void shortTapEvent(Vector2 pos) {
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray ,out hit, 20)) {
			if(hit.transform.name.Contains("btn_yes")&&allow_touch)
			{
				// allow_touch is never set back to true, so each popup instance takes one answer.
				allow_touch=false;
				
				if(Constants.SOUND_STATUS == 1)
					if(Camera.main.GetComponent<AudioSource>()!=null) 
					{
					Camera.main.GetComponent<AudioSource>().Play();
					}

				if(Constants.GAMEMODETYPE==2)
				{
				PopupManager.logFlurryEvent("Rate_Us", "6_Multiplayer_Popup_Behaviour", "Yes");
				}
				else
				{
					PopupManager.logFlurryEvent("Rate_Us", "3_Rate_Us_YES", "Level-" + Constants.CURRENT_LEVEL.ToString());
					PopupManager.logFlurryEvent("Rate_Us", "2_Rate_Us_Popup_Behaviour", "Yes");
				}

				// ignoretimescale lets the punch play even if time is frozen. The yes action waits
				// for the half-second tween.
				iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y",1.5, "time",.5f,"ignoretimescale",true,
				                                                        "oncomplete","OnYesClick","oncompletetarget",gameObject));
			}
			else if(hit.transform.name.Contains("btn_no")&&allow_touch)
			{
				allow_touch=false;
				
				// Not now plays this popup's own AudioSource, while yes plays the main camera's.
				if(Constants.SOUND_STATUS == 1)
					if(GetComponent<AudioSource>()!=null) 
					{
					GetComponent<AudioSource>().Play();
					}
				if(Constants.GAMEMODETYPE==2)
				{
					PopupManager.logFlurryEvent("Rate_Us", "6_Multiplayer_Popup_Behaviour", "No");
				}
				else
				{
				PopupManager.logFlurryEvent("Rate_Us", "4_Rate_Us_Not_Now", "Level-" + Constants.CURRENT_LEVEL.ToString());
				PopupManager.logFlurryEvent("Rate_Us", "2_Rate_Us_Popup_Behaviour", "Not Now");
				}
				iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y",1.5, "time",.5f,"ignoretimescale",true,"oncomplete","OnNoClick","oncompletetarget",gameObject));
			}
		}
		
	}
	
	void OnNoClick(){
		PopupManager.sInstance.onBackButtonPressed();
	}
	
	void OnYesClick(){
		// The flag is stored before the URL opens and before the popup closes.
		PlayerPrefs.SetInt("rateusDone",1);
		Application.OpenURL(Constants.RATE_US_URL);
		PopupManager.sInstance.onBackButtonPressed();
	}
}
