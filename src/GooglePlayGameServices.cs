/*
 * Drives sign-in, cloud save loading, leaderboard fetching and avatar downloads for the play games
 * plugin on the "google" and "samsung" marketplaces. RequestManager records where a request
 * started, arms a 20-second threshold timer, and then either authenticates or loads cloud keys 0
 * and 1. The plugin's events funnel into ResponseManager, which reports once per request through
 * OnLoginResponse and then clears LoginLocation. GetGoogleLeaderboard loads one board at a time,
 * and each score page is merged into the static GoogleLeaderboard_data while avatar URLs are
 * queued in FriendImages_data. When fetching ends, GoogleDownloadImages drains that queue one
 * entry at a time, with a 7-second watchdog per image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using System.Xml.Linq;

public class GooglePlayGameServices : MonoBehaviour
{
	
	#region vars

	public static int googleBtn_pressed=0;
		
	private int imagesCouter;
	private bool isImageDownloadStart;
	/// <summary>
	/// Queue of avatar downloads, where index 0 is the entry in flight. Entries leave the queue
	/// when their image loads, when the watchdog times out, or when their URL is blank.
	/// </summary>
	private List<GoogleFriendsImages> FriendImages_data = new List<GoogleFriendsImages>();

	/// <summary>
	/// Row cache shared by all instances. classic_Event updates a row in place when player id,
	/// ModeId and timeScope all match, and appends a new row otherwise.
	/// </summary>
	public static List<GoogleFriendsData> GoogleLeaderboard_data = new List<GoogleFriendsData>();
	private bool isauthentication;

	/// <summary>
	/// Non-empty only while a request started by RequestManager is pending. The auth callbacks and
	/// ResponseManager ignore results while it is empty, and ResponseManager clears it when done.
	/// </summary>
	private string LoginLocation = string.Empty;
	public string LeaderboardScreen = string.Empty;
    /// <summary>
    /// First outcome recorded for the current request. Once it is set, later responses fire no
    /// further OnLoginResponse and the threshold timer does nothing.
    /// </summary>
    private string LoginResponse = string.Empty;
    private string currentLeaderBoardID;
	
	private List<string> playerIdArray= new List<string>();

	/// <summary>
	/// Board being fetched. Values 103–105 select board 103's id with the Today, Week and AllTime
	/// scopes; any other value is passed to getLeaderBoardId directly.
	/// </summary>
	private static int leaderBoard_Count=1;
	public static bool isMultiplayerCalled = false;

	
	/// <summary>
	/// Count of cloud keys answered successfully in the current request. Reaching 2 triggers
	/// completion, and a failure after one success is reported as Cloud_Error rather than
	/// Cloud_Failed.
	/// </summary>
	private int CloudResponseCount = 0;
    
	public static GooglePlayGameServices sinstance;

	public static event Action<bool, string> OnLoginResponse;
    /// <summary>
    /// Time-scope tag stored on every row and queued image. It is reset to 0 by Logout and when
    /// fetching ends, and no other code in this class changes it.
    /// </summary>
    private static int fatchTimeScope = 0;
	/// <summary>
	/// While true, each finished page makes CheckLeaderboardCountConditions request the next board
	/// number.
	/// </summary>
	private bool isFatchMultiplayer = false;
	/// <summary>
	/// True when no chained fetch is running. Only while it is true does GetGoogleLeaderboard
	/// change isFatchMultiplayer.
	/// </summary>
	public static bool isAllDataLoaded = true;
	public static bool isSingleDataFetch = true;
	private int CountforIOS = 0;
	private static bool isdefaultCalled = true;


	#endregion


	#region AmazonGameCircle_Plugin_Script

	private void Awake()
	{
		// getInstance keeps an instance that is already set; otherwise it takes the component on
		// the main camera, so the static reference may point at the camera's copy rather than this
		// one.
		sinstance = getInstance();
	}

	private GooglePlayGameServices getInstance()
	{
		if (sinstance == null)
		{
			sinstance = Camera.main.GetComponent <GooglePlayGameServices> ();
		}
		return sinstance;
	}

	#endregion

	public void Logout()
	{
		// Logout releases the downloaded pictures, clears all cached rows and queued images and stops
		// both loops, so no stale data survives into the next account.
		foreach (GoogleFriendsData data in GoogleLeaderboard_data) {
			if (data.photoTexture != null) {
				Destroy (data.photoTexture);
			}
		}
		GoogleLeaderboard_data.Clear ();
		FriendImages_data.Clear ();
		isauthentication=false;
		leaderBoard_Count = 1;
		
		fatchTimeScope = 0;
		isdefaultCalled = true;
		isFatchMultiplayer = false;
		
		// Stopping by name works here because these coroutines are started with the string
		// overload of StartCoroutine.
		StopCoroutine ("GoogleLeaderboardCounter");
		StopCoroutine ("GoogleDownloadImages");
		CountforIOS = 0;

		if (OnLoginResponse != null)
		{
			// Listeners see a signed-out state, with "settings" as the location.
			OnLoginResponse (false, "settings");
		}
	}

	//for GOOGLE P_G_S

	public void authentication_SuccededEvent (string obj){

		// Only a login started through RequestManager continues here. A one-time analytics event
		// is guarded by a PlayerPrefs flag, then cloud keys 0 and 1 are requested, and their
		// callbacks produce the final response.
		if (LoginLocation != string.Empty) {
			if (PlayerPrefs.GetInt("flurry_G+Login", 0) == 0){
				PopupManager.logFlurryEvent("Social", "1_Media_Login", "Google+");
				PlayerPrefs.SetInt("flurry_G+Login", 1);
			}
			PlayGameServices.loadCloudDataForKey(0, true);
			PlayGameServices.loadCloudDataForKey(1, true);
		}
	}
	                                
	private void authentication_FailedEvent( string obj )
	{
		GoogleLeaderboard_data.Clear ();
		FriendImages_data.Clear ();
		isauthentication=false;

		// Failure is reported only when a request is pending, so an authentication failure with no
		// request stays silent.
		if (LoginLocation != string.Empty)
		{
			ResponseManager("Login_Failed");
		}
	}

	private void serviceReadyHandler()
	{
		//Success

		if (PlayerPrefs.GetInt ("FirstTime_GoogleLogin", 0) == 0) {
			PlayerPrefs.SetInt ("FirstTime_GoogleLogin", 1);
			StartCoroutine("mySuccess");
		}
		ResponseManager("amz_success");
	}

	private void serviceNotReadyHandler(string error)
	{
		//Failed
		ResponseManager("amz_failed");
	}

	private void loadScoresSucceededEvent( List<GPGScore> scores )
	{

		// Stops the 10-second fallback so that the next board is not requested a second time for
		// this page.
		StopCoroutine ("GoogleLeaderboardCounter");
		if (PlayGameServices.isSignedIn ()) {
			classic_Event(scores);	
			CheckLeaderboardCountConditions();
		}
	}

	private void classic_Event(List<GPGScore> scores){
		// At most the first 25 scores of a page are merged.
		int count = scores.Count;
		if (scores.Count > 25) {
			count = 25;
		}

		// The mode comes from the board id of the first score. A lookup above 102 is replaced by
		// leaderBoard_Count, so a value such as 103 becomes whichever of 103–105 was requested.
		int ModeId = leaderBoard_Count;

		if (count > 0) {
			ModeId = XMLParser.sInstance.getLeaderBoardLevelId (scores [0].leaderboardId);
			if (ModeId > 102) {
				ModeId = leaderBoard_Count;
			}
		}
		
		
		
		// A mode of 0 or below, or an empty page, adds nothing.
		if ((ModeId > 0) && (count > 0)) {
			for (int i = 0; i <  count; i++) {
				
				
				// Matching on player, mode and scope keeps each player to one row per board and
				// scope.
				int rowIndex = GoogleLeaderboard_data.FindIndex (delegate(GoogleFriendsData f)
				                                               {
					return ((f.id == scores [i].playerId) && (f.ModeId == ModeId) && (f.timeScope == fatchTimeScope));
				});
				
				if (rowIndex > -1) {
					GoogleLeaderboard_data [rowIndex].level = scores [i].value;
					
					// An existing row takes the new score, and its avatar is queued again only if
					// it never loaded.
					if (!GoogleLeaderboard_data [rowIndex].isImageLoaded && scores [i].avatarUrl != null) {
						GoogleFriendsImages gData = new GoogleFriendsImages (scores [i].playerId, scores [i].avatarUrl, ModeId, fatchTimeScope);
						FriendImages_data.Add (gData);
					}
				} else {
					GoogleFriendsData cdata = new GoogleFriendsData (scores [i].playerId, scores [i].displayName, scores [i].value, scores [i].avatarUrl, ModeId, fatchTimeScope);
					GoogleLeaderboard_data.Add (cdata);
					if (scores [i].avatarUrl != null) {
						GoogleFriendsImages gData = new GoogleFriendsImages (scores [i].playerId, scores [i].avatarUrl, ModeId, fatchTimeScope);
						FriendImages_data.Add (gData);
					}
				}
			}
		}
	}

	

	public void InitGPGS(){
		PlayGameServices.init ("YOUR_CLIENT_ID.apps.googleusercontent.com", true, true, true);
	}

	/// <summary>
	/// The plugin initializes only after the stored policy flag is set, but the handlers are
	/// attached either way, so a later InitGPGS call still reaches them.
	/// </summary>
	private void OnEnable()
	{
		if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
		{
			if (PlayerPrefs.GetInt ("AgreePolicy", 0) == 1) {
				InitGPGS();
			}


			GPGManager.authenticationSucceededEvent += authentication_SuccededEvent;
			GPGManager.authenticationFailedEvent += authentication_FailedEvent;

			GPGManager.loadScoresSucceededEvent += loadScoresSucceededEvent;

			GPGManager.profileImageLoadedAtPathEvent+= HandleprofileImageLoadedAtPathEvent;

			GPGManager.loadCloudDataForKeySucceededEvent+= LoadCloudDataForKeySuccededEvent;
			GPGManager.loadCloudDataForKeyFailedEvent+= LoadCloudDataForKeyFailedEvent;

		}
	}



	/// <summary>
	/// Detaches the same handlers that OnEnable attached, so a disabled component receives no
	/// plugin callbacks.
	/// </summary>
	private void OnDisable()
	{
		if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
		{
			GPGManager.authenticationSucceededEvent -= authentication_SuccededEvent;
			GPGManager.authenticationFailedEvent -= authentication_FailedEvent;

			GPGManager.loadScoresSucceededEvent -= loadScoresSucceededEvent;


			GPGManager.profileImageLoadedAtPathEvent-= HandleprofileImageLoadedAtPathEvent;

			GPGManager.loadCloudDataForKeySucceededEvent-= LoadCloudDataForKeySuccededEvent;
			GPGManager.loadCloudDataForKeyFailedEvent-= LoadCloudDataForKeyFailedEvent;
		}
        //Amazon
		else if (Constants.MarketPlace == "amazon")
		{
		}
	}

	#region _FB_GPGS_Amazon_Common_Methods_

	/// <summary>
	/// Each call resets the response state for a new request. When signed out, it authenticates,
	/// and the success handler then loads cloud data. When already signed in, only "applaunch"
	/// reloads cloud data; any other location just records the location.
	/// </summary>
	public void RequestManager(string Location)
	{
        LoginResponse = string.Empty;
		LoginLocation = Location;
		CloudResponseCount = 0;
		

        if (!PlayGameServices.isSignedIn())
        {
            StartCoroutine("StartThresholdTimer");
            PopupManager.sInstance.startLoadingIndicator();
            PlayGameServices.authenticate();
        }
        else if (Location == "applaunch")
        {
            StartCoroutine("StartThresholdTimer");
            PopupManager.sInstance.startLoadingIndicator();
            PlayGameServices.loadCloudDataForKey(0, true);
            PlayGameServices.loadCloudDataForKey(1, true);
        }
    }


	/// <summary>
	/// Stops the loading indicator and, for a pending request, turns the response into at most one
	/// callback and one message.
	/// </summary>
	public void ResponseManager(string Response)
	{
        PopupManager.sInstance.stopLoadingIndicator();

        if (LoginLocation != string.Empty)
		{
			//Google
			if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
			{
				// For "applaunch", neither branch runs, so a launch-time refresh shows no callback
				// or popup.
				if (PlayGameServices.isSignedIn () && (!LoginLocation.Contains ("applaunch"))) {
					StopCoroutine ("StartThresholdTimer");

					// Only the first response per request is acted on. Cloud_Failed still reports
					// a successful login; only the message differs.
					if (LoginResponse == string.Empty)
					{
						if (Response == "Cloud_Complete")
						{
							LoginResponse = "Cloud_Complete";

							if (OnLoginResponse != null)
							{
								OnLoginResponse(true, LoginLocation);
							}

							PopupManager.sInstance.ShowMessage("g_cloudSuccess", string.Empty, string.Empty);
						}
						else if (Response == "Cloud_Failed")
						{
							LoginResponse = "Cloud_Failed";

							if (OnLoginResponse != null)
							{
								OnLoginResponse(true, LoginLocation);
							}

                            PopupManager.sInstance.ShowMessage("g_LoginSuccess", string.Empty, string.Empty);
						}
						else if (Response == "Cloud_Error")
						{
							LoginResponse = "Cloud_Error";

							if (OnLoginResponse != null)
							{
								OnLoginResponse(true, LoginLocation);
							}

							// FirstLaunch suppresses the popup but not the callback.
							if (LoginLocation != "FirstLaunch")
							{
								PopupManager.sInstance.ShowMessage("g_cloudFailed", string.Empty, string.Empty);
							}
						}
						else if (Response == "Login_Failed")
						{
							LoginResponse = "Login_Failed";

							if (OnLoginResponse != null)
							{
								OnLoginResponse(false, LoginLocation);
							}

							if (LoginLocation != "FirstLaunch")
							{
								PopupManager.sInstance.ShowMessage("g_LoginFailed", string.Empty, string.Empty);
							}
						}
					}

					// Any response while signed in lets a first-ever login schedule the goal
					// refresh, and then it syncs achievements.
					if (PlayerPrefs.GetInt ("FirstTime_GoogleLogin", 0) == 0) {
						PlayerPrefs.SetInt ("FirstTime_GoogleLogin", 1);
						StartCoroutine("mySuccess");
					}

					List<GPGAchievementMetadata> achievementData = PlayGameServices.getAllAchievementMetadata();
					
					getAchievementDataOnLogin(achievementData);
				}
				else if ((LoginResponse == string.Empty) && (LoginLocation != "applaunch") && (LoginLocation != "FirstLaunch"))
				{
					StopCoroutine ("StartThresholdTimer");
					LoginResponse = "Login_Failed";

					if (OnLoginResponse != null)
					{
						OnLoginResponse(false, LoginLocation);
					}

					PopupManager.sInstance.ShowMessage("g_LoginFailed", string.Empty, string.Empty);
				}
			}
			//Amazon
			else if (Constants.MarketPlace == "amazon")
			{
				// On this marketplace, the response string alone decides; there is no
				// first-response guard.
				if (Response == "amz_success")
				{
					StopCoroutine ("StartThresholdTimer");

					LoginResponse = "amz_success";

					if (OnLoginResponse != null)
					{
						OnLoginResponse(true,"amz_success");
					}

				}
				else if (Response == "amz_failed")
				{
					StopCoroutine ("StartThresholdTimer");

					LoginResponse = "amz_failed";

					PopupManager.sInstance.ShowMessage("amazon_initFailed", string.Empty, string.Empty);
				}
			}
		}

		// Clearing the location ends the request, so any later call does nothing but stop the
		// indicator.
		LoginLocation = string.Empty;
		
	}

	/// <summary>
	/// Reconciles each service achievement with its goal node. If the service is complete and the
	/// node is not, the node is marked done. If the node is complete and the service is not, the
	/// service is incremented by numberOfSteps. If both are incomplete, the local lead is pushed or
	/// the service count is adopted: with totalcount 7 and completedSteps 4, it increments by 3;
	/// with completedSteps 9, totalcount becomes "9".
	/// </summary>
	public void getAchievementDataOnLogin(List<GPGAchievementMetadata> achievementData){
        if (achievementData != null)
		{
			
			foreach(GPGAchievementMetadata data in achievementData)
			{
                XElement goal = GameDataManager.sInstance.getGoalNode(data.achievementId);

                // The node's idgoogle attribute must contain the service id, and its totalcount
                // and status attributes must parse as integers.
                if (goal != null && goal.Attribute("idgoogle").Value.Contains(data.achievementId))
                {
                    int totalcount = int.Parse(goal.Attribute("totalcount").Value);
                    int status = int.Parse(goal.Attribute("status").Value);
                    if (status == 0 && data.progress == 1)
                    {
                        goal.Attribute("status").Value = "1";
                    }
                    else if (status == 1 && data.progress == 0)
                    {
                        PlayGameServices.incrementAchievement (data.achievementId, data.numberOfSteps);
                    }
                    else if (status == 0 && data.progress == 0)
                    {
                        if (totalcount > data.completedSteps)
                        {
                            int dif = totalcount - data.completedSteps;

                            PlayGameServices.incrementAchievement(data.achievementId, dif);
                        }
                        else
                        {
                            goal.Attribute("totalcount").Value = data.completedSteps.ToString();
                        }
                    }
                }
            }
			// The goal document is saved and the goal list reloaded once, after all achievements
			// are processed.
			if(GameDataManager.xDocGoalData != null)
			{
				GameDataManager.xDocGoalData.Save(GameDataManager.goalDataURL);
				GameDataManager.GetGamePlay_GoalList();
			}
		}
    }
		
	/// <summary>
	/// Fallback when nothing answers within 20 seconds: signed in counts as a cloud failure,
	/// otherwise as a login failure. If a response is already recorded, it does nothing.
	/// </summary>
	public IEnumerator StartThresholdTimer()
	{
		yield return new WaitForSeconds(20f);

		if (LoginResponse == string.Empty)
		{
			if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
			{
				if(PlayGameServices.isSignedIn() == true)
				{
					ResponseManager("Cloud_Failed");
				}
				else
				{
					ResponseManager("Login_Failed");
				}
			}
			else if (Constants.MarketPlace == "amazon")
			{
				ResponseManager("amz_failed");
			}
		}
	}

    /// <summary>
    /// Started at most once per install, gated by the FirstTime_GoogleLogin flag in both callers.
    /// </summary>
    IEnumerator mySuccess()
    {
        yield return new WaitForSeconds(1.5f);
        GameDataManager.GetCompletedGoal();
        GameDataManager.GetUnCompletedGoal();
    }

    /// <summary>
    /// Requests one board and arms the 10-second GoogleLeaderboardCounter, which moves on if no
    /// page arrives. When signed out, or on another marketplace, the only effect is clearing
    /// isSingleDataFetch.
    /// </summary>
    public void GetGoogleLeaderboard(int Modeid=0, bool isMultiplayer = false)
	{
		bool returnValue = true;

		isSingleDataFetch = false;
		StopCoroutine ("GoogleLeaderboardCounter");
		if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
		{
			if(PlayGameServices.isSignedIn() && returnValue)
			{
				StartCoroutine ("GoogleLeaderboardCounter");
				isdefaultCalled = false;
				leaderBoard_Count = Modeid;
				// Requesting 103 while no chain runs starts a chain, and requesting 105 ends it.
				// Traced: 103, then 104, then 105, then CheckLeaderboardCountConditions sets the
				// count to 0 and the images start.
				if (isAllDataLoaded) {
					if (leaderBoard_Count == 103) {
						isFatchMultiplayer = true;
					} else if (leaderBoard_Count == 105) {
						isFatchMultiplayer = false;
					}
				}



				string leaderBoardID = string.Empty;
				
				StartCoroutine ("GoogleLeaderboardCounter");

				if (leaderBoard_Count == 103) {
					leaderBoardID = XMLParser.sInstance.getLeaderBoardId (103);

					PlayGameServices.loadScoresForLeaderboard (leaderBoardID, GPGLeaderboardTimeScope.Today, false,false);
				} else if (leaderBoard_Count == 104) {
					leaderBoardID = XMLParser.sInstance.getLeaderBoardId (103);
					
					PlayGameServices.loadScoresForLeaderboard (leaderBoardID, GPGLeaderboardTimeScope.Week, false,false);
				} else if (leaderBoard_Count == 105) {
					leaderBoardID = XMLParser.sInstance.getLeaderBoardId (103);
					
					PlayGameServices.loadScoresForLeaderboard (leaderBoardID, GPGLeaderboardTimeScope.AllTime, false,false);
				} else {
					leaderBoardID = XMLParser.sInstance.getLeaderBoardId (leaderBoard_Count);
					PlayGameServices.loadScoresForLeaderboard (leaderBoardID, GPGLeaderboardTimeScope.AllTime, false,false);
				}
			}
		}
		else if (Constants.MarketPlace == "amazon")
		{
		}
	}

	/// <summary>
	/// Timeout fallback that advances the chain as if a page had arrived.
	/// </summary>
	private IEnumerator GoogleLeaderboardCounter()
	{
		yield return new WaitForSeconds (10f);
		CheckLeaderboardCountConditions ();		
	}

	/// <summary>
	/// Every fetch ends here. A count of 0 marks all data loaded, resets the flags and starts
	/// draining the avatar queue.
	/// </summary>
	private void CheckLeaderboardCountConditions()
	{
		if (isFatchMultiplayer) {
			leaderBoard_Count++;	
			GetGoogleLeaderboard (leaderBoard_Count, true);
		} else {
			leaderBoard_Count = 0;	
		}
		
		
		if (leaderBoard_Count == 0) {
			
			isAllDataLoaded = true;
			isSingleDataFetch = true;
			isdefaultCalled = false;
			fatchTimeScope = 0;
			StopCoroutine ("GoogleLeaderboardCounter");
			StartCoroutine ("GoogleDownloadImages");
       }
	}

	private void cloudStuff()
	{
		if (PlayGameServices.isSignedIn()) {

			PlayGameServices.loadCloudDataForKey(0, true);
			PlayGameServices.loadCloudDataForKey(1, true);

		}
	}

	/// <summary>
	/// Returns copies of the cached rows for one mode, leaving out rows whose score is 0. The
	/// copies share the cached texture reference.
	/// </summary>
	public List<GoogleFriendsData>  GoogleLeaderBoard_Fetchdate(int Mode_Id=0)
	{
		List<GoogleFriendsData> l_data = new List<GoogleFriendsData>();
		GoogleFriendsData ldata;
		List<GoogleFriendsData> tempData = GoogleLeaderboard_data.FindAll ((GoogleFriendsData fdata) => {
			return (fdata.ModeId == Mode_Id && fdata.level != 0);
		}
		);
		// Mode 0 replaces the first filter with modes 103–105, so rows stored with ModeId 0 are
		// never returned.
		if (Mode_Id == 0) {
			tempData = GoogleLeaderboard_data.FindAll ((GoogleFriendsData fdata) => {
				return (fdata.ModeId >= 103 && fdata.ModeId <= 105 && fdata.level != 0);
			}
			);		
		}
		
		foreach (GoogleFriendsData data in tempData) {
			ldata = new GoogleFriendsData (data.id, data.name, data.level, data.isImageLoaded, data.photoTexture, data.ModeId, data.timeScope);
			l_data.Add (ldata);
		}	
		
		
		ldata = null;
		// OrderByDescending is stable, so the level sort wins and ties keep descending ModeId
		// order. For example, (103, 50) and (105, 50) come out as 105 first, then 103.
		l_data = l_data.OrderByDescending (data => data.ModeId).ToList();
		l_data = l_data.OrderByDescending (data => data.level).ToList();
		
		return l_data;
	}


	/// <summary>
	/// Restarts the drain only when entries remain; stopping first keeps two drains from running at
	/// once.
	/// </summary>
	public void AgainStartDownloadImages()
	{
		if (isImageDownloadStart && FriendImages_data != null && FriendImages_data.Count > 0) {
			StopCoroutine ("GoogleDownloadImages");
			StartCoroutine ("GoogleDownloadImages");
		}
	}


	/// <summary>
	/// Handles the head of the queue once per start. If the same player's ModeId 0 row already has
	/// a texture, that texture is reused and the next entry starts at once; otherwise the plugin
	/// loads the URL and a 7-second watchdog covers a missing callback. Blank URLs are dropped.
	/// </summary>
	private IEnumerator GoogleDownloadImages()
	{
		// Stops the previous entry's watchdog so that it cannot drop this entry.
		StopCoroutine ("GoogleDownloadImagesCounter");
		if ((PlayGameServices.isSignedIn ()) && (FriendImages_data != null) && (FriendImages_data.Count > 0)) {
			if(FriendImages_data[0].profileUrl != null && FriendImages_data[0].profileUrl.Trim() !=  string.Empty)
			{
				bool isImageFound = false;
				
				int ModeId = FriendImages_data [0].modeid;
				
				// A texture is reused only for entries with a non-zero mode or a non-zero time
				// scope. An entry with both at zero always downloads.
				if (FriendImages_data [0].modeid != 0) {
					int modeZeroIndex = GoogleLeaderboard_data.FindIndex (delegate(GoogleFriendsData f) {
						return ((f.id == FriendImages_data [0].id) && (f.ModeId == 0));
					});
					if (modeZeroIndex > -1) {
						int queuedRowIndex= GoogleLeaderboard_data.FindIndex (delegate(GoogleFriendsData f) {
							return ((f.id == FriendImages_data [0].id) && (f.ModeId == FriendImages_data [0].modeid) && (f.timeScope == FriendImages_data [0].timeScope));
						});
						
						if(queuedRowIndex > -1)
						{
							if (GoogleLeaderboard_data [modeZeroIndex].isImageLoaded) {
								isImageFound = true;
								GoogleLeaderboard_data [queuedRowIndex].photoTexture = GoogleLeaderboard_data [modeZeroIndex].photoTexture;
								GoogleLeaderboard_data [queuedRowIndex].isImageLoaded = true;
							}
						}
					}
				} else if (FriendImages_data [0].timeScope != 0) {
					int modeZeroIndex = GoogleLeaderboard_data.FindIndex (delegate(GoogleFriendsData f) {
						return ((f.id == FriendImages_data [0].id) && (f.ModeId == 0));
					});
					if (modeZeroIndex > -1) {
						int queuedRowIndex= GoogleLeaderboard_data.FindIndex(delegate(GoogleFriendsData f) {
							return ((f.id == FriendImages_data [0].id) && (f.ModeId == FriendImages_data [0].modeid) && (f.timeScope == FriendImages_data [0].timeScope));
						});
						
						if(queuedRowIndex > -1)
						{
							if (GoogleLeaderboard_data [modeZeroIndex].isImageLoaded) {
								isImageFound = true;
								GoogleLeaderboard_data [queuedRowIndex].photoTexture = GoogleLeaderboard_data [modeZeroIndex].photoTexture;
								GoogleLeaderboard_data [queuedRowIndex].isImageLoaded = true;
							}
						}
					}
				}
				
				
				if (!isImageFound) {
					if(PlayGameServices.isSignedIn())
					{
						// The result arrives through HandleprofileImageLoadedAtPathEvent, which
						// removes the entry and restarts this coroutine.
						PlayGameServices.loadProfileImageForUri(FriendImages_data[0].profileUrl);						
					}
					else
					{
						FriendImages_data.RemoveAt(0);
						StopCoroutine ("GoogleDownloadImages");
						StopCoroutine("GoogleDownloadImagesCounter");
						StartCoroutine("GoogleDownloadImages");
					}
					StartCoroutine ("GoogleDownloadImagesCounter");
				} else {
					FriendImages_data.RemoveAt(0);
					StopCoroutine ("GoogleDownloadImages");
					StartCoroutine ("GoogleDownloadImages");	
				}
				yield return new WaitForSeconds (0.1f);
			}
			else{
				FriendImages_data.RemoveAt(0);
				StopCoroutine ("GoogleDownloadImages");
				StartCoroutine ("GoogleDownloadImages");
			}
		}


		
	}
	
	
	
	private IEnumerator Download_AmazonImages()
	{
		WWW www = new WWW (FriendImages_data [0].profileUrl);
		
		yield return www;
		
		bool isDownloaded = false;
		if (www.error == null) {

			List<GoogleFriendsData> foundDataList = GoogleLeaderboard_data.FindAll( delegate(GoogleFriendsData f) { return ((f.id == FriendImages_data [0].id)); } );
			
			
			isDownloaded = true;

			foreach(GoogleFriendsData data in foundDataList)
			{
				data.photoTexture = www.texture;
				data.isImageLoaded = true;
			}
			
			
			string fid = FriendImages_data [0].id;
			FriendImages_data.RemoveAll (t1 => t1.id == fid);
		}

		if (FriendImages_data.Count > 0 && (!isDownloaded)) {
			FriendImages_data.RemoveAt (0);
		}
		
		
		
		StopCoroutine ("GoogleDownloadImagesCounter");
		StopCoroutine ("GoogleDownloadImages");
		StartCoroutine ("GoogleDownloadImages");

		
	}



	/// <summary>
	/// Reads the file the plugin wrote and decodes it; LoadImage resizes the 96x96 texture to the
	/// image's size. Every cached row for the head entry's player, in any mode or scope, gets the
	/// texture, and all queued entries for that player are removed.
	/// </summary>
	private void HandleprofileImageLoadedAtPathEvent (string imagePath)
	{
		StopCoroutine ("GoogleDownloadImagesCounter");
		
		// When signed out, the file is left in place and no next download starts.
		if (PlayGameServices.isSignedIn()) {
			
			
			byte[] fileData = File.ReadAllBytes (imagePath);
			Texture2D _tex = new Texture2D (96, 96,TextureFormat.RGBA32,false);
			_tex.LoadImage (fileData);
			
			if (FriendImages_data.Count > 0) {
				
				List<GoogleFriendsData> foundDataList = GoogleLeaderboard_data.FindAll( delegate(GoogleFriendsData f) { return ((f.id == FriendImages_data [0].id)); } );
				foreach(GoogleFriendsData data in foundDataList)
				{
					data.photoTexture = _tex;
					data.isImageLoaded = true;
				}
				
				
				string fid = FriendImages_data [0].id;
				FriendImages_data.RemoveAll (t1 => t1.id == fid);
			}
			

			File.Delete(imagePath);
			StartCoroutine ("GoogleDownloadImages");
		}
	}

	/// <summary>
	/// Watchdog: if no image arrives within 7 seconds, the head entry is dropped and the next one
	/// is tried.
	/// </summary>
	private IEnumerator GoogleDownloadImagesCounter()
	{
		yield return new WaitForSeconds (7f);
		StopCoroutine ("GoogleDownloadImagesCounter");
		if (PlayGameServices.isSignedIn () && FriendImages_data.Count > 0) {
				
			FriendImages_data.RemoveAt (0);	
			StartCoroutine ("GoogleDownloadImages");
		}
	}

	#endregion

	/// <summary>
	/// A failure after one key succeeded becomes Cloud_Error; a failure with no successes becomes
	/// Cloud_Failed.
	/// </summary>
	void LoadCloudDataForKeyFailedEvent( string error )
	{
		if (CloudResponseCount > 0) {
			ResponseManager ("Cloud_Error");
		} else {
			ResponseManager ("Cloud_Failed");
		}
	}

	/// <summary>
	/// Key 0 holds game data and key 1 holds level data. Each success counts even when its data is
	/// empty, and non-empty data is compared with local state in a coroutine.
	/// </summary>
	void LoadCloudDataForKeySuccededEvent (int key, string data)
	{
        if (key == 0) {
            CloudResponseCount++;
            if (data != null && data != string.Empty)
            {
                StartCoroutine(CloudDataController.CompareLocalStatusWithCloud_GameData(data));
            }
        }
        if (key == 1) {
            CloudResponseCount++;
            if (data != null && data != string.Empty)
            {
                StartCoroutine(CloudDataController.CompareLocalStatusWithCloud_Level(data));
            }
		}
        // Equality means a third success in the same request does not schedule another completion;
        // the completion fires 3 seconds after the second key.
        if (CloudResponseCount == 2)
        {
            StartCoroutine("callCloudComplete");
		}
	}

	private IEnumerator callCloudComplete()
	{
		yield return new WaitForSeconds(3f);
		ResponseManager("Cloud_Complete");
	}


}
/// <summary>
/// One row for a player in one mode and time scope, with level holding the score. The first
/// constructor builds a row from a score page with the image not yet loaded. The second copies a
/// row, including its texture, but leaves out profileUrl.
/// </summary>
public class GoogleFriendsData{
	public double level;
	public string id;
	public string name;
	public string profileUrl;
	
	public Texture2D		photoTexture;
	public bool isImageLoaded;

	public int ModeId;
	public int timeScope;
	
	public GoogleFriendsData( string _id, string _name, double _level, string _profileUrl, int _modeId, int _timeScope ){
		id = _id;
		name = _name;
		level = _level;
		profileUrl = _profileUrl;
		
		ModeId = _modeId;
		timeScope = _timeScope;
	}

	public GoogleFriendsData( string _id, string _name, double _level, bool _isImageLoaded, Texture2D _photo, int _modeId, int _timeScope )
	{
		id = _id;
		name = _name;
		level = _level;
		
		
		isImageLoaded = _isImageLoaded;
		photoTexture = _photo;

		ModeId = _modeId;
		timeScope = _timeScope;
	}
	
	
}
/// <summary>
/// A queued avatar download. Its modeid and timeScope identify the row it was queued for, and are
/// used to reuse a texture already loaded for the same player.
/// </summary>
public class GoogleFriendsImages{
	public string id = string.Empty;
	public string  profileUrl = string.Empty;
	
	public int modeid;
	public int timeScope;
	
	public GoogleFriendsImages( string _id, string _profileUrl, int _modeid, int _timeScope ){
		id = _id;
		profileUrl = _profileUrl;
		
		modeid = _modeid;
		timeScope = _timeScope;
	}
	
}
