/*
 * Drives a settings popup: it shows saved progress statistics and the state of each toggle, and
 * reacts to taps found by raycasting from the popup camera. OnEnable subscribes to tap, Google
 * login and locale events and paints the toggles. Start then calls SetValues to fill the
 * statistics and the market-specific layout, and OnDisable removes the same handlers. Each tap
 * branch routes by the hit object's name, locks input through allow_touch and defers its action
 * with Invoke by method name. Restores and Facebook logins finish asynchronously, through
 * OnRestoreResponse, a timeout coroutine or a login callback.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Xml.Linq;

public class s_settingscreen : MonoBehaviour {
    /// <summary>
    /// Parent of the button objects; OnEnable looks up the sound, music, brag and restore sprites
    /// beneath it by relative path.
    /// </summary>
    public Transform buttons;
    public Transform text_container;
    private Transform FB_Container;
    public EasyFontTextMesh fb_text;
    public TextMesh google_text;
    public TextMesh google_text2;
    /// <summary>
    /// Base timing in seconds. Half of it is the tap-effect length and the wait before a deferred
    /// action, and the full value is how long onButtonClick keeps input locked.
    /// </summary>
    float delay = 1f;
    Ray ray;
    RaycastHit hit;
    /// <summary>
    /// Gate shared by every tap branch. onButtonClick or the restore branch sets it false, and only
    /// Enable_Click sets it back to true when its Invoke fires.
    /// </summary>
    bool allow_touch;
    tk2dSprite sound_btn, music_btn, brag_btn, restore_btn;
    TextMesh level_txt, time_txt, levelfailed_txt;
    /// <summary>
    /// True only while a restore request is outstanding. It makes OnRestoreResponse act once, even
    /// if both the store reply and the 10-second timeout reach it.
    /// </summary>
    bool RestoreCalled;

    // Use this for initialization
    void Start() {
        allow_touch = true;

        // On first activation Unity runs OnEnable before Start, so the "00" placeholders written
        // in OnEnable are replaced here by the real counts.
        SetValues();
        // A Quettra value of 0, which is also what GetInt returns for an unset key, selects the
        // enable sprite; SetValues sets this same sprite by the same rule.
        tk2dSprite analytics_btn = transform.Find("buttons/analytics_tab/analytics").GetComponent<tk2dSprite>();

        // Analytics Button
        analytics_btn.spriteId = analytics_btn.GetSpriteIdByName(PlayerPrefs.GetInt("Quettra") == 0 ? "enable" : "disable");
        StartCoroutine("setText");

    }

    IEnumerator setText() {
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Fills the statistics texts and sets each toggle sprite from stored state. It runs from Start
    /// and again from onLoginResposeEvent after a successful Google login, so every step in it must
    /// stay safe to repeat.
    /// </summary>
    void SetValues() {
        // On amazon the Google login and restore rows are hidden, and the brag row and divider
        // line are moved up. On ios and samsungtest only the Google login is hidden, and the
        // language button is centered on x while keeping its y and z.
        if (Constants.MarketPlace == "amazon") {
            transform.Find("buttons/g+_login").gameObject.SetActive(false);
            transform.Find("buttons/restore_text").gameObject.SetActive(false);
            transform.Find("buttons/brag_text").localPosition = new Vector3(-2.59f, 2.64f, -0.01f);
            transform.Find("BG/line2").localPosition = new Vector3(0, 2.16f, -0.01f);
        }
        else if (Constants.MarketPlace == "ios" || Constants.MarketPlace == "samsungtest") {
            transform.Find("buttons/g+_login").gameObject.SetActive(false);
            transform.Find("buttons/changeLnaguage").localPosition = new Vector3(0, transform.Find("buttons/changeLnaguage").localPosition.y, transform.Find("buttons/changeLnaguage").localPosition.z);
        }

        // The last completed level is clamped to Constants.LAST_LEVEL, so a stored value past the
        // final level still displays the final level number.
        int levelCompleted = GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData, "lastcompleted", "levelid", 1);
        if (levelCompleted > Constants.LAST_LEVEL) {
            levelCompleted = Constants.LAST_LEVEL;
        }
        int levelFailed = GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData, "levelFailed", "failedCount", 1);

        transform.Find("text_container").Find("levelCount").GetComponent<TextMesh>().text = levelCompleted.ToString();

        // Play time is the sum of the time attribute over every level element. No level elements
        // gives 0, shown as "00h:00m". A non-integer value makes int.Parse throw, which stops
        // SetValues before the remaining sprites are set.
        int totalSeconds = GameDataManager.xDocLevelData.Descendants("level").Attributes("time").Select(nd => int.Parse(nd.Value)).Sum();

        System.TimeSpan timePlayed= System.TimeSpan.FromSeconds(totalSeconds);
        
        // The whole hours and the Minutes part are shown, each as at least two digits. For
        // example, 3725 seconds shows as "01h:02m" and 90000 seconds as "25h:00m".
        transform.Find("text_container").Find("timePlayedCount").GetComponent<TextMesh>().text = string.Format("{0:D2}h:{1:D2}m", (int)timePlayed.TotalHours, timePlayed.Minutes);
        transform.Find("text_container").Find("levelfailedCount").GetComponent<TextMesh>().text = levelFailed.ToString();

        // This local shadows the restore_btn field, so the null assignment below clears only the
        // local. A restored_items value of 0 shows the enable sprite, and any other value shows
        // disable.
        tk2dSprite restore_btn = transform.Find("buttons/restore_text/restore").GetComponent<tk2dSprite>();

        if (PlayerPrefs.GetInt("restored_items", 0) == 0) {
            restore_btn.spriteId = restore_btn.GetSpriteIdByName("enable");
        }
        else {
            restore_btn.spriteId = restore_btn.GetSpriteIdByName("disable");
        }
        restore_btn = null;
        tk2dSprite analytics_Policy = transform.Find("buttons/analytics_tab/analytics").GetComponent<tk2dSprite>();
        if (PlayerPrefs.GetInt("Quettra", 0) == 0) {
            analytics_Policy.spriteId = analytics_Policy.GetSpriteIdByName("enable");
        }
        else {
            analytics_Policy.spriteId = analytics_Policy.GetSpriteIdByName("disable");
        }

        tk2dSprite language_btn = transform.Find("buttons/changeLnaguage/flag").GetComponent<tk2dSprite>();

        language_btn.spriteId = language_btn.GetSpriteIdByName(LocaleManager.instance.currentLocale.ToString());

        tk2dSprite gdpr_btn = transform.Find("buttons/gdpr_tab/gdpr").GetComponent<tk2dSprite>();
        // AgreePolicy defaults to 1 when unset, so the GDPR toggle shows the disable sprite until
        // the player changes it; the tap handler uses the same default.
        gdpr_btn.spriteId = gdpr_btn.GetSpriteIdByName(PlayerPrefs.GetInt("AgreePolicy", 1) == 0 ? "enable" : "disable");

        // The brag sprite is set here only when Facebook is enabled, while OnEnable also sets it
        // from AllowBrag without checking EnableFacebook.
        if (Constants.EnableFacebook) {
            tk2dSprite FB_brag = transform.Find("buttons/brag_text/FB_brag").GetComponent<tk2dSprite>();
            if (PlayerPrefs.GetInt("AllowBrag", 0) == 0) {
                FB_brag.spriteId = FB_brag.GetSpriteIdByName("enable");
            }
            else {
                FB_brag.spriteId = FB_brag.GetSpriteIdByName("disable");
            }
        }

    }

    /// <summary>
    /// Handlers added here are removed in OnDisable, so a hidden popup gets no taps or login and
    /// locale notifications. Each enable also rereads toggle state, so the buttons match values
    /// that were changed elsewhere.
    /// </summary>
    void OnEnable() {
        LocaleManager.OnLocaleChangedEvent += HandleOnLocaleChangedEvent;
        Gesture.onShortTapE += shortTapEvent;
        GooglePlayGameServices.OnLoginResponse += onLoginResposeEvent;
        sound_btn = buttons.Find("sound").GetComponent<tk2dSprite>();
        // The new sprite name is derived from the current one. With sound on, "disable" in the
        // name becomes "active", and otherwise the reverse, so a sprite named sound_disable
        // becomes sound_active. This needs the names to contain those words and a matching sprite
        // to exist.
        sound_btn.spriteId = sound_btn.GetSpriteIdByName(Constants.SOUND_STATUS == 1 ? sound_btn.CurrentSprite.name.Replace("disable", "active") : sound_btn.CurrentSprite.name.Replace("active", "disable"));

        music_btn = buttons.Find("music").GetComponent<tk2dSprite>();
        music_btn.spriteId = music_btn.GetSpriteIdByName(Constants.MUSIC_STATUS == 1 ? music_btn.CurrentSprite.name.Replace("disable", "active") : music_btn.CurrentSprite.name.Replace("active", "disable"));

        brag_btn = buttons.Find("brag_text/FB_brag").GetComponent<tk2dSprite>();
        // AllowBrag is inverted on screen: 1 shows the disable sprite, and 0, the default, shows
        // enable.
        brag_btn.spriteId = brag_btn.GetSpriteIdByName(PlayerPrefs.GetInt("AllowBrag", 0) == 1 ? "disable" : "enable");

        restore_btn = buttons.Find("restore_text/restore").GetComponent<tk2dSprite>();

        if (PlayerPrefs.GetInt("restored_items", 0) == 0) {
            restore_btn.spriteId = restore_btn.GetSpriteIdByName("enable");
        }
        else {
            restore_btn.spriteId = restore_btn.GetSpriteIdByName("disable");
        }

        FB_Container = transform.Find("FB_Container");
        fb_text = FB_Container.Find("FB_login").Find("fb_login_text").GetComponent<EasyFontTextMesh>();
        // When a Facebook user is logged in, the Login_First prompt is hidden. The name and photo
        // come from the fb_Data entry whose id equals MeId. If no entry matches, index is -1 and
        // the name and photo stay as they were.
        if (FacebookHelper.facebookInstance.IsUserLogedIn()) {
            FB_Container.Find("Login_First").gameObject.SetActive(false);
            LocaleManager.instance.SetLocaleTextID(fb_text.gameObject,"common_popup_message_5");
            FB_Container.Find("player_image").gameObject.SetActive(false);
            FB_Container.Find("player_image").gameObject.SetActive(true);
            int index = FacebookHelper.fb_Data.FindIndex(f => f.id == FacebookHelper.MeId);
            if (index > -1) {
                if (FacebookHelper.fb_Data[index].name != null && FacebookHelper.fb_Data[index].name.Trim() != string.Empty) {
                    // Only the first space-separated word is shown. A word longer than 8
                    // characters is cut to 7 characters plus "..", so Christopher becomes
                    // Christo.., while an eight-letter name is shown whole. A null or blank name
                    // shows "You".
                    string[] nameParts = FacebookHelper.fb_Data[index].name.Split(' ');
                    string meName = nameParts[0];
                    if (meName.Trim().Length > 8)
                        meName = meName.Substring(0, 7) + "..";
                    FB_Container.Find("player_image").Find("player_name").GetComponent<TextMesh>().text = meName;
                }else
                    FB_Container.Find("player_image").Find("player_name").GetComponent<TextMesh>().text = "You";

                // The photo is applied only once its image has loaded; until then the material
                // keeps its current texture.
                if (FacebookHelper.fb_Data[index].isImageLoaded)
                    FB_Container.Find("player_image").Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = FacebookHelper.fb_Data[index].photoTexture;
            }
        }
        else {
            // For a logged-out player, an FBFirstLogin value of 0 shows the Login_First prompt
            // with its Amount child. Any other value hides Amount and relabels the prompt as a
            // plain connect button.
            int fbFirstLogin = GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData, "FBFirstLogin", "value", 1);
            if (fbFirstLogin == 0) {
                FB_Container.Find("Login_First").gameObject.SetActive(true);
            }
            else {
                FB_Container.Find("Login_First/Amount").gameObject.SetActive(false);
                FB_Container.Find("Login_First/txt_Connect").GetComponent<TextMesh>().text = "Facebook Connect";
            }
            fb_text.Text = "Connect";

        }

        // Both Google labels reflect the current sign-in state. onLoginResposeEvent and
        // OnGoogleLogin later switch them with the same two text ids.
        if (PlayGameServices.isSignedIn()) {
            LocaleManager.instance.SetLocaleTextID(google_text.gameObject, "common_popup_message_5");
            LocaleManager.instance.SetLocaleTextID(google_text2.gameObject, "common_popup_message_5");
        }
        else {
            LocaleManager.instance.SetLocaleTextID(google_text.gameObject, "google_signin_screen_msg_7");
            LocaleManager.instance.SetLocaleTextID(google_text2.gameObject, "google_signin_screen_msg_7");
        }

        if (LocaleManager.isSingleLanguageCopy) {
            transform.Find("buttons/changeLnaguage").gameObject.SetActive(false);
        }

        // Cached statistic text references; on first activation Start runs after this and
        // overwrites the "00" placeholders.
        level_txt = text_container.Find("levelCount").GetComponent<TextMesh>();
        levelfailed_txt = text_container.Find("levelfailedCount").GetComponent<TextMesh>();
        time_txt = text_container.Find("timePlayedCount").GetComponent<TextMesh>();

        level_txt.text = "00";
        time_txt.text = "00";
        levelfailed_txt.text = "00";
    }

    void HandleOnLocaleChangedEvent(LocaleManager.Locales locale) {
        StartCoroutine("setText");
    }

    /// <summary>
    /// Unsubscribes the same three handlers that OnEnable added; without this, the static events
    /// would keep calling into a disabled or destroyed popup.
    /// </summary>
    void OnDisable() {
        Gesture.onShortTapE -= shortTapEvent;
        GooglePlayGameServices.OnLoginResponse -= onLoginResposeEvent;
        LocaleManager.OnLocaleChangedEvent -= HandleOnLocaleChangedEvent;
    }

    /// <summary>
    /// Entry point for the end of a restore; startThresholdForRestore also calls it after 10
    /// seconds. It repaints the restore sprite from restored_items, removes the loading indicator,
    /// re-enables the back button and stops the timeout.
    /// </summary>
    public void OnRestoreResponse() {
        if (RestoreCalled) {
            RestoreCalled = false;
            tk2dSprite restore_btn = transform.Find("buttons/restore_text/restore").GetComponent<tk2dSprite>();

            if (PlayerPrefs.GetInt("restored_items", 0) == 0) {
                restore_btn.spriteId = restore_btn.GetSpriteIdByName("enable");
            }
            else {
                restore_btn.spriteId = restore_btn.GetSpriteIdByName("disable");
            }
            PopupManager.sInstance.stopLoadingIndicator();
            PopupManager.isbackButtonAvailable = true;
            // StopCoroutine by name works only because OnRestoreClick started the coroutine with
            // the same string; renaming one side without the other leaves the timeout running.
            StopCoroutine("startThresholdForRestore");
        }
    }

    /// <summary>
    /// Restore timeout: if no response has cleared RestoreCalled within 10 seconds, this calls
    /// OnRestoreResponse itself so the loading indicator is taken down.
    /// </summary>
    IEnumerator startThresholdForRestore() {
        yield return new WaitForSeconds(10);
        OnRestoreResponse();
    }

    /// <summary>
    /// Casts a ray up to 20 units from the popup camera through the tap position. Branches test the
    /// hit name with Contains or equality in a fixed order, so the first match wins, and any branch
    /// runs only while allow_touch is true.
    /// </summary>
    void shortTapEvent(Vector2 pos) {
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        if (Physics.Raycast(ray, out hit, 20)) {
            // Music and sound toggle at once through Invoke with zero delay and don't lock input.
            // The click sound plays only when sound is on and the main camera has an AudioSource.
            if (hit.transform.name.Contains("music") && allow_touch) {
                if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null) {
                    Camera.main.GetComponent<AudioSource>().Play();
                }
                Invoke("OnMusicClick", 0);
            }
            else if (hit.transform.name.Contains("sound") && allow_touch) {
                if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null) {
                    Camera.main.GetComponent<AudioSource>().Play();
                }
                Invoke("OnSoundClick", 0);
            }
            else if (hit.transform.name.Contains("restore") && allow_touch) {
                // Restore locks input for 3 seconds instead of delay. It plays the tap effect
                // directly rather than through onButtonClick, so clicks are not disabled here;
                // OnRestoreClick disables them when the request starts.
                allow_touch = false;
                PopupManager.sInstance.AddButtonTapEffect(hit.transform.gameObject, delay / 2);
                Invoke("Enable_Click", 3);
                Invoke("OnRestoreClick", delay / 2);
            }
            else if (hit.transform.name.Contains("FB_brag") && allow_touch) {
                tk2dSprite FB_brag = hit.transform.GetComponent<tk2dSprite>();
                // The sprite is picked from the value before the toggle: an AllowBrag of 0 shows
                // disable and then becomes 1, matching the inversion used in OnEnable.
                FB_brag.spriteId = FB_brag.GetSpriteIdByName(PlayerPrefs.GetInt("AllowBrag") == 0 ? "disable" : "enable");
                PlayerPrefs.SetInt("AllowBrag", PlayerPrefs.GetInt("AllowBrag") == 0 ? 1 : 0);

                onButtonClick(hit.transform.gameObject);
            }
            else if (hit.transform.name.Contains("gdpr") && allow_touch) {

                tk2dSprite gdpr = hit.transform.GetComponent<tk2dSprite>();
                // Unlike the brag toggle, AgreePolicy is flipped first and the sprite is read from
                // the new value. When the new value is 1, the GDPR popup is pushed over this
                // screen.
                PlayerPrefs.SetInt("AgreePolicy", PlayerPrefs.GetInt("AgreePolicy", 1) == 1 ? 0 : 1);
                gdpr.spriteId = gdpr.GetSpriteIdByName(PlayerPrefs.GetInt("AgreePolicy") == 0 ? "enable" : "disable");

                if (PlayerPrefs.GetInt("AgreePolicy", 1) == 1)
                {
                    PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_GDPRpopup"));
                }

                onButtonClick(hit.transform.gameObject);
            }
            else if (hit.transform.name.Contains("FB_login") && allow_touch) {
                onButtonClick(hit.transform.gameObject);
                // Actions wait delay/2, which is 0.5 seconds, so the tap effect finishes first.
                // Invoke resolves the method by its string name, so renaming a target method
                // breaks the call with no compile error.
                Invoke("OnFacebookLogin", delay / 2);
            }
            else if (hit.transform.name.Contains("g+_login") && allow_touch) {
                onButtonClick(hit.transform.gameObject);
                Invoke("OnGoogleLogin", delay / 2);
            }
            else if (hit.transform.name == "btn_close" && allow_touch) {
                onButtonClick(hit.transform.gameObject);
                Invoke("closePopup", delay / 2);
            }
            else if (hit.transform.name == "quettra_policy" && allow_touch) {
                onButtonClick(hit.transform.gameObject);
                Invoke("onAnalytics_click", delay / 2);
            }
            else if (hit.transform.name == "analytics" && allow_touch) {
                onButtonClick(hit.transform.gameObject);
                // Quettra is flipped and then displayed: 0 shows enable at full opacity, and 1
                // shows disable at alpha 200/255, about 0.78.
                PlayerPrefs.SetInt("Quettra", PlayerPrefs.GetInt("Quettra") == 0 ? 1 : 0);
                tk2dSprite policy = hit.transform.GetComponent<tk2dSprite>();
                policy.spriteId = policy.GetSpriteIdByName(PlayerPrefs.GetInt("Quettra") == 0 ? "enable" : "disable");
                hit.transform.GetComponent<tk2dSprite>().color = PlayerPrefs.GetInt("Quettra") == 0 ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 200f / 255f);
                Invoke("onQuettraClick", delay / 2);
            }
            else if (hit.transform.name.Contains("changeLnaguage") && allow_touch) {
                onButtonClick(hit.transform.gameObject);
                Invoke("OnlanguageChangeClick", delay / 2);
            }
        }
    }

    void OnlanguageChangeClick() {
        PopupManager.logFlurryEvent("Localization", "2_Tap_To_Select_Language_From_Setting_Screen", "Count");
        PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_selectLanguage"));
    }

    void onQuettraClick() {
    }

    /// <summary>
    /// Flips SOUND_STATUS between 1 and 0, logs the new state and saves it to game data under
    /// soundStatus. It then derives the sprite name the same way OnEnable does.
    /// </summary>
    void OnSoundClick() {
        Constants.SOUND_STATUS = Constants.SOUND_STATUS == 1 ? 0 : 1;
        if (Constants.SOUND_STATUS == 1)
        {
            PopupManager.logFlurryEvent("Setting_Screen", "1_Sound", "ON");
        }
        else
        {
            PopupManager.logFlurryEvent("Setting_Screen", "1_Sound", "OFF");
        }
        GameDataManager.sInstance.setStatus_Gamedata("soundStatus", "value", 1, Constants.SOUND_STATUS);
        sound_btn.spriteId = sound_btn.GetSpriteIdByName(Constants.SOUND_STATUS == 1 ? sound_btn.CurrentSprite.name.Replace("disable", "active") : sound_btn.CurrentSprite.name.Replace("active", "disable"));
    }

    /// <summary>
    /// Works like OnSoundClick for music. It also stops or restarts the AudioSource on
    /// PopupManager's SoundObj when one exists, so the change is heard at once.
    /// </summary>
    void OnMusicClick() {
        Constants.MUSIC_STATUS = Constants.MUSIC_STATUS == 1 ? 0 : 1;
        if (Constants.MUSIC_STATUS == 1)
        {
            PopupManager.logFlurryEvent("Setting_Screen", "2_Music", "ON");
        }
        else
        {
            PopupManager.logFlurryEvent("Setting_Screen", "2_Music", "OFF");
        }
        GameDataManager.sInstance.setStatus_Gamedata("musicStatus", "value", 1, Constants.MUSIC_STATUS);
        music_btn.spriteId = music_btn.GetSpriteIdByName(Constants.MUSIC_STATUS == 1 ? music_btn.CurrentSprite.name.Replace("disable", "active") : music_btn.CurrentSprite.name.Replace("active", "disable"));
        if (Constants.MUSIC_STATUS == 0) {
            if (PopupManager.sInstance.SoundObj.GetComponent<AudioSource>() != null) {
                PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Stop();
            }
        }
        else {
            if (PopupManager.sInstance.SoundObj.GetComponent<AudioSource>() != null) {
                PopupManager.sInstance.SoundObj.GetComponent<AudioSource>().Play();
            }
        }
    }

    /// <summary>
    /// Starts a restore only with internet and while restore_status is 0; otherwise a message is
    /// shown. RestoreCalled and the timeout are set before the restore request goes out, so even a
    /// reply delivered during that call finds RestoreCalled set.
    /// </summary>
    void OnRestoreClick() {
        if (PopupManager.sInstance.isInternetAvailable()) {
            if (PlayerPrefs.GetInt("restore_status", 0) == 0) {
                RestoreCalled = true;
                StartCoroutine("startThresholdForRestore");
                PopupManager.sInstance.startLoadingIndicator();
                PopupManager.sInstance.disableClick();
                s_inapp_manager.RestoreNonConsumableInApps();
                PopupManager.logFlurryEvent("Setting_Screen", "3_Restore_InApp_Purchase", "Count");
            }
            else {
                PopupManager.sInstance.ShowMessage("restore_AlreadyDone", string.Empty, string.Empty, 0);
            }
        }
        else {
            PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
        }
    }

    /// <summary>
    /// On success, both labels switch to the signed-in text and SetValues reruns; if a p_mainscreen
    /// object exists, its buttons are refreshed too. On failure, both labels go back to the sign-in
    /// prompt.
    /// </summary>
    void onLoginResposeEvent(bool LoginCompleted, string loginLocation) {
        if (LoginCompleted) {
            LocaleManager.instance.SetLocaleTextID(google_text.gameObject, "common_popup_message_5");
            LocaleManager.instance.SetLocaleTextID(google_text2.gameObject, "common_popup_message_5");
            SetValues();

            if (GameObject.Find("p_mainscreen")) {
                GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().manage_buttons(0);
            }
        }
        else {
            LocaleManager.instance.SetLocaleTextID(google_text.gameObject, "google_signin_screen_msg_7");
            LocaleManager.instance.SetLocaleTextID(google_text2.gameObject, "google_signin_screen_msg_7");
        }
    }

    /// <summary>
    /// Acts as a toggle. When signed out, it starts a Google sign-in with location "settings",
    /// whose outcome arrives later through onLoginResposeEvent. When signed in, it signs out,
    /// resets both labels and shows a logout message.
    /// </summary>
    void OnGoogleLogin() {
        if (PopupManager.sInstance.isInternetAvailable()) {
            if (!PlayGameServices.isSignedIn()) {
                GooglePlayGameServices.sinstance.RequestManager("settings");
                PopupManager.logFlurryEvent("Social", "2_Connect_G+", "Settings");
            }
            else {
                PlayGameServices.signOut();
                LocaleManager.instance.SetLocaleTextID(google_text.gameObject, "google_signin_screen_msg_7");
                LocaleManager.instance.SetLocaleTextID(google_text2.gameObject, "google_signin_screen_msg_7");
                GooglePlayGameServices.sinstance.Logout();
                PopupManager.sInstance.ShowMessage("g_Logout", string.Empty, string.Empty, 0);
            }
        }
        else {
            PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
        }
    }

    /// <summary>
    /// Also a toggle. For login, a Loading object is parented to this popup at z -1. The login
    /// callback looks that object up again by the name Loading under this transform and removes it,
    /// and Successfully_Login runs only when the callback reports success.
    /// </summary>
    void OnFacebookLogin() {
        if (PopupManager.sInstance.isInternetAvailable()) {
            if (!FacebookHelper.facebookInstance.IsUserLogedIn()) {
                GameObject FBLoadingbar = PopupManager.sInstance.SpawnObjectFromResource("Prefabs", "Loading");
                FBLoadingbar.transform.parent = transform;
                FBLoadingbar.transform.localPosition = new Vector3(0, 0, -1);


                PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().Login(delegate (bool IsUserLogedIn) {
                    FBLoadingbar = transform.Find("Loading").gameObject;
                    if (FBLoadingbar != null) {
                        GameObject.Destroy(FBLoadingbar);
                        FBLoadingbar = null;
                    }

                    if (IsUserLogedIn)
                        Successfully_Login();

                });
            }
            else {
                // Logging out restores the main screen's Facebook button and the Login_First
                // prompt and hides the player picture, repeating the FBFirstLogin check from
                // OnEnable.
                fb_text.Text = "Connect";
                if (GameObject.Find("p_mainscreen")) {
                    GameObject.Find("p_mainscreen").transform.Find("buttons/bottom_panel/btn_fb").gameObject.SetActive(true);
                }
                PopupManager.sInstance.UICamera.GetComponent<FacebookHelper>().Logout();
                int fbFirstLogin = GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData, "FBFirstLogin", "value", 1);
                FB_Container.Find("Login_First").gameObject.SetActive(true);
                if (fbFirstLogin == 0) {
                    FB_Container.Find("player_image").gameObject.SetActive(false);
                }
                else {
                    FB_Container.Find("player_image").gameObject.SetActive(false);
                    FB_Container.Find("Login_First/Amount").gameObject.SetActive(false);

                    FB_Container.Find("Login_First/txt_Connect").GetComponent<TextMesh>().text = "Facebook Connect";
                }

            }
        }
        else {
            PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);
        }
    }

    void closePopup() {
        PopupManager.sInstance.onBackButtonPressed();
    }

    /// <summary>
    /// Common tap handling: it locks allow_touch and plays the tap effect for 0.5 seconds. It also
    /// disables clicks in PopupManager for 1 second and schedules Enable_Click at that same moment
    /// to unlock.
    /// </summary>
    void onButtonClick(GameObject Go) {
        allow_touch = false;
        PopupManager.sInstance.AddButtonTapEffect(Go, delay / 2);
        PopupManager.sInstance.disableClick(delay);
        Invoke("Enable_Click", delay);
    }

    void Enable_Click() {
        allow_touch = true;
    }

    /// <summary>
    /// Updates the popup after a Facebook login: it hides the main screen's Facebook button and the
    /// prompt, shows the picture and fills the name with the same truncation rule as OnEnable.
    /// </summary>
    void Successfully_Login() {
        if (GameObject.Find("p_mainscreen")) {
            GameObject.Find("p_mainscreen").transform.Find("buttons/bottom_panel/btn_fb").gameObject.SetActive(false);
        }
        PopupManager.logFlurryEvent("Social", "2_Facebook_Login", "Setting_Screen");
        LocaleManager.instance.SetLocaleTextID(fb_text.gameObject, "common_popup_message_5");
        FB_Container.Find("Login_First").gameObject.SetActive(false);
        FB_Container.Find("player_image").gameObject.SetActive(true);

        int index = FacebookHelper.fb_Data.FindIndex(f => f.id == FacebookHelper.MeId);

        if (index > -1) {
            // When the player's own entry is found in fb_Data, the login button is moved to a
            // fixed position before the name and photo are filled.
            FB_Container.Find("FB_login").localPosition = new Vector3(1.5f, -2.65f, 0);
            if (FacebookHelper.fb_Data[index].name != null && FacebookHelper.fb_Data[index].name.Trim() != string.Empty) {
                string[] nameParts = FacebookHelper.fb_Data[index].name.Split(' ');
                string meName = nameParts[0];
                if (meName.Trim().Length > 8)
                    meName = meName.Substring(0, 7) + "..";
                FB_Container.Find("player_image").Find("player_name").GetComponent<TextMesh>().text = meName;
            }
            else
                FB_Container.Find("player_image").Find("player_name").GetComponent<TextMesh>().text = "You";
            if (FacebookHelper.fb_Data[index].isImageLoaded)
                FB_Container.Find("player_image").Find("FBLevelFRImg").GetComponent<MeshRenderer>().material.mainTexture = FacebookHelper.fb_Data[index].photoTexture;
        }
        else if (FacebookHelper.MeId.Length > 2) {
            // Falls back to MeName when fb_Data has no entry for MeId but MeId is longer than 2
            // characters; the photo is left unchanged in this case.
            string[] nameParts = FacebookHelper.MeName.Split(' ');
            string meName = nameParts[0];
            if (meName.Trim().Length > 8)
                meName = meName.Substring(0, 7) + "..";
            FB_Container.Find("player_image").Find("player_name").GetComponent<TextMesh>().text = meName;
        }
    }
}
