/*
 * Popup whose FB_PopUp string picks which child panel to show; it then handles taps on three
 * buttons. Start registers it with PopupManager and removes any loadingScreen object after one
 * second.
 */
using System.Collections;
using UnityEngine;

public class s_FBAhead : MonoBehaviour {
    public string FB_PopUp;
    bool allow_touch; 
    Ray ray;
    RaycastHit hit;
    float delay = 1f;
    
    void OnEnable() {
        Gesture.onShortTapE += shortTapEvent;

        // A value that matches none of the three strings activates no panel.
        if (FB_PopUp == "Login") {
            transform.Find("FB_FriendAhead").gameObject.SetActive(true);
        } else if(FB_PopUp == "Ahead") {
            transform.Find("FB_Ahead").gameObject.SetActive(true);
        } else if (FB_PopUp == "Brag") {
            transform.Find("FB_Brag").gameObject.SetActive(true);
        }

    }
    
    void OnDisable() {
        Gesture.onShortTapE -= shortTapEvent;
    }
    
    IEnumerator Start() {
        // allow_touch starts false, so taps that arrive before Start runs are ignored.
        allow_touch = true;
        PopupManager.sInstance.pushScreen(transform.gameObject);
        yield return new WaitForSeconds(1f);
        if (GameObject.Find("loadingScreen") != null) {
            Destroy(GameObject.Find("loadingScreen").gameObject);
        }
    }
    
    void shortTapEvent(Vector2 pos) {
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        
        if (Physics.Raycast(ray, out hit, 20)) {
            if (hit.transform.name.Contains("Fb_Ahead") && allow_touch == true) {
                onButtonClick(hit.transform.gameObject);
                // With delay at 1, the handler runs after 0.5 seconds, when the tap effect ends.
                Invoke("OnAheadClick", delay / 2);
            } else if (hit.transform.name.Contains("Fb_Brag") && allow_touch == true) {
                onButtonClick(hit.transform.gameObject);
                Invoke("OnBragClick", delay / 2);
            } else if (hit.transform.name.Contains("Fb_Login") && allow_touch == true) {
                onButtonClick(hit.transform.gameObject);
                Invoke("OnLoginClick", delay / 2);
            }
        }
    }

    void OnBragClick() {
    }

    void OnLoginClick() {
    }

    void OnAheadClick() {
    }

    /// <summary>
    /// Blocks this popup's taps and PopupManager clicks for delay seconds, after which Enable_Click
    /// reopens them; with delay at 1 second, the tap effect covers the first half.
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

}
