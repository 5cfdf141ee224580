/*
 * Pause popup for gameplay. While enabled it sets Time.timeScale to 0, pauses timer and music
 * audio, stops the gameplay timer and blocks the back button; when disabled it restores the time
 * scale, resumes music and restarts the timer. OnEnable runs before Start, and Start's scale tween
 * chains on_Complete and then setBackAvail, which re-enable touches and the back button. The
 * tweens ignore the time scale, so they still run while paused. Taps toggle the sound and music
 * settings or, after a button tween, resume, quit or retry, with callQuitConfirm deciding whether
 * quit or retry needs a confirmation popup.
 */
using UnityEngine;
using System.Linq;

public class s_pauseScreen : MonoBehaviour 
{
	private Ray ray;							// The ray
	private RaycastHit hit;						// The raycast hit
	/// <summary>
	/// Sprites of the active layout's sound and music buttons, chosen in OnEnable by game mode and
	/// swapped on each toggle.
	/// </summary>
	private tk2dSprite sound_btn ;
	private tk2dSprite music_btn ;

	#region Methods inherited from MonoBehaviour class
	
	void Start()
	{		
		// Disable the sound and general controls for the game
		if(Constants.MUSIC_STATUS == 1 && PopupManager.sInstance.SoundObj.GetComponent<AudioSource>() != null) PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Pause();
		// The timer box's audio is paused only while it is playing.
		if(s_classic_gameplay.sInstance.timer_box.GetComponent<AudioSource>().isPlaying)
		{
			s_classic_gameplay.sInstance.timer_box.GetComponent<AudioSource>().Pause();
		}
		s_classic_gameplay.sInstance.stopTimerCall();
		iTween.ScaleTo(transform.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.5f, "ignoretimescale", true, "oncomplete", "on_Complete", "oncompletetarget", transform.gameObject));
		
		// Each goal entry's id, count and status is passed to setGoalDetails.
		if(GameDataManager.mList_GamePlay_GoalList != null && GameDataManager.mList_GamePlay_GoalList.Count > 0)
		{
			foreach (GamePlay_goalList g in GameDataManager.mList_GamePlay_GoalList) 
			{
				GameDataManager.setGoalDetails(g.goalId, g.totalcount,g.status);
			}
		}
		if(!Constants.isGamePaused)
		{
		    Constants.isGamePaused = true;
		}
		
	}

	/// <summary>
	/// Second tween in the chain; its completion calls setBackAvail.
	/// </summary>
	void on_Complete()
	{
			iTween.ScaleTo(transform.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.4f, "ignoretimescale", true, "oncomplete", "setBackAvail", "oncompletetarget", transform.gameObject));
	}
	
	void setBackAvail()
	{
		allowTouch = true;
		PopupManager.isbackButtonAvailable = true;
		
	}

	void OnEnable () 
	{
		//Set Back to false so that user wont close the popup directly by pressing back button
		PopupManager.sInstance.disableClick();
		// Touches and back stay off until setBackAvail runs at the end of the opening tweens.
		PopupManager.isbackButtonAvailable = false;

		if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf)
		{
			s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").GetComponent<AudioSource>().Pause();
		}

		// Freezes scaled time for the whole pause; OnDisable sets it back to 1.
		Time.timeScale = 0f;
		allowTouch=false;

		if(!Constants.isGamePaused)
		{
		    Constants.isGamePaused= true;
		}
		
		// Mode 2 uses the dual button set; every other mode uses the classic set.
		if(Constants.GAMEMODETYPE == 2)
		{
			transform.Find("buttons_classic").gameObject.SetActive(false);
			transform.Find("buttons_dual").gameObject.SetActive(true);
			sound_btn = transform.Find("buttons_dual").Find("sound").GetComponent<tk2dSprite>();
			music_btn = transform.Find("buttons_dual").Find("music").GetComponent<tk2dSprite>();
		}
		else
		{
			sound_btn = transform.Find("buttons_classic").Find("sound").GetComponent<tk2dSprite>();
			music_btn = transform.Find("buttons_classic").Find("music").GetComponent<tk2dSprite>();
		}
		// Picks the sprite by swapping "disable" and "active" in the current sprite name, so a
		// name ending in _disable becomes _active when the status is 1. A name already in the
		// matching state is unchanged.
		sound_btn.spriteId = sound_btn.GetSpriteIdByName((Constants.SOUND_STATUS == 1) ? sound_btn.CurrentSprite.name.Replace("disable", "active") : sound_btn.CurrentSprite.name.Replace("active", "disable"));
		music_btn.spriteId = music_btn.GetSpriteIdByName((Constants.MUSIC_STATUS == 1) ? music_btn.CurrentSprite.name.Replace("disable", "active") : music_btn.CurrentSprite.name.Replace("active", "disable"));
		
		Gesture.onTouchDownE  += new Gesture.TouchDownHandler(shortTapEvent);
		Gesture.onMouse1DownE += new Gesture.Mouse1DownHandler(shortTapEvent);
	}
	
	void OnDisable () 
	{
		// The soundtrack is resumed only when the freeze timer is inactive.
		Time.timeScale=1f;

		if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf)
		{
			if(Constants.SOUND_STATUS == 1) { }
		}
		else
		{
			if(Constants.MUSIC_STATUS == 1 && PopupManager.sInstance.SoundObj.GetComponent<AudioSource>() != null) PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Play();
		}

		Constants.isGamePaused = false;
		Gesture.onTouchDownE  -= new Gesture.TouchDownHandler(shortTapEvent);
		Gesture.onMouse1DownE -= new Gesture.Mouse1DownHandler(shortTapEvent);
		// On level 12 with the bar help shown, the timer is not restarted. Otherwise clicks pause
		// for 1 second and the gameplay timer starts again.
		if(Constants.CURRENT_LEVEL == 12 && GameObject.Find("p_BarHelp") != null)	{ PopupManager.sInstance.disableClick(); }
		else { PopupManager.sInstance.disableClick(1f);	s_classic_gameplay.sInstance.StartTimer();	}
	}
	
	#endregion
	
	#region Numeric Variables
	
	/// <summary>
	/// Half of it is the length of the button tap effect.
	/// </summary>
	private float delay = 1f;
	private bool allowTouch = true;
	
	#endregion
	
	#region Events Implementation
	
	void OnSoundClick () 
	{
		// Toggles between 1 and 0, saves the value and swaps the button sprite.
		Constants.SOUND_STATUS = (Constants.SOUND_STATUS == 1) ? 0 : 1;
		GameDataManager.sInstance.setStatus_Gamedata("soundStatus", "value", 1, Constants.SOUND_STATUS);
		sound_btn.spriteId = sound_btn.GetSpriteIdByName((Constants.SOUND_STATUS == 1) ? sound_btn.CurrentSprite.name.Replace("disable", "active") : sound_btn.CurrentSprite.name.Replace("active", "disable"));
	}
		
	void OnMusicClick () 
	{
		Constants.MUSIC_STATUS = (Constants.MUSIC_STATUS == 1) ? 0 : 1;
		GameDataManager.sInstance.setStatus_Gamedata("musicStatus", "value", 1, Constants.MUSIC_STATUS);
		music_btn.spriteId = music_btn.GetSpriteIdByName((Constants.MUSIC_STATUS == 1) ? music_btn.CurrentSprite.name.Replace("disable", "active") : music_btn.CurrentSprite.name.Replace("active", "disable"));
		// Turning music off stops PopupManager's soundtrack source, and turning it on plays it.
		if(Constants.MUSIC_STATUS == 0)
		{
			if(PopupManager.sInstance.SoundObj.GetComponent<AudioSource>() != null) PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Stop();
		}
		else
		{
			if(PopupManager.sInstance.SoundObj.GetComponent<AudioSource>() != null) PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Play();
		}
	}
	
	void shortTapEvent (Vector2 pos) 
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		// 512 is bit 9. Inverting it makes the raycast, limited to 20 units, hit every layer
		// except layer 9.
		int mask = 512;
		mask = ~mask;
				
		if (Physics.Raycast (ray, out hit, 20,mask)) {
			// Names are tested in order and the first substring match wins. The toggles play the
			// camera's click sound when sound is on and need no tween.
			if(hit.transform.name.Contains("music") && allowTouch == true) 
			{ 
				if(Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null) { Camera.main.GetComponent<AudioSource>().Play(); }
				Invoke("OnMusicClick", 0f);
			}
			else if(hit.transform.name.Contains("sound") && allowTouch == true) 
			{ 
				if(Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null) { Camera.main.GetComponent<AudioSource>().Play(); }
				Invoke("OnSoundClick", 0f);
			}
			else if(hit.transform.name.Contains("btn_back") && allowTouch == true) 
			{
				onButtonClick(hit.transform.gameObject);
				// Back and reload both reach callQuitConfirm through oncompleteparams: false means
				// quit and true means retry.
				iTween.PunchScale (hit.transform.gameObject, iTween.Hash ("x", -1.5f, "y", 1.5, "time", .5f, "ignoretimescale", true, "oncomplete", "callQuitConfirm", "oncompletetarget", transform.gameObject, "oncompleteparams", false));
			}
			else if(hit.transform.name.Contains("btn_resume") && allowTouch == true) 
			{
				onButtonClick(hit.transform.gameObject);
				iTween.PunchScale (hit.transform.gameObject, iTween.Hash ("x", -1.5f, "y", 1.5, "time", .5f, "ignoretimescale", true, "oncomplete", "OnResumeClick", "oncompletetarget", transform.gameObject ));
			}
			else if(hit.transform.name.Contains("btn_reload") && allowTouch == true) 
			{
				onButtonClick(hit.transform.gameObject);
				if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf)
				{
					s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").GetComponent<AudioSource>().Stop();
				} 
				
				iTween.PunchScale (hit.transform.gameObject, iTween.Hash ("x", -1.5f, "y", 1.5, "time", .5f, "ignoretimescale", true, "oncomplete", "callQuitConfirm", "oncompletetarget", transform.gameObject, "oncompleteparams", true));
			}			
		}	
	}

	/// <summary>
	/// Blocks further taps and plays the tap effect; callQuitConfirm sets allowTouch back to true
	/// once quit or retry is handled.
	/// </summary>
	void onButtonClick(GameObject Go)
	{
		allowTouch = false;
		PopupManager.sInstance.AddButtonTapEffect (Go, (delay / 2f));
	}
	
	void Enable_Click()
	{
		allowTouch = true;
	}
	
	public void callQuitConfirm(bool levelRetry)
	{
		// Early levels and levels where no bubble was shot skip the confirmation; a level past 5
		// with no shot gets its energy back, capped at FULL_ENERGY. A match is left through the
		// multiplayer banner.
		if(Constants.GAMEMODETYPE == 2 && !levelRetry)
		{
			PopupManager.sInstance.pushScreen (PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_MultiplayerBanner"));
		}
		else if(Constants.CURRENT_LEVEL <= 5 || s_classic_gameplay.sInstance.bubbleTapped == false)
		{
			// E.g. leaving level 8 without a shot, with energy 4 and a cap of 5, restores energy
			// to 5; at the cap it stays 5.
			if(s_classic_gameplay.sInstance.bubbleTapped == false && Constants.CURRENT_LEVEL > 5)
			{ 
				Constants.energy++; 
				if(Constants.energy >= Constants.FULL_ENERGY) { Constants.energy = Constants.FULL_ENERGY; } 
			}
			if(levelRetry == true) { OnReLoadClick(); }
			else { OnQuitClick(); }
		}
		else if(Constants.GAMEMODETYPE == 3 && Constants.LAST_UNLOCKED_LEVEL <= 5)
		{
			if(levelRetry == true) { OnReLoadClick(); }
			else { OnQuitClick(); }
		}
		else
		{
			GameObject objQuitConfirmPopup = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_quitConfirm");
			PopupManager.sInstance.pushScreen (objQuitConfirmPopup);
			// The confirmation popup is told whether it confirms a retry or a quit.
			objQuitConfirmPopup.GetComponent<s_quitConfirm>().LevelRetry = levelRetry;
		}
		allowTouch = true;
	}
	
	public void OnReLoadClick()
	{
		// Level 12 resets the bar help flag and removes the bar help screen if it is open.
		if(Constants.CURRENT_LEVEL == 12 )
		{
			PlayerPrefs.SetInt("bar_help",0);
			if(GameObject.Find("p_BarHelp") != null)
			{
				Destroy (PopupManager.sInstance.popScreen());
			}
		}
		PopupManager.logFlurryEvent("Game Play","2_Levels_Retry","Level_"+Constants.CURRENT_LEVEL);
		// The pause popup is closed before the gameplay object named p_gameplay_classic, or else
		// p_gameplay_fun, is reset.
		PopupManager.sInstance.onBackButtonPressed();
		PopupManager.sInstance.disableClick(1f);
		if(GameObject.Find("p_gameplay_classic") != null) { GameObject.Find("p_gameplay_classic").GetComponent<s_classic_gameplay>().callReset(); }
		else if(GameObject.Find("p_gameplay_fun") != null) { GameObject.Find("p_gameplay_fun").GetComponent<s_classic_gameplay>().callReset(); }
	}
	
	void OnBackClick()
	{		
		PopupManager.sInstance.onBackButtonPressed();
		PopupManager.sInstance.disableClick(1f);
	}
	
	public void OnQuitClick()
	{
		// The full time is level entry 0's time plus the stored extraTime count times timeontap,
		// e.g. 60 + 2 × 5 = 70. Outside mode 3, the level's saved time grows by this total minus
		// time_value, e.g. 70 − 25 adds 45, and the XML is saved.
		int timerValue=Levelmanager.LevelList[0].time;
		int extraTime=0;
		if(PlayerPrefs.GetInt("extraTime",0) > 0)
		{
			extraTime = PlayerPrefs.GetInt("extraTime",0)*Levelmanager.LevelList[0].timeontap;
		}
		if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf &&  Constants.SOUND_STATUS == 1)
		{
			s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").GetComponent<AudioSource>().Stop();
		}	
		timerValue+=extraTime;
		if(Constants.GAMEMODETYPE != 3)//Added for challenge not to update the LevelData
		{
			// First throws if no level element has the current level's id.
			var data = GameDataManager.xDocLevelData.Descendants("level").Where(level => int.Parse(level.Attribute("id").Value) == Constants.CURRENT_LEVEL).First();
			data.Attribute("time").Value = (int.Parse(data.Attribute("time").Value)+(timerValue - s_classic_gameplay.sInstance.time_value)).ToString();
			GameDataManager.xDocLevelData.Save(GameDataManager.levelDataURL);
		}
		if(Constants.CURRENT_LEVEL == 12 )
		{
			PlayerPrefs.SetInt("bar_help",0);
		}
		// Pops and destroys the pause popup, then the bar help screen when present, then one more
		// screen. After that it pushes the level screen for mode 1 or the main screen otherwise.
		Destroy(PopupManager.sInstance.popScreen());

		if(GameObject.Find("p_BarHelp")) { Destroy(PopupManager.sInstance.popScreen()); }
		Destroy(PopupManager.sInstance.popScreen());
		PopupManager.sInstance.disableClick(1f);
		Constants.isGamePlayMode = false;
		if(GameObject.Find("p_txt_anim")) { Destroy(GameObject.Find("p_txt_anim")); }

		if(Constants.GAMEMODETYPE == 1) { PopupManager.sInstance.pushScreen (PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_levelScreen")); }
		else { PopupManager.sInstance.pushScreen (PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_mainscreen")); }
	}
	
	/// <summary>
	/// Destroying the popup triggers OnDisable, which restores the time scale, music and timer.
	/// </summary>
	void OnResumeClick()
	{
			// Enabling the sound and general controls for the game
		if(s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").gameObject.activeSelf && Constants.SOUND_STATUS == 1)
		{
			s_classic_gameplay.sInstance.timer_box.Find("timer_bg").Find("freezeTimer").GetComponent<AudioSource>().Play();
		}
		Destroy(PopupManager.sInstance.popScreen());
		// With the bar help open on level 12, click handling is left as it is.
		if(Constants.CURRENT_LEVEL == 12 && GameObject.Find("p_BarHelp") != null) { /* if Bar help */ }
		else { PopupManager.sInstance.disableClick(1f); }
	}

	#endregion
}
