/*
 * Builds and runs a scrollable Facebook friend-invite list. Awake starts the Display_FBContainer
 * coroutine, which waits for FacebookHelper's shared invite data, copies at most fifty entries
 * into lstFriendData and spawns one tickable row for each entry. Touch and mouse events from
 * Gesture are raycast through the UI camera: releasing on a row flips that friend's CheckState,
 * and pressing a button selects all, clears all, closes or sends. Tick changes end in
 * CheckSelectAll, which keeps the select-all sprite and the invite button's collider in step with
 * the ticked count. InviteFriend sends the ticked ids through FacebookHelper.appRequests, and
 * invite_Callback then records progress in PlayerPrefs, may grant coins and rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Must sit on the popup root, because the handlers and the builder look up txtDisplayMsg,
/// btn-selectall, btn-invitefriend and FBMoveContainer/Content-FBFriends by name under this
/// transform.
/// </summary>
public class s_FBInviteFriend : MonoBehaviour {

	
	/// <summary>
	/// Set to this object in the first synchronous step of Display_FBContainer, so it is already
	/// set once Awake returns.
	/// </summary>
	private GameObject FBDetails;
	/// <summary>
	/// Overlay for an open invite request: InviteFriend spawns it and invite_Callback destroys it.
	/// Display_FBContainer uses its own local of the same name, so its overlay never lands here.
	/// </summary>
	private GameObject FBLoadingbar;
    /// <summary>
    /// Set from outside. invite_Callback compares it with other_mode, playWithFingoo_mode and
    /// FreeCoins. The empty default matches none of them, so a sent invite then only rebuilds the
    /// list.
    /// </summary>
    public string called_screen="";
	private List<string>friends_id = new List<string>();
    /// <summary>
    /// In seconds. Button presses hold the click lock for delay, row releases schedule its release
    /// at delay / 2, and close runs after delay / 2.
    /// </summary>
    private float delay = 1f;
    /// <summary>
    /// Click lock shared by the press and release handlers, lifted again by Enable_Click through
    /// Invoke.
    /// </summary>
    private bool allowClick = true;

    /// <summary>
    /// Rows now on screen, kept in the same order as they were spawned. It stays null until the
    /// first build that finds invite data.
    /// </summary>
    private List<FriendsData> lstFriendData=null;
    /// <summary>
    /// Staging list for the page being built. Every entry in it carries Index 0 and CheckState 0,
    /// and its entries are copied into lstFriendData with real indices.
    /// </summary>
    private List<FriendsData> lstFriendSort;    

    /// <summary>
    /// True from the request in Fb_InviteFriend until invite_Callback runs, so InviteFriend sends
    /// nothing while a request is open.
    /// </summary>
    private bool isSendInviteFriend;
    /// <summary>
    /// Set by any drag and cleared when the drag ends. While it is true, a release over a row
    /// doesn't toggle that row.
    /// </summary>
    private bool isDragging = false;

	void Awake()
	{
	    // Started by name, so it runs over several frames. Its first step runs at once and sets
	    // FBDetails.
	    StartCoroutine("Display_FBContainer");  
	}
	
	/// <summary>
	/// Appends five fixed entries to the shared FacebookHelper.fb_InviteData, with ids 123430 to
	/// 123434 and names Name1 to Name5. If they are added before Display_FBContainer checks the
	/// count, the builder takes the row-building branch.
	/// </summary>
	void AddDataInFacebook()
	{
		for(int i=0;i<5;i++)
		{
			FacebookHelper.FacebookFriendsData fBData = new FacebookHelper.FacebookFriendsData();			
			fBData.OfflineSet("0", "12343"+i, "Name"+(i+1), false);
			
			FacebookHelper.fb_InviteData.Add(fBData);
			
			fBData = null;
		}
	}

    /// <summary>
    /// Each subscription here pairs with a removal in OnDisable. A handler added here without its
    /// removal there would keep firing after the popup is disabled.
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




    /// <summary>
    /// Toggles one row on release. The ray skips layer 9, must hit within 20 units, and the hit
    /// object's name must contain the row prefix.
    /// </summary>
    void HandleOnUpEvent(Vector2 pos)
    {
        Ray ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);

        RaycastHit hit;

        // 1 << 9 is 512. Inverting it keeps every layer except 9 in the raycast.
        int mask = 1 << 9;
        mask = ~mask;

        if (Physics.Raycast(ray, out hit, 20f, mask))
        {

            if (hit.transform.name.Contains("FB_InviteContainer_"))
            {
                if (allowClick && !isDragging)
                {
                    allowClick = false;

                    // Enable_Click is scheduled for 0.5 s, although the lock is also lifted at the
                    // end of this block.
                    Invoke("Enable_Click", delay / 2);
                   
                    // Row names end in their build index. FB_InviteContainer_3 splits on '_' into
                    // FB, InviteContainer and 3, so element 2 is the index into lstFriendData.
                    int clickedIndex=int.Parse(hit.transform.name.Split('_')[2]);

                    // Only states 0 and 1 toggle. A row in any higher state is left unchanged.
                    if (lstFriendData[clickedIndex].CheckState < 2)
                    {
                      PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject, 0.5f);
                      PopupManager.sInstance.disableClick(delay);
                      tk2dSprite bgCheckobj = hit.transform.Find("check_bg").GetComponent<tk2dSprite>();
                      // The sprite is chosen from the state before the flip on the next line, so a
                      // ticked row (CheckState 1) shows "disable" and becomes 0. Reversing these two
                      // lines would make the sprite and the state disagree.
                      bgCheckobj.spriteId = bgCheckobj.GetSpriteIdByName(lstFriendData[clickedIndex].CheckState == 1 ? "disable" : "enable");
                      lstFriendData[clickedIndex].CheckState = lstFriendData[clickedIndex].CheckState == 0 ? 1 : 0;
                      CheckSelectAll();
                    }
                    allowClick = true;
                }
            }

        } 
    }


    void OnDraggingEvent(DragInfo dragInfo)
    {
        isDragging = true;
    }
    /// <summary>
    /// Mirror of OnEnable. Each removal here must match a subscription there.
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

    /// <summary>
    /// Handles presses on four buttons, matched by exact name. Unlike the release handler, this
    /// raycast has no layer mask. Each branch takes the shared click lock, so a second press inside
    /// the lock is ignored.
    /// </summary>
    void OnShortTapEvent(Vector2 pos)
    {
        Ray ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 20f))
        {
            if (hit.transform.name == "btn-invitefriend")
            {
                if (allowClick)
                {
                    allowClick = false;
                    InviteFriend();
                    Invoke("Enable_Click", delay);
                    PopupManager.sInstance.disableClick(delay);
                }
            }

            else if (hit.transform.name == "btn-fbinviteclose")
            {
                if (allowClick)
                {
                    allowClick = false;

                    Invoke("Enable_Click", delay);
                    // Close runs 0.5 s after the press, while the click lock and disableClick
                    // still last the full delay.
                    Invoke("onClose", delay/2);
                   
                    PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject, 0.5f);
                    PopupManager.sInstance.disableClick(delay);
                }
            }
            else if(hit.transform.name == "btn-selectall")
            {
                if (allowClick)
                {
                    allowClick = false;
                    SelectAll_InviteFriend();
                    Invoke("Enable_Click", delay);
                }
            }
            else if (hit.transform.name == "btn-unselectall")
            {
                if (allowClick)
                {
                    allowClick = false;
                    UnSelectAll_InviteFriend();
                    Invoke("Enable_Click", delay);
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
    /// Keeps both buttons in step with the ticked count. For example, with 50 rows, 50 ticked shows
    /// select-all as enable and 49 ticked shows disable. With none ticked, the invite button drops
    /// to half alpha and its collider is turned off, so the press raycast can't hit it. An empty
    /// lstFriendData counts as all ticked.
    /// </summary>
    void CheckSelectAll()
    {
        List<FriendsData> lstSelectedData = lstFriendData.FindAll(f => f.CheckState == 1);
        int selectedCount=lstSelectedData.Count;
        tk2dSprite selectAll_Obj = transform.Find("btn-selectall").GetComponent<tk2dSprite>();
        if (selectedCount == lstFriendData.Count)
        {
            selectAll_Obj.spriteId = selectAll_Obj.GetSpriteIdByName("enable");
        }
        else
        {
            selectAll_Obj.spriteId = selectAll_Obj.GetSpriteIdByName("disable");
        }
        tk2dSprite invite_friend_obj = transform.Find("btn-invitefriend").GetComponent<tk2dSprite>();
        if (selectedCount == 0)
        {
            invite_friend_obj.color = new Color(1f, 1f, 1f, 0.5f);
            invite_friend_obj.GetComponent<Collider>().enabled = false;
        }
        else
        {
            invite_friend_obj.color = new Color(1f, 1f, 1f, 1f);
            invite_friend_obj.GetComponent<Collider>().enabled = true;
        }
    }
    /// <summary>
    /// Logs in through the FacebookHelper on the UI camera, but only when PopupManager reports
    /// internet. It then sends the invite if the login succeeded. With no connection or a failed
    /// login, nothing happens here.
    /// </summary>
    void OnFBLoginBtnClick()
    {
        
        if (PopupManager.sInstance.isInternetAvailable())
        {
            // For Login before Invite Friend
            PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().Login(delegate(bool IsUserLogedIn)
            {
                if (IsUserLogedIn)
                {                   
                    InviteFriend();
                }
            });
        }
    }

    /// <summary>
    /// Sends the ticked friends, unless nothing is ticked or a request is already open.
    /// </summary>
    void InviteFriend()
    {
        List<FriendsData> lstSelectedData = lstFriendData.FindAll(f => f.CheckState == 1);
        int selectedCount = lstSelectedData.Count;
        if (selectedCount > 0 && !isSendInviteFriend)
        {           
            PopupManager.sInstance.AddButtonTapEffect(transform.Find("btn-invitefriend").gameObject, 0.5f);
            // The overlay is kept in the field so that invite_Callback can remove it when the
            // request ends.
            FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
            FBLoadingbar.transform.parent = transform;
            FBLoadingbar.transform.localPosition = new Vector3(0, 0, -2f);
            // Only the friends ticked now are invited, not those of an earlier invite.
            friends_id.Clear();
            foreach (FriendsData selectFriend in lstSelectedData)
            {
                friends_id.Add(selectFriend.friendUid);
            }
            List<string> FB_fr_Id = new List<string>();
            // GetRange over the whole list hands appRequests its own list, separate from
            // friends_id, which the next invite clears.
            FB_fr_Id = friends_id.GetRange(0, friends_id.Count);
            Fb_InviteFriend(FB_fr_Id);
        }
    }

    void Fb_InviteFriend(List<string> friendId)
    {

        // The title uses the part of MeName before the first space. A name with no space is used
        // whole.
        string Title = FacebookHelper.MeName.Split(' ')[0] + " has sent you a Finger Slayer request:";

        string FriendMsg = "Come on its time to join Finger Slayer. Play the best reaction time game ever.";

        // Set before the request, so a second press can't send again until invite_Callback runs.
        isSendInviteFriend = true;
        List<string> filters = new List<string>();

        FacebookHelper.appRequests(Title, FriendMsg, friendId, "invite", string.Empty, filters, invite_Callback);

        filters.Clear();
        filters = null;
        Title = null;
        FriendMsg = null;
    }

    /// <summary>
    /// Clears every row under Content-FBFriends and rebuilds the list. Destroy takes effect at the
    /// end of the frame, so old rows still count as children until then.
    /// </summary>
    void Device_Callback()
    {
        Transform children = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends");
        foreach (Transform child in children)
        {
            Object.Destroy(child.gameObject);
        }
        StartCoroutine("Display_FBContainer");
    }
   
    /// <summary>
    /// Receives the request result. The overlay and the open-request flag are reset either way.
    /// Only a sent invite clears the rows, advances Facebook_Invite_mode and rebuilds, so an unsent
    /// one leaves the ticks as they were.
    /// </summary>
    void invite_Callback(bool isSent)
    {
        
        if (FBLoadingbar != null)
        {
            Destroy(FBLoadingbar);
            FBLoadingbar = null;
        }
        isSendInviteFriend = false;
        if (isSent)
        {
            Transform children = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends");
            foreach (Transform child in children)
            {
                Object.Destroy(child.gameObject);
            }

            // Facebook_Invite_mode only moves up. other_mode lifts 0 to 1, and playWithFingoo_mode
            // lifts anything below 2 to 2.
            if (called_screen == "other_mode")
            {
                if (PlayerPrefs.GetInt("Facebook_Invite_mode", 0) == 0)
                {
                    PlayerPrefs.SetInt("Facebook_Invite_mode", 1);
                }
            }
            else if (called_screen == "playWithFingoo_mode")
            {
                if (PlayerPrefs.GetInt("Facebook_Invite_mode", 0) < 2)
                {
                    PlayerPrefs.SetInt("Facebook_Invite_mode", 2);
                }
            }
            else if (called_screen == "FreeCoins")
            {
                // FreeCoins first lifts the value to 2, then moves 2 to 3 and grants the reward.
                // So a FreeCoins invite from 0, 1 or 2 grants 20000 coins at once, and a value
                // already at 3 grants nothing again.
                if (PlayerPrefs.GetInt("Facebook_Invite_mode", 0) < 2)
                {
                    PlayerPrefs.SetInt("Facebook_Invite_mode", 2);
                }
                if (PlayerPrefs.GetInt("Facebook_Invite_mode", 0) == 2)
                {
                    PlayerPrefs.SetInt("Facebook_Invite_mode", 3);
                   
                    int coins_added = 20000;
                    // Constants.COINS is changed first, and UpdateGameCurrencyFromConstans then
                    // shows the new total.
                    Constants.COINS += coins_added;

                    PopupManager.sInstance.UpdateGameCurrencyFromConstans();   

                    PopupManager.sInstance.ShowMessage("You've Earned FREE " + coins_added + " Coins.", "Congratulations", string.Empty, (int)MESSAGETYPE.Ok);
                }
            }
            StartCoroutine("Display_FBContainer");
        }
    }

	/// <summary>
	/// Builds the list. When logged in, it waits a fixed two seconds after asking for friend data,
	/// if none is held, and one second after starting image downloads. It doesn't check that either
	/// has finished, so the build uses whatever has arrived by then. Without a login it skips both
	/// waits and uses whatever fb_InviteData already holds.
	/// </summary>
	IEnumerator Display_FBContainer()
	{
	    FBDetails = gameObject;

        // A local that hides the field of the same name. It is destroyed at the end of this run on
        // both branches.
        GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
        FBLoadingbar.transform.parent = this.transform;
        FBLoadingbar.transform.localPosition = new Vector3(0, 0, -2f);
		
        transform.Find("txtDisplayMsg").gameObject.SetActive(false);

        if (FacebookHelper.facebookInstance.IsUserLogedIn())
        {
            if (FacebookHelper.fb_InviteData.Count < 1)
            {
                PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().getAllFriendData();
                yield return new WaitForSeconds(2);
            }

            PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().StartCoroutine("InvitedownloadImage");
            yield return new WaitForSeconds(1);
        }
      
        if (FacebookHelper.fb_InviteData.Count > 0)
        {
            GameObject FBMoveContainer = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends").gameObject;
             
            // The content stays hidden while rows are spawned and for 0.7 s after, and then
            // appears all at once.
            FBMoveContainer.SetActive(false);

                 
            if (lstFriendData == null)
            {
                lstFriendData=new List<FriendsData>();
            }
            lstFriendData.Clear();
            if (lstFriendSort == null)
            {
                lstFriendSort = new List<FriendsData>();
            }
            lstFriendSort.Clear();
            
            // Rows start at y 2.7, and each next row sits 1.3 lower, so row 10 is at 2.7 - 13 =
            // -10.3.
            float XPosition = 0.0f;
            float Yposition = 2.7f;
            int Container = 0;
            int InviteFriendCount = 50;
            List<FacebookHelper.FacebookFriendsData> inviteData=FacebookHelper.fb_InviteData;
            int RangeValue = 0;

            if (FacebookHelper.fb_InviteData.Count > InviteFriendCount)
            {
                // InviteDispalyList holds where the next fifty-friend page starts, so each rebuild
                // shows a new slice. For example, with 120 friends and a stored 100, entries 100
                // to 119 are taken, 30 more wrap from the start, and 30 is stored. A stored start
                // past a list that has since shrunk wraps round it.
                int lastindex = PlayerPrefs.GetInt("InviteDispalyList", 0) % FacebookHelper.fb_InviteData.Count;

                if (FacebookHelper.fb_InviteData.Count - lastindex >= InviteFriendCount)
                {
                    inviteData = FacebookHelper.fb_InviteData.GetRange(lastindex, InviteFriendCount);
                }
                else
                {
                    inviteData = FacebookHelper.fb_InviteData.GetRange(lastindex, FacebookHelper.fb_InviteData.Count - lastindex);
                }
                foreach (FacebookHelper.FacebookFriendsData newfrData in inviteData)
                {
                    lstFriendSort.Add(new FriendsData(0, 0, newfrData.id, newfrData.name,newfrData.isImageLoaded,newfrData.photoTexture));
                }
                
                // If the page wraps, the next start stored is the count taken from the front;
                // otherwise it is lastindex plus 50. With 100 friends and a stored 50, entries 50
                // to 99 are taken and 100 is stored, which the modulo turns back into 0 next time.
                if (lstFriendSort.Count < InviteFriendCount)
                {                   
                    int remainingcount = InviteFriendCount - lstFriendSort.Count;
                    inviteData = FacebookHelper.fb_InviteData.GetRange(0, remainingcount);
                    foreach (FacebookHelper.FacebookFriendsData newfrData in inviteData)
                    {
                        lstFriendSort.Add(new FriendsData(0, 0, newfrData.id, newfrData.name, newfrData.isImageLoaded, newfrData.photoTexture));
                    }
                    RangeValue = remainingcount;
                }
                else
                {
                    RangeValue = lastindex + InviteFriendCount;
                }
                
                PlayerPrefs.SetInt("InviteDispalyList", RangeValue);
            }
            else
            {
                foreach (FacebookHelper.FacebookFriendsData newfrData in FacebookHelper.fb_InviteData)
                {
                    lstFriendSort.Add(new FriendsData(0, 0, newfrData.id, newfrData.name, newfrData.isImageLoaded, newfrData.photoTexture));
                }
            }

            // ContentLength grows faster for each row as lists get longer, and it is rounded up.
            // 15 rows give 16.5, rounded to 17, and 50 rows give 62.5, rounded to 63.
            if (lstFriendSort.Count < 13)
            {
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.0f);
            }
            else if (lstFriendSort.Count < 21)
            {
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.1f);
            }
            else if (lstFriendSort.Count < 36)
            {
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.2f);
            }
            else
            {
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.25f);
            }


            GameObject FBData;
            foreach (FriendsData fData in lstFriendSort)
            {
                FBData = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "FB_InviteContainer");
                FBData.name = "FB_InviteContainer_"+Container;
                FBData.transform.parent = FBMoveContainer.transform;
                FBData.transform.localPosition = new Vector3(XPosition, Yposition, 0);
               
                string Name = fData.friendName;
               
                // Names longer than 18 characters keep their first 17 and gain two dots, so a
                // 25-character name shows as 19 characters.
                if (Name.Length > 18) Name = Name.Substring(0, 17) + "..";
                TextMesh NameMesh = FBData.transform.Find("fr_name").GetComponent<TextMesh>();
                NameMesh.text = Name;
                NameMesh = null;
                Name = string.Empty;

                int FBSpriteStatus = 2;
                // The photo object is turned on only when the image is marked as downloaded.
                // Otherwise the prefab keeps its own state.
                if (fData.isImageDownload)
                {
                    FBData.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = fData.UserPhoto;
                    FBData.transform.Find("FBLevelFRImg").gameObject.SetActive(true);
                }
                if (fData.CheckState == 0)
                {
                    FBSpriteStatus = 1;
                }
                else
                {
                    FBSpriteStatus = 2;
                }
                  
                // Every entry in lstFriendSort is built with CheckState 0, so FBSpriteStatus is
                // always 1 here and every row starts ticked. Each row's Index matches its position in
                // lstFriendData, its spawn order under Content-FBFriends and its name suffix. The
                // tap handler and the select-all methods rely on all three agreeing.
                lstFriendData.Add(new FriendsData(Container, FBSpriteStatus, fData.friendUid, fData.friendName, fData.isImageDownload, fData.UserPhoto));

                Container++;

                Yposition -= 1.3f;
            }
            FBData = null;

            yield return new WaitForSeconds(0.7f);
            
            FBMoveContainer.SetActive(true);
            CheckSelectAll();
        }

        else
        {
            
            // No invite data: show the message, hide select-all, and dim the invite button to 0.3
            // alpha with its collider off so it can't be pressed.
            transform.Find("txtDisplayMsg").gameObject.SetActive(true);
            transform.Find("txtDisplayMsg").transform.GetComponent<TextWrap>().Wrapping();
            transform.Find("btn-selectall").gameObject.SetActive(false);
            tk2dSprite invite_friend_obj = transform.Find("btn-invitefriend").GetComponent<tk2dSprite>();
            invite_friend_obj.color = new Color(1f, 1f, 1f, 0.3f);
            invite_friend_obj.GetComponent<Collider>().enabled = false;
        }

        Object.Destroy(FBLoadingbar);
    }

    /// <summary>
    /// Ticks every unticked row. It finds each row object by its Index among the children of
    /// FBMoveContainer's first child, so that child order must match lstFriendData. If every row is
    /// already ticked, it does nothing, not even CheckSelectAll.
    /// </summary>
    void SelectAll_InviteFriend()
    {
        List<FriendsData> lstUnselectedData = lstFriendData.FindAll(data => data.CheckState == 0);

        if (lstUnselectedData.Count > 0)
        {
            PopupManager.sInstance.AddButtonTapEffect(transform.Find("btn-selectall").gameObject, 0.5f);

            GameObject FBGroup = FBDetails.transform.Find("FBMoveContainer").GetChild(0).gameObject;
            foreach (FriendsData selectFriend in lstUnselectedData)
            {
                GameObject selectedGmObj = FBGroup.transform.GetChild(selectFriend.Index).gameObject;
                selectFriend.CheckState = 1;
                tk2dSprite bgCheckobj = selectedGmObj.transform.Find("check_bg").GetComponent<tk2dSprite>();
                bgCheckobj.spriteId = bgCheckobj.GetSpriteIdByName("enable");
            }
            CheckSelectAll();
        }
    }

    /// <summary>
    /// Unticks every ticked row. For each one it sets box-disable on the row's first child and
    /// darkens that child's first child, rather than using check_bg. CheckSelectAll runs even when
    /// nothing changed.
    /// </summary>
    void UnSelectAll_InviteFriend()
    {
        List<FriendsData> lstSelectedData = lstFriendData.FindAll(data => data.CheckState == 1);

        if (lstSelectedData.Count > 0)
        {
            GameObject FBGroup = FBDetails.transform.Find("FBMoveContainer").GetChild(0).gameObject;
            foreach (FriendsData selectFriend in lstSelectedData)
            {
                GameObject selectedGmObj = FBGroup.transform.GetChild(selectFriend.Index).gameObject;
                selectFriend.CheckState = 0;
                tk2dSprite bgCheckobj = selectedGmObj.transform.GetChild(0).GetComponent<tk2dSprite>();
                bgCheckobj.spriteId = bgCheckobj.GetSpriteIdByName("box-disable");
                bgCheckobj = selectedGmObj.transform.GetChild(0).GetChild(0).GetComponent<tk2dSprite>();
                bgCheckobj.color = new Color(0.130f, 0.110f, 0.100f);
            }
        }
        CheckSelectAll();
    }

    /// <summary>
    /// Record for one row. Only CheckState is changed after the record is created.
    /// </summary>
    public class FriendsData{

        /// <summary>
        /// CheckState is the tick state, 1 ticked and 0 unticked. The tap handler toggles only rows
        /// with CheckState below 2, and the select-all methods touch only 0 and 1.
        /// </summary>
        public int CheckState;
        public int Index;
        public string friendUid;
        public string friendName;
        /// <summary>
        /// Copied from isImageLoaded when the row is built, so a download that finishes later
        /// doesn't show until the next rebuild.
        /// </summary>
        public bool isImageDownload;
        public Texture2D UserPhoto;
        public FriendsData(int index,int checkState,string uid,string fname,bool isimagedownload, Texture2D userphoto)
        {
            Index = index;
            CheckState = checkState;
            friendUid=uid;
            friendName=fname;
            isImageDownload = isimagedownload;
            UserPhoto = userphoto;      
        }              
    }
}
