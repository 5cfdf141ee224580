/*
 * Shows the player's Facebook friends as a scrollable list of checkbox rows, and sends the ticked
 * friends an energy request through FacebookHelper. Awake starts Display_FBContainer, which waits
 * for friend data and photos, fills lstFriendData (every listed friend) and DisplayFriendData (the
 * rows on screen) and spawns one row object per friend. OnSend_TextChange rebuilds only the rows,
 * from lstFriendData filtered by the given text. Taps flip a friend's state in both lists, and
 * CheckSelectAll then updates the select-all and send buttons from the full list. A successful
 * send ends in SendLife_Callback, which rebuilds everything from scratch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class s_FBSendEnergy : MonoBehaviour {
    /// <summary>
    /// lstFriendData is where selection and Priority are kept for every listed friend;
    /// DisplayFriendData holds only the rows on screen, in row order, so its position k matches the
    /// row object named FB_SendContainer_k and the k-th child of the row container. Both stay null
    /// until Display_FBContainer has data, and they hold separate FriendsData objects, so a change
    /// must be made in each.
    /// </summary>
    private List<FriendsData> lstFriendData, DisplayFriendData;
    /// <summary>
    /// CheckState is the checkbox state: 0 is unticked, 1 is ticked, and 2 cannot be toggled. Index
    /// is the row position, and Priority sets the send order.
    /// </summary>
    public class FriendsData {
        public int CheckState, Priority, Index;
        public string friendUid, friendName;
        /// <summary>
        /// Rows assign UserPhoto and show the photo object only when this is true; otherwise the
        /// photo object is left as the prefab has it.
        /// </summary>
        public bool isImageDownload;
        public Texture2D UserPhoto;
        public FriendsData(int index, int checkState, string uid, string fname, bool isimagedownload, Texture2D userphoto, int priority = 0) {

            Index = index;
            CheckState = checkState;
            friendUid = uid; friendName = fname;
            isImageDownload = isimagedownload; UserPhoto = userphoto;
            Priority = priority;
        }
    }

    /// <summary>
    /// Set to this popup's own game object before rows are built; SelectAll_Friend and
    /// SendLife_Callback find the row container through it.
    /// </summary>
    GameObject FBDetails;
    /// <summary>
    /// Used only by the send path: SendLifeFriend stores its loading bar here and SendLife_Callback
    /// destroys it. The search and the list build keep their own loading bar in a local of the same
    /// name.
    /// </summary>
    GameObject FBLoadingbar;
    public string called_screen;
    /// <summary>
    /// Uids of the friends in the current send, refilled on each send.
    /// </summary>
    List<string> friends_id = new List<string>();

    private void Awake() {
        // Rows and lists appear only after this coroutine's waits, up to 2 + 1 + 0.7 = 3.7 seconds
        // when the shared friend list starts empty.
        StartCoroutine("Display_FBContainer");
    }
    void OnTextChange(string textResult) {
    }
    /// <summary>
    /// True while the search text is empty or only whitespace; ticks made while it is false raise
    /// the friend's Priority so they are sent first.
    /// </summary>
    bool isTextClear = true;
    void OnSend_TextChange(string textResult) {
        if (textResult.Trim().Length > 0) {
            isTextClear = false;
        } else {
            isTextClear = true;
        }
        // The search runs only when the trimmed text differs from the last search and no earlier
        // search is still building rows. lastSearchText starts as "0", so an empty first search
        // still runs.
        // Nothing is searched before Display_FBContainer has built the lists.
        if (isTextChangesDone && lstFriendData != null && lastSearchText != textResult.Trim()) {
            lastSearchText = textResult.Trim();
            isTextChangesDone = false;

            FBDetails = gameObject;
            // This loading bar is spawned and destroyed within this same call.
            GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
            FBLoadingbar.transform.parent = transform;
            FBLoadingbar.transform.localPosition = new Vector3(0, 0, -2);

            transform.Find("txtDisplayMsg").gameObject.SetActive(false);

            // With no friends in the shared invite list, the message is shown and select-all and
            // the invite button are turned off, as Display_FBContainer does.
            if (FacebookHelper.fb_InviteData.Count > 0) {
                GameObject FBMoveContainer = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends").gameObject;

                FBMoveContainer.SetActive(false);

                // Only DisplayFriendData is rebuilt, so its positions match the new rows;
                // lstFriendData keeps every friend and their ticks.
                DisplayFriendData.Clear();

                List<FriendsData> lstFriendSort = new List<FriendsData>();
                lstFriendSort.Clear();

                float XPosition = 0f, Yposition = 2f;
                int Container = 0;

                // Unity's Destroy takes effect at the end of the frame, so old rows still sit
                // under the container while the new ones are added.
                foreach (Transform eachtrans in FBMoveContainer.transform) {
                    Destroy(eachtrans.gameObject);
                }


                // string.Contains is ordinal and case-sensitive, so "ann" does not match "Ann",
                // and an empty trimmed text matches every friend. Results keep lstFriendData's
                // order, which SendLifeFriend sorts by Priority.
                List<FriendsData> inviteData = lstFriendData.FindAll(f => f.friendName.Contains(textResult.Trim()));

                foreach (FriendsData data in inviteData) {
                    lstFriendSort.Add(new FriendsData(data.Index, data.CheckState, data.friendUid, data.friendName, data.isImageDownload, data.UserPhoto, data.Priority));
                }


                // ContentLength grows with the row count at a rising factor: 12 rows give 12, 15
                // give ceil(16.5) = 17, 33 give ceil(39.6) = 40, and 40 give ceil(51.2) = 52. The
                // top factor here is 1.28, where Display_FBContainer uses 1.25.
                if (lstFriendSort.Count < 13) {
                    FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1f);
                } else if (lstFriendSort.Count < 21) {
                    FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.1f);
                } else if (lstFriendSort.Count < 36) {
                    FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.2f);
                } else {
                    FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.28f);
                }

                // Now display each friend's info by creating game objects

                GameObject FBData;
                foreach (FriendsData FBFriendData in lstFriendSort) {
                    FBData = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "FB_SendContainer");

                    FBData.name = "FB_SendContainer_" + Container;
                    string strName = FBFriendData.friendName;
                    // Names over 18 characters are cut to 17 and end in "..", so a 25-character
                    // name shows as 19 characters.
                    if (strName.Length > 18) {
                        strName = strName.Substring(0, 17) + "..";

                    }
                    FBData.transform.parent = FBMoveContainer.transform;
                    // Rows are stacked 1.3 units apart from y = 2, so the row at position 4 sits
                    // at about 2 - 5.2 = -3.2.
                    FBData.transform.localPosition = new Vector3(XPosition, Yposition, 0);
                    FBData.transform.localScale = Vector3.one;
                    TextMesh txt_name = FBData.transform.Find("fr_name").GetComponent<TextMesh>();
                    txt_name.text = strName;
                    txt_name = null;
                    strName = string.Empty;

                    if (FBFriendData.isImageDownload) {
                        FBData.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = FBFriendData.UserPhoto;
                        FBData.transform.Find("FBLevelFRImg").gameObject.SetActive(true);
                    }
                    // The tick shows the state kept in lstFriendData, so ticks carry over from one
                    // search to the next.
                    if (FBFriendData.CheckState == 1) {
                        tk2dSprite sprite = FBData.transform.Find("check_bg").GetComponent<tk2dSprite>();
                        sprite.spriteId = sprite.GetSpriteIdByName("enable");
                    } else {
                        tk2dSprite sprite = FBData.transform.Find("check_bg").GetComponent<tk2dSprite>();
                        sprite.spriteId = sprite.GetSpriteIdByName("disable");
                    }
                    // Index here is the new row position, not the friend's position in
                    // lstFriendData; the two lists are linked only by friendUid.
                    DisplayFriendData.Add(new FriendsData(Container, FBFriendData.CheckState, FBFriendData.friendUid, FBFriendData.friendName, FBFriendData.isImageDownload, FBFriendData.UserPhoto, 0));



                    Container++;
                    Yposition -= 1.3f;

                }

                FBData = null;

                FBMoveContainer.SetActive(true);

                // Select-all and send are updated from the full list, not from the rows shown.
                CheckSelectAll();
            } else {
                transform.Find("txtDisplayMsg").gameObject.SetActive(true);

                transform.Find("txtDisplayMsg").transform.GetComponent<TextWrap>().Wrapping();
                transform.Find("btn-selectall").gameObject.SetActive(false);
                tk2dSprite sprite = transform.Find("btn-invitefriend").GetComponent<tk2dSprite>();
                sprite.color = new Color(1, 1, 1, .3f);
                sprite.GetComponent<Collider>().enabled = false;

            }
            Destroy(FBLoadingbar);
            isTextChangesDone = true;
        }
    }

    private void AddDataInFacebook() {
        FacebookHelper.FacebookFriendsData tempFriendData;
        // Adds five entries built offline to the shared invite list: i runs 0 to 4, giving second
        // arguments "123430" to "123434" and names "Name1" to "Name5".
        for (int i = 0; i < 5; i++) {
            tempFriendData = new FacebookHelper.FacebookFriendsData();
            tempFriendData.OfflineSet("0", "12343" + i, "Name" + (i + 1), false);
            FacebookHelper.fb_InviteData.Add(tempFriendData);
            tempFriendData = null;
        }

    }
    private string lastSearchText = "0";
    bool isTextChangesDone = true;

    private void OnEnable() {
        // While the popup is enabled, presses go to OnShortTapEvent, releases to HandleOnUpEvent,
        // and drag start and end set isDragging.
        Gesture.onMouse1DownE += new Gesture.Mouse1DownHandler(OnShortTapEvent);
        Gesture.onTouchDownE += new Gesture.TouchDownHandler(OnShortTapEvent);

        Gesture.onMouse1UpE += new Gesture.Mouse1UpHandler(HandleOnUpEvent);
        Gesture.onTouchUpE += new Gesture.TouchUpHandler(HandleOnUpEvent);
        Gesture.onDraggingE += new Gesture.DraggingHandler(OnDraggingEvent);
        Gesture.onDraggingEndE += new Gesture.DraggingEndHandler(HandleonDraggingEndE);
    }
    /// <summary>
    /// allowClick gates every tap handler; Enable_Click sets it back after delay (1 second) or half
    /// of it.
    /// </summary>
    bool allowClick = true;
    float delay = 1;
    private void HandleOnUpEvent(Vector2 pos) {

        Ray ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        RaycastHit hit;
        // 1 << 9 is 512; inverting it makes the raycast hit every layer except layer 9.
        int layermask = 1 << 9;
        layermask = ~layermask;

        if (Physics.Raycast(ray, out hit, 20f, layermask)) {
            // Rows toggle only on release and only while no drag is in progress, so dragging the
            // list to scroll does not tick a friend.
            if (!isDragging && hit.transform.name.Contains("FB_SendContainer_") && allowClick) {
                allowClick = false;
                Invoke("Enable_Click", delay / 2f);
                // The row number is the name's third part after splitting on '_':
                // "FB_SendContainer_7" gives 7, an index into DisplayFriendData.
                int row = int.Parse(hit.transform.name.Split('_')[2]);
                // Only CheckState 0 (not selected) and CheckState 1 (selected) toggle. Each tap flips
                // the state in both lists, which are matched by uid, because search rows use different
                // indices from the full list.
                if (DisplayFriendData[row].CheckState <= 1) {
                    int index = lstFriendData.FindIndex(f => f.friendUid == DisplayFriendData[row].friendUid);
                    PopupManager.sInstance.AddButtonTapEffect(hit.transform.Find("check_bg").gameObject, .5f);
                    PopupManager.sInstance.disableClick(delay);
                    tk2dSprite sprite = hit.transform.Find("check_bg").GetComponent<tk2dSprite>();
                    // The sprite is chosen from the state before the flip below, so a ticked row
                    // now shows "disable".
                    sprite.spriteId = sprite.GetSpriteIdByName(DisplayFriendData[row].CheckState == 1 ? "disable" : "enable");

                    // Priority is cleared on every tap and set to 1 only when a friend is ticked
                    // while search text is present; SendLifeFriend sorts on it, so friends ticked
                    // during a search move to the front of lstFriendData.
                    lstFriendData[index].Priority = 0;
                    DisplayFriendData[row].Priority = 0;
                    if (!isTextClear && DisplayFriendData[row].CheckState == 0) {
                        lstFriendData[index].Priority = 1;
                        DisplayFriendData[row].Priority = 1;
                    }
                    lstFriendData[index].CheckState = lstFriendData[index].CheckState == 0 ? 1 : 0;
                    DisplayFriendData[row].CheckState = DisplayFriendData[row].CheckState == 0 ? 1 : 0;
                    CheckSelectAll();
                }

                allowClick = true;
            }
        }
    }

    bool isDragging;
    /// <summary>
    /// isDragging stays true from the first drag event until HandleonDraggingEndE clears it.
    /// </summary>
    private void OnDraggingEvent(DragInfo dragInfo) {
        isDragging = true;
    }
    private void OnDisable() {
        // The removals build new delegates, which still match the ones added in OnEnable because
        // C# delegate equality compares target and method.
        Gesture.onMouse1DownE -= new Gesture.Mouse1DownHandler(OnShortTapEvent);
        Gesture.onTouchDownE -= new Gesture.TouchDownHandler(OnShortTapEvent);

        Gesture.onMouse1UpE -= new Gesture.Mouse1UpHandler(HandleOnUpEvent);
        Gesture.onTouchUpE -= new Gesture.TouchUpHandler(HandleOnUpEvent);
        Gesture.onDraggingE -= new Gesture.DraggingHandler(OnDraggingEvent);
        Gesture.onDraggingEndE -= new Gesture.DraggingEndHandler(HandleonDraggingEndE);
    }

    private void HandleonDraggingEndE(DragInfo dragInfo) {
        isDragging = false;
    }

    private void OnShortTapEvent(Vector2 pos) {

        Ray ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        RaycastHit hit;

        // This raycast has no layer mask, unlike HandleOnUpEvent, and buttons react on press
        // rather than on release.
        if (Physics.Raycast(ray, out hit, 20f)) {
            // allowClick blocks repeat presses for one second; the send itself is also refused
            // while isSendLifeFriend is set.
            if (hit.transform.name == "btn-sendenergy" && allowClick) {
                allowClick = false;
                SendLifeFriend();
                Invoke("Enable_Click", delay);
                PopupManager.sInstance.disableClick(delay);
            } else if (hit.transform.name == "btn-fbsendclose" && allowClick) {
                allowClick = false;
                Invoke("Enable_Click", delay);
                // The popup closes after half a second, before clicks are enabled again at one
                // second.
                Invoke("onClose", delay / 2f);
                PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject, .5f);
                PopupManager.sInstance.disableClick(delay);
            } else if (hit.transform.name == "btn-selectall" && allowClick) {
                allowClick = false;
                SelectAll_Friend();
                Invoke("Enable_Click", delay);
            }
        }

    }
    void Enable_Click() {
        allowClick = true;
    }
    void onClose() {
        PopupManager.sInstance.onCloseButtonPressed();
    }
    /// <summary>
    /// Select-all shows as ticked only when every friend has CheckState 1. With an empty list, count
    /// 0 equals 0, so it shows ticked while send stays disabled.
    /// </summary>
    private void CheckSelectAll() {
        List<FriendsData> lstFriendtoInvite = lstFriendData.FindAll(f => f.CheckState == 1);
        int count = lstFriendtoInvite.Count;

        tk2dSprite selectAllSprite = transform.Find("btn-selectall").GetComponent<tk2dSprite>();

        if (count == lstFriendData.Count) {
            selectAllSprite.spriteId = selectAllSprite.GetSpriteIdByName("enable");
        } else {
            selectAllSprite.spriteId = selectAllSprite.GetSpriteIdByName("disable");
        }
        tk2dSprite sprite = transform.Find("btn-sendenergy").GetComponent<tk2dSprite>();
        // With no friend ticked, the send button drops to half alpha and loses its collider, so
        // OnShortTapEvent's raycast cannot reach it.
        if (count == 0) {
            sprite.color = new Color(1, 1, 1, .5f);
            sprite.GetComponent<Collider>().enabled = false;

        } else {
            sprite.color = new Color(1, 1, 1, 1f);
            sprite.GetComponent<Collider>().enabled = true;
        }

    }

    private void OnFBLoginBtnClick() {
        if (PopupManager.sInstance.isInternetAvailable()) {
            // Does nothing without internet; after login, the send starts only if the callback
            // reports the user as logged in.
            PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().Login((bool IsUserLogedIn) => { if (IsUserLogedIn) { SendLifeFriend(); } });
        }
    }

    bool isSendLifeFriend = false;
    private void SendLifeFriend() {
        // OrderByDescending is a stable sort, so friends with Priority 1 come first and each group
        // keeps its order; the list is replaced by a new one holding the same FriendsData objects.
        lstFriendData = lstFriendData.OrderByDescending(s => s.Priority).ToList();
        List<FriendsData> lstFriendtoInvite = lstFriendData.FindAll(f => f.CheckState == 1);
        int count = lstFriendtoInvite.Count;
        // isSendLifeFriend is set in Fb_SendLifeFriend and cleared in SendLife_Callback, so a
        // second press while a request is open does nothing.
        if (count > 0 && !isSendLifeFriend) {
            PopupManager.sInstance.AddButtonTapEffect(transform.Find("btn-sendenergy").gameObject, .5f);

            // Kept in the field, not a local, so SendLife_Callback can destroy it when the request
            // ends.
            FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
            FBLoadingbar.transform.parent = transform;
            FBLoadingbar.transform.localPosition = new Vector3(0, 0, -2);
            // Only the friends ticked now are sent energy, not those of an earlier send.
            friends_id.Clear();
            foreach (FriendsData data in lstFriendtoInvite) {
                friends_id.Add(data.friendUid);
            }

            List<string> selectedIds = new List<string>();
            // GetRange returns a new list, so the request gets its own copy of the uids.
            selectedIds = friends_id.GetRange(0, friends_id.Count);
            Fb_SendLifeFriend(selectedIds);

        }


    }

    private void Fb_SendLifeFriend(List<string> friendId) {
        string title = "You Just Got An Energy In Last Heroes";
        // Only the first space-separated word of the player's name goes into the message.
        string message = FacebookHelper.MeName.Split(' ')[0] + " Sent You An Energy In Last Heroes! Have Fun Killing Zombies.";

        // Set before the request so SendLifeFriend refuses another send until SendLife_Callback
        // clears it.
        isSendLifeFriend = true;
        List<string> filters = new List<string>();
        // The request goes out with the uids, "life", an empty string and an empty filter list;
        // SendLife_Callback receives whether it was sent.
        FacebookHelper.appRequests(title, message, friendId, "life", string.Empty, filters, SendLife_Callback);
        filters.Clear();
    }
    private void Device_Callback() {
        // Clears the rows and reruns the full build, which also refills both lists, so earlier
        // ticks are replaced by its default of every friend ticked.
        Transform fbMoveContainer = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends");
        foreach (Transform eachTransform in fbMoveContainer) {
            Destroy(eachTransform.gameObject);
        }
        StartCoroutine("Display_FBContainer");
    }

    void SendLife_Callback(bool isSent) {
        // The loading bar exists only if SendLifeFriend spawned it; the field is nulled so a later
        // callback does not touch it again.
        if (FBLoadingbar != null) {
            Destroy(FBLoadingbar);
            FBLoadingbar = null;
        }

        // Cleared whether or not the request went through, so a failed send can be pressed again.
        isSendLifeFriend = false;

        // After a successful send the list is rebuilt: with more than fifty friends that moves on
        // to the next page, and every friend starts ticked again.
        if (isSent) {
            Transform fbMoveContainer = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends");
            foreach (Transform eachTransform in fbMoveContainer) {
                Destroy(eachTransform.gameObject);
            }
            StartCoroutine("Display_FBContainer");
        }

    }

    private IEnumerator Display_FBContainer() {
        FBDetails = gameObject;
        // This local loading bar is separate from the FBLoadingbar field used by the send path.
        GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
        FBLoadingbar.transform.parent = transform;
        FBLoadingbar.transform.localPosition = new Vector3(0, 0, -2);

        transform.Find("txtDisplayMsg").gameObject.SetActive(false);

        // When logged in, friend data is requested only if the shared list is empty, followed by a
        // fixed 2-second wait; then the photo download is started and followed by a 1-second wait.
        // Photo state is read from the shared list when rows are built, after these waits.
        if (FacebookHelper.facebookInstance.IsUserLogedIn()) {
            if (FacebookHelper.fb_InviteData.Count < 1) {
                PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().getAllFriendData();
                yield return new WaitForSeconds(2f);
            }
            PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().StartCoroutine("InvitedownloadImage");
            yield return new WaitForSeconds(1f);

        }

        // If the shared list is still empty here, the message is shown instead of rows.
        if (FacebookHelper.fb_InviteData.Count > 0) {
            GameObject FBMoveContainer = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends").gameObject;
            FBMoveContainer.SetActive(false);
            // The lists are created on first use and cleared on later rebuilds, so the search and
            // tap handlers keep working on the same list objects.
            if (lstFriendData == null)
                lstFriendData = new List<FriendsData>();
            lstFriendData.Clear();
            if (DisplayFriendData == null)
                DisplayFriendData = new List<FriendsData>();
            DisplayFriendData.Clear();
            List<FriendsData> lstFriendSort = new List<FriendsData>();
            lstFriendSort.Clear();
            float XPosition = 0f, Yposition = 2f;
            int Container = 0, SendLifeFriendCount = 50;


            List<FacebookHelper.FacebookFriendsData> inviteData = FacebookHelper.fb_InviteData;
            int RangeValue = 0;

            // Friend lists over fifty are paged. The start offset is kept in PlayerPrefs, so each
            // opening shows the next fifty. For example, with 120 friends and a stored offset of
            // 50, rows 50 to 99 are shown and 100 is stored. A stored offset past a list that has
            // since shrunk wraps round it.
            if (FacebookHelper.fb_InviteData.Count > SendLifeFriendCount) {
                int startIndex = PlayerPrefs.GetInt("InviteDispalyList", 0) % FacebookHelper.fb_InviteData.Count;
                if (FacebookHelper.fb_InviteData.Count - startIndex >= SendLifeFriendCount) {
                    inviteData = FacebookHelper.fb_InviteData.GetRange(startIndex, SendLifeFriendCount);
                } else {
                    inviteData = FacebookHelper.fb_InviteData.GetRange(startIndex, FacebookHelper.fb_InviteData.Count - startIndex);
                }
                foreach (FacebookHelper.FacebookFriendsData data in inviteData) {
                    lstFriendSort.Add(new FriendsData(0, 0, data.id, data.name, data.isImageLoaded, data.photoTexture));
                }
                // With 120 friends and a stored offset of 100, only rows 100 to 119 remain, so the
                // 30 missing rows are taken from the start (0 to 29) and 30 is stored for the next
                // opening.
                if (lstFriendSort.Count < SendLifeFriendCount) {
                    int diffrence = SendLifeFriendCount - lstFriendSort.Count;
                    inviteData = FacebookHelper.fb_InviteData.GetRange(0, diffrence);
                    foreach (FacebookHelper.FacebookFriendsData data in inviteData) {
                        lstFriendSort.Add(new FriendsData(0, 0, data.id, data.name, data.isImageLoaded, data.photoTexture));
                    }
                    RangeValue = diffrence;
                } else {
                    // When the page ends exactly at the end of the list, for example 100 friends
                    // from offset 50, 100 is stored, and the modulo at the next opening turns it
                    // back into 0.
                    RangeValue = startIndex + SendLifeFriendCount;
                }

                PlayerPrefs.SetInt("InviteDispalyList", RangeValue);

            } else {
                // Fifty friends or fewer are all shown, and the stored offset is left unchanged.
                foreach (FacebookHelper.FacebookFriendsData data in FacebookHelper.fb_InviteData) {
                    lstFriendSort.Add(new FriendsData(0, 0, data.id, data.name, data.isImageLoaded, data.photoTexture));
                }
            }

            // Same tiers as the search rebuild, with 1.25 at the top: 50 rows give ceil(62.5) =
            // 63.
            if (lstFriendSort.Count < 13) {
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1f);
            } else if (lstFriendSort.Count < 21) {
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.1f);
            } else if (lstFriendSort.Count < 36) {
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.2f);
            } else {
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength =   Mathf.Ceil(lstFriendSort.Count * 1.25f);
            }
            // Now display each friend's info by creating game objects

            GameObject FBData;
            foreach (FriendsData FBFriendData in lstFriendSort) {
                FBData = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "FB_SendContainer");

                FBData.name = "FB_SendContainer_" + Container;
                FBData.transform.parent = FBMoveContainer.transform;
                FBData.transform.localPosition = new Vector3(XPosition, Yposition, 0);
                string strName = FBFriendData.friendName;
                // Names over 15 characters are cut to 14 and end in "..", which is shorter than
                // the search rows' cut.
                if (strName.Length > 15) {
                    strName = strName.Substring(0, 14) + "..";
                }
                TextMesh txt_name = FBData.transform.Find("fr_name").GetComponent<TextMesh>();
                txt_name.text = strName;
                txt_name = null;
                strName = string.Empty;

                int checkState = 2;
                if (FBFriendData.isImageDownload) {
                    FBData.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = FBFriendData.UserPhoto;
                    FBData.transform.Find("FBLevelFRImg").gameObject.SetActive(true);
                }
                // Every row built here has CheckState 0, so each one enters the lists as CheckState 1,
                // the selected state that the tap and send code read. CheckState 2 rows are never
                // toggled by a tap.
                if (FBFriendData.CheckState == 0) {
                    checkState = 1;
                } else {
                    checkState = 2;
                }
                // Both lists get their own copy with the same Index, so after a full build the
                // list position, Index, row name and child position all agree.
                lstFriendData.Add(new FriendsData(Container, checkState, FBFriendData.friendUid, FBFriendData.friendName, FBFriendData.isImageDownload, FBFriendData.UserPhoto));
                DisplayFriendData.Add(new FriendsData(Container, checkState, FBFriendData.friendUid, FBFriendData.friendName, FBFriendData.isImageDownload, FBFriendData.UserPhoto));
                Container++;
                Yposition -= 1.3f;

            }
            FBData = null;
            // The rows stay hidden for a further 0.7 seconds before the container is shown and the
            // buttons are updated.
            yield return new WaitForSeconds(0.7f);
            FBMoveContainer.SetActive(true);
            CheckSelectAll();

        } else {
            transform.Find("txtDisplayMsg").gameObject.SetActive(true);

            transform.Find("txtDisplayMsg").transform.GetComponent<TextWrap>().Wrapping();
            // Select-all is hidden, and the invite button is dimmed to 0.3 alpha with its collider
            // turned off so it cannot be hit.
            transform.Find("btn-selectall").gameObject.SetActive(false);
            tk2dSprite sprite = transform.Find("btn-invitefriend").GetComponent<tk2dSprite>();
            sprite.color = new Color(1, 1, 1, .3f);
            sprite.GetComponent<Collider>().enabled = false;

        }
        // Destroys only this build's local loading bar; the send path's bar in the field is
        // untouched.
        Destroy(FBLoadingbar);

    }

    private void SelectAll_Friend() {
        // Only unticked friends are changed, in both lists. A friend's row is found by uid among the
        // shown rows (the search may show fewer), and its position there is its child position.
        List<FriendsData> lstFriendtoInvite = lstFriendData.FindAll(data => data.CheckState == 0);
        int count = lstFriendtoInvite.Count;
        if (count > 0) {
            PopupManager.sInstance.AddButtonTapEffect(transform.Find("btn-selectall").gameObject, .5f);
            // The rows are looked up under the first child of FBMoveContainer.
            GameObject fbMoveContainer = FBDetails.transform.Find("FBMoveContainer").GetChild(0).gameObject;
            foreach (FriendsData data in lstFriendtoInvite) {
                data.CheckState = 1;
                // Friends hidden by the current search are ticked in both lists but have no
                // visible row to update.
                int row = DisplayFriendData.FindIndex(f => f.friendUid == data.friendUid);
                if (row > -1) {
                    DisplayFriendData[row].CheckState = 1;
                    GameObject Friend = fbMoveContainer.transform.GetChild(row).gameObject;
                    tk2dSprite sprite = Friend.transform.Find("check_bg").GetComponent<tk2dSprite>();
                    sprite.spriteId = sprite.GetSpriteIdByName("enable");
                }
            }
            CheckSelectAll();
        }
    }
}
