/*
 * Runs the pre-match screen of a two-player game. It swaps names and avatar URLs with the opponent
 * through MultiplayerCommon, shows both players' names and photos here and on the p_gameplay_dual
 * screen, and handles the play, quit, close and automatch taps. Starting a round is a handshake:
 * the side that becomes ready first sets isRematch and waits, and the second ready signal (local
 * through buttonPlayClick, remote through callOnReceivePlay) charges the coins and starts the
 * level. Countdowns and timeouts are coroutines started by name, so StopCoroutine with the same
 * string can cancel them. Avatars download one at a time, and each step is chained through the
 * load event or a 7 second timeout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class s_automatchscreen : MonoBehaviour
{

	Transform Player1;
	Transform Player2;

	TextMesh txt_player1_name;
	TextMesh txt_player2_name;
	TextMesh txt_message;
	/// <summary>
	/// Seconds a handled tap blocks further input. Halves of it use int arithmetic, so with 1 here
	/// delay/2 evaluates to 0.
	/// </summary>
	int delay=1;
	/// <summary>
	/// Avatar URL still to be downloaded for each slot. An empty string means nothing is pending
	/// for that slot, and GoogleDownloadImages uses this to pick the next download or to finish.
	/// </summary>
	string Player_1_URL=string.Empty;
	string Player_2_URL=string.Empty;
	List<string> FriendImages_data=new List<string>();
	Ray ray;
	RaycastHit hit;
	
	/// <summary>
	/// False until setPlayerDetail has shown the names, and false again for delay seconds after
	/// each handled tap. Every button branch checks it.
	/// </summary>
	bool allow_touch;
	
	Texture2D profilePhoto;
	
	void Start()
	{
		StartCoroutine("setPlayerDetail");
	}
	
	/// <summary>
	/// Counts waits for a rematch. Once it exceeds 3, waiting and isQuit leave only the close
	/// button.
	/// </summary>
	int myrematch_counter=0;
	/// <summary>
	/// True once one side has signalled it is ready. The next ready signal from either side starts
	/// the level instead of waiting again.
	/// </summary>
	bool isRematch=false;
	bool isWaiting=false;
	int FriendCounter;
	
	/// <summary>
	/// Value shown by startTimer. It is reset to 7 whenever a wait is cancelled or times out.
	/// </summary>
	int counter=7;

	void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so taps are handled only while this screen is
		// enabled.
		Gesture.onShortTapE+=new Gesture.ShortTapHandler (shortTapEvent);
		
		Player1=transform.Find("player1").transform;
		Player2=transform.Find("player2").transform;
		
		txt_player1_name=Player1.Find("txt_name").GetComponent<TextMesh>();
		txt_player2_name=Player2.Find("txt_name").GetComponent<TextMesh>();
		txt_message=Player1.Find("txt_message").GetComponent<TextMesh>();
		iTween.ScaleTo(txt_message.gameObject,iTween.Hash("x",1.05f,"y",1.1,"time",1f,"easeType","easeInOutQuad","loopType",iTween.LoopType.pingPong));
		
		txt_player1_name.text="You";
		
		txt_player2_name.text="Opponent";
		
		Player1.Find("txt_coin").GetComponent<TextMesh>().text=string.Empty+Constants.MULTIPLAYER_COINS;
		Player2.Find("txt_coin").GetComponent<TextMesh>().text=string.Empty+Constants.MULTIPLAYER_COINS;
	}
	void OnDisable()
	{
		Gesture.onShortTapE-=new Gesture.ShortTapHandler (shortTapEvent);
		// Also left when the avatar downloads never finish or never start (other markets).
		GPGManager.profileImageLoadedAtPathEvent -= HandleprofileImageLoadedAtPathEvent;
	}
	void shortTapEvent(Vector2 pos)
	{
		// Casts from the popup UI camera up to 20 units. The buttons are told apart by their
		// object names.
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(new Vector3(pos.x,pos.y,0));
		if (Physics.Raycast (ray,out hit,20))
		{
			if(hit.transform.name.Contains("btn_play") && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				// With delay 1, delay/2 is 0, so buttonPlayClick is invoked with no wait, and only
				// when no Loading1 object exists.
				if (GameObject.Find ("Loading1") == null) {
					Invoke("buttonPlayClick",delay/2);
				}
			}
			else if(hit.transform.name=="btn_quit" && allow_touch)
			{ 
				onButtonClick(hit.transform.gameObject);
				
				isRematch=false;

				// Cancels both ready timeouts and the countdown, then tells the opponent with a
				// Quit; message. enablePlay restores the play collider that startTimer turns off
				// at 3.
				StopCoroutine("waiting");
				StopCoroutine("waiting2");
				StopCoroutine("startTimer");
				transform.Find("counter/btn_quit").gameObject.SetActive(true);
				transform.Find("counter").gameObject.SetActive(false);

				counter=7;
				txt_message.text=string.Empty;
				
				MultiplayerCommon.sendMessageToAll("Quit;",false);
				StartCoroutine("enablePlay");
			}

			else if(hit.transform.name=="btn_close_match" && allow_touch)
			{ 
				onButtonClick(hit.transform.gameObject);
				
				Invoke("closePopup",delay/2);
			}
			else if(hit.transform.name=="btn_automatch" && allow_touch)
			{ 
				onButtonClick(hit.transform.gameObject);
				// Leaves the room before returning to the main screen, and clears the same wait
				// state as quit.
				MultiplayerCommon.leaveRoom();
				isRematch=false;
				StopCoroutine("startTimer");
				StopCoroutine("waiting");
				StopCoroutine("waiting2");
				
				transform.Find("counter").gameObject.SetActive(false);
				
				counter=7;
				
				txt_message.text=string.Empty;
				
				Invoke("closePopup",delay/2);
			}
		}
	}
	/// <summary>
	/// Pops the top screen and starts the dual level without the coin charge or the ready check
	/// done in buttonPlayClick.
	/// </summary>
	void buttonPlayClick1()
	{
		Destroy(PopupManager.sInstance.popScreen());
		GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>().onLevelStart();
	}
	
	void buttonPlayClick()
	{
		// playMulti; is sent before the local state is checked, so the opponent hears of every
		// play tap.
		MultiplayerCommon.sendMessageToAll("playMulti;",false);
		
		if (MultiplayerCommon._isGameInProgress)
		{
			// Reached when the opponent became ready first: it pops a Loading1 screen if one is
			// present, takes the entry coins, starts the level and pops this screen.
			if(Constants.GAMEMODETYPE == 2 && isRematch && MultiplayerCommon._isGameInProgress)
			{
				if(GameObject.Find("p_gameplay_dual") != null)
				{
					if(GameObject.Find("Loading1") != null)
					{
						Destroy (PopupManager.sInstance.popScreen());
					}
					
					Constants.COINS -= Constants.MULTIPLAYER_COINS;
					GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>().onLevelStart();
					Destroy(PopupManager.sInstance.popScreen());
				}
			}
			else
			{
				// This side is ready first: it shows the waiting countdown, marks the handshake as
				// started and arms the 7 second timeout.
				setMultiplayerMessage(string.Empty);
				isRematch = true;
				StartCoroutine("waiting");
				MultiplayerCommon.sendMessageToAll("message2;Player Ready To Play",false);
			}
		}
		else
		{
			// With no game in progress, two screens are popped and the main screen is pushed.
			Destroy (PopupManager.sInstance.popScreen());
			Destroy (PopupManager.sInstance.popScreen());
			PopupManager.sInstance.pushScreen (PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_mainscreen"));
		}
	}
	
	/// <summary>
	/// Timeout for the local ready state. If no answer arrives within 7 seconds, the flag is
	/// cleared and the countdown hidden, and play becomes tappable again a second later.
	/// </summary>
	IEnumerator waiting()
	{
		yield return new WaitForSeconds(7);
		isRematch=false;
		
		if(GameObject.Find("Loading1") != null)
		{
			Destroy (PopupManager.sInstance.popScreen());
		}
		StopCoroutine("startTimer");
		transform.Find("counter/btn_play").gameObject.SetActive(false);
		transform.Find("counter/btn_quit").gameObject.SetActive(true);
		transform.Find("counter").gameObject.SetActive(false);
		
		StartCoroutine("enablePlay");
		
		counter=7;
		// setMultiplayerMessage counts each local wait, and isQuit counts too, so a timeout after
		// more than three counted waits offers only closing.
		if(myrematch_counter>3)
		{
			transform.Find("btn_play").gameObject.SetActive(false);
			transform.Find("btn_close_match").gameObject.SetActive(true);
			transform.Find("btn_automatch").gameObject.SetActive(false);
			
			LocaleManager.instance.SetLocaleTextID(txt_message.gameObject,"multiplayer_message_10");
		}
	}
	
	/// <summary>
	/// Timeout for the opponent's ready state. It is half a second shorter than waiting and does
	/// not check the rematch limit.
	/// </summary>
	IEnumerator waiting2()
	{
		yield return new WaitForSeconds(6.5f);
		isRematch=false;
		if(GameObject.Find("Loading1") != null)
		{
			Destroy (PopupManager.sInstance.popScreen());
		}
		StopCoroutine("startTimer");
		transform.Find("counter/btn_play").gameObject.SetActive(false);
		transform.Find("counter/btn_quit").gameObject.SetActive(true);
		transform.Find("counter").gameObject.SetActive(false);
		StartCoroutine("enablePlay");
		counter=7;
	}
	
	/// <summary>
	/// Called by startTimer once the countdown passes -1. The rematch limit is checked before this
	/// call is counted.
	/// </summary>
	void isQuit()
	{
		
		isRematch=false;
		StopCoroutine("startTimer");
		StopCoroutine("waiting");
		StopCoroutine("waiting2");
		transform.Find("counter/btn_quit").gameObject.SetActive(true);
		transform.Find("counter").gameObject.SetActive(false);
		counter=7;
		
		txt_message.text=string.Empty;
		
		if(myrematch_counter>3)
		{
			transform.Find("btn_play").gameObject.SetActive(false);
			transform.Find("btn_close_match").gameObject.SetActive(true);
			transform.Find("btn_automatch").gameObject.SetActive(false);
			LocaleManager.instance.SetLocaleTextID(txt_message.gameObject,"multiplayer_message_10");
			
		}
		myrematch_counter++;
		StartCoroutine("enablePlay");
	}
	
	/// <summary>
	/// Mirrors buttonPlayClick for the opponent's ready signal. If this side is already ready, the
	/// level starts with the coin charge; otherwise the handshake is marked started and the 6.5
	/// second waiting2 timeout is armed.
	/// </summary>
	void callOnReceivePlay()
	{
		if(Constants.GAMEMODETYPE == 2 && isRematch)
		{
			if(GameObject.Find("p_gameplay_dual") != null)
			{
				if(GameObject.Find("Loading1") != null)
				{
					Destroy (PopupManager.sInstance.popScreen());
				}
				
				Constants.COINS -= Constants.MULTIPLAYER_COINS;
				GameObject.Find("p_gameplay_dual").GetComponent<s_classic_gameplay>().onLevelStart();
				Destroy(PopupManager.sInstance.popScreen());
			}
		}
		else
		{
			isRematch=true;
			StartCoroutine("waiting2");   
		}
		
	}

	/// <summary>
	/// An empty message means the local player is waiting: the counter's play and quit buttons are
	/// hidden and the icon is centred at x 0. Any other text shows the counter's play button and
	/// moves the icon to x -1. In either case the counter panel appears and the countdown starts.
	/// </summary>
	void setMultiplayerMessage(string message)
	{
		if(message==string.Empty)
		{
			LocaleManager.instance.SetLocaleTextID(transform.Find("counter/bg/txt_desc").gameObject,"multiplayer_message_1");
			transform.Find ("counter/btn_play").gameObject.SetActive (false);
			transform.Find("counter/btn_quit").gameObject.SetActive(false);
			Transform icon=transform.Find("counter/bg/icon").transform;
			icon.localPosition=new Vector3(0,icon.localPosition.y,icon.localPosition.z);
			myrematch_counter++;
		}
		else
		{
			transform.Find ("counter/btn_play").gameObject.SetActive (true);
			
			LocaleManager.instance.SetLocaleTextID(transform.Find("counter/bg/txt_desc").gameObject,"multiplayer_message_2");
			
			Transform icon=transform.Find("counter/bg/icon").transform;
			icon.localPosition=new Vector3(-1,icon.localPosition.y,icon.localPosition.z);
		}
		
		transform.Find("counter").gameObject.SetActive(true);
		
		StartCoroutine("startTimer",message);
	}
	
	/// <summary>
	/// Each tick starts a fresh startTimer by name instead of looping, so
	/// StopCoroutine("startTimer") elsewhere ends the chain. From 7 the display reads 7, 6, and so
	/// on down to -2. At 3 the main play collider turns off, and at -2, about nine seconds in,
	/// isQuit runs. When started from buttonPlayClick, the 7 second waiting timeout normally stops
	/// it first.
	/// </summary>
	IEnumerator startTimer(string message)
	{
		transform.Find("counter/bg/icon/txt_count").GetComponent<TextMesh>().text=counter.ToString();
		
		if(counter==3)
		{
			transform.Find("btn_play").GetComponent<BoxCollider>().enabled=false;
		}
		
		if(counter<-1)
		{
			
			isQuit();
		}
		counter--;
		yield return new WaitForSeconds(1);
		StartCoroutine("startTimer",message);
		
	}
	
	/// <summary>
	/// Sets the status text. When the text equals the localized multiplayer_message_4 string, the
	/// play and automatch buttons are replaced by close.
	/// </summary>
	public void setBtnMsg(string message)
	{
		txt_message.text=message;
		if(message==LocaleManager.instance.GetLocaleString("multiplayer_message_4"))
		{
			transform.Find("btn_play").gameObject.SetActive(false);
			transform.Find("btn_close_match").gameObject.SetActive(true);
			transform.Find("btn_automatch").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// On resume, after 0.2 seconds, the match is marked as not in progress and only closing is
	/// offered.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			Invoke("SetMessage",0.2f);
		}
	}
	
	void SetMessage()
	{
		MultiplayerCommon._isGameInProgress = false;
		
		txt_message.text=LocaleManager.instance.GetLocaleString("multiplayer_message_5");
		
		transform.Find("btn_play").gameObject.SetActive(false);
		transform.Find("btn_close_match").gameObject.SetActive(true);
		transform.Find("btn_automatch").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Pops two screens, pushes a new main screen and sends it OnXDualClick.
	/// </summary>
	void closePopup(){
		
		Destroy (PopupManager.sInstance.popScreen());
		Destroy (PopupManager.sInstance.popScreen());
		PopupManager.sInstance.pushScreen (PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_mainscreen"));
		GameObject.Find("p_mainscreen").SendMessage("OnXDualClick");
		
	}
	
	/// <summary>
	/// Blocks this screen's taps and the popup manager's clicks for delay seconds. Enable_Click
	/// lifts the local block afterwards.
	/// </summary>
	void onButtonClick(GameObject Go)
	{
		
		allow_touch=false;
		PopupManager.sInstance.AddButtonTapEffect (Go, delay / 2);
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click",delay);
	}
	
	void Enable_Click()
	{
		allow_touch=true;
	}

	/// <summary>
	/// Keeps the text before the first space, cut to 8 characters: "Maximilian Stone" gives
	/// "Maximili". An empty name gives an empty string.
	/// </summary>
	string shortName(string name)
	{
		string first=name.Split(new char[]{' '})[0];
		return first.Length>8 ? first.Substring(0,8) : first;
	}

	IEnumerator setPlayerDetail()
	{
		GPGPlayerInfo playerInfo=PlayGameServices.getLocalPlayerInfo();
		
		// Messages are command;value strings. The opponent's name is read back later from
		// MultiplayerCommon.playerInfoName.
		MultiplayerCommon.sendMessageToAll("playerInfoName;"+playerInfo.name,false);
		MultiplayerCommon.sendMessageToAll("playerInfoUrl;"+playerInfo.avatarUri,false);
		
		
		// Waits so the opponent's playerInfoName message can arrive before names are shown. The end
		// of this coroutine sets the name again after 3 more seconds in case it came late.
		yield return new WaitForSeconds(1.5f);

		transform.Find("player1").transform.Find("txt_name").GetComponent<TextMesh>().text=shortName(playerInfo.name);
		transform.Find("player2").transform.Find("txt_name").GetComponent<TextMesh>().text=shortName(MultiplayerCommon.playerInfoName);

		GameObject p_gameplay_dual=GameObject.Find("p_gameplay_dual").gameObject;
		p_gameplay_dual.transform.Find("key_container").transform.Find("txt_title1").GetComponent<TextMesh>().text=shortName(playerInfo.name);
		p_gameplay_dual.transform.Find("key_container2").transform.Find("txt_title1").GetComponent<TextMesh>().text=shortName(MultiplayerCommon.playerInfoName);
		
		allow_touch=true;
	

		// Looks up the local player in the cached leaderboard data. The result is -1 when the
		// player is absent.
		int indexid=GooglePlayGameServices.GoogleLeaderboard_data.FindIndex(d => d.id == playerInfo.playerId);
		GooglePlayGameServices.isMultiplayerCalled=true;
		
		// Clears the shared avatar slots and flags so no earlier photo stays in them before this
		// match's photos arrive.
		s_classic_gameplay.Player_1=null;
		s_classic_gameplay.Player_2=null;
		s_classic_gameplay.isPlayer_1_Avaiable=false;
		s_classic_gameplay.isPlayer_2_Avaiable=false;
		
		if(playerInfo.avatarUri != null)
		{
			Player_1_URL=playerInfo.avatarUri;
		}
		
		if(indexid > -1)
		{
			if(GooglePlayGameServices.GoogleLeaderboard_data[indexid].isImageLoaded)
			{
				s_classic_gameplay.isPlayer_1_Avaiable=true;
				s_classic_gameplay.Player_1=GooglePlayGameServices.GoogleLeaderboard_data[indexid].photoTexture;
				// A cached, loaded photo is reused, and clearing the URL keeps the chain from
				// downloading it again.
				Player_1_URL=string.Empty;
				
				transform.Find("player1").Find("texture_frame").GetComponent<MeshRenderer>().material.mainTexture=s_classic_gameplay.Player_1;
				GameObject gameplay_dual=GameObject.Find("p_gameplay_dual").gameObject;
				gameplay_dual.transform.Find("key_container").Find("texture_frame").GetComponent<MeshRenderer>().material.mainTexture=s_classic_gameplay.Player_1;
			}
		}
		
		// FriendCounter 0 targets player 1's frames and 1 targets player 2's. The download chain
		// moves it from 0 to 1.
		FriendCounter=0;
		// The handler stays subscribed until GoogleDownloadImages runs out of URLs, then it
		// unsubscribes itself; closing the screen unsubscribes it too.
		GPGManager.profileImageLoadedAtPathEvent += HandleprofileImageLoadedAtPathEvent;
		GoogleDownloadImages ();	

		yield return new WaitForSeconds(3);	

		transform.Find("player2").transform.Find("txt_name").GetComponent<TextMesh>().text=shortName(MultiplayerCommon.playerInfoName);
		p_gameplay_dual.transform.Find("key_container2").transform.Find("txt_title1").GetComponent<TextMesh>().text=shortName(MultiplayerCommon.playerInfoName);
		
	}
	
	/// <summary>
	/// One step of the sequential avatar download, player 1's URL first, then player 2's. Each step
	/// ends in the load handler or in the 7 second GoogleDownloadImagesCounter, and both clear the
	/// slot and call back here.
	/// </summary>
	void GoogleDownloadImages()
	{
		if(Constants.MarketPlace=="google"||Constants.MarketPlace == "samsung")
		{
			if( Player_1_URL != string.Empty || Player_2_URL != string.Empty )
			{
				if(Player_1_URL != string.Empty )
				{
					StartCoroutine("GoogleDownloadImagesCounter");
					PlayGameServices.loadProfileImageForUri(Player_1_URL);
				}
				else if(Player_2_URL != string.Empty)
				{
					FriendCounter=1;
					StartCoroutine("GoogleDownloadImagesCounter");
					StartCoroutine("GoogleDownloadImagesCounter");
					PlayGameServices.loadProfileImageForUri(Player_2_URL);
				}
				return;
			}
		}
		// Reached when nothing is pending or the market is neither google nor samsung. For those
		// two markets it hands image downloading back to GooglePlayGameServices and unsubscribes.
		if(Constants.MarketPlace=="google"||Constants.MarketPlace == "samsung")
		{
			GooglePlayGameServices.isMultiplayerCalled=false;
			GooglePlayGameServices.sinstance.AgainStartDownloadImages();	
			GPGManager.profileImageLoadedAtPathEvent -= HandleprofileImageLoadedAtPathEvent;
		}
		
	}
	
	/// <summary>
	/// Completes one download: it stops the timeout, decodes the file into a texture, stores it in
	/// the static slot chosen by FriendCounter, shows it on both screens, deletes the file and asks
	/// for the next download.
	/// </summary>
	void HandleprofileImageLoadedAtPathEvent (string imagePath)
	{
		StopCoroutine("GoogleDownloadImagesCounter");
		byte[] fileData = File.ReadAllBytes(imagePath);
		// LoadImage replaces the 96x96 size with the decoded image's own dimensions.
		Texture2D profilePhoto = new Texture2D(96,96, TextureFormat.RGBA32, false);
		profilePhoto.LoadImage(fileData);
		string playerFrameName="player1";
		string profileFrameName="key_container";
		if(FriendCounter==1)
		{
			playerFrameName="player2";	
			profileFrameName="key_container2";
		}
		
		if(FriendCounter==0)
		{
			Player_1_URL=string.Empty;
			s_classic_gameplay.isPlayer_1_Avaiable=true;
			s_classic_gameplay.Player_1=profilePhoto;	
		}
		else
		{
			Player_2_URL=string.Empty;
			s_classic_gameplay.isPlayer_2_Avaiable=true;
			s_classic_gameplay.Player_2=profilePhoto;		
		}
		
		transform.Find(playerFrameName).Find("texture_frame").GetComponent<MeshRenderer>().material.mainTexture=profilePhoto;
		GameObject p_gameplay_dual=GameObject.Find("p_gameplay_dual").gameObject;
		p_gameplay_dual.transform.Find(profileFrameName).Find("texture_frame").GetComponent<MeshRenderer>().material.mainTexture=profilePhoto;

		File.Delete(imagePath);
		
		GoogleDownloadImages();
		
	}
	
	
	/// <summary>
	/// Timeout for a download that never reports. After 7 seconds the current slot is given up and
	/// the chain continues.
	/// </summary>
	IEnumerator GoogleDownloadImagesCounter()
	{
		yield return new WaitForSeconds(7);
		
		StopCoroutine("GoogleDownloadImagesCounter");
		
		if(FriendCounter==0)
		{
			Player_1_URL=string.Empty;
		}
		else
		{
			Player_2_URL=string.Empty;
		}
		
		GoogleDownloadImages();
		
	}
	/// <summary>
	/// Restores, one second later, the play collider that startTimer turns off at 3.
	/// </summary>
	IEnumerator enablePlay()
	{
		yield return new WaitForSeconds(1);
		transform.Find("btn_play").GetComponent<BoxCollider>().enabled=true;
	}
}
