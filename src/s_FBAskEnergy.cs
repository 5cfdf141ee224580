/*
 * Builds a scrollable list of up to fifty friend rows from FacebookHelper.fb_InviteData, lets the
 * player tick rows by tapping, and sends the ticked friends' ids as an energy request.
 * Display_FBContainer runs on Awake and again after a successful send, filling lstFriendData so
 * that each entry's Index matches the number at the end of its row's object name. The tap handlers
 * use that number to find a row's data. allowClick gates taps and is set back by Enable_Click
 * through Invoke, while isAskLifeFriend holds back a second request until the send callback
 * arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Popup that lists friends fifty at a time and sends them an energy request. Each row's selection
/// lives in lstFriendData[i].CheckState: 0 means not selected, 1 means selected, and other values
/// can't be toggled.
/// </summary>
public class s_FBAskEnergy : MonoBehaviour
{
	
	/// <summary>
	/// Set to this popup's own object when the list is built; the row container is looked up
	/// beneath it.
	/// </summary>
	GameObject FBDetails;
	/// <summary>
	/// Loading overlay for a pending request, destroyed in AskLife_Callback; Display_FBContainer
	/// uses its own local overlay instead.
	/// </summary>
	GameObject FBLoadingbar;
	public string called_screen;
	/// <summary>
	/// Ids of the friends ticked at the most recent send, rebuilt in AskLifeFriend.
	/// </summary>
	List<string> friends_id = new List<string> ();
	/// <summary>
	/// Lockout time in seconds: buttons lock taps for the full second, and row taps and closing use
	/// half of it.
	/// </summary>
	float delay = 1f;
	bool allowClick = true;
	List<FriendsData> lstFriendData;
	/// <summary>
	/// True from the moment a request is issued until AskLife_Callback runs.
	/// </summary>
	bool isAskLifeFriend = false;
	
	/// <summary>
	/// One row's data; Index is both its position in lstFriendData and its child position under the
	/// row container.
	/// </summary>
	public class FriendsData
	{
		public int CheckState;
		public int Index;
		public string friendUid;
		public string friendName;
		public bool isImageDownload;
		public Texture2D UserPhoto;
		
		
		public FriendsData(int index,int checkState, string uid, string fname, bool isimagedownload, Texture2D userphoto)
		{
			Index = index;
			CheckState = checkState;
			friendUid = uid;
			friendName = fname;
			isImageDownload = isimagedownload;
			UserPhoto = userphoto;
			
		}
	}
    void Awake()
    {
        // Started by name so the callbacks can start the same coroutine again with the same
        // string.
        StartCoroutine("Display_FBContainer");
    }

    /// <summary>
    /// Appends five offline entries to the shared fb_InviteData, with ids "12343" plus 0 to 4 and
    /// names Name1 to Name5.
    /// </summary>
    void AddDataInFacebook()
    {
        for (int i = 0; i < 5; i++)
        {
            FacebookHelper.FacebookFriendsData temp = new FacebookHelper.FacebookFriendsData();
            temp.OfflineSet("0", "12343" + i, "Name" + (i + 1), false);
            FacebookHelper.fb_InviteData.Add(temp);
            temp = null;
        }
    }

    /// <summary>
    /// Button presses are handled on pointer down and row ticks on pointer up; the drag events set
    /// and clear isDragging so that a drag ending over a row is not taken as a tap.
    /// </summary>
    void OnEnable()
    {
        Gesture.onMouse1DownE += OnShortTapEvent;
        Gesture.onTouchDownE += OnShortTapEvent;
        Gesture.onMouse1UpE += HandleOnUpEvent;
        Gesture.onTouchUpE += HandleOnUpEvent;
        Gesture.onDraggingE += OnDraggingEvent;
        Gesture.onDraggingEndE += HandleonDraggingEndE;


    }

    void HandleOnUpEvent(Vector2 pos)
    {
        Ray touchInput = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        RaycastHit hit;
        int layerMask = 1 << 9;
        // This would cast rays only against colliders in layer 9.
        // But instead we want to collide against everything except layer 9. The ~ operator does this, it inverts a bitmask.
        layerMask = ~layerMask;
        if (Physics.Raycast(touchInput, out hit, 20, layerMask))
        {
            if (hit.transform.name.Contains("FB_SendContainer_") && !isDragging)
            {
                if (allowClick)
                {
                    allowClick = false;
                    Invoke("Enable_Click", delay / 2);
                    // The row number is the third underscore-separated part of the name, so
                    // "FB_SendContainer_7" gives 7, which is the matching Index in lstFriendData.
                    int index = int.Parse(hit.transform.name.Split('_')[2]);
                    // Only rows with CheckState 0 or 1 can be toggled.
                    if (lstFriendData[index].CheckState <= 1)
                    {
                        PopupManager.sInstance.AddButtonTapEffect(hit.transform.Find("check_bg").gameObject, 0.5f);
                        PopupManager.sInstance.disableClick(delay);
                        tk2dSprite sprite = hit.transform.Find("check_bg").GetComponent<tk2dSprite>();
                        // The sprite is chosen from the state before the flip: a row at 1 shows
                        // "disable" and becomes 0, and a row at 0 shows "enable" and becomes 1.
                        sprite.spriteId = sprite.GetSpriteIdByName(lstFriendData[index].CheckState == 1 ? "disable" : "enable");
                        lstFriendData[index].CheckState = lstFriendData[index].CheckState == 0 ? 1 : 0;
                        CheckSelectAll();
                    }
                    // allowClick is restored right away here, so the pending Enable_Click only
                    // sets it again.
                    allowClick = true;
                }
            }

        }
    }
    bool isDragging = false;
    void OnDraggingEvent(DragInfo dragInfo)
    {
        isDragging = true;
    }

    /// <summary>
    /// Removes the same handlers that OnEnable added, so a disabled popup no longer reacts to the
    /// static Gesture events.
    /// </summary>
    void OnDisable()
    {
        Gesture.onMouse1DownE -= OnShortTapEvent;
        Gesture.onTouchDownE -= OnShortTapEvent;
        Gesture.onMouse1UpE -= HandleOnUpEvent;
        Gesture.onTouchUpE -= HandleOnUpEvent;
        Gesture.onDraggingE -= OnDraggingEvent;
        Gesture.onDraggingEndE -= HandleonDraggingEndE;
    }
    void HandleonDraggingEndE(DragInfo dragInfo)
    {
        isDragging = false;
    }
	void OnShortTapEvent(Vector2 pos)
	{
		Ray touchInput = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		RaycastHit hit;
		
		// Unlike row taps, this ray is not masked and does not check isDragging.
		if(Physics.Raycast(touchInput,out hit ,20))
		{
			if(hit.transform.name == "btn-sendenergy")
			{
				if(allowClick)
				{
					allowClick = false;
					// AskLifeFriend itself checks that a friend is ticked and that no request is
					// pending.
					AskLifeFriend();
					Invoke("Enable_Click",delay);
					PopupManager.sInstance.disableClick(delay);
				}
			}
			else if(hit.transform.name == "btn-fbsendclose")
			{
				if(allowClick)
				{
					allowClick = false;
					Invoke("Enable_Click",delay);
					// Closing waits half the delay, which leaves time for the tap effect to play.
					Invoke("onClose", delay/2);
					PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject, 0.5f);
					PopupManager.sInstance.disableClick(delay);
				}
			}
			else if(hit.transform.name == "btn-selectall")
			{
				if(allowClick)
				{
					allowClick = false;
					SelectAll_Friend();
					Invoke("Enable_Click",delay);
				}
			}
			
		}
	}
	
	void Enable_Click()
	{
		allowClick = true;
	}
	void onClose()
	{
		PopupManager.sInstance.onCloseButtonPressed();
	}
	/// <summary>
	/// The select-all sprite shows "enable" only when every row is at 1. The send button turns half
	/// transparent and loses its collider when nothing is ticked, so rays can no longer hit it.
	/// With an empty lstFriendData, 0 equals 0, so select-all shows "enable" and sending is
	/// switched off.
	/// </summary>
	void CheckSelectAll()
	{
		List<FriendsData> lstCheckedFriendData = lstFriendData.FindAll(f=>f.CheckState == 1);
		int selctedCount = lstCheckedFriendData.Count;
		tk2dSprite selectall = transform.Find("btn-selectall").GetComponent<tk2dSprite>();
		if(selctedCount == lstFriendData.Count)
		{
			selectall.spriteId = selectall.GetSpriteIdByName("enable");
		}else
		{
			selectall.spriteId = selectall.GetSpriteIdByName("disable");
		}
		
		tk2dSprite btnsendEnergy = transform.Find("btn-sendenergy").GetComponent<tk2dSprite>();
		if(selctedCount == 0)
		{
			btnsendEnergy.color = new Color(1,1,1,0.5f);
			btnsendEnergy.GetComponent<Collider>().enabled = false;
		}else
		{
			btnsendEnergy.color = new Color(1,1,1,1);
			btnsendEnergy.GetComponent<Collider>().enabled = true;
		}
	}
		
	
	/// <summary>
	/// Runs only when the internet is reachable, and goes straight on to AskLifeFriend once login
	/// succeeds.
	/// </summary>
	void OnFBLoginBtnClick()
	{
		if(PopupManager.sInstance.isInternetAvailable())
			PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().Login((IsUserLogedIn) => {
				if(IsUserLogedIn){
					AskLifeFriend();
				}
			});
	}
	
	
	void AskLifeFriend()
	{
		List<FriendsData> lstCheckedFriendData = lstFriendData.FindAll(f=>f.CheckState == 1);
		
		int selctedCount = lstCheckedFriendData.Count;
		if(selctedCount > 0 && !isAskLifeFriend)
		{
			PopupManager.sInstance.AddButtonTapEffect(transform.Find("btn-sendenergy").gameObject, 0.5f);
			// Kept in the field so that AskLife_Callback can remove it when the request finishes.
			FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource ("Prefabs", "Loading");
			FBLoadingbar.transform.parent = transform;
			FBLoadingbar.transform.localPosition = new Vector3(0,0,-2);
			// Only the friends ticked now are asked, not those of an earlier request.
			friends_id.Clear();
			foreach(FriendsData data in lstCheckedFriendData)
			{
				friends_id.Add(data.friendUid); 
			}
			List<string> Selectedid = new List<string>();
			// GetRange over the whole list returns a new list, so clearing friends_id on the next
			// send does not change the list that was handed to the request.
			Selectedid = friends_id.GetRange(0, friends_id.Count); 
			Fb_AskLifeFriend(Selectedid);
		}
	}
	
	void Fb_AskLifeFriend(List<string> friendId) 
	{
		string title = "Ask For Energy";
		string message = "Hey! I'm Out Of Energy. Can You Please Help Me By Sending One?";
		// The flag is set before the request goes out, so repeated taps are ignored until
		// AskLife_Callback clears it.
		isAskLifeFriend = true;
		List<string> filters = new List<string>();
		FacebookHelper.appRequests(title, message, friendId, "life", 
			string.Empty,
			filters, AskLife_Callback);
		filters.Clear();
		filters = null;
		title = null;
		
		message = null;
		
		
		
	}
	
	/// <summary>
	/// Destroys every row under the content object and then rebuilds the list from the current
	/// friend data.
	/// </summary>
	void Device_Callback()
	{
		Transform contentparent = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends");
		foreach (Transform child in contentparent) {
			Destroy(child.gameObject);
		}
		StartCoroutine("Display_FBContainer");
	}
	
	/// <summary>
	/// The overlay is always removed and the pending flag cleared. Only a successful send rebuilds
	/// the rows, which ticks every row again and, with more than fifty friends, moves on to the
	/// next page.
	/// </summary>
	void AskLife_Callback(bool isSent)
	{
		if(FBLoadingbar != null)
		{
			Destroy(FBLoadingbar);
			FBLoadingbar = null;
		}
		isAskLifeFriend = false;
		if(isSent)
		{
			Transform contentparent = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends");
			foreach (Transform child in contentparent) {
				Destroy(child.gameObject);
			}
			StartCoroutine("Display_FBContainer");
		}
	}
	
	IEnumerator Display_FBContainer()
	{
		FBDetails = this.gameObject;
		GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
		FBLoadingbar.transform.parent = transform;
		FBLoadingbar.transform.localPosition = new Vector3(0,0,-2);
		transform.Find("txtDisplayMsg").gameObject.SetActive(false);
		
		// When logged in, friend data is fetched if the cache is empty, followed by a two-second
		// wait. An image download is then started on the helper, followed by a one-second wait.
		// Both are fixed waits and do not track whether the work has finished.
		if(FacebookHelper.facebookInstance.IsUserLogedIn())
		{
            if (FacebookHelper.fb_InviteData.Count < 1)
            {
                PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().getAllFriendData();
                yield return new WaitForSeconds(2);
            }
			PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().StartCoroutine("InvitedownloadImage");
			yield return new WaitForSeconds(1);
		}
		
		if(FacebookHelper.fb_InviteData.Count > 0)
		{
			GameObject FBMoveContainer = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends")
				.gameObject;
			// The container stays hidden while rows are added and is shown again after a 0.7
			// second wait.
			FBMoveContainer.SetActive(false);
			if(lstFriendData == null)
			{
				lstFriendData = new List<FriendsData>(); 
			}
			// Cleared so that a rebuild starts again from Index 0 and does not keep the previous
			// rows.
			lstFriendData.Clear();
			List<FriendsData> lstFriendSort = new List<FriendsData> ();
			lstFriendSort.Clear();
			float XPosition = 0f;
			float Yposition = 2.7f;
			int Container = 0;
			
			//logic invite list 
			int AskLifeFriendCount = 50;
			
			// Get Data from Facebook
			List< FacebookHelper.FacebookFriendsData> inviteData = FacebookHelper.fb_InviteData;
			int RangeValue = 0;
			if (FacebookHelper.fb_InviteData.Count > AskLifeFriendCount)
			{
				// The page rotates between visits. The start index is kept in PlayerPrefs and the
				// next start is written back. With 120 friends and a start of 100, rows 100..119
				// are taken and then 30 more from index 0, so the next start is 30. With a start
				// of 0, rows 0..49 are taken and the next start is 50. A start past a list that has
				// since shrunk wraps round it.
				int startIndex = PlayerPrefs.GetInt ("InviteDispalyList", 0) % FacebookHelper.fb_InviteData.Count;
				if (FacebookHelper.fb_InviteData.Count - startIndex >= AskLifeFriendCount)
				{
					inviteData = FacebookHelper.fb_InviteData.GetRange (startIndex, AskLifeFriendCount);
				}
				else
				{
					inviteData = FacebookHelper.fb_InviteData.GetRange (startIndex, FacebookHelper.fb_InviteData.Count - startIndex);
				}
				foreach (FacebookHelper.FacebookFriendsData datas in inviteData) {
					lstFriendSort.Add (new FriendsData (0,0, datas.id, datas.name, datas.isImageLoaded, 
					                                    datas.photoTexture));
				}
				
				// When the page reaches the end of the list, the remainder is taken from the
				// start, so a page always holds exactly fifty rows.
				if (lstFriendSort.Count < AskLifeFriendCount) {
					int start = AskLifeFriendCount - lstFriendSort.Count;
					inviteData = FacebookHelper.fb_InviteData.GetRange (0, start);
					foreach (FacebookHelper.FacebookFriendsData datas in inviteData) {
						lstFriendSort.Add (new FriendsData (0,0, datas.id, datas.name, datas.isImageLoaded, 
						                                    datas.photoTexture));
					}
					RangeValue = start;
				}
				else
				{
					RangeValue = startIndex + AskLifeFriendCount;
				}
				PlayerPrefs.SetInt ("InviteDispalyList", RangeValue);
			}
			else {
				foreach (FacebookHelper.FacebookFriendsData datas in FacebookHelper.fb_InviteData) {
					lstFriendSort.Add (new FriendsData (0,0, datas.id, datas.name, datas.isImageLoaded, 
					                                    datas.photoTexture));
				}
			}
			
			// The scroll length grows faster than the row count: 10 rows give 10, and 50 rows give
			// Ceil(62.5), which is 63.
			if(lstFriendSort.Count<13)
			{
				FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count*1f);
			}else if(lstFriendSort.Count < 21)
			{
				FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count*1.1f);
			}else if(lstFriendSort.Count < 36)
			{
				FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count*1.2f);
			}else
			{
				FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count*1.25f);
			}
			
			// Rows are placed one below another, starting at y 2.7 and moving down 1.3 units each
			// time.
			foreach (FriendsData FBInfo in lstFriendSort) 
			{
				GameObject FBData = PopupManager.sInstance.SpawnObjectFromResource( "Prefabs", "FB_SendContainer" );
				
				FBData.name = "FB_SendContainer_"+Container;
				FBData.transform.parent = FBMoveContainer.transform;
				FBData.transform.localPosition = new Vector3(XPosition,Yposition,0);
				string FBName = FBInfo.friendName;
				
				// Names over 13 characters keep their first 12 and gain "..", so a 20-character
				// name shows 12 characters followed by "..".
				if(FBName.Length > 13)
				{
					FBName = FBName.Substring(0,12)  +"..";
				}
				TextMesh changetext = FBData.transform.Find("fr_name").GetComponent<TextMesh>();
				changetext.text = FBName;
				changetext = null;
				FBName = string.Empty;
				
				int check = 2;
				// The photo is applied and shown only once it has downloaded; otherwise the image
				// object is left as the prefab has it.
				if(FBInfo.isImageDownload)
				{
					FBData.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = FBInfo.UserPhoto;
					FBData.transform.Find("FBLevelFRImg").gameObject.SetActive(true);
				}
				if (FBInfo.CheckState == 0)
				{
					check = 1;
				} else {
					check = 2;
				}
				// Every row in lstFriendSort was built with CheckState 0, so check is 1 here and each
				// row starts out selected. Container is both the row index here and the number in the
				// row's object name.
				lstFriendData.Add(new FriendsData(Container,check, FBInfo.friendUid, FBInfo.friendName, FBInfo.isImageDownload, FBInfo.UserPhoto));
				
				Container++;
				Yposition -= 1.3f;
			}
			
			yield return new WaitForSeconds(.7f);
			
			FBMoveContainer.SetActive(true);
			// Because every row starts ticked, this turns the send button on and sets select-all
			// to "enable".
			CheckSelectAll();
		}else //No Friends
		{
			// With no friends, the message is shown and both the send and select-all buttons are
			// hidden.
			transform.Find("txtDisplayMsg").gameObject.SetActive(true);
			transform.Find("btn-sendenergy").gameObject.SetActive(false);
			transform.Find("txtDisplayMsg").transform.GetComponent<TextWrap>().Wrapping();
			transform.Find("btn-selectall").gameObject.SetActive(false);
		}
		// Removes the local overlay that was spawned at the start of this coroutine.
		Destroy (FBLoadingbar);
		FBLoadingbar = null;
	}
	
	/// <summary>
	/// Only rows at 0 are ticked, and rows with other states are left as they are. When no row is
	/// at 0 nothing happens, so this button never unticks anything.
	/// </summary>
	void SelectAll_Friend()
	{
		List<FriendsData> lstUncheckedFriendData = lstFriendData.FindAll(data=>data.CheckState == 0);
		if(lstUncheckedFriendData.Count > 0)
		{
			PopupManager.sInstance.AddButtonTapEffect(transform.Find("btn-selectall").gameObject, 0.5f);
			// Rows are found by Index as child positions under the first child of FBMoveContainer.
			// This depends on the row container being that child and on its rows staying in
			// creation order.
			GameObject FBMoveContainer = FBDetails.transform.Find("FBMoveContainer").GetChild(0).
				gameObject;
			foreach(FriendsData data in lstUncheckedFriendData)
			{
				GameObject row = FBMoveContainer.transform.GetChild(data.Index).
					gameObject;
				data.CheckState = 1;
				tk2dSprite sprite = row.transform.Find("check_bg").GetComponent<tk2dSprite>();
				sprite.spriteId = sprite.GetSpriteIdByName("enable");
			}
			CheckSelectAll();
		}
	}
	
}
