/*
 * Handles taps on a language selection popup: each short tap is raycast from the popup manager's
 * UI camera. A hit on a language or close button plays a click sound and punches the button's
 * scale. When the tween completes, the popup either opens the locale popup or runs the back
 * action. allow_touch lets only the first matching tap through, and doneActivity decides whether
 * disabling logs a close event.
 */
using UnityEngine;
using System;
public class s_languageselection : MonoBehaviour {
    Ray ray = new Ray();
    RaycastHit hit = new RaycastHit();
    bool doneActivity = false; 
    /// <summary>
    /// It is never set back to true, so every tap after the first matching one is ignored for this
    /// instance's life.
    /// </summary>
    bool allow_touch = true;
    void OnEnable()
    {
        Gesture.onShortTapE += shortTapEvent;
    }


    void OnDisable()
    {
        Gesture.onShortTapE -= shortTapEvent;
        if(!doneActivity){
            PopupManager.logFlurryEvent("Localization", "1_Alert Action", "Close_Alert");
        }
      
    }
    void shortTapEvent(Vector2 pos)
    {
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);

        // Only colliders within 20 units of the camera count.
        if (Physics.Raycast(ray, out hit, 20))
        { 

            if (hit.transform.name.Contains("languageButton") && allow_touch == true)
            {
                allow_touch = false;
                if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null)
                {
                    Camera.main.GetComponent<AudioSource>().Play();
                }
                PopupManager.logFlurryEvent("Localization", "1_Alert Action", "Tap_Select_Language");
                doneActivity = true;
                // iTween calls the oncomplete method by name on this object, so renaming
                // OnlanguageChangeClick stops the follow-up silently.
                iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f, "ignoretimescale", true, "oncomplete", "OnlanguageChangeClick", "oncompletetarget", transform.gameObject));
                   
            }
            if (hit.transform.name.Contains("close") && allow_touch==true)
            {
                allow_touch = false;
                if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null)
                {
                    Camera.main.GetComponent<AudioSource>().Play();
                }


                iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f, "ignoretimescale", true, "oncomplete", "OnNoClick", "oncompletetarget", transform.gameObject));
            }
        }
    }
    void OnNoClick()
    {
        PopupManager.sInstance.onBackButtonPressed();
    }
    void OnlanguageChangeClick()
    {
        LocaleManager.instance.callPopup();
        PopupManager.sInstance.onBackButtonPressed();
    }  
  
}
