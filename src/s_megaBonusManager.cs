/*
 * Runs the timed retention rewards and the local notifications built from them. On first launch it
 * stores Unix-second stamps in PlayerPrefs for bonus days 3, 7, 14 and 28 and for the one- and
 * two-day mode unlocks. CheckForNewDay compares the clock with those stamps on Awake (once the
 * policy flag is set) and on each resume, marks a due day and queues a popup through
 * setRewardPopup. setnotifications turns the same stamps into scheduled notifications on pause or
 * quit. Resume and CallOnEnable read the notification the app was opened from, then unlock a mode
 * or log an event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class s_megaBonusManager : MonoBehaviour {
	/// <summary>
	/// Filled in Awake through getInstance; CheckForNewDay reads mlist_days through it, so Awake
	/// must run first.
	/// </summary>
	public static s_megaBonusManager sInstance;
	LocalNotificationPlugin localNotification;
	/// <summary>
	/// Whole days since LastLaunchTime, or 29 when the last bonus has flag 2 or this is a
	/// single-language copy; setnotifications schedules bonus notifications only while it is below
	/// 28.
	/// </summary>
	public static int currentDay;
	/// <summary>
	/// Bonus day offsets; loop index i (1 to 4) maps to mlist_days[i-1], and each value also builds
	/// the keys "day{n}_Time" and "reward_Day_{n}_got".
	/// </summary>
	public List<int> mlist_days;
	/// <summary>
	/// 0 before Awake, 1 from Awake until the first OnApplicationPause call, then 2; while it is 1,
	/// setRewardPopup stores the day in rewardPopUp instead of showing a popup.
	/// </summary>
	int LaunchCalled=0;
	public int rewardPopUp = 0;
	/// <summary>
	/// Gate for the day check: cleared when the check runs and set again by EnableTimeCheck half a
	/// second later, so repeated triggers in that span do nothing.
	/// </summary>
	public bool timer_called = true;
	/// <summary>
	/// Returns the stored instance if set, otherwise the s_megaBonusManager attached to the main
	/// camera.
	/// </summary>
	s_megaBonusManager getInstance(){
		if(sInstance == null){
			sInstance = Camera.main.GetComponent<s_megaBonusManager>();
		}
		return sInstance;
	}
	/// <summary>
	/// Seconds since the Unix epoch in UTC, cut to int; every stored stamp and every notification
	/// delay uses this unit.
	/// </summary>
	public int GetCurrentTimeStamp(){
		return ((int)(DateTime.UtcNow.Subtract(new DateTime(1970,1,1))).TotalSeconds);
	}
	void Awake(){
		timer_called = true;
		sInstance = getInstance ();
		mlist_days = new List<int>();
		mlist_days.Add (3);
		mlist_days.Add (7);
		mlist_days.Add (14);
		mlist_days.Add (28);
		// FirstLaunchTime is set to 1 at once, so this block writes the stamps only once while
		// PlayerPrefs keeps that key.
		if(PlayerPrefs.GetInt ("FirstLaunchTime", 0) == 0){
			PlayerPrefs.SetInt ("FirstLaunchTime", 1);
			if(LocaleManager.isSingleLanguageCopy){
				// Backdates the start by 29 days, so the day count begins at 29; for example now =
				// 3,000,000 stores 494,400.
				PlayerPrefs.SetString ("LastLaunchTime", (GetCurrentTimeStamp () - 29*3600*24).ToString ());
			}else{
				PlayerPrefs.SetString ("LastLaunchTime", GetCurrentTimeStamp ().ToString ());
			}
			// Each bonus stamp is now plus n days; with now = T, day 3 is T + 259,200 and day 28
			// is T + 2,419,200.
			for(int i=1;i<=4;i++){
				PlayerPrefs.SetString ("day"+mlist_days[i-1]+"_Time", (GetCurrentTimeStamp()+3600*24*mlist_days[i-1]).ToString());
			}

			// The one- and two-day stamps that setnotifications uses for the fun-mode and
			// multiplayer unlock notifications.
			PlayerPrefs.SetString ("day1_unlock", (GetCurrentTimeStamp () + 3600*24*1).ToString ());
			PlayerPrefs.SetString ("day2_unlock", (GetCurrentTimeStamp () + 3600*24*2).ToString ());
		}
		LaunchCalled = 1;

		// Without the stored agreement flag no day check runs during Awake.
		if (PlayerPrefs.GetInt ("AgreePolicy", 0) == 1) {
			initMegaBonus ();
		}
	}
	/// <summary>
	/// Same gate as the resume path in OnApplicationPause, so the two cannot both run the check
	/// within the half-second window.
	/// </summary>
	public void initMegaBonus(){
		if (timer_called) {
			CheckForNewDay ();
			timer_called = false;
			Invoke ("EnableTimeCheck", 0.5f);
		}
	}
	/// <summary>
	/// After 1.5 s, and only outside gameplay with the main screen present, announces an unlock and
	/// sets its flag to 2; value 1 means multiplayer and any other value means fun mode. The main
	/// screen buttons are refreshed in every case.
	/// </summary>
	IEnumerator showMsg(int value){
		yield return new WaitForSeconds(1.5f);
		if(!Constants.isGamePlayMode && GameObject.Find("p_mainscreen")!=null)
		{
			if(value ==1) {
				PopupManager.sInstance.Show_tiny_Message("multiplayer_unlocked");
				PlayerPrefs.SetInt("multiplayerUnlocked",2);
			}
			else
			{
				// The fun-mode message appears only over these screens, but the flag below becomes
				// 2 whatever screen is on top.
				if(PopupManager.sInstance.getItemOnStack().Equals("p_mainscreen") || PopupManager.sInstance.getItemOnStack().Equals("p_levelComplete") ||PopupManager.sInstance.getItemOnStack().Equals("p_levelComplete_funMode") ||PopupManager.sInstance.getItemOnStack().Equals("p_gameover")||PopupManager.sInstance.getItemOnStack().Equals("p_levelScreen"))
				{	
					if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
							PopupManager.sInstance.ShowMessage("fun_en_msg", string.Empty, string.Empty, 0);
								else
									PopupManager.sInstance.Show_tiny_Message ("funMode_unlocked");
				}
				PlayerPrefs.SetInt("funModeUnlocked",2);
		}

		}
		if(GameObject.Find("p_mainscreen")!=null)
			GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().manage_buttons(0);
	}
	
	void OnEnable(){
		if (PlayerPrefs.GetInt ("AgreePolicy", 0) == 1) {
			CallOnEnable ();
		}
	}
	/// <summary>
	/// Creates the notification plugin; setnotifications does nothing while it is null. The reward
	/// data is split on '|': field [1] selects the action, and for "Bonus" field [2] is the day
	/// number.
	/// </summary>
	public void CallOnEnable() {
		localNotification = new LocalNotificationPlugin();
		if(localNotification.checkStartedFromNotification()){
			string rewardData = localNotification.getRewardData();
			Debug.LogError("LocalNotification , OnENable reward "+rewardData);
			if(rewardData != null && rewardData != string.Empty){
				string day_str = rewardData.Split ('|')[1];
				if(day_str=="MULTIPLAYER")
				{
					// Setting this response flag stops setnotifications from scheduling the
					// multiplayer unlock notice again, and allows the day-7 follow-up notice.
					PlayerPrefs.SetInt ("day_unlock_responce2",1);
					if(GameObject.Find("p_mainscreen")!=null){
						GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().manage_buttons(0);
					}
					StartCoroutine(showMsg(1));
				}
				else if(day_str=="FUNMODE")
				{
					PlayerPrefs.SetInt ("day_unlock_responce1",1);
					if(GameObject.Find("p_mainscreen")!=null){
						GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().manage_buttons(0);
					}
					StartCoroutine(showMsg(2));
				}
				if(day_str == "Bonus"){
					int day = int.Parse(rewardData.Split ('|')[2]);
					if(day==3)
						{
							PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Day_3_Mega_Reward");
						}
						else if(day==7)
						{
							PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Day_7_Mega_Reward");
						}
						else if(day==14)
						{
							PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Day_14_Mega_Reward");
						}
						else if(day==28)
						{
							PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Day_28_Mega_Reward");
						}
				}
				else if(day_str == "ENERGY"){
					PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Energy_Refilled");
				}
			}
		}
	}
	/// <summary>
	/// All delays passed to setNotification are seconds from now, worked out from the stored
	/// stamps.
	/// </summary>
	void setnotifications(){
		// The plugin is made once the privacy policy is agreed (CallOnEnable); until then nothing is
		// scheduled.
		if(localNotification == null)
			return;
		int _currentStamp = GetCurrentTimeStamp();
		if(Camera.main.GetComponent<s_Energy>()!=null && Constants.energy < Constants.FULL_ENERGY){
			// Time at which energy will be full; for example, with a full value of 5, energy 2 and
			// 30-minute refills it is StartTime + 2 * 1800.
			float timeLeftForLife = s_Energy.StartTime + ((Constants.FULL_ENERGY-(Constants.energy+1))*(Constants.ENERGY_REFILL_TIMER_MINS * 60));
			localNotification.setNotification(int.Parse(timeLeftForLife.ToString()),"Bubble Crusher 2",LocaleManager.instance.GetLocaleString("common_popup_message_23"),"ENERGY","1","Energy","lannolin_bubblecrusher2","Default",1,false);
		}
		// These keys must hold stamps written by Awake's first-launch block for the parse to
		// succeed.
		int _day_1_stamp = int.Parse(PlayerPrefs.GetString("day1_unlock",string.Empty));
		int _day_2_stamp = int.Parse(PlayerPrefs.GetString("day2_unlock",string.Empty));
		// A delay of zero or less means the unlock time has passed, and the checks below then skip
		// that notification.
		int remainingTimeForfunMode = _day_1_stamp - _currentStamp;
		int remainingTimeForMultiplayerMode = _day_2_stamp - _currentStamp;
		if(Constants.LAST_UNLOCKED_LEVEL <= 6 && remainingTimeForfunMode > 0 && PlayerPrefs.GetInt("day_unlock_responce1",0) == 0){
			localNotification.setNotification(remainingTimeForfunMode,"Bubble Crusher 2",LocaleManager.instance.GetLocaleString("notofication_1_funmode"),"FUNMODE","1","FUNMODE","lannolin_bubblecrusher2","Default",1,true);
		}
		if(Constants.LAST_UNLOCKED_LEVEL <= 9 && Constants.COINS >= 100 && remainingTimeForMultiplayerMode > 0 && PlayerPrefs.GetInt("day_unlock_responce2",0) == 0){
			localNotification.setNotification(remainingTimeForMultiplayerMode,"Bubble Crusher 2",LocaleManager.instance.GetLocaleString("notofication_2_multiplayer"),"MULTIPLAYER","1","MULTIPLAYER","lannolin_bubblecrusher2","Default",1,true);
		}

		// For each bonus day there are three cases. After its day-long window ends, nothing is
		// scheduled. Inside the window, nothing is scheduled either. Before the window, a
		// notification is set for its start unless the day is already flagged.
		if(currentDay < 28)	{
			for(int i=1;i<=4;i++){
				if(_currentStamp>int.Parse(PlayerPrefs.GetString("day"+mlist_days[i-1]+"_Time",string.Empty))+86400){
					int remainingTimeForAbsentReward = _currentStamp - int.Parse(PlayerPrefs.GetString("LastLaunchTime",string.Empty));
				}else if(_currentStamp>int.Parse(PlayerPrefs.GetString("day"+mlist_days[i-1]+"_Time",string.Empty))){
					int remainingTimeForCurrentReward = (int.Parse(PlayerPrefs.GetString("day"+mlist_days[i-1]+"_Time",string.Empty))+86400) - _currentStamp;
				}else{
					if(i==2){
						// For the day-7 entry, a follow-up fires at day3_Time + 172,800 when
						// multiplayer is unlocked or was opened from its notification and that
						// moment is still ahead.
						if(_currentStamp >int.Parse(PlayerPrefs.GetString("day3_Time",string.Empty))+(86400*2)+86400 )	
						{
						}else if(_currentStamp >int.Parse(PlayerPrefs.GetString("day3_Time",string.Empty))+(86400*2) ){
						}else {
						if(PlayerPrefs.GetInt("multiplayerUnlocked")>0 || PlayerPrefs.GetInt("day_unlock_responce2",0)>0){
							int remainingTimeForMultiClasicourNewMode = (int.Parse(PlayerPrefs.GetString("day3_Time",string.Empty))+(86400*2)) - _currentStamp;
							localNotification.setNotification(remainingTimeForMultiClasicourNewMode,"Bubble Crusher 2",LocaleManager.instance.GetLocaleString("notofication_5_multiplayer_play"),"NEWMULTI","5","NEWMULTI","lannolin_bubblecrusher2","Default",1,true);
							}
						}
					}
					// Flag 0 means the day has not been offered yet; for example a day-14 stamp S
					// checked at S - 3600 gets a 3600-second delay.
					if(PlayerPrefs.GetInt("reward_Day_"+mlist_days[i-1]+"_got",0)==0){
						int remainingTimeForPernewReward = int.Parse(PlayerPrefs.GetString("day"+mlist_days[i-1]+"_Time",string.Empty))-_currentStamp;
						string msg=string.Empty;
						if(i==1){
						msg = "Claim Your Mega Bonus For Free - Available Today Only!";
						}else if(i==2){
							msg = "Free Mega Bonus Available Today Only - Collect Now!";
						}else if(i==3){
							msg = "Huge Free Mega Bonus - Available Today Only!";
						}else if(i==4){
							msg = "Claim Mega Bonus For Free - Today Only !!";
						}
						// Locales other than English use one localized text for all four days.
						if(LocaleManager.instance.currentLocale != LocaleManager.Locales.EN)
							msg = LocaleManager.instance.GetLocaleString ("Message Local Notification");

						localNotification.setNotification(remainingTimeForPernewReward,
							"Bubble Crusher 2", msg,"Bonus",mlist_days[i-1].ToString(),"Bonus"
							,"lannolin_bubblecrusher2","Default",1,true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Saves energy and schedules notifications, so they are set even when the app closes without a
	/// pause event.
	/// </summary>
	void OnApplicationQuit() {	
		PlayerPrefs.SetInt("energy",Constants.energy);
		setnotifications();
    }
	
	/// <summary>
	/// Pausing schedules notifications; resuming handles the notification that opened the app, then
	/// runs the gated day check. The first call also ends the launch phase that holds back reward
	/// popups.
	/// </summary>
	void OnApplicationPause(bool pause){
		if(LaunchCalled == 1){
			LaunchCalled = 2;
		}
		if(pause)
		{ 
			setnotifications();
		}
		else
		{
			if(localNotification != null && localNotification.checkStartedFromNotification()){
				string rewardData = localNotification.getRewardData();
				if(rewardData != null && rewardData != string.Empty){
					string day_str = rewardData.Split ('|')[1];
					if(day_str=="MULTIPLAYER")
					{
						PlayerPrefs.SetInt ("day_unlock_responce2",1);
						if(GameObject.Find("p_mainscreen")!=null){
							GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().manage_buttons(0);	
						}
						StartCoroutine(showMsg(1));
					}
					else if(day_str=="FUNMODE")
					{
						PlayerPrefs.SetInt ("day_unlock_responce1",1);
						if(GameObject.Find("p_mainscreen")!=null){
							GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().manage_buttons(0);	
						}
						StartCoroutine(showMsg(2));
					}
					if(day_str == "Bonus"){
						int day = int.Parse(rewardData.Split ('|')[2]);
						if(day==3)
						{
							PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Day_3_Mega_Reward");
						}
						else if(day==7)
						{
							PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Day_7_Mega_Reward");
						}
						else if(day==14)
						{
							PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Day_14_Mega_Reward");
						}
						else if(day==28)
						{
							PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Day_28_Mega_Reward");
						}
					}
					else if(day_str == "ENERGY"){
						PopupManager.logFlurryEvent ("Retention_Mega_Reward","1_Game_Open_From_Notification","Energy_Refilled");
					}
				}
			}
			if(timer_called)
			{
				CheckForNewDay();
				timer_called = false;
				Invoke("EnableTimeCheck",0.5f);
			}
		}	
	}

	public void callOnApplicationPause()
	{
	}

	/// <summary>
	/// Called by Invoke 0.5 s after a day check to reopen the gate.
	/// </summary>
	void EnableTimeCheck(){
		timer_called = true;
	}
	
	/// <summary>
	/// Walks the bonus days in order and stops at the first stamp still ahead. A day whose window
	/// is open is flagged 1, and a popup is queued when no full bonus popup exists.
	/// </summary>
	public void CheckForNewDay_old(){
		if (LocaleManager.isSingleLanguageCopy) {
			currentDay = 29;
		} else {
			currentDay = (GetCurrentTimeStamp() - int.Parse(PlayerPrefs.GetString("LastLaunchTime",string.Empty)))/86400;
		}
		for(int i=1;i<=4;i++){
			if(GetCurrentTimeStamp() >int.Parse(PlayerPrefs.GetString("day"+mlist_days[i-1]+"_Time",string.Empty))+(86400)){
				
				int remainingTimeToNextReward = GetCurrentTimeStamp() - int.Parse(PlayerPrefs.GetString("LastLaunchTime",string.Empty));
				
				if(i==4){
					if(GameObject.Find("p_mainscreen"))
						GameObject.Find("p_mainscreen").SendMessage("manage_buttons");
				}
			}else if(GetCurrentTimeStamp() >int.Parse(PlayerPrefs.GetString("day"+mlist_days[i-1]+"_Time",string.Empty))){
				int remainingTimeForReward = (int.Parse(PlayerPrefs.GetString("day"+mlist_days[i-1]+"_Time",string.Empty))+(86400)) - GetCurrentTimeStamp();
				if(PlayerPrefs.GetInt("reward_Day_"+sInstance.mlist_days[i-1]+"_got",0)==0){
					PlayerPrefs.SetInt("reward_Day_"+sInstance.mlist_days[i-1]+"_got",1);
					if(GameObject.Find("p_bonusPopup")==null){
						StartCoroutine(setRewardPopup(mlist_days[i-1]));
					}
				}
			}else{
				break;
			}
		}
		if(GameObject.Find("p_bonusPopup")!=null){
			GameObject.Find("p_bonusPopup").GetComponent<s_bonusPopup>().resetPopuP();
		}
	}

	/// <summary>
	/// r_maxGot is the highest index whose flag is 2, found by scanning from day 28 down; only
	/// later days are checked. For example a day-7 flag of 2 gives r_maxGot = 2, so the loop checks
	/// days 14 and 28.
	/// </summary>
	public void CheckForNewDay() {
		int r_maxGot = 0;
		for (int k=4; k>0; k--) {
			if(PlayerPrefs.GetInt("reward_Day_" + sInstance.mlist_days [k-1] + "_got",0) == 2) {
				r_maxGot = k;
				break;
			}
		}
		// A small bonus popup is popped and destroyed when its bonus_idToShow differs from the
		// current day count. A day-7 popup survives at count 7 and is removed at count 8.
		if (GameObject.Find("p_bonusTinyPopup")!=null) {
			int n_currentDay = (sInstance.GetCurrentTimeStamp() - int.Parse(PlayerPrefs.GetString("LastLaunchTime",string.Empty)))/86400;
			if(GameObject.Find("p_bonusTinyPopup").GetComponent<s_bonusTinypopup>().bonus_idToShow != n_currentDay) {
				Destroy(PopupManager.sInstance.popScreen());
			}
		}
		if(r_maxGot == 4 || LocaleManager.isSingleLanguageCopy)
		   currentDay = 29;
		else
		{
			int _currentStamp = sInstance.GetCurrentTimeStamp();
			currentDay = (_currentStamp - int.Parse(PlayerPrefs.GetString("LastLaunchTime",string.Empty)))/86400;
			for(int i = (r_maxGot+1); i<=4; i++) {
				int rewardStamp = int.Parse(PlayerPrefs.GetString("day"+sInstance.mlist_days[i-1]+"_Time",string.Empty)); 
				// The window is [stamp, stamp + 86400). Moving the flag from 0 to 1 means each day
				// queues its popup at most once.
				if(_currentStamp <( rewardStamp + 86400 ) && _currentStamp >= rewardStamp ){
					if(PlayerPrefs.GetInt("reward_Day_"+sInstance.mlist_days[i-1]+"_got",0)==0){
						PlayerPrefs.SetInt("reward_Day_"+sInstance.mlist_days[i-1]+"_got",1);
						if(GameObject.Find("p_bonusPopup")==null){
							StartCoroutine(setRewardPopup(mlist_days[i-1]));
						}
					}
				}
			}
		}
		// Refreshes an open full bonus popup after flags may have changed.
		if(GameObject.Find("p_bonusPopup")!=null){
			GameObject.Find("p_bonusPopup").GetComponent<s_bonusPopup>().resetPopuP();
		}
	}

	/// <summary>
	/// Stores the day in rewardPopUp while a shop, gameplay, pause, sign-in, language, common or
	/// loading screen exists, or during launch. Otherwise it replaces any small popup after 0.2 s.
	/// The new one appears only over the main, level, level-complete or game-over screens, and any
	/// other top screen stores the day instead.
	/// </summary>
	IEnumerator setRewardPopup(int CurrentDay){
		if(GameObject.Find("p_shopscreen")!=null || GameObject.Find("p_gameplay_classic")!=null || GameObject.Find("p_gameplay_dual")!=null || GameObject.Find("p_gameplay_fun")!=null || GameObject.Find("p_pauseScreen")!=null ||LaunchCalled == 1 || GameObject.Find("google_signIn")!= null || GameObject.Find("p_languageSelection")!= null || GameObject.Find("p_commonPopUp")!= null || GameObject.Find("Loading(Clone)") != null) {
			rewardPopUp = CurrentDay;
		} else {
			if (GameObject.Find ("p_bonusTinyPopup") != null) {
				Destroy (PopupManager.sInstance.popScreen ());
				yield return new WaitForSeconds (0.2f);
			}
			if(PopupManager.sInstance.getItemOnStack().Equals("p_mainscreen") || PopupManager.sInstance.getItemOnStack().Equals("p_levelComplete") ||PopupManager.sInstance.getItemOnStack().Equals("p_levelComplete_funMode") ||PopupManager.sInstance.getItemOnStack().Equals("p_gameover")||PopupManager.sInstance.getItemOnStack().Equals("p_levelScreen")){
				yield return new WaitForSeconds (0.2f);
				GameObject bonusScreen = 	PopupManager.sInstance.SpawnObjectFromResource("prefabs","p_bonusTinyPopup");		
				bonusScreen.GetComponent<s_bonusTinypopup> ().bonus_idToShow = CurrentDay;
				PopupManager.sInstance.pushScreen(bonusScreen);
			}
			else{
				rewardPopUp = CurrentDay;
			}
		}
	}
}
