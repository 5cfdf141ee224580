/*
 * Runs a free-coins screen that rewards four tasks: following on Twitter, sharing on Twitter,
 * subscribing on YouTube and watching a video ad. Taps are raycast against the buttons. A matching
 * tap locks input for half a second and records the button and its label value, then starts that
 * task after a short real-time wait. Follow and YouTube open an external page and are rewarded
 * when the app resumes. Share goes through login and a post dialog, and the video waits for the
 * ad-completed event. onSuccess saves each completed task in PlayerPrefs and adds the button's
 * label value to the coins; after more than two tasks, closing the screen hides its entry button.
 */
using UnityEngine;
using System.Collections;
using System;

public class s_freecoinsScreen : MonoBehaviour
{
    /// <summary>
    /// Found in Start. Each task button under it has btn_enable and btn_disable children, and
    /// btn_enable holds a txt_value label with the coin amount.
    /// </summary>
    Transform Button_Container;

    Ray ray;
    RaycastHit hit;

    /// <summary>
    /// Cleared by onButtonClick and set again by Enable_Click after delay/2, so taps arriving
    /// during that window are ignored.
    /// </summary>
    bool allow_touch;
    public Transform clicked_object;
    /// <summary>
    /// Parsed from the tapped button's label on every task tap. Only onAdViewedEvent adds it to the
    /// coins; onSuccess reads the label of the button it is given.
    /// </summary>
    public int clicked_value;
    public string Location;

    bool doneActivity;

    /// <summary>
    /// Static, so its value is shared by every instance. Start resets it to false and onSuccess
    /// sets it to true.
    /// </summary>
    public static bool doneAnyTask = false;
    bool isVideoGiven;
    /// <summary>
    /// Set when the YouTube or follow page is opened, and consumed by OnApplicationPause when the
    /// app comes back to the foreground.
    /// </summary>
    bool isYoutubeCalled;
    bool isTwFollowus;
    bool isTwitterShare;

    GameObject FBLoadingbar;

    /// <summary>
    /// isVideoClicked marks a video this screen asked for. VideoEndEvent clears it before
    /// rewarding, so a completion event without a new tap gives nothing.
    /// </summary>
    bool isVideoClicked;
    bool isVideoEndCalled;

    /// <summary>
    /// Half of this (0.5 s) is the input lock, the tap effect length and the wait before each task
    /// starts; the full value goes to disableClick_Coins.
    /// </summary>
    float delay = 1f;

    /// <summary>
    /// The fixed video reward, added by RewardGiven whatever the video button's label says.
    /// </summary>
    int rewardValue = 50;


    void Start()
    {
        Button_Container = transform.Find("Button_Container");
        allow_touch = true;
        s_freecoinsScreen.doneAnyTask = false;

        transform.Find("Design_Container/inapp_box/follow_tw/title_text").GetComponent<WrapTextMesh>().Wrap();
        transform.Find("Design_Container/inapp_box/share_tw/title_text").GetComponent<WrapTextMesh>().Wrap();
        transform.Find("Design_Container/inapp_box/subscribe_youtube/title_text").GetComponent<WrapTextMesh>().Wrap();
        transform.Find("Design_Container/inapp_box/video/title_text").GetComponent<WrapTextMesh>().Wrap();

        // The stored flags default to 0, which setStatus treats as not done, so a fresh install
        // shows these three buttons enabled.
        setStatus(Button_Container.Find("btn_follow_tw"), PlayerPrefs.GetInt("TW_follow", 0));
        setStatus(Button_Container.Find("btn_share_tw"), PlayerPrefs.GetInt("TW_share", 0));
        setStatus(Button_Container.Find("btn_subscribe_youtube"), PlayerPrefs.GetInt("youtube", 0));
    }

    void OnEnable()
    {
        Gesture.onShortTapE += shortTapEvent;
        SuperSonicController.OnAdVideoCompleted += VideoEndEvent;

    }

    /// <summary>
    /// Any status of 1 or more turns the collider off, so the raycast in shortTapEvent can no
    /// longer hit that button, and shows the disabled look.
    /// </summary>
    void setStatus(Transform Go, int status)
    {
        if (status <= 0)
        {
            Go.Find("btn_enable").gameObject.SetActive(true);
            Go.Find("btn_disable").gameObject.SetActive(false);
        }
        else
        {
            Go.GetComponent<Collider>().enabled = false;
            Go.Find("btn_enable").gameObject.SetActive(false);
            Go.Find("btn_disable").gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        Gesture.onShortTapE -= shortTapEvent;
        SuperSonicController.OnAdVideoCompleted -= VideoEndEvent;

        // More than two means from the third completed task on. For example, a count of 3 hides
        // the entry button on the main or shop screen, chosen by a substring of Location.
        if (PlayerPrefs.GetInt("MoreCoinsCount", 0) > 2)
        {
            if (Location.Contains("mainscreen"))
            {
                GameObject.Find("p_mainscreen").transform.Find("buttons/upper_panel/btn_freeCoins").gameObject.SetActive(false);
            }
            else if (Location.Contains("shopscreen"))
            {
                GameObject.Find("p_shopscreen").transform.Find("Common_Tabs/free_coins").gameObject.SetActive(false);
            }
        }

        // Writes the PlayerPrefs changes made by onSuccess and OnApplicationPause to storage.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Called through Invoke, delay/2 after the video tap. When no video is available,
    /// isVideoClicked is cleared so a later completion event does not pay out.
    /// </summary>
    void OnWatchVideoBtnClick()
    {
        if (SuperSonicController.Instance.IsVideoAvailable(true))
        {
            SuperSonicController.Instance.ShowVideoAd(0f, false, true);
        }
        else
        {
            isVideoClicked = false;
            PopupManager.sInstance.ShowMessage("NoVideo", string.Empty, string.Empty, 0);
        }
    }

    /// <summary>
    /// The completion event is static and may fire for ads shown elsewhere. The reward is given
    /// only when this screen started the video.
    /// </summary>
    void VideoEndEvent()
    {
        if (!isVideoEndCalled && isVideoClicked)
        {
            isVideoClicked = false;
            isVideoEndCalled = true;
            RewardGiven();
        }
    }
    void RewardGiven()
    {
        Constants.COINS += rewardValue;
        PopupManager.sInstance.UpdateGameCurrencyFromConstans();
        // Reset here, right after VideoEndEvent set it, so the next requested video can be
        // rewarded again.
        isVideoEndCalled = false;

        GameObject rewardPopUp = PopupManager.sInstance.SpawnObjectFromResource("UIPrefabs", "Coins_reward");
        rewardPopUp.transform.localPosition = new Vector3(0, -2, -9);
        // The popup label shows "+50" with the current rewardValue.
        rewardPopUp.transform.Find("txt-rewardCoin/txt_200").GetComponent<TextMesh>().text = "+" + rewardValue;
    }

    void shortTapEvent(Vector2 pos)
    {
        // Only hits within 20 units of the UI camera count.
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);

        if (Physics.Raycast(ray, out hit, 20))
        {

            // Task buttons are matched by substring of the name, while the close button needs an
            // exact name. Every branch also needs allow_touch.
            if (hit.transform.name.Contains("btn_follow_tw") && allow_touch)
            {
                onButtonClick(hit.transform.gameObject);
                clicked_object = hit.transform;
                // int.Parse throws if the label is not a plain integer, and then the task is not
                // started.
                clicked_value = int.Parse(clicked_object.Find("btn_enable").Find("txt_value").GetComponent<TextMesh>().text);
                StartCoroutine("On_TW_Follow");
                doneActivity = true;
            }
            else if (hit.transform.name.Contains("btn_share_tw") && allow_touch)
            {
                onButtonClick(hit.transform.gameObject);
                clicked_object = hit.transform;
                clicked_value = int.Parse(clicked_object.Find("btn_enable").Find("txt_value").GetComponent<TextMesh>().text);
                StartCoroutine("OnTW_Tweet");
                doneActivity = true;
            }
            else if (hit.transform.name.Contains("btn_subscribe_youtube") && allow_touch)
            {
                onButtonClick(hit.transform.gameObject);
                clicked_object = hit.transform;
                clicked_value = int.Parse(clicked_object.Find("btn_enable").Find("txt_value").GetComponent<TextMesh>().text);
                StartCoroutine("OnYouTube_click");
                doneActivity = true;
            }
            else if (hit.transform.name.Contains("btn_video") && allow_touch)
            {
                onButtonClick(hit.transform.gameObject);
                clicked_object = hit.transform;
                clicked_value = int.Parse(clicked_object.Find("btn_enable").Find("txt_value").GetComponent<TextMesh>().text);
                isVideoClicked = true;
                // Waits delay/2 (0.5 s) so the tap effect plays before the ad opens.
                Invoke("OnWatchVideoBtnClick", delay / 2);
                doneActivity = true;
            }
            else if (hit.transform.name == "btn_MoreClose" && allow_touch)
            {
                onButtonClick(hit.transform.gameObject);
                // With time scale 0 the screen closes at once; otherwise closePopup waits half a
                // second of real time first.
                if (Time.timeScale == 0)
                {
                    PopupManager.sInstance.onBackButtonPressed();
                }
                else
                {
                    StartCoroutine("closePopup");
                }
            }
        }
    }

    /// <summary>
    /// Runs on return from the external page. The else-if handles only one pending task per resume,
    /// so a second flag stays set until the next resume.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            if (isYoutubeCalled)
            {
                isYoutubeCalled = false;
                PlayerPrefs.SetInt("youtube", 1);
                onSuccess(Button_Container.Find("btn_subscribe_youtube"));
            }
            else if (isTwFollowus)
            {
                isTwFollowus = false;

                PopupManager.logFlurryEvent("Store", "4_Free_Coins", "Follow_On_Twitter");
                PopupManager.logFlurryEvent("Social", "6_Follow_On_Twitter ", "Free_Coins");

                PlayerPrefs.SetInt("TW_follow", 1);
                onSuccess(Button_Container.Find("btn_follow_tw"));
            }
        }
    }

    /// <summary>
    /// Only one loading indicator exists at a time, and each new one starts a 20 second timeout.
    /// </summary>
    void StartLoadingIndicator()
    {
        if (FBLoadingbar == null)
        {
            FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
            FBLoadingbar.transform.parent = transform;
            FBLoadingbar.transform.localPosition = new Vector3(0, 0, -1);
            StartCoroutine("StartThresholdTimer");
        }
    }

    /// <summary>
    /// Counts real time so the timeout also runs while time scale is 0. If no callback has removed
    /// the indicator after 20 s, it is removed here.
    /// </summary>
    IEnumerator StartThresholdTimer()
    {
        float pauseEndTime = Time.realtimeSinceStartup + 20f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        StopCoroutine("StartThresholdTimer");
        StopLoadingIndicator();
    }
    /// <summary>
    /// Also cancels the timeout. StopCoroutine by name works because the timer was started by name.
    /// </summary>
    void StopLoadingIndicator()
    {
        StopCoroutine("StartThresholdTimer");
        if (FBLoadingbar != null)
        {
            Destroy(FBLoadingbar);
            FBLoadingbar = null;
        }
    }

    void VideoClick()
    {
    }

    /// <summary>
    /// After the real-time wait it logs in first when needed. Sharing starts only after a
    /// successful login, and nothing happens on a failed login.
    /// </summary>
    IEnumerator OnTW_Tweet()
    {
        float pauseEndTime = Time.realtimeSinceStartup + delay / 2;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }

        if (PopupManager.sInstance.isInternetAvailable())
        {
            if (!FacebookHelper.twitterInstance.isUserLoggin())
            {
                StartLoadingIndicator();
                FacebookHelper.twitterInstance.Login(delegate(bool IsUserLogedIn)
                {
                    StopLoadingIndicator();
                    if (IsUserLogedIn)
                    {
                        OnTWShare_click();
                    }
                });
            }
            else
            {
                OnTWShare_click();
            }
        }
        else
        {
            PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
        }
       

    }

    void OnTWShare_click()
    {
        StartLoadingIndicator();

        // Only a confirmed post marks the share done and pays the label value.
        FacebookHelper.twitterInstance.PostDialog("Bubble Crusher 2 is a fun #bubblepopping game with super addictive game play. " + Constants.TW_StoreLink, delegate(bool isShare)
        {
           
            StopLoadingIndicator();
            if (isShare)
            {

                PopupManager.logFlurryEvent("Store", "4_Free_Coins", "Share_On_Twitter");
                PopupManager.logFlurryEvent("Social", "7_Post_On_Twitter", "Free_Coins");
                PlayerPrefs.SetInt("TW_share", 1);
                onSuccess(Button_Container.Find("btn_share_tw"));
            }
        });
    }
    /// <summary>
    /// Only opens the page and sets the flag; the reward comes from OnApplicationPause when the app
    /// resumes.
    /// </summary>
    IEnumerator OnYouTube_click()
    {
        float pauseEndTime = Time.realtimeSinceStartup + delay / 2;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }

        if (PopupManager.sInstance.isInternetAvailable())
        {
            PopupManager.logFlurryEvent("Store", "4_Free_Coins ", "Subscribe_To_You_Tube");
            Application.OpenURL("http://m.youtube.com/user/LannoLin?sub_confirmation=1");
            isYoutubeCalled = true;
        }
        else
        {
            PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
        }
    }

    IEnumerator On_TW_Follow()
    {
        float pauseEndTime = Time.realtimeSinceStartup + delay / 2;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }

        if (PopupManager.sInstance.isInternetAvailable())
        {
            // The flag is set before the page opens, so the backgrounding this causes is answered
            // on resume.
            isTwFollowus = true;
            Application.OpenURL("https://mobile.twitter.com/LannoLin");
        }
        else
        {
            PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
        }
    }
     
    /// <summary>
    /// Checks the follow status first and asks to follow only when the user is not yet following.
    /// Either success path saves the flag and rewards the same way.
    /// </summary>
    void OnTWFollow_click()
    {
        StartLoadingIndicator();
        FacebookHelper.twitterInstance.FollowUsStatus(delegate(bool isFollwUS)
        {
            
            StopLoadingIndicator();
            if (isFollwUS)
            {
                PopupManager.logFlurryEvent("Store", "4_Free_Coins", "Follow_On_Twitter");
                PopupManager.logFlurryEvent("Social", "6_Follow_On_Twitter ", "Free_Coins");
                PlayerPrefs.SetInt("TW_follow", 1);
                onSuccess(Button_Container.Find("btn_follow_tw"));
            }
            else
            {
                StartLoadingIndicator();
                FacebookHelper.twitterInstance.MakeFollowUs(delegate(bool isFollowUsDone)
                {
                    StopLoadingIndicator();
                    if (isFollowUsDone)
                    {
                        PopupManager.logFlurryEvent("Store", "4_Free_Coins", "Follow_On_Twitter");
                        PopupManager.logFlurryEvent("Social", "6_Follow_On_Twitter ", "Free_Coins");
                        PlayerPrefs.SetInt("TW_follow", 1);
                        onSuccess(Button_Container.Find("btn_follow_tw"));
                    }
                });
            }
        });
    
    }
    
    /// <summary>
    /// Takes the button being rewarded, not the last tapped one. For example, a label of "100" adds
    /// 100 coins and raises MoreCoinsCount from 2 to 3.
    /// </summary>
    void onSuccess(Transform Go)
    {
        doneAnyTask = true;
        setStatus(Go,1);

        int MoreTaskDone_Count = PlayerPrefs.GetInt("MoreCoinsCount",0);
        MoreTaskDone_Count += 1;
        PlayerPrefs.SetInt("MoreCoinsCount", MoreTaskDone_Count);

        // The amount is read from the rewarded button's own label, not from the most recent tap.
        Constants.COINS += int.Parse(Go.Find("btn_enable").Find("txt_value").GetComponent<TextMesh>().text);
        PopupManager.sInstance.UpdateGameCurrencyFromConstans();
    }


    /// <summary>
    /// Waits half of delay in real time, so the close works even while time scale is 0.
    /// </summary>
    IEnumerator closePopup()
    {
        float pauseEndTime = Time.realtimeSinceStartup + delay / 2;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        PopupManager.sInstance.onBackButtonPressed();
    }
    /// <summary>
    /// Locks taps for delay/2 and passes the full delay to disableClick_Coins. Enable_Click then
    /// lifts the local lock.
    /// </summary>
    void onButtonClick(GameObject Go)
    {
        allow_touch = false;
        PopupManager.sInstance.AddButtonTapEffect(Go, delay / 2);
        PopupManager.sInstance.disableClick_Coins(delay);
        StartCoroutine("Enable_Click");
    }

    IEnumerator Enable_Click()
    {
        float pauseEndTime = Time.realtimeSinceStartup + delay / 2;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        allow_touch = true;
    }

    void onAdStartedEvent()
    {
    }

    /// <summary>
    /// Pays clicked_value at most once per screen instance, as soon as any watch time is reported,
    /// and hides the video button.
    /// </summary>
    void onAdViewedEvent(double watchTime, double videoTime)
    {
        if (watchTime > 0.0 && !isVideoGiven)
        {
            isVideoGiven = true;

            PopupManager.logFlurryEvent("Store","4_Free_Coins","Watch_A_Video");
            Constants.COINS += clicked_value;
            PopupManager.sInstance.UpdateGameCurrencyFromConstans();

            Button_Container.Find("btn_video").gameObject.SetActive(false);
            Button_Container.Find("btn_video/btn_enable").gameObject.SetActive(false);
        }
    }
}
