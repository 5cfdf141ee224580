/*
 * Builds and runs a scrollable Facebook friend-invite list. Awake appends ten offline entries to
 * the shared FacebookHelper.fb_InviteData and starts Display_FBContainer, which turns that list
 * into lstFriendData (every friend) and DisplayFriendData (the rows shown). It spawns one row per
 * friend, with the row's index at the end of its name. OnTextChange rebuilds only the shown rows
 * from a name filter, and tap handlers subscribed in OnEnable toggle rows and buttons, keeping
 * both lists and the check sprites in step; CheckSelectAll then refreshes the button states.
 * InviteFriend sends the checked uids through FacebookHelper.appRequests, and invite_Callback
 * removes the loading bar, records progress in PlayerPrefs and rebuilds the list after a send.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// Rows are children of FBMoveContainer/Content-FBFriends and are matched to DisplayFriendData by
/// the number at the end of their names, so row objects and list entries must be built in the same
/// order.
/// </summary>
public class s_FBInviteFriend1 : MonoBehaviour
{
    /// <summary>
    /// Set to this component's GameObject by Display_FBContainer and OnTextChange; the row
    /// container is looked up under it.
    /// </summary>
    private GameObject FBDetails;
    /// <summary>
    /// Holds the uids of the last invite; each InviteFriend call clears and refills it.
    /// </summary>
    private List<string> friends_id = new List<string>();
    /// <summary>
    /// True while the trimmed search text is empty. A friend checked while it is false gets
    /// Priority 1, which puts it first in the next send.
    /// </summary>
    private bool isTextClear = true;
    /// <summary>
    /// Loading indicator of a pending invite, kept in a field so invite_Callback can destroy it;
    /// the other methods use local loading bars of the same name.
    /// </summary>
    private GameObject FBLoadingbar;

    /// <summary>
    /// Read by invite_Callback to choose which Facebook_Invite_mode step a successful send records,
    /// for example "FreeCoins".
    /// </summary>
    public string called_screen;
    /// <summary>
    /// Seconds of click lockout after a button tap; row taps use half of it.
    /// </summary>
    private float delay = 1f;
    private bool allowClick = true;
    /// <summary>
    /// Every friend, in build order until InviteFriend sorts it by Priority. Stays null until
    /// Display_FBContainer finds at least one friend, and OnTextChange does nothing while it is
    /// null.
    /// </summary>
    private List<FriendsData> lstFriendData;
    /// <summary>
    /// Rows currently shown: entry i describes the row named FB_InviteContainer_i. Its objects are
    /// separate from those in lstFriendData, so each state change is written to both lists.
    /// </summary>
    private List<FriendsData> DisplayFriendData;
    /// <summary>
    /// Last applied trimmed search text; a new text equal to it causes no rebuild.
    /// </summary>
    private string lastSearchText = "0";
    private bool isTextChangesDone = true;
    /// <summary>
    /// True from the moment a request is made until invite_Callback runs; while true, InviteFriend
    /// sends nothing.
    /// </summary>
    private bool isSendInviteFriend = false;
    /// <summary>
    /// Set while dragging and cleared when the drag ends, so releasing a press at the end of a
    /// scroll does not toggle the row under it.
    /// </summary>
    private bool isDragging = false;

    private void Awake()
    {
        // The entries are appended before the build starts, so Display_FBContainer finds them on
        // its first pass and does not request friend data while they are present.
        AddDataInFacebook();
        // StartCoroutine runs Display_FBContainer up to its first yield at once, so FBDetails is
        // set before any tap or text change is handled.
        StartCoroutine("Display_FBContainer");
    }

    /// <summary>
    /// Filters the shown rows by the trimmed text and rebuilds DisplayFriendData and the row
    /// objects from lstFriendData, keeping each friend's check state. Rows are renumbered from 0,
    /// so after a search a row suffix indexes DisplayFriendData, not lstFriendData.
    /// </summary>
    private void OnTextChange(string textResult)
    {
        // isTextClear is updated even when the rebuild below is skipped.
        if (textResult.Trim().Length > 0)
        {
            isTextClear = false;
        }
        else
        {
            isTextClear = true;
        }
        // Only one rebuild runs at a time. Text changes that arrive while a rebuild is in progress,
        // or before Display_FBContainer has built the lists, are dropped, not queued.
        if (isTextChangesDone && lstFriendData != null)
        {
            if (lastSearchText != textResult.Trim())
            {
                // Stored before the rebuild, so the same text is not rebuilt again.
                lastSearchText = textResult.Trim();
                isTextChangesDone = false;
                FBDetails = this.gameObject;
                // Local loading bar. The rebuild runs within this one call, and the bar is
                // destroyed at its end.
                GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
                FBLoadingbar.transform.parent = transform;
                FBLoadingbar.transform.localPosition = new Vector3(0, 0, -2f);
                transform.Find("txtDisplayMsg").gameObject.SetActive(false);

                if (FacebookHelper.fb_InviteData.Count > 0)
                {
                    GameObject FBMoveContainer = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends").gameObject;
                    // The container is hidden while its rows are replaced and shown again once
                    // they are built.
                    FBMoveContainer.SetActive(false);
                    foreach (Transform child in FBMoveContainer.transform)
                    {
                        // Destroy takes effect at the end of the frame, so the old rows are still
                        // children while the new ones are added.
                        GameObject.Destroy(child.gameObject);
                    }
                    // DisplayFriendData is created in Display_FBContainer, before which no search
                    // runs.
                    DisplayFriendData.Clear();
                    List<FriendsData> lstSubFriendData = new List<FriendsData>();
                    lstSubFriendData.Clear();

                    float XPosition = 0f;
                    float Yposition = 2.7f;
                    GameObject FBData;
                    int Container = 0;

                    // string.Contains is ordinal and case-sensitive, so "Na" matches "Name_3" but
                    // "na" does not. An empty text matches every friend.
                    List<FriendsData> lstFriends = lstFriendData.FindAll(f => f.friendName.Contains(textResult.Trim()));
                    foreach (FriendsData f in lstFriends)
                    {
                        // Copies keep the shown entries apart from the master entries.
                        lstSubFriendData.Add(new FriendsData(f.Index, f.CheckState, f.friendUid, f.friendName, f.isImageDownload, f.UserPhoto, f.Priority));
                    }
                    // Scroll length grows faster than the row count for longer lists: 10 rows give
                    // 10, 15 give Ceil(16.5) = 17, 33 give Ceil(39.6) = 40, and 40 give Ceil(51.2)
                    // = 52.
                    if (lstSubFriendData.Count < 13)
                        FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstSubFriendData.Count * 1f);
                    else if (lstSubFriendData.Count < 21)
                        FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstSubFriendData.Count * 1.1f);
                    else if (lstSubFriendData.Count < 36)
                        FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstSubFriendData.Count * 1.2f);
                    else
                        FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstSubFriendData.Count * 1.28f);

                    foreach (FriendsData f in lstSubFriendData)
                    {
                        FBData = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "FB_InviteContainer");
                        FBData.name = "FB_InviteContainer_" + Container;
                        FBData.transform.parent = FBMoveContainer.transform;
                        // Rows start at y 2.7 and step down 1.3 each, so row 3 sits at y -1.2.
                        FBData.transform.localPosition = new Vector3(XPosition, Yposition, 0f);

                        string shownName = f.friendName;
                        // Names over 18 characters are cut to 17 characters plus "..", so a
                        // 20-character name shows as 19 characters.
                        if (shownName.Length > 18)
                        {
                            shownName = shownName.Substring(0, 17) + "..";
                        }
                        TextMesh textControl = FBData.transform.Find("fr_name").GetComponent<TextMesh>();
                        textControl.text = shownName;
                        textControl = null;
                        shownName = string.Empty;
                        // A row whose photo is not downloaded keeps the prefab's image state.
                        if (f.isImageDownload)
                        {
                            FBData.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = f.UserPhoto;
                            FBData.transform.Find("FBLevelFRImg").gameObject.SetActive(true);
                        }
                        if (f.CheckState == 1)
                        {
                            FBData.transform.Find("check_bg").GetComponent<tk2dSprite>().spriteId = FBData.transform.Find("check_bg").GetComponent<tk2dSprite>().GetSpriteIdByName("enable");
                        }
                        else
                        {
                            FBData.transform.Find("check_bg").GetComponent<tk2dSprite>().spriteId = FBData.transform.Find("check_bg").GetComponent<tk2dSprite>().GetSpriteIdByName("disable");
                        }

                        // Index is the display position, and Priority is reset to 0 here; only
                        // lstFriendData keeps the Priority set in HandleOnUpEvent.
                        DisplayFriendData.Add(new FriendsData(Container, f.CheckState, f.friendUid, f.friendName, f.isImageDownload, f.UserPhoto, 0));
                        Container++;
                        Yposition -= 1.3f;
                    }
                    FBData = null;

                    FBMoveContainer.SetActive(true);
                    // CheckSelectAll reads lstFriendData, so the button state reflects all
                    // friends, not only the filtered ones.
                    CheckSelectAll();
                }
                else
                {
                    // Shown only when fb_InviteData has become empty since the lists were built.
                    transform.Find("txtDisplayMsg").gameObject.SetActive(true);
                    transform.Find("txtDisplayMsg").transform.GetComponent<TextWrap>().Wrapping();
                    transform.Find("btn-selectall").gameObject.SetActive(false);
                    tk2dSprite inviteButton = transform.Find("btn-invitefriend").GetComponent<tk2dSprite>();
                    inviteButton.color = new Color(1f, 1f, 1f, 0.3f);
                    inviteButton.GetComponent<Collider>().enabled = false;
                }
                // The local bar is removed at the end of the same call that spawned it.
                GameObject.Destroy(FBLoadingbar);
                isTextChangesDone = true;
            }
        }
    }

    /// <summary>
    /// Appends ten entries built with OfflineSet from the loop counter. It only appends, so
    /// existing entries stay and each call adds ten more.
    /// </summary>
    private void AddDataInFacebook()
    {
        FacebookHelper.FacebookFriendsData FBFriendData;
        for (int i = 0; i < 10; i++)
        {
            FBFriendData = new FacebookHelper.FacebookFriendsData();
            FBFriendData.OfflineSet("0", "12343" + i, "Name_" + (i + 1), false);
            FacebookHelper.fb_InviteData.Add(FBFriendData);
            FBFriendData = null;
        }
    }

    /// <summary>
    /// Subscribes to the static gesture events while this component is enabled; OnDisable removes
    /// the same handlers.
    /// </summary>
    private void OnEnable()
    {
        Gesture.onMouse1DownE += new Gesture.Mouse1DownHandler(OnShortTapEvent);
        Gesture.onTouchDownE += new Gesture.TouchDownHandler(OnShortTapEvent);

        Gesture.onMouse1UpE += new Gesture.Mouse1UpHandler(HandleOnUpEvent);
        Gesture.onTouchUpE += new Gesture.TouchUpHandler(HandleOnUpEvent);

        Gesture.onDraggingE += new Gesture.DraggingHandler(OnDraggingEvent);
        Gesture.onDraggingEndE += new Gesture.DraggingEndHandler(HandleonDraggingEndE);
    }

    /// <summary>
    /// Toggles a friend row when a press is released on it outside a drag. The index comes from the
    /// row name: "FB_InviteContainer_7".Split('_') gives "FB", "InviteContainer" and "7", so entry
    /// 7 of DisplayFriendData. The same friend in lstFriendData is found by uid, because that list
    /// may be filtered or ordered differently.
    /// </summary>
    private void HandleOnUpEvent(Vector2 pos)
    {
        Ray ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        RaycastHit hitobj;
        // The inverted mask lets the 20-unit ray hit every layer except layer 9.
        int layerMask = (1 << 9);
        layerMask = ~layerMask;
        if (Physics.Raycast(ray, out hitobj, 20, layerMask))
        {
            if (!isDragging && hitobj.transform.name.Contains("FB_InviteContainer_") && allowClick)
            {
                allowClick = false;
                // Row taps lock clicks for half the delay, 0.5 s.
                Invoke("Enable_Click", delay / 2);
                int objIndex = int.Parse(hitobj.transform.name.Split('_')[2]);
                // Only CheckState 0 or 1 toggles. Other CheckState values leave the row inert.
                if (DisplayFriendData[objIndex].CheckState <= 1)
                {
                    // Looked up by uid because InviteFriend may have reordered lstFriendData.
                    int index = lstFriendData.FindIndex(f => f.friendUid == DisplayFriendData[objIndex].friendUid);
                    PopupManager.sInstance.AddButtonTapEffect(hitobj.transform.Find("check_bg").gameObject, 0.5f);
                    PopupManager.sInstance.disableClick(delay);
                    tk2dSprite Checkbox = hitobj.transform.Find("check_bg").GetComponent<tk2dSprite>();
                    // The sprite is chosen from the state before the toggle: a checked row (1) now
                    // shows disable, and an unchecked row (0) shows enable.
                    Checkbox.spriteId = (DisplayFriendData[objIndex].CheckState == 1) ? Checkbox.GetSpriteIdByName("disable") : Checkbox.GetSpriteIdByName("enable");
                    // Priority is cleared first and raised to 1 only when a friend is checked
                    // during a search. For example, with "Na" typed, checking a friend gives
                    // Priority 1 and InviteFriend lists it ahead. Unchecking, or checking with an
                    // empty search, leaves 0.
                    lstFriendData[index].Priority = 0; DisplayFriendData[objIndex].Priority = 0;
                    if (!isTextClear && DisplayFriendData[objIndex].CheckState == 0)
                    {
                        lstFriendData[index].Priority = 1; DisplayFriendData[objIndex].Priority = 1;
                    }
                    // Both lists hold separate objects, so each is toggled on its own.
                    lstFriendData[index].CheckState = (lstFriendData[index].CheckState == 0) ? 1 : 0;
                    DisplayFriendData[objIndex].CheckState = (DisplayFriendData[objIndex].CheckState == 0) ? 1 : 0;
                    CheckSelectAll();
                }
                // allowClick is set back here, before the pending Enable_Click runs, so the next
                // release can toggle at once.
                allowClick = true;
            }
        }
    }

    private void OnDraggingEvent(DragInfo dragInfo)
    {
        isDragging = true;
    }

    /// <summary>
    /// Removing a new delegate instance works because delegates with the same target and method
    /// compare equal. Without this, the static events would keep calling a disabled popup.
    /// </summary>
    private void OnDisable()
    {
        Gesture.onMouse1DownE -= new Gesture.Mouse1DownHandler(OnShortTapEvent);
        Gesture.onTouchDownE -= new Gesture.TouchDownHandler(OnShortTapEvent);

        Gesture.onMouse1UpE -= new Gesture.Mouse1UpHandler(HandleOnUpEvent);
        Gesture.onTouchUpE -= new Gesture.TouchUpHandler(HandleOnUpEvent);

        Gesture.onDraggingE -= new Gesture.DraggingHandler(OnDraggingEvent);
        Gesture.onDraggingEndE -= new Gesture.DraggingEndHandler(HandleonDraggingEndE);
    }

    private void HandleonDraggingEndE(DragInfo dragInfo)
    {
        isDragging = false;
    }

    /// <summary>
    /// Handles button presses on press down by the hit object's name, with no layer mask. Each
    /// branch takes the allowClick lock, and Enable_Click frees it after the delay. A press on a
    /// row matches no branch and is handled on release by HandleOnUpEvent.
    /// </summary>
    private void OnShortTapEvent(Vector2 pos)
    {
        Ray ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        RaycastHit hitobj;
        if (Physics.Raycast(ray, out hitobj, 20))
        {
            if (hitobj.transform.name == "btn-invitefriend" && allowClick)
            {
                allowClick = false;
                InviteFriend();
                Invoke("Enable_Click", delay);
                PopupManager.sInstance.disableClick(delay);
            }
            else if (hitobj.transform.name == "btn-fbinviteclose" && allowClick)
            {
                allowClick = false;
                Invoke("Enable_Click", delay);
                // Closing runs 0.5 s after the tap while clicks stay locked for 1 s.
                Invoke("onClose", delay/2);
                PopupManager.sInstance.AddButtonTapEffect(hitobj.transform.gameObject, 0.5f);
                PopupManager.sInstance.disableClick(delay);
            }
            else if (hitobj.transform.name == "btn-selectall" && allowClick)
            {
                allowClick = false;
                SelectAll_InviteFriend();
                Invoke("Enable_Click", delay);
            }
            else if (hitobj.transform.name == "btn-unselectall" && allowClick)
            {
                allowClick = false;
                UnSelectAll_InviteFriend();
                Invoke("Enable_Click", delay);
            }
        }
    }
    /// <summary>
    /// Called by name through Invoke, so its name must match the strings passed there.
    /// </summary>
    void Enable_Click()
    {
        allowClick = true;
    }
    /// <summary>
    /// Also called by name through Invoke.
    /// </summary>
    private void onClose()
    {
        PopupManager.sInstance.onBackButtonPressed();
    }

    /// <summary>
    /// Refreshes both buttons from lstFriendData only. Select-all shows enable when every friend is
    /// checked. The invite button fades to alpha 0.5 with its collider off when none is checked, so
    /// the raycast in OnShortTapEvent cannot hit it. With 10 friends all checked, select-all shows
    /// enable and invite is active; with 0 checked, select-all shows disable and invite is faded.
    /// </summary>
    private void CheckSelectAll()
    {
        List<FriendsData> lstSelect = lstFriendData.FindAll(f => f.CheckState == 1);
        int count = lstSelect.Count;
        tk2dSprite sprite = transform.Find("btn-selectall").GetComponent<tk2dSprite>();
        if (count == lstFriendData.Count)
            sprite.spriteId = sprite.GetSpriteIdByName("enable");
        else
            sprite.spriteId = sprite.GetSpriteIdByName("disable");
        tk2dSprite inviteButton = transform.Find("btn-invitefriend").GetComponent<tk2dSprite>();
        if (count == 0)
        {
            inviteButton.color = new Color(1f, 1f, 1f, 0.5f);
            inviteButton.GetComponent<Collider>().enabled = false;
        }
        else
        {
            inviteButton.color = new Color(1f, 1f, 1f, 1f);
            inviteButton.GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Goes on only when the internet is available, and invites the checked friends once the login
    /// callback reports success. A failed login does nothing further.
    /// </summary>
    private void OnFBLoginBtnClick()
    {
        if (PopupManager.sInstance.isInternetAvailable())
        {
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
    /// Sorts the master list so Priority 1 friends come first, then collects the uids of the
    /// checked friends in that order. OrderByDescending is stable, so friends of equal Priority
    /// keep their order. Nothing is sent when none is checked or a send is pending.
    /// </summary>
    private void InviteFriend()
    {
        // lstFriendData is replaced by a new sorted list; row handlers find entries by uid, so
        // they are not affected.
        lstFriendData = lstFriendData.OrderByDescending(s => s.Priority).ToList<FriendsData>();
        List<FriendsData> lstSelect = lstFriendData.FindAll(f => f.CheckState == 1);
        int count = lstSelect.Count;
        if (count > 0 && !isSendInviteFriend)
        {
            PopupManager.sInstance.AddButtonTapEffect(transform.Find("btn-invitefriend").gameObject, 0.5f);
            // Stored in the field so invite_Callback can remove it.
            FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
            FBLoadingbar.transform.parent = transform;
            FBLoadingbar.transform.localPosition = new Vector3(0, 0, -2f);
            // Only the friends ticked now are invited, not those of an earlier invite.
            friends_id.Clear();
            foreach(FriendsData f in lstSelect)
            {
                friends_id.Add(f.friendUid);
            }
            List<string> selectedIds = new List<string>();
            // GetRange returns a new list, so the request gets its own list, separate from
            // friends_id.
            selectedIds = friends_id.GetRange(0, friends_id.Count);
            Fb_InviteFriend(selectedIds);
        }
    }

    /// <summary>
    /// The title uses the first space-separated word of MeName. The pending flag is raised before
    /// appRequests, and only invite_Callback clears it.
    /// </summary>
    private void Fb_InviteFriend(List<string> friendId)
    {
        string username = FacebookHelper.MeName.Split(' ')[0];
        string Title = username + " has sent you a Finger Slayer request:";
        string Message = "Come on its time to join Finger Slayer. Play the best reaction time game ever.";
        isSendInviteFriend = true;
        List<string> filters = new List<string>();
        FacebookHelper.appRequests(Title, Message, friendId, "invite", string.Empty, filters, invite_Callback);
        filters.Clear();
        filters = null;
        username = null;
        Title = null;
        Message = null;
    }

    /// <summary>
    /// Clears the shown rows and rebuilds the list from fb_InviteData. The rows must be destroyed
    /// first because Display_FBContainer only adds rows.
    /// </summary>
    private void Device_Callback()
    {
        Transform MoveTransform = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends");
        foreach (Transform child in MoveTransform)
        {
            GameObject.Destroy(child.gameObject);
        }
        StartCoroutine("Display_FBContainer");
    }

    /// <summary>
    /// Runs when the request ends. The loading bar and the pending flag are cleared whatever the
    /// result. Only a sent request clears the rows, records progress and rebuilds, and the rebuild
    /// checks the first 50 friends again. After a failure, rows and checks stay as they were.
    /// </summary>
    private void invite_Callback(bool isSent)
    {
        if (FBLoadingbar != null)
        {
            GameObject.Destroy(FBLoadingbar);
            FBLoadingbar = null;
        }
        isSendInviteFriend = false;
        if (isSent)
        {
            Transform MoveTransform = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends");
            foreach (Transform child in MoveTransform)
            {
                GameObject.Destroy(child.gameObject);
            }
            // Facebook_Invite_mode only rises: other_mode sets 1 from 0, playWithFingoo_mode
            // raises it to 2, and FreeCoins raises it to 2 and then to 3 with the coin bonus.
            if (called_screen == "other_mode")
            {
                if (PlayerPrefs.GetInt("Facebook_Invite_mode") == 0)
                {
                    PlayerPrefs.SetInt("Facebook_Invite_mode", 1);
                }
            }
            else if (called_screen == "playWithFingoo_mode")
            {
                if (PlayerPrefs.GetInt("Facebook_Invite_mode") < 2)
                {
                    PlayerPrefs.SetInt("Facebook_Invite_mode", 2);
                }
            }
            else if (called_screen == "FreeCoins")
            {
                if (PlayerPrefs.GetInt("Facebook_Invite_mode") < 2)
                {
                    PlayerPrefs.SetInt("Facebook_Invite_mode", 2);
                }
                // The value is 2 here whenever it was below 3 before, so the bonus is paid once:
                // from 0 it goes to 2, then to 3, and 20000 coins are added; at 3 or more nothing
                // changes.
                if (PlayerPrefs.GetInt("Facebook_Invite_mode") == 2)
                {
                    PlayerPrefs.SetInt("Facebook_Invite_mode", 3);
                    //BONUS 20k for Invite Friend to earn Free Coins
                    int PromoGiftCoin = 20000;
                    Constants.COINS += PromoGiftCoin;
                    // Pushes the changed Constants.COINS to the shown currency.
                    PopupManager.sInstance.UpdateGameCurrencyFromConstans();
                    PopupManager.sInstance.ShowMessage("You've Earned FREE " + PromoGiftCoin + " Coins.", "Congratulations", string.Empty, (int)MESSAGETYPE.Ok);
                }
            }
            StartCoroutine("Display_FBContainer");
        }
    }

    /// <summary>
    /// Builds the full list from fb_InviteData. When the user is logged in, it requests friend data
    /// only if none is held and waits 2 s, then starts the image download and waits 1 s. These
    /// waits are fixed times, not tied to completion. Both lists are rebuilt with matching indexes,
    /// so row suffixes index DisplayFriendData.
    /// </summary>
    IEnumerator Display_FBContainer()
    {
        FBDetails = gameObject;
        // Local bar, destroyed after all the waits at the end of the coroutine.
        GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
        FBLoadingbar.transform.parent = transform;
        FBLoadingbar.transform.localPosition = new Vector3(0, 0, -2f);
        transform.Find("txtDisplayMsg").gameObject.SetActive(false);

        if (FacebookHelper.facebookInstance.IsUserLogedIn())
        {
            if (FacebookHelper.fb_InviteData.Count < 1)
            {
                PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().getAllFriendData();
                yield return new WaitForSeconds(2f);
            }
            PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().StartCoroutine("InvitedownloadImage");
            yield return new WaitForSeconds(1f);
        }
        if (FacebookHelper.fb_InviteData.Count > 0)
        {
            GameObject FBMoveContainer = FBDetails.transform.Find("FBMoveContainer").Find("Content-FBFriends").gameObject;
            FBMoveContainer.SetActive(false);
            // The lists are created once and then cleared and reused on each rebuild.
            if (lstFriendData == null)
            {
                lstFriendData = new List<FriendsData>();
            }
            lstFriendData.Clear();
            if (DisplayFriendData == null)
            {
                DisplayFriendData = new List<FriendsData>();
            }
            DisplayFriendData.Clear();
            List<FriendsData> lstFriendSort = new List<FriendsData>();
            lstFriendSort.Clear();

            float XPosition = 0f;
            float Yposition = 2.7f;
            GameObject FBData;
            int Container = 0;
            foreach (FacebookHelper.FacebookFriendsData friend in FacebookHelper.fb_InviteData)
            {
                // Every entry starts with Index 0 and CheckState 0. The real index and checked state
                // are set in the loop below.
                lstFriendSort.Add(new FriendsData(0, 0, friend.id, friend.name, friend.isImageLoaded, friend.photoTexture,0));
            }
            // Same scroll-length scale as in OnTextChange.
            if (lstFriendSort.Count < 13)
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1f);
            else if (lstFriendSort.Count < 21)
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.1f);
            else if (lstFriendSort.Count < 36)
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.2f);
            else
                FBMoveContainer.transform.parent.GetComponent<tk2dUIScrollableArea>().ContentLength = Mathf.Ceil(lstFriendSort.Count * 1.28f);

            foreach (FriendsData friend in lstFriendSort)
            {
                FBData = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "FB_InviteContainer");
                FBData.name = "FB_InviteContainer_" + Container;
                FBData.transform.parent = FBMoveContainer.transform;
                FBData.transform.localPosition = new Vector3(XPosition, Yposition, 0f);
                
                string shownName = friend.friendName;
                if (shownName.Length > 18)
                {
                    shownName = shownName.Substring(0, 17) + "..";
                }
                TextMesh textControl = FBData.transform.Find("fr_name").GetComponent<TextMesh>();
                textControl.text = shownName;
                textControl = null;
                shownName = string.Empty;
                int checkState = 2;
                if (friend.isImageDownload)
                {
                    FBData.transform.Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = friend.UserPhoto;
                    FBData.transform.Find("FBLevelFRImg").gameObject.SetActive(true);
                }
                // The check state comes from the position, not from earlier choices. With 60
                // friends, rows 0 to 49 start checked and rows 50 to 59 start unchecked.
                if (Container < 50)
                {
                    checkState = 1;
                    FBData.transform.Find("check_bg").GetComponent<tk2dSprite>().spriteId = FBData.transform.Find("check_bg").GetComponent<tk2dSprite>().GetSpriteIdByName("enable");
                }
                else
                {
                    checkState = 0;
                    FBData.transform.Find("check_bg").GetComponent<tk2dSprite>().spriteId = FBData.transform.Find("check_bg").GetComponent<tk2dSprite>().GetSpriteIdByName("disable");
                }
                
                // Each list gets its own object with the same Index, so row suffix i addresses
                // entry i in both lists right after a full build.
                lstFriendData.Add(new FriendsData(Container, checkState, friend.friendUid, friend.friendName, friend.isImageDownload, friend.UserPhoto,0));
                DisplayFriendData.Add(new FriendsData(Container, checkState, friend.friendUid, friend.friendName, friend.isImageDownload, friend.UserPhoto,0));
                Container++;
                Yposition -= 1.3f;
            }
            FBData = null;

            // Rows stay hidden for 0.7 s before the container is shown.
            yield return new WaitForSeconds(.7f);
            FBMoveContainer.SetActive(true);
            CheckSelectAll();
        }
        else
        {
            transform.Find("txtDisplayMsg").gameObject.SetActive(true);
            transform.Find("txtDisplayMsg").transform.GetComponent<TextWrap>().Wrapping();
            transform.Find("btn-selectall").gameObject.SetActive(false);
            tk2dSprite inviteButton = transform.Find("btn-invitefriend").GetComponent<tk2dSprite>();
            inviteButton.color = new Color(1f, 1f, 1f, 0.3f);
            inviteButton.GetComponent<Collider>().enabled = false;
        }
        GameObject.Destroy(FBLoadingbar);
    }

    /// <summary>
    /// Checks every unchecked friend in lstFriendData. FindAll returns the same objects, so setting
    /// sdata.CheckState updates the master list itself. Friends hidden by a search are checked too,
    /// but they have no row to update.
    /// </summary>
    private void SelectAll_InviteFriend()
    {
        List<FriendsData> lstSelect = lstFriendData.FindAll(data => data.CheckState == 0);
        if (lstSelect.Count > 0)
        {
            PopupManager.sInstance.AddButtonTapEffect(transform.Find("btn-selectall").gameObject, 0.5f);
            // The first child of FBMoveContainer is used as the row parent. GetChild(row) relies
            // on its children being in DisplayFriendData order.
            GameObject FBMoveContainter = FBDetails.transform.Find("FBMoveContainer").GetChild(0).gameObject;
            foreach (FriendsData sdata in lstSelect)
            {
                sdata.CheckState = 1;
                // The row is found by uid among the shown rows (a search may show fewer), and its
                // position there is its child position; both lists are ticked.
                int row = DisplayFriendData.FindIndex(f => f.friendUid == sdata.friendUid);
                if (row > -1)
                {
                    DisplayFriendData[row].CheckState = 1;
                    GameObject FBData = FBMoveContainter.transform.GetChild(row).gameObject;
                    tk2dSprite sprite = FBData.transform.Find("check_bg").GetComponent<tk2dSprite>();
                    sprite.spriteId = sprite.GetSpriteIdByName("enable");
                }
            }
            CheckSelectAll();
        }
    }

    /// <summary>
    /// Unchecks every checked friend, whether shown or not. The shown row's sprite is reached by
    /// child position: child 0 gets box-disable, and its first child gets a dark tint.
    /// CheckSelectAll runs even when nothing was checked.
    /// </summary>
    private void UnSelectAll_InviteFriend()
    {
        List<FriendsData> lstSelect = lstFriendData.FindAll(data => data.CheckState == 1);
        if (lstSelect.Count > 0)
        {
            GameObject FBMoveContainter = FBDetails.transform.Find("FBMoveContainer").GetChild(0).gameObject;
            foreach (FriendsData sdata in lstSelect)
            {
                sdata.CheckState = 0;
                int row = DisplayFriendData.FindIndex(f => f.friendUid == sdata.friendUid);
                if (row > -1)
                {
                    DisplayFriendData[row].CheckState = 0;
                    GameObject FBData = FBMoveContainter.transform.GetChild(row).gameObject;
                    tk2dSprite sprite = FBData.transform.GetChild(0).GetComponent<tk2dSprite>();
                    sprite.spriteId = sprite.GetSpriteIdByName("box-disable");
                    sprite = FBData.transform.GetChild(0).GetChild(0).GetComponent<tk2dSprite>();
                    sprite.color = new Color(0.13f, 0.11f, 0.10f);
                }
            }
        }
        CheckSelectAll();
    }
    /// <summary>
    /// CheckState is the selection state, where 1 is checked and 0 is unchecked. Index is the row
    /// position, and Priority orders the sends.
    /// </summary>
    public class FriendsData
    {
        /// <summary>
        /// HandleOnUpEvent toggles only the values 0 and 1, while SelectAll_InviteFriend and
        /// UnSelectAll_InviteFriend set the value directly.
        /// </summary>
        public int CheckState;
        /// <summary>
        /// 1 for a friend checked during a search, otherwise 0; InviteFriend sorts by it in
        /// descending order.
        /// </summary>
        public int Priority;
        /// <summary>
        /// Position in the list the entry was built for; in DisplayFriendData it matches the row
        /// name suffix.
        /// </summary>
        public int Index;
        /// <summary>
        /// Key that pairs entries across the two lists, and the id sent in the invite.
        /// </summary>
        public string friendUid;
        public string friendName;
        public bool isImageDownload;
        public Texture2D UserPhoto;
        /// <summary>
        /// Priority defaults to 0 when it is omitted.
        /// </summary>
        public FriendsData(int index, int checkState, string uid, string fname, bool isimagedownload, Texture2D userphoto,int priority = 0)
        {
            this.Index = index;
            this.CheckState = checkState;
            this.friendUid = uid;
            this.friendName = fname;
            this.isImageDownload = isimagedownload;
            this.UserPhoto = userphoto;
            this.Priority = priority;
        }
    }
}
