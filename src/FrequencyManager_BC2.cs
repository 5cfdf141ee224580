using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Paces video ads, interstitials and rating prompts using session counts and times of day saved in
/// PlayerPrefs.
/// </summary>
public class FrequencyManager_BC2 : MonoBehaviour {

	public Transform CB_Collider;
	public int CB_onScreen;
	public bool isAmazonAdLoaded;
	public bool isVideoCalled;
	public GameObject AdBannerObject;

	public static FrequencyManager_BC2 instance;
	/// <summary>
	/// The session count
	/// </summary>
	public int sessionCount=0;

	/// <summary>
	/// The rate us in session
	/// </summary>
	public int RateUsInSession=0;

	//sets whether the ad has been viewed upon click. This will help in controlling through out the session , since a 
	//vungle click does not immediately return back upon an intent initiated, need to put this flag to make sure no 
	// reward happens if one clicks the ad continuously
	private bool isAdViewed=false;
	
	/// <summary>
	/// Max number of ad in session
	/// </summary>
	public int maxVideosInSession = 3;
	
	/// <summary>
	/// It will take 120 seconds to show interval
	/// </summary>
	public int videoAdInterval = 120;
	
	/// <summary>
	/// It will take 240 seconds to reset session
	/// </summary>
	public int sessionResetDuration = 240;
	/// <summary>
	/// It will take 360 seconds the session to reset session after reached Exceeds the limitation
	/// </summary>
	public int resetSessionDurationAfterExceedLimit = 360;

	public event Action<int> OnSessionUpdateEvent;
	/// <summary>
	/// Om sesseion update
	/// </summary>
	/// <param name="sessionCount">Session count.</param>
	private void OnSessionUpdate(int sessionCount)
	{
		//No need to user currently
	}

	/// <summary>
	/// On enable
	/// </summary>
	private void OnEnable()
	{
		OnSessionUpdateEvent += OnSessionUpdate;
	}
	/// <summary>
	/// Raises the awake event.
	/// </summary>
	void Awake()
	{
		// A later Awake on another instance replaces this static reference.
		instance = GetComponent<FrequencyManager_BC2> ();
		if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
		{
		} else if (Constants.MarketPlace == "ios")
		{
		}
	}

	public void InterstitialAdLoaded (string message)
	{
		isAmazonAdLoaded=true;
	}
	
	public void InterstitialAdDismissed (string message)
	{
		isAmazonAdLoaded=false;
	}
	
	public void InterstitialFailedToLoadAd (string message)
	{
	}
	
	public void InterstitialAdExpanded (string message)
	{
	}
	
	public void InterstitialAdCollapsed (string message)
	{
	}
	private System.Collections.IEnumerator Start()
	{
		// Each launch adds one to the saved session count and resets the per-session video count.
		string applicationStarTime =  DateTime.Now.Hour + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
		started = "Application Started at " + applicationStarTime;
		sessionCount = PlayerPrefs.GetInt("sessionCount",0);
		sessionCount = sessionCount + 1;
		PlayerPrefs.SetInt("sessionCount" , sessionCount);
		PlayerPrefs.SetInt("totalVideosInSession" , 0);


		// The wait gives subscribers time to attach before the first session update fires.
		yield return new WaitForSeconds(2f);
		if (OnSessionUpdateEvent != null)
		{
			OnSessionUpdateEvent(sessionCount);
		}
	}

	private void disableAd()
	{
		isAdViewed=false;
	}

	// The gap from one time of day to a later one. Only times of day are stored, so a gap that
	// crosses midnight comes out negative and is counted from the day before.
	private TimeSpan timeOfDayGap(string now, string then)
	{
		TimeSpan difference = DateTime.Parse(now).Subtract(DateTime.Parse(then));
		return (difference.TotalSeconds < 0) ? difference.Add(TimeSpan.FromDays(1)) : difference;
	}

	public void ShowVideoAd(float delay , bool InterstitialIfNoVideo, bool ignoreThreashHoldDuration,bool ignoremaxVideosInSession,string FlurryEvent = "")
		{
			StartCoroutine(ShowVideoAdAfterDelay(delay ,InterstitialIfNoVideo,ignoreThreashHoldDuration,ignoremaxVideosInSession,FlurryEvent));
		}

	private System.Collections.IEnumerator ShowVideoAdAfterDelay(float delay, bool InterstitialIfNoVideo, bool ignoreThreashHoldDuration,bool ignoremaxVideosInSession,string FlurryEvent = "")
	{
		// Ads are skipped for players who made any in-app purchase and for those at level 10 or
		// below.
		if(PlayerPrefs.GetInt("AnyInAppDone" , 0) == 0 && Constants.LAST_UNLOCKED_LEVEL > 10) 
		{
			yield return new WaitForSeconds(delay);
			bool showAlternate = true;
			
			bool doShowVideoAD = true;
			if(ignoreThreashHoldDuration == false)
			{
				string currentTime =  DateTime.Now.Hour + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
				string sessionOldTime = PlayerPrefs.GetString("lastvideoseentime", "00:00:00");
				// Only the time of day is stored, so both values are parsed as times on today's
				// date; a video seen late yesterday gives a negative gap, e.g. 00:05:00 minus
				// 23:50:00 is -85500 s, which is counted from yesterday as 900 s.
				TimeSpan difference = timeOfDayGap(currentTime, sessionOldTime);
				int totalVideosInSession = PlayerPrefs.GetInt("totalVideosInSession" , 0);
				// With the defaults, the gap must be at least 120 s, and after 3 videos the cap
				// lifts only after more than 360 s.
				if(difference.TotalSeconds < videoAdInterval)
				{
					doShowVideoAD = false;
				}
				else if(totalVideosInSession >= maxVideosInSession)
				{
					if(difference.TotalSeconds > resetSessionDurationAfterExceedLimit)
					{
						PlayerPrefs.SetInt("totalVideosInSession" , 0);
					}
					else
					{
						doShowVideoAD = false;
					}
				}
			}
			if( doShowVideoAD)
			{
				if(Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung" || Constants.MarketPlace == "ios")
				{
				}
				else if(!InterstitialIfNoVideo)
				{
					showAlternate = false;
				}
			}

			// showAlternate stays true unless the store is not google, samsung or ios and
			// InterstitialIfNoVideo is false; while true it shows an interstitial even when the
			// video checks failed.
			if(showAlternate)
			{
				ShowInterstitial(0f, location);
			}
		}
		}

	/// <summary>
	/// Determines whether this instance is video in session.
	/// </summary>
	/// <returns><c>true</c> if this instance is video in session; otherwise, <c>false</c>.</returns>
	public bool IsVideoInSession()
	{
		// Mirrors the checks in ShowVideoAdAfterDelay without resetting the counter; 360 s itself
		// still counts as blocked here.
		bool isVideoInSession = true;
		string currentTime =  DateTime.Now.Hour + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
		string sessionOldTime = PlayerPrefs.GetString("lastvideoseentime", "00:00:00");
		TimeSpan difference = timeOfDayGap(currentTime, sessionOldTime);
		int totalVideosInSession = PlayerPrefs.GetInt("totalVideosInSession" , 0);
		if(difference.TotalSeconds < videoAdInterval)
		{
			isVideoInSession = false;
		}
		else if(totalVideosInSession >= maxVideosInSession)
		{
			if(difference.TotalSeconds <= resetSessionDurationAfterExceedLimit)
			{
				isVideoInSession = false;
			}
		}
		if (isVideoInSession) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Determines whether this instance is rate us in session.
	/// </summary>
	/// <returns><c>true</c> if this instance is rate us in session; otherwise, <c>false</c>.</returns>
	public bool IsRateUsInSession()
	{
		//Key sessioncount is to set the current applications session Count
		//Key is to track the Rate us shown in the particular app session.
		//We need only one Rate us for an session for an Application ...So using RateSession To Track it
		if(PlayerPrefs.GetInt("RateSession",0)<sessionCount)
		{
			PlayerPrefs.SetInt("RateSession",sessionCount);
			RateUsInSession = 0;
			return true;
		}
		else if (PlayerPrefs.GetInt("RateSession",0) == sessionCount)
		{
			// Within the same session, a prompt is allowed only while RateUsInSession is still 0.
			if (RateUsInSession == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else 
		{
			return false;
		}
	}
	
	/// <summary>
	/// Shows the interstitial.
	/// </summary>
	/// <param name="delay">Delay.</param>
	public void ShowInterstitial(float delay ,string flurryEvent="")
	{
		StartCoroutine(ShowInterstitialAfterDelay(delay,flurryEvent));
	}
	
	public System.Collections.IEnumerator ShowInterstitialAfterDelay(float delay , string flurryEvent="")
	{
		if(PlayerPrefs.GetInt("AnyInAppDone" , 0) == 0 && Constants.LAST_UNLOCKED_LEVEL > 10) 
		{
			yield return new WaitForSeconds(delay);
		}
	}
	
	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			string currentTime =  DateTime.Now.Hour + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
			PlayerPrefs.SetString("applicationPauseTime" , currentTime);
			paused = "Application Paused at " + currentTime;
		}
		else
		{
			string resumeTime =  DateTime.Now.Hour + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
			string oldTime = PlayerPrefs.GetString("applicationPauseTime" , "00:00:00");
			// The pause time holds only the time of day, so a resume after midnight gives a
			// negative gap, which is counted from the day before.
			TimeSpan difference = timeOfDayGap(resumeTime, oldTime);
			resumed = "Application Resumed After " + difference.TotalSeconds + " Seconds at " + resumeTime;
			// A pause longer than 240 s by default begins a new session and resets its video
			// count.
			if(difference.TotalSeconds > sessionResetDuration)
			{
				sessionCount = sessionCount + 1;
				PlayerPrefs.SetInt("sessionCount" , sessionCount);
				PlayerPrefs.SetInt("totalVideosInSession" , 0);
				if (OnSessionUpdateEvent != null)
				{
					OnSessionUpdateEvent(sessionCount);
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the application quit event.
	/// </summary>
	void OnApplicationQuit() 
	{
		string currentTime =  DateTime.Now.Hour + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
		// Stored under the pause key, so the next launch or resume measures from quit time.
		PlayerPrefs.SetString("applicationPauseTime" , currentTime);
		quitted = "Application Quitted at " + currentTime;
	}


	private string location=string.Empty;
	////<summary>
	/// HandledidFinishInterstitialEvent
	/// </summary>
	/// <param name="message">Message.</param>
	private void HandledidFinishInterstitialEvent(string location , string action)
	{
		if(CB_onScreen==1)
			CB_onScreen = 0;

		if(CB_Collider.gameObject.activeSelf){
			Invoke("OnCBDisable" , 1.0f);
		}

		PopupManager.isbackButtonAvailable = true;
		int ignoreCount = 0 ;

		// A click clears nothing; each close adds one to the saved ignore count, which is logged
		// on the next click.
		if(action.ToUpper().Contains("CLICK")){
			//Yes
			if(location != string.Empty)
			{
				location=location.Replace("Open", "Click");
				PopupManager.logFlurryEvent("Banner_Video_ads" , "7_Chartboost_Ads_Placement",location);
			}
			ignoreCount = PlayerPrefs.GetInt("CB_ignore_count" , 0);
			PopupManager.logFlurryEvent("Banner_Video_ads" , "1_Chartboost_Ads" , "Click_Chartboost_Ads");
			PopupManager.logFlurryEvent("Banner_Video_ads" , "3_Chartboost_Ads_Click_After_Ignored",ignoreCount.ToString());
		}
		else
		{
			//No
			PopupManager.logFlurryEvent("Banner_Video_ads" , "1_Chartboost_Ads" , "Close_Chartboost_Ads");
			ignoreCount = PlayerPrefs.GetInt("CB_ignore_count" , 0) ;
			ignoreCount = ignoreCount + 1;
			PlayerPrefs.SetInt("CB_ignore_count",ignoreCount);
		}
		location= string.Empty;
	}

	private void OnCBDisable()
	{
		CB_Collider.gameObject.SetActive(false);
	}

	/// <summary>
	/// On disable
	/// </summary>
	private void OnDisable()
	{
		OnSessionUpdateEvent -= OnSessionUpdate;
	}
	/// <summary>
	/// Raises the ad started event.
	/// </summary>
	void OnAdStartedEvent()
	{
	}
	
	/// <summary>
	/// Raises the ad ended event.
	/// </summary>
	void OnAdEndedEvent()
	{
		string currentTime =  DateTime.Now.Hour + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
		PlayerPrefs.SetString("lastvideoseentime" , currentTime);
		int totalVideosInSession = PlayerPrefs.GetInt("totalVideosInSession" , 0);
		totalVideosInSession = totalVideosInSession + 1;
		PlayerPrefs.SetInt("totalVideosInSession" , totalVideosInSession);
	}
	
	private string started = string.Empty;
	private string paused = string.Empty;
	private string resumed = string.Empty;
	private string quitted = string.Empty;
	
	//Stores the instance of gameobjects whoose Onclick shows a popup. So as to remove them sequentially to get the GameFlow

	public Stack<GameObject> GameFlowStack = new Stack<GameObject>();
	public int RateUsSessionResetDuration = 120;
	public void HideBannerAd()
	{
	}

	/// <summary>
	/// On ad viewed
	/// </summary>
	/// <param name="arg1">Arg1.</param>
	/// <param name="arg2">Arg2.</param>
	void OnAdViewedEvent(double arg1,double arg2)
	{
		// To make sure the ad has not been tampered and is with the complate count
		if(arg1>0)
		{
			isVideoCalled=false;
			if(GameObject.Find("p_No_Energy_Left") != null && isAdViewed==false)
			{
				isAdViewed=true;

				PopupManager.logFlurryEvent("Energy" , "6_Energy_Refill_With", "Video_Ads");

				PopupManager.logFlurryEvent("Banner_Video_ads" , "8_Vungle_Ads_Placement" , "Not_Enough_Life_Complete");
				PopupManager.logFlurryEvent("Banner_Video_ads" , "5_Energy_Reward_Using_Video_Ads" , "Complete_Vungle_For_Energy");
				Invoke("disableAd" , 3.0f);
				// A full energy popup adds one energy point; nothing here caps it at FULL_ENERGY.
				Constants.energy = Constants.energy + 1;
				PopupManager.sInstance.onBackButtonPressed();
			}
			else
			if(GameObject.Find("p_rescuescreen") != null && isAdViewed==false)
			{
				PopupManager.logFlurryEvent("Banner_Video_ads" , "8_Vungle_Ads_Placement" , "Rescue_Complete");
				PopupManager.logFlurryEvent("Banner_Video_ads" , "4_Rescue_Reward_Using_Video_Ads" , "Complete_Vungle_Ads_Rescue");
				isAdViewed=true;
				// Resumes time and unpauses before destroying the popped rescue screen.
				Time.timeScale=1.0f;
				Invoke("disableAd" , 3.0f);
				Constants.isGamePaused = false;
				GameObject.Destroy(PopupManager.sInstance.popScreen());
				// Finds p_rescuescreen again after the popup pop, so this depends on that object
				// surviving the pop.
				s_classic_gameplay.sInstance.spiderblastaniamation(GameObject.Find("p_rescuescreen").GetComponent<s_rescueScreen>().GO);
			}
			else 
			if(location!=string.Empty)
			{
				location=location.Replace("Open", "Click");
				PopupManager.logFlurryEvent("Banner_Video_ads" , "8_Vungle_Ads_Placement" , location);

			}
		}
		// Cleared on every callback so the next placement label starts empty.
		location=string.Empty;
	}

	public static bool isGameplay=false;

}
