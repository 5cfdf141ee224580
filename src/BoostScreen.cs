/*
 * Pauses the game while this popup is shown and offers a rewarded video or a way to close. Taps
 * are raycast from the UI camera, and the name of the object hit picks the branch: the video
 * button asks for an ad, and an object named "black" plays a sound and closes the popup. When the
 * ad-completed event follows a click, a reward prefab is spawned and the popup closes three
 * seconds later. Each disable starts the level, and it also calls StartOnFire only if the reward
 * was granted.
 */
using UnityEngine;

public class BoostScreen : MonoBehaviour 
{
	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Both tap branches are gated by this flag: a tap clears it and Enable_Click sets it again
	/// after delay seconds, so taps within one second are ignored.
	/// </summary>
	private bool allow_touch=true;
	private float delay = 1f;
	/// <summary>
	/// isVideoClicked records that this screen asked for the ad; isVideoEndCalled limits the reward
	/// to one per showing and is read and reset in OnDisable.
	/// </summary>
	private bool isVideoClicked, isVideoEndCalled;

	void OnEnable()
	{
		Constants.isGamePaused = true;
		Gesture.onShortTapE += shortTapEvent;
		SuperSonicController.OnAdVideoCompleted+=VideoEndEvent;
	}

	void OnDisable()
	{
		Constants.isGamePaused = false;
		// startLevel runs on every disable, whichever way the popup was closed.
		s_classic_gameplay.sInstance.startLevel ();
		if (isVideoEndCalled) {
			s_classic_gameplay.sInstance.StartOnFire ();
		}
		isVideoEndCalled = false;

		Gesture.onShortTapE -= shortTapEvent;
		SuperSonicController.OnAdVideoCompleted-=VideoEndEvent;
	}

	void shortTapEvent(Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray, out hit, 20.0f))
        {
			if(hit.transform.name.Contains("btn_watchVideo") && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);			
				isVideoClicked = true;
				// With delay = 1 the ad is requested after 0.5 s, once the tap effect from
				// onButtonClick has had time to play.
				Invoke ("OnWatchVideoBtnClick", delay / 2);
			}
			else if(hit.transform.name.Contains("black") && allow_touch)
			{
				allow_touch=false;
				Invoke("Enable_Click",delay);
				if (Constants.SOUND_STATUS == 1)
					if(GetComponent<AudioSource>()!=null)
						GetComponent<AudioSource>().Play();
				
				Invoke("OnNoClick", delay / 2);				
			}
		}
	}

	void OnNoClick()
	{			
		Constants.isGamePaused = false;		
		PopupManager.sInstance.onBackButtonPressed();		
	}

	void onButtonClick(GameObject Go)
	{
		allow_touch=false;
		PopupManager.sInstance.disableTouchAvailable();
		PopupManager.sInstance.AddButtonTapEffect(Go, delay / 2);		
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click",delay);
	}

	void Enable_Click() 
	{		
		allow_touch = true;
	}

	void OnWatchVideoBtnClick()
    {      
		if(SuperSonicController.Instance.IsVideoAvailable(true))
        {
			SuperSonicController.Instance.ShowVideoAd();
			
        }else{          
			// Clearing the flag here means a later completion event grants nothing when no ad was
			// actually shown.
			isVideoClicked = false;			
			PopupManager.sInstance.ShowMessage("NoVideo","","",0);
        }
    }
	void VideoEndEvent(){
		if(!isVideoEndCalled && isVideoClicked){			
			isVideoClicked = false;
			isVideoEndCalled = true;
			RewardGiven();
		}
	}

	void RewardGiven()
	{
		GameObject Go = PopupManager.sInstance.SpawnObjectFromResource("UIPrefabs", "Power_reward");
		Go.transform.localPosition = new Vector3(0, -2, -8.1f);		
        // The popup closes through OnNoClick 3 s after the reward object appears.
        Invoke("OnNoClick", 3f);
	}
}
