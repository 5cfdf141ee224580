/*
 * Runs the rescue offer in classic gameplay. Enabling it freezes time, pauses the timer and music
 * audio, prices the continue by level, and subscribes to taps and to ad-video completion;
 * disabling it restores the audio and removes those handlers. Continue spends coins to revive,
 * back leads to the game-over routine, and watch-video shows an ad whose completion grants a
 * smaller revive. GO chooses the kind of revive: when it is set, the spider blast plays on it;
 * otherwise the timer blast runs. allowTouch, isVideoClicked and isVideoEndCalled guard against
 * repeated taps and repeated video callbacks.
 */
using UnityEngine;
using System;

public class s_rescueScreen : MonoBehaviour {

    Ray ray;
	RaycastHit hit ;
	/// <summary>
	/// Optional. When assigned, any rescue plays the spider blast on it instead of the timer blast.
	/// </summary>
	public Transform	GO;
	bool allowTouch=true;
	/// <summary>
	/// Seconds that taps stay locked after continue or back. Half of it times the tap effect and
	/// the delayed game over.
	/// </summary>
	float delay=1.5f;

	/// <summary>
	/// Set only when the player starts a video from this screen, so completion events from other ad
	/// requests are ignored.
	/// </summary>
	bool isVideoClicked ;

	/// <summary>
	/// Blocks a second completion callback while the reward sequence runs; RewardGiven clears it.
	/// </summary>
	bool isVideoEndCalled;

	/// <summary>
	/// Coin price of continue. Levels 5 and below keep this initial 200.
	/// </summary>
	int requiredToReload = 200;

	void Start(){
		// The ping-pong pulse ignores timescale, so it keeps animating while time is frozen.
		iTween.ScaleTo (transform.Find ("buttons/btn_continue").gameObject ,iTween.Hash ("ignoretimescale", true,"x", 1.02f,"y", 0.99f, "speed",0.12f ,"loopType",iTween.LoopType.pingPong,"easeType",iTween.EaseType.linear));
		if(Constants.SOUND_STATUS==1)GetComponent<AudioSource>().Play();
	}
	void OnEnable()
	{
		if(s_classic_gameplay.sInstance.timer_box.GetComponent<AudioSource>().isPlaying)
		{
			s_classic_gameplay.sInstance.timer_box.GetComponent<AudioSource>().Pause();
		}
		if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf == true)
		{
			s_classic_gameplay.sInstance.timer_box.Find ("timer_bg").Find ("freezeTimer").GetComponent<AudioSource>().Pause();
		}
		if(Constants.MUSIC_STATUS == 1)
			if(PopupManager.sInstance.SoundObj.GetComponent<AudioSource>()!=null) 
		{
			PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Pause();
			
		}
        
		// Every tween in this class sets ignoretimescale, so the popup still animates while
		// gameplay is halted.
		Time.timeScale=0;
		s_classic_gameplay.sInstance.start_move_skull();
		Constants.isGamePaused=true;
		// Both gesture events feed the same handler, and OnDisable removes both.
		Gesture.onTouchUpE+=shortTapEvent;
		Gesture.onMouse1UpE+=shortTapEvent;


        SuperSonicController.OnAdVideoCompleted += VideoEndEvent;


        // Example: level 35 fails the >40 test, passes >30 and costs 500; level 3 fails every test
        // and stays at 200.
        if (Constants.CURRENT_LEVEL > 40)
            requiredToReload = 750;
        else if (Constants.CURRENT_LEVEL > 30)
            requiredToReload = 500;
        else if (Constants.CURRENT_LEVEL > 15)
            requiredToReload = 400;
        else if (Constants.CURRENT_LEVEL > 5)
            requiredToReload = 200;
        transform.Find("buttons/btn_continue/txt_coin").GetComponent<EasyFontTextMesh>().Text = requiredToReload.ToString();

        // Without internet the watch-video option is hidden, and the timer and text are moved to
        // fill its space.
        if (!PopupManager.sInstance.isInternetAvailable())
        {
            transform.Find("watchVideo").gameObject.SetActive(false);

            transform.Find("buttons").Find("time").localPosition = new Vector3(0f, -1.07f, 0f);
            transform.Find("buttons").Find("txt").localPosition = new Vector3(0f, -0.078f, 0f);
        }
    }

	void OnDisable()
	{
		s_classic_gameplay.sInstance.rescueOnScreen = false;

		// When a freeze timer is showing, its sound resumes instead of the music.
		if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf == true)
		{
			s_classic_gameplay.sInstance.timer_box.Find ("timer_bg").Find ("freezeTimer").GetComponent<AudioSource>().Play();
		}
		else if(Constants.MUSIC_STATUS == 1)
			if(PopupManager.sInstance.SoundObj.GetComponent<AudioSource>()!=null) 
		{
			PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Play();
		}
		Constants.isGamePaused=false;
		Gesture.onTouchUpE-=shortTapEvent;
		Gesture.onMouse1UpE-=shortTapEvent;

		SuperSonicController.OnAdVideoCompleted -= VideoEndEvent;
	}
	void shortTapEvent(Vector2 pos) {
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray ,out hit, 20)) {
			if(hit.transform.name.Contains("btn_continue")&&allowTouch)
			{
				allowTouch=false;
				onButtonClick(hit.transform.gameObject);
				// The scale tween is used for its completion callback, which re-enables taps after
				// delay seconds.
				iTween.ScaleTo(gameObject,iTween.Hash("x",1,"y",1,"time",delay,"easeType","linear","ignoretimescale",true,"oncomplete","Enable_Click","oncompletetarget",gameObject));


				PopupManager.logFlurryEvent("Game Play", "7_Use_Rescue_From", "Level_" + Constants.CURRENT_LEVEL.ToString());
				PopupManager.logFlurryEvent("Game Play", "8_Use_Rescue", "1");

				OnContinueButton();
			}
			else if(hit.transform.name.Contains("btn_back")&&allowTouch)
			{
				allowTouch=false;
				iTween.ScaleTo(gameObject,iTween.Hash("x",1,"y",1,"time",delay,"easeType","linear","ignoretimescale",true,"oncomplete","Enable_Click","oncompletetarget",gameObject));
				// Time resumes first, because Invoke runs on scaled time and would never fire at
				// timeScale 0.
				Time.timeScale=1;
				onButtonClick(hit.transform.gameObject);
				Invoke("OnGameoverButton", delay/2);
			}
			else if(hit.transform.name.Contains("WatchVideo")&&allowTouch)
			{
				onButtonClick(hit.transform.gameObject);                
				isVideoClicked = true;
                OnWatchVideoBtnClick();
            }
		}
	}


    void OnWatchVideoBtnClick()
    {

        // If no video is available, the click is undone and a NoVideo message is shown.
        if (SuperSonicController.Instance.IsVideoAvailable(true))
        {
            SuperSonicController.Instance.ShowVideoAd(0f, false, true);
        }
        else
        {
            isVideoClicked = false ;
            PopupManager.sInstance.ShowMessage("NoVideo", string.Empty, string.Empty);
            allowTouch = true;
        }
    }

	void VideoEndEvent()
	{
		// A completion counts only once per video click.
		if(!isVideoEndCalled&&isVideoClicked)
		{
			isVideoClicked = false ;
			isVideoEndCalled=true;
			if(GO!=null)
			{
				isVideoEndCalled=false;
				Time.timeScale=1;
				Constants.isGamePaused=false;
				RewardGiven();
			}
			else
			{
				// Time is still frozen here. A reward effect spawns, the clock effect follows at
				// 2.6 s through onClock, and RewardGiven runs at 3 s on a tween attached to the
				// last tapped object.
				GameObject clockEffect = PopupManager.sInstance.SpawnObjectFromResource("UIPrefabs", "rescue_reward");
				clockEffect.transform.localPosition = new Vector3(0f, -2f, -8.1f);

				iTween.ScaleTo(gameObject,iTween.Hash("x",1f,"y",1,"time",2.6f,"ignoretimescale",true,"oncomplete","onClock","oncompletetarget",gameObject));
				iTween.ScaleTo(hit.transform.gameObject, iTween.Hash("x",1f, "y",1, "time",3, 
					"ignoretimescale", true,"oncomplete","RewardGiven","oncompletetarget",gameObject));
			}
		}
	}

	void onClock(){
		GameObject clockEffect = PopupManager.sInstance.SpawnObjectFromResource("UIPrefabs", "Clock");
		clockEffect.transform.localPosition = new Vector3(0f, 0.45f, -8.1f);
	}


	/// <summary>
	/// Pops this screen and grants the video reward: the spider blast on GO, or
	/// timerblastaniamation(10), compared with 60 for a paid continue.
	/// </summary>
	void RewardGiven()
	{
		isVideoEndCalled=false;
		Destroy(PopupManager.sInstance.popScreen());
		allowTouch=true;
		if(GO!=null)
		{
			Constants.isGamePaused=false;
			s_classic_gameplay.sInstance.spiderblastaniamation(GO);
			Time.timeScale=1;
			
		}
		else
		{
			s_classic_gameplay.sInstance.timerblastaniamation (10);
		}
	}

	void onButtonClick(GameObject Go){
		allowTouch=false;
		// The tap effect is skipped while the button already has a tween, so effects don't stack.
		if(Go.GetComponent<iTween>()==null)
		{
			PopupManager.sInstance.AddButtonTapEffect ( Go , delay/2 );
		}
	}
	void Enable_Click(){
		allowTouch=true;
	}
	void OnContinueButton()
	{
		// Example: with 450 coins and a price of 400, 50 coins remain and the screen closes. With
		// 300 coins the shop screen is pushed, and this screen stays underneath it.
		if(Constants.COINS >= requiredToReload)
		{
			Time.timeScale=1;
			Constants.isGamePaused=false;
			Constants.COINS -= requiredToReload;
			PopupManager.sInstance.UpdateGameCurrencyFromConstans();
			Destroy(PopupManager.sInstance.popScreen());
			allowTouch=true;
			
			if(GO!=null)
			{
				s_classic_gameplay.sInstance.spiderblastaniamation(GO);
			}
			else
			{
				s_classic_gameplay.sInstance.timerblastaniamation (60);
			}
		}
		else
		{
			GameObject shopScreen = PopupManager.sInstance.SpawnObjectFromResource("prefabs","p_shopscreen");
			 PopupManager.sInstance.pushScreen(shopScreen) ;
			allowTouch=true;
		}
		
	}
	void OnGameoverButton()
	{
		Destroy(PopupManager.sInstance.popScreen());
		s_classic_gameplay.sInstance.CallMyGameOver();
	}

	void OnBackClick(){
		PopupManager.sInstance.onBackButtonPressed();
		PopupManager.sInstance.disableClick(1f);
	}
	
	/// <summary>
	/// Pops and destroys the top two screens of the popup stack and leaves gameplay mode.
	/// </summary>
	void OnQuitClick(){
		Destroy(PopupManager.sInstance.popScreen());
		Destroy(PopupManager.sInstance.popScreen());
		PopupManager.sInstance.disableClick(1f);
		Constants.isGamePlayMode = false;
	}
	
	void OnResumeClick(){
		PopupManager.sInstance.onBackButtonPressed();
		PopupManager.sInstance.disableClick(1f);
	}
	

}
