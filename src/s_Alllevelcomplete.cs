/*
 * Final popup with two buttons, driven by short taps that are raycast from the UI camera. One
 * button only closes the popup, while the other also records a rate flag and opens the rate link;
 * both go back two screens through PopupManager.
 */
using UnityEngine;

public class s_Alllevelcomplete : MonoBehaviour {
	Ray ray;
    RaycastHit hit;
    bool allow_touch = true;
    TextMesh msg_txt;
    void OnEnable() {
        Gesture.onShortTapE += shortTapEvent;

        EasyFontTextMesh title = transform.Find("buttons/btn_rateUs/txt_claim").GetComponent<EasyFontTextMesh>();
        string ratemsg = LocaleManager.instance.GetLocaleString("main_screen_4");
        title.Text = ratemsg;
        // A message of three or more words becomes the first two words, a line break and the third
        // word; for "A B C D" the shown text is "A B", a new line and "C", and any words after the
        // third are dropped.
        string[] splitRateMsg = ratemsg.Split(' ');
        if (splitRateMsg.Length > 2) {
            title.Text = splitRateMsg[0] + " " + splitRateMsg[1] + "\n" + splitRateMsg[2];
        }
        if (LocaleManager.instance.currentLocale == LocaleManager.Locales.JA || LocaleManager.instance.currentLocale == LocaleManager.Locales.RU) {
            title.Size = 0.25f;
        }
    }
    
    void OnDisable() {
        Gesture.onShortTapE -= shortTapEvent;
    }
    
    void shortTapEvent(Vector2 pos) {
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        
        if (Physics.Raycast(ray, out hit, 20)) {
            if (hit.transform.name.Contains("btn_menu") && allow_touch) {
                // allow_touch is never set back to true here, so only the first accepted tap
                // starts an action.
                allow_touch = false;
                if (Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
                    GetComponent<AudioSource>().Play();
                
                // The chosen handler runs when the punch tween completes, about 0.5 seconds of
                // unscaled time later.
                iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f,"ignoretimescale", true, "oncomplete", "OnYesClick", "oncompletetarget", transform.gameObject));

            } else if (hit.transform.name.Contains("btn_rateUs") && allow_touch) {
                allow_touch = false;
                if (Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
                    GetComponent<AudioSource>().Play();

                iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f,"ignoretimescale", true, "oncomplete", "OnNoClick", "oncompletetarget", transform.gameObject));
            }
        }
    }
    
    void OnNoClick() {
        PlayerPrefs.SetInt("rateusDone", 1);
        Application.OpenURL(Constants.RATE_US_URL);
        PopupManager.sInstance.onBackButtonPressed();
        PopupManager.sInstance.onBackButtonPressed();
    }

    void OnYesClick() {
        PopupManager.sInstance.onBackButtonPressed();
        PopupManager.sInstance.onBackButtonPressed();
    }

}
