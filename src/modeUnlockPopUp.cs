/*
 * Shows a popup that unlocks the fun or multiplayer mode once a rewarded video is watched. Start
 * reads the requested mode from s_mainscreen and fills in the title and message. Taps are raycast
 * from the UI camera, and each button plays a punch animation before its handler runs. The yes
 * path shows a video, and the ad-completed event then saves the unlock in PlayerPrefs, refreshes
 * the main screen buttons and closes the popup.
 */
using UnityEngine;

public class modeUnlockPopUp : MonoBehaviour {
	private Ray ray;
	private RaycastHit hit;	
	
	private bool allow_touch = true;
	private float delay = 1.0f;
    /// <summary>
    /// This is never reset, so one popup instance grants the reward at most once.
    /// </summary>
    private bool isVideoEndCalled = false;
    /// <summary>
    /// Set only by the yes path, so completed ads started elsewhere do not grant this reward.
    /// </summary>
    private bool isVideoClicked = false;

    private string ModeName = string.Empty;

	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps a hidden popup from reacting;
		// removal works because delegates compare equal by target and method.
		Gesture.onShortTapE += new Gesture.ShortTapHandler(shortTapEvent);
        SuperSonicController.OnAdVideoCompleted += VideoEndEvent;
	}
	
	void Start()
	{
        if(s_mainscreen.instance.ModeName == "FunMode")
        {
            ModeName = "FunMode";
            transform.Find("ModeName_txt").GetComponent<LocaleText>().SetLocaleTextID("funmode_button_text");
            string message = transform.Find("msg_txt").GetComponent<TextMesh>().text;
            // Replaces the "###" placeholder in the message with this mode's fixed number.
            message = message.Replace("###", "7");
            transform.Find("msg_txt").GetComponent<TextMesh>().text = message;
        }
        else if(s_mainscreen.instance.ModeName == "MultiPlayerMode")
        {
            ModeName = "MultiPlayerMode";
            transform.Find("ModeName_txt").GetComponent<LocaleText>().SetLocaleTextID("main_screen_3");
            string message = transform.Find("msg_txt").GetComponent<TextMesh>().text;
            message = message.Replace("###", "10");
            transform.Find("msg_txt").GetComponent<TextMesh>().text = message;
        }

        // Clears the request so a later popup does not reuse it.
        s_mainscreen.instance.ModeName = string.Empty;
    }

	void OnDisable()
	{
		Gesture.onShortTapE -= new Gesture.ShortTapHandler(shortTapEvent);
        SuperSonicController.OnAdVideoCompleted -= VideoEndEvent;
	}
	
	private void shortTapEvent(Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
	
		// Only colliders within 20 units of the camera can be hit.
		if(Physics.Raycast(ray, out hit, 20))
		{
			if(hit.transform.name.Contains("btn_freeUnlock") && allow_touch)
			{
                allow_touch = false;
				if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null)
				{
					Camera.main.GetComponent<AudioSource>().Play();	
				}								
				
				// OnYesClick runs once the 0.5 s punch finishes, with the button tapped (a later tap
				// overwrites hit); ignoretimescale keeps it running while the game is paused.
				iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f, "ignoretimescale",true, "oncomplete", "OnYesClick", "oncompletetarget", gameObject, "oncompleteparams", hit.transform.gameObject));
			}	
            else if(hit.transform.name.Contains("btn_No") && allow_touch)
            {
                allow_touch = false;
                if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null)
				{
					Camera.main.GetComponent<AudioSource>().Play();	
				}								
				
				iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f, "ignoretimescale",true, "oncomplete", "OnNoClick", "oncompletetarget", gameObject, "oncompleteparams", hit.transform.gameObject));
            }
		}
	}

    void OnNoClick(GameObject button)
    {
        onButtonClick(button);
        PopupManager.sInstance.onBackButtonPressed();
    }

    void OnYesClick(GameObject button)
    {
        onButtonClick(button);
        isVideoClicked = true;
        // The video is requested half a second after the tap handling finishes.
        Invoke("OnWatchVideoBtnClick", 0.5f);
    }

    void VideoEndEvent()
    {
        // Both flags must agree, so a repeated or unrelated completion event is ignored.
        if (!isVideoEndCalled && isVideoClicked)
        {
            isVideoClicked = false;
            isVideoEndCalled = true;
            RewardGiven();
        }
    }

    void RewardGiven()
    {
        if(ModeName == "MultiPlayerMode")
		{
			PlayerPrefs.SetInt("multiplayerUnlocked", 2);
		}
		else if(ModeName == "FunMode")
		{
			PlayerPrefs.SetInt("funModeUnlocked", 2);
		}

        // The PlayerPrefs value is saved even if the main screen is gone; only the button refresh
        // is skipped.
        if(s_mainscreen.instance != null)
        {
            if(ModeName == "MultiPlayerMode")
			{
				s_mainscreen.instance.manage_buttons(1);
			}
			else if(ModeName == "FunMode")
			{
				s_mainscreen.instance.manage_buttons(2);
			}
        }
        ModeName = string.Empty;
        PopupManager.sInstance.onBackButtonPressed();
    }

    void OnWatchVideoBtnClick()
    {
        if (SuperSonicController.Instance.IsVideoAvailable(true))
        {          
            SuperSonicController.Instance.ShowVideoAd(0f, false, true);
        }
        else
        {
            // Clearing the flag lets the player try Yes again later without a stale ad granting
            // the reward.
            isVideoClicked = false;
            PopupManager.sInstance.ShowMessage("NoVideo", string.Empty, string.Empty, 0);            
        }
    }

    void onButtonClick(GameObject Go)
	{
		allow_touch = false;		
		// allow_touch is already false from the tap; taps come back after delay, which is 1 second
		// by default.
		Invoke("Enable_Click", delay);		
	}
	
	void Enable_Click()
	{
		allow_touch = true;
	}



}
