/*
 * Drives the level-failed popup. set_data adds the time spent on the attempt to the level XML,
 * fills in the score and title, chooses which buttons show and pulse, raises the fail and retry
 * counters, and hands both save files to CloudDataController. OnEnable and OnDisable hook the
 * gesture events to shortTapEvent and swap the shared background music. Start and playMyAudio play
 * a random lose clip and then, 1.6 s later, the failed-level music. A tap is routed by the hit
 * object's name: onButtonClick locks allowTouch and starts the tap effect, and the matching action
 * runs by Invoke half a second later.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Xml;


public class s_gameover : MonoBehaviour {
	public AudioClip lose1;
	public AudioClip lose2;
	public AudioClip levleFailed_bg_sound;
	public Transform text_container;
	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Gates every button in shortTapEvent; onButtonClick clears it and Enable_Click sets it again
	/// after delay seconds.
	/// </summary>
	private	bool allowTouch = true;
	/// <summary>
	/// One second: button actions run at delay/2 (0.5 s) and input comes back after the full delay.
	/// </summary>
	private float delay = 1.0f;
	/// <summary>
	/// Holds the SpotAd child that Start creates when no in-app purchase is recorded;
	/// Destroy_BannerObject removes it.
	/// </summary>
	private GameObject bannerObject;
    
	public void set_data(string gameover_type = "",int remainingTime = 0)
	{

			PopupManager.logFlurryEvent("Game Play","1_Levels_Fail","Level_"+ Constants.CURRENT_LEVEL);
		
		// The time limit comes from the first loaded level entry, LevelList[0], not from the XML
		// entry for CURRENT_LEVEL.
		int target_time = Levelmanager.LevelList[0].time;
		int extraTime = 0;
		if (PlayerPrefs.GetInt ("extraTime", 0) > 0) {
			// Each stored extraTime unit adds timeontap to the limit; e.g. time 60, extraTime 2
			// and timeontap 10 give target_time 80.
			extraTime = PlayerPrefs.GetInt ("extraTime", 0) * Levelmanager.LevelList [0].timeontap;
		}
		target_time += extraTime;
		// First() throws InvalidOperationException if no level element has an id equal to
		// CURRENT_LEVEL, and int.Parse throws on a non-numeric id.
		XElement level_data = GameDataManager.xDocLevelData.Descendants("level").Where(level =>int.Parse(level.Attribute("id").Value) ==Constants.CURRENT_LEVEL).First();
		// Adds the time used on this attempt to the level's running total; continuing the example,
		// remainingTime 15 adds 80 - 15 = 65.
		level_data.Attribute("time").Value = (int.Parse(level_data.Attribute("time").Value)+(target_time-remainingTime)).ToString();
	
		GameDataManager.xDocLevelData.Save(GameDataManager.levelDataURL);

		// The '##,#' pattern has only optional digits, so zero would format as an empty string,
		// which is why zero gets an explicit '0'; 12345 shows as '12,345' in every locale because
		// of the invariant culture.
		if (Constants.CLASSIC_CURRENTSCORE != 0) {
			text_container.Find("score_text").GetComponent<TextMesh> ().text = Constants.CLASSIC_CURRENTSCORE.ToString ("##,#", System.Globalization.CultureInfo.InvariantCulture);
		} else {
			text_container.Find("score_text").GetComponent<TextMesh> ().text = "0";
		}

		// Sets the header title from the 'level_fail_1' locale entry, passing the current level
		// number with the '###' token.
		LocaleManager.instance.SetLocaleFormattedTextID(transform.Find("BG").Find("header").Find("title_text").gameObject,"level_fail_1","###",Constants.CURRENT_LEVEL.ToString());
	

		Transform popup = transform.Find("popup");
		if (gameover_type != string.Empty) {
			// Find returns null when no child has that name, so gameover_type must match an
			// existing child or the SetActive call throws.
			popup.Find("gameover_" + gameover_type).gameObject.SetActive (true);
		} else {
			// With no type given, the 'gameover' child bounces to full scale after a one-second
			// delay, over half a second.
			iTween.ScaleTo(transform.Find("gameover").gameObject, iTween.Hash("delay",1.0f,"x",1, "y",1, "time",0.5f,"easeType",iTween.EaseType.easeOutBounce));
		}
	
		// Reads failedCount and writes it back plus one, keeping a running count of failed levels
		// in the game data.
		int failedCount = GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData, "levelFailed", "failedCount", 1);
		GameDataManager.sInstance.setStatus_Gamedata("levelFailed", "failedCount", 1, failedCount + 1);

		// Groups levels in fives: levels 1-5 give 1, level 15 gives 3 and level 16 gives 4, so
		// AD_RetryCount grows only from level 16 on.
		int levelGroup = (int)Mathf.Ceil(Constants.CURRENT_LEVEL / 5.0f);
	
		if (levelGroup > 3) {
			int retryCount = PlayerPrefs.GetInt("AD_RetryCount",0);
				retryCount++;
			
			PlayerPrefs.SetInt("AD_RetryCount",retryCount);
		}

		// When no further level is unlocked, btn_next is hidden, play-again and shop move to x =
		// 0.7 and -0.7 to fill the row, and play-again pulses.
		if (Constants.LAST_UNLOCKED_LEVEL <= Constants.CURRENT_LEVEL) {
			transform.Find ("gameover/gameover/btn_next").gameObject.SetActive (false);
			Transform btn_playagain = transform.Find ("gameover/gameover/btn_playagain");
			Transform btn_shop = transform.Find("gameover/gameover/btn_shop");
			btn_playagain.localPosition = new Vector3(0.7f,btn_playagain.localPosition.y,btn_playagain.localPosition.z);
			btn_shop.localPosition = new Vector3(-0.7f,btn_shop.localPosition.y,btn_shop.localPosition.z);
			iTween.ScaleTo(transform.Find ("gameover/gameover/btn_playagain").transform.gameObject, iTween.Hash ("x", 1.02f, "y", 0.99f, "speed",0.06f, "loopType", iTween.LoopType.pingPong, "easeType",iTween.EaseType.linear));
		} else {
			// On the last level btn_next is hidden even though a later level counts as unlocked;
			// the pulse tween below is still started on it.
			if(Constants.CURRENT_LEVEL == Constants.LAST_LEVEL) {
				transform.Find ("gameover/gameover/btn_next").gameObject.SetActive (false);
			}
			iTween.ScaleTo(transform.Find ("gameover/gameover/btn_next").transform.gameObject, iTween.Hash ("x",1.02f, "y",0.99f, "speed",0.06f, "loopType",iTween.LoopType.pingPong, "easeType",iTween.EaseType.linear));

		}
	
		// Reads both save files from persistentDataPath and passes their raw XML to
		// CloudDataController, 0 for GameData.xml and 1 for LevelManager.xml; both run as
		// coroutines on this component, so they stop if the popup is destroyed first.
		XmlDocument gameDataDoc = new XmlDocument ();
		gameDataDoc.Load (Application.persistentDataPath + "/GameData.xml");
		StartCoroutine(CloudDataController.UpdateLevelData (gameDataDoc.InnerXml,0));
		XmlDocument levelDataDoc = new XmlDocument ();
		levelDataDoc.Load (Application.persistentDataPath + "/LevelManager.xml");
		StartCoroutine(CloudDataController.UpdateLevelData (levelDataDoc.InnerXml,1));
	
	}



	/// <summary>
	/// Both the touch-down and the mouse-button events feed the same handler; OnDisable removes
	/// them, so a closed popup stops reacting.
	/// </summary>
	void OnEnable(){
		Gesture.onTouchDownE += new Gesture.TouchDownHandler(shortTapEvent);
		Gesture.onMouse1DownE    += new Gesture.Mouse1DownHandler(shortTapEvent);
		PlayerPrefs.SetInt("bar_help",0);


		// Silences the shared music source and the gameplay timer box's audio so that only the
		// lose sounds play.
		if (PopupManager.sInstance.SoundObj.GetComponent<AudioSource> () != null) {
			PopupManager.sInstance.SoundObj.GetComponent<AudioSource> ().Stop ();
		}

		if (s_classic_gameplay.sInstance.timer_box.GetComponent<AudioSource> () != null) {
			s_classic_gameplay.sInstance.timer_box.GetComponent<AudioSource> ().Stop ();
		}

		// For these market values, or a single-language build, the multiplayer button and its
		// image are always hidden; for the other two they are hidden only when the player is
		// already signed in.
		if (Constants.MarketPlace == "amazon" || Constants.MarketPlace == "samsungtest" || LocaleManager.isSingleLanguageCopy) {
			transform.Find ("btn_multiplayer").gameObject.SetActive (false);
			transform.Find ("img_multiplayer").gameObject.SetActive (false);
		} 
		else if(Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") {
			if(PlayGameServices.isSignedIn ()){
				transform.Find("btn_multiplayer").gameObject.SetActive(false);
				transform.Find("img_multiplayer").gameObject.SetActive(false);
			}
		}

		
	}
	void OnDisable(){
		// Removing a newly created delegate works because delegates with the same target and
		// method compare equal.
		Gesture.onTouchDownE -= new Gesture.TouchDownHandler(shortTapEvent);
		Gesture.onMouse1DownE    -= new Gesture.Mouse1DownHandler(shortTapEvent);
		// With music on, cancels the pending failed-music coroutine and puts the main background
		// track back on the shared source.
		if (Constants.MUSIC_STATUS == 1) {

			if (PopupManager.sInstance.SoundObj.GetComponent<AudioSource>() != null) {


				StopCoroutine ("PlayBGSound");

				PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().clip = PopupManager.sInstance.Main_bg_sound;
				PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Play();

			}
		}
		
	}
	void shortTapEvent(Vector2 pos){
		// Casts from the UI camera up to 20 units, so only colliders within that range can be
		// tapped.
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray, out hit, 20)){
			// Names are matched by substring and the first matching branch wins, so the order of
			// these checks decides ties.
			if(hit.transform.name.Contains("btn-close") && allowTouch ){
				onButtonClick( hit.transform.gameObject);
				// The action runs half a second later, after the tap effect that onButtonClick
				// starts.
				Invoke("OnMenuButton", delay/2);

			}
			else if(hit.transform.name.Contains("btn_shop") && allowTouch ){
				onButtonClick( hit.transform.gameObject);
				Invoke("OnShopButton", delay/2);
			}
			else if(hit.transform.name.Contains("btn_playagain") && allowTouch){
				onButtonClick( hit.transform.gameObject);
				Invoke("OnPlayAgainButton", delay/2);
			
			}
			else if(hit.transform.name.Contains("btn_next") && allowTouch){
				onButtonClick( hit.transform.gameObject);
				Invoke("Onnextbutton", delay/2);
			}

			else if((hit.transform.name.Contains("btn_multiplayer") || hit.transform.name.Contains("btn_google")|| hit.transform.name.Contains("img_google1")) && allowTouch){
				onButtonClick( hit.transform.gameObject);
				Invoke("OnMultiplayerClick", delay/2);	
			}	
			else if(hit.transform.name.Contains("btn_home") && allowTouch){
				onButtonClick(hit.transform.gameObject);
				Invoke("OnHomeButton",delay/2);
			}
			else if(hit.transform.name.Contains("CookieBanner") && allowTouch) {
				onButtonClick(hit.transform.gameObject);
				Invoke("OnBannerClick", delay/2);
			}
			
		}
	}

	void OnBannerClick() {
		Application.OpenURL(Constants.Banner_URL);
	}
	/// <summary>
	/// Locks this popup's taps and the shared click handling for delay seconds and shows the tap
	/// effect for half of that time.
	/// </summary>
	void onButtonClick(GameObject Go){
		allowTouch = false;
		PopupManager.sInstance.AddButtonTapEffect(Go,delay/2);
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click", delay);
	}
	void OnPlayAgainButton() {
		
		// With no energy left the popup stays open and a no-energy screen is pushed on top, tagged
		// with where it came from.
		if(Constants.energy <= 0){
			GameObject noEnergyPopup = PopupManager.sInstance.SpawnObjectFromResource("prefabs","p_No_Energy_Left");						
			PopupManager.sInstance.pushScreen(noEnergyPopup);
			noEnergyPopup.GetComponent<s_no_energy_left>().Location = "Energy_Complete";
		}
		else{
			// Otherwise the top screen is popped and destroyed; the level reset happens only in
			// game mode 1 when the classic gameplay object can be found.
			Destroy(PopupManager.sInstance.popScreen());

			PopupManager.logFlurryEvent("Game Play","2_Levels_Retry","Level_"+Constants.CURRENT_LEVEL);
			if (Constants.GAMEMODETYPE == 1 && GameObject.Find ("p_gameplay_classic") != null) {
				GameObject.Find ("p_gameplay_classic").GetComponent<s_classic_gameplay> ().callReset ();
			}
		}
	}
	void Onnextbutton()
	{
		if(Constants.energy <= 0){
			GameObject noEnergyPopup = PopupManager.sInstance.SpawnObjectFromResource("prefabs","p_No_Energy_Left");						
			PopupManager.sInstance.pushScreen(noEnergyPopup);
			noEnergyPopup.GetComponent<s_no_energy_left>().Location = "Energy_Complete";
		}
		else{
			Destroy(PopupManager.sInstance.popScreen());
			if(Constants.GAMEMODETYPE == 1 && GameObject.Find("p_gameplay_classic") != null){
				// CURRENT_LEVEL is advanced before callReset so that the reset starts the
				// following level; in other modes the level number is left as it is.
				Constants.CURRENT_LEVEL ++;
				GameObject.Find("p_gameplay_classic").GetComponent<s_classic_gameplay>().callReset();
			}
		}
	}
	void OnShopButton()
	{
		GameObject shopScreen = PopupManager.sInstance.SpawnObjectFromResource("prefabs","p_shopscreen");						
		PopupManager.sInstance.pushScreen(shopScreen);
		shopScreen.GetComponent<s_shopscreen>().Location = "Level_Fail";
	}
	void OnMultiplayerClick(){

		// Blocks clicks for five seconds while two screens are popped and destroyed and the main
		// screen is pushed in their place.
		PopupManager.sInstance.disableClick (5.0f);
		Destroy (PopupManager.sInstance.popScreen ());
		Destroy (PopupManager.sInstance.popScreen ());
		
		Constants.isGamePlayMode = false;
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs","p_mainscreen"));
		PopupManager.logFlurryEvent("Multiplayer","4_Tap_Multiplayer_From","Level_Fail");
		
		// The message is sent only after the main screen has been pushed, because the lookup by
		// name needs it to be in the scene.
		if (PlayGameServices.isSignedIn ()) {
			GameObject.Find ("p_mainscreen").SendMessage("OnXDualClick");
				}
				else{
						GameObject.Find ("p_mainscreen").SendMessage("OnGPlusClick");
						}
		PopupManager.logFlurryEvent("Social","2_Connect_G+","Level_Failed_Multiplayer");
		
		
	}
    
	void OnMenuButton() {
		PopupManager.sInstance.onBackButtonPressed();
		PopupManager.sInstance.disableClick(1.0f);
	}
	void OnHomeButton() {
		// Goes back twice, closing this popup and the screen beneath it, whereas the menu button
		// goes back once.
		PopupManager.sInstance.onBackButtonPressed();
		PopupManager.sInstance.onBackButtonPressed();
	}
	private void Enable_Click(){
		allowTouch = true;
	}
	// Use this for initialization
	void Start () {
		// Frees unreferenced assets and forces a generation-0 collection before the lose audio
		// starts.
		Resources.UnloadUnusedAssets();
		GC.Collect(0, GCCollectionMode.Forced);
		playMyAudio();
		if (GameDataManager.mList_GamePlay_GoalList != null && GameDataManager.mList_GamePlay_GoalList.Count > 0) {
			foreach(GamePlay_goalList gpl in GameDataManager.mList_GamePlay_GoalList ) {
				GameDataManager.setGoalDetails(gpl.goalId,gpl.totalcount,gpl.status);
			}
		}

		// Creates the ad placeholder child only while AnyInAppDone is still 0.
		if(PlayerPrefs.GetInt("AnyInAppDone",0) == 0) {
			// Spot Ad object
			bannerObject = new GameObject("SpotAd");
			bannerObject.transform.parent = transform;
		}

	}
    
    
	public void Destroy_BannerObject(){
		if (bannerObject != null) {
			Destroy(bannerObject);
			bannerObject = null;
		}
	}

	void playMyAudio() {
		if(Constants.SOUND_STATUS == 1){
			transform.Find("BG").GetComponent<AudioSource>().Play();
			// Random.Range on integers excludes the upper bound, so this yields 1 or 2 and picks
			// lose1 or lose2 with equal chance.
			switch(UnityEngine.Random.Range(1,3)){
				case 1: transform.GetComponent<AudioSource>().clip = lose1;
					break;
				case 2: transform.GetComponent<AudioSource>().clip = lose2;
					break;
			}
			transform.GetComponent<AudioSource>().Play();
			// Started by name so that OnDisable can stop it with StopCoroutine("PlayBGSound").
			StartCoroutine("PlayBGSound");
		}
	}

	IEnumerator PlayBGSound() {
		if (Constants.MUSIC_STATUS == 1 && levleFailed_bg_sound != null) {
			// Waits 1.6 s so the lose clip plays before the shared music source switches to the
			// failed-level track.
			yield return new WaitForSeconds(1.6f);
			PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().clip = levleFailed_bg_sound;
			PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Play();
		}
	}
}
