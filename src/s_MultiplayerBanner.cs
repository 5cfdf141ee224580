/*
 * Quit-match confirmation popup. It fills its message from a formatted locale string, then
 * raycasts short taps from the UI camera onto three buttons. Cancel and close just go back, while
 * the confirm path quits the match, unwinds the popup stack and opens the main screen.
 */
using UnityEngine;

public class s_MultiplayerBanner : MonoBehaviour {

    Ray ray;
    RaycastHit hit;
    bool allow_touch = true;
    TextMesh msg_txt;
    void OnEnable() {

        Gesture.onShortTapE += shortTapEvent;

        transform.Find("msg_txt").GetComponent<TextMesh>().text = LocaleManager.instance.GetLocaleFormattedTextID_TextMesh("quit_game_message_2", "###", "1");
        // Wrapping runs only when a WrapTextMesh is attached, and only after the text is set.
        if (transform.Find("msg_txt").GetComponent<WrapTextMesh>()) {
            transform.Find("msg_txt").GetComponent<WrapTextMesh>().Wrap();
        }
    }

    void OnDisable() {
        Gesture.onShortTapE -= shortTapEvent;
    }

    void shortTapEvent(Vector2 pos) {
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);

        if (Physics.Raycast(ray, out hit, 20)) {

            // Names are matched with Contains and checked in this order; allow_touch is never
            // reset here, so only the first accepted tap acts.
            if (hit.transform.name.Contains("btn_Ok") && allow_touch) {

                allow_touch = false;
                if (Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
                    GetComponent<AudioSource>().Play();

                iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f, "ignoretimescale", true, "oncomplete", "OnYesClick", "oncompletetarget", transform.gameObject));
            }

            else if (hit.transform.name.Contains("btn_no") && allow_touch) {
                allow_touch = false;
                if (Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
                    GetComponent<AudioSource>().Play();

                iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f, "ignoretimescale", true, "oncomplete", "OnNoClick", "oncompletetarget", transform.gameObject));
            }
            else if (hit.transform.name.Contains("btn_close") && allow_touch) {
                allow_touch = false;
                if (Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
                    GetComponent<AudioSource>().Play();

                iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f, "ignoretimescale", true, "oncomplete", "OnNoClick", "oncompletetarget", transform.gameObject));
            }
        }
    }

    void OnNoClick() {
        PopupManager.sInstance.onBackButtonPressed();
    }

    void OnYesClick() {
        MultiplayerCommon.quitMatch();
        PopupManager.sInstance.onBackButtonPressed();
        // Clicks stay disabled for 5 seconds while two screens are popped and destroyed and the
        // main screen is built.
        PopupManager.sInstance.disableClick(5f);
        Destroy(PopupManager.sInstance.popScreen());
        Destroy(PopupManager.sInstance.popScreen());
        Constants.isGamePlayMode = false;
        PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_mainscreen"));
        if (PlayGameServices.isSignedIn()) {
            // The spawned main screen is reached by the name p_mainscreen, so it must carry that
            // name; which message is sent depends on whether Play Games sign-in is active.
            GameObject.Find("p_mainscreen").SendMessage("OnXDualClick");
        } else {
            GameObject.Find("p_mainscreen").SendMessage("OnGPlusClick");
        }
    }

}
