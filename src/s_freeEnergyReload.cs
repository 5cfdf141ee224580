/*
 * Shows a free energy refill popup and reacts to taps on its refill and close buttons while
 * enabled. Each tap is raycast from the UI camera. A matching button plays the click sound and a
 * punch-scale animation, and when that finishes the refill or close handler runs. The refill
 * grants full energy only once per install, tracked in PlayerPrefs, and both handlers destroy the
 * screen.
 */
using UnityEngine;

public class s_freeEnergyReload : MonoBehaviour {

    Ray ray;
    RaycastHit hit;
    bool allow_touch = true;

    void OnEnable(){

        Gesture.onShortTapE += shortTapEvent;

        // The placeholder is filled with "7" only so the text can be split there: the part before
        // it goes to msg_2 and the part after it to msg_2_1.
        string source = LocaleManager.instance.GetLocaleFormattedTextID_TextMesh("free_energy_reload_message_3", "###", "7");
        transform.Find("msg_2").GetComponent<TextMesh>().text = System.Text.RegularExpressions.Regex.Split(source, "7")[0];
        transform.Find("msg_2/msg_2_1").GetComponent<TextMesh>().text = System.Text.RegularExpressions.Regex.Split(source, "7")[1];
        
    }   
    void OnDisable(){
        Gesture.onShortTapE -= shortTapEvent;
    }

    void shortTapEvent(Vector2 pos){
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        
        if(Physics.Raycast(ray, out hit, 20)){
            if(hit.transform.name.Contains("btn_rifill") && allow_touch){
                // The flag is never set back, so only the first button press counts; both paths
                // end by destroying the screen.
                allow_touch = false;
                if(Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null){
                    Camera.main.GetComponent<AudioSource>().Play();
                }
                // The animation ignores time scale, so it still finishes and calls OnRefillClick
                // on this object after 0.5 s while the game is paused.
                iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x",-1.5f,"y",1.5,"time",.5f,"ignoretimescale",true,"oncomplete","OnRefillClick","oncompletetarget",transform.gameObject));  
            }else if(hit.transform.name.Contains("btn_close") && allow_touch){
                allow_touch = false;
                if(Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null){
                    Camera.main.GetComponent<AudioSource>().Play();
                }
                iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x",-1.5f,"y",1.5,"time",.5f,"ignoretimescale",true,"oncomplete","OnClose","oncompletetarget",transform.gameObject));
            }       
        }
    }

    void OnClose(){
        Destroy(PopupManager.sInstance.popScreen());
    }

    void OnRefillClick(){

        // Energy is filled only while "freeEnergy_given" is still 0. Later refills skip this block
        // but still log the event and close.
        if(PlayerPrefs.GetInt("freeEnergy_given",0) == 0){
            PlayerPrefs.SetInt("freeEnergy_given",1);
            Constants.energy = Constants.FULL_ENERGY;
        }

        PopupManager.logFlurryEvent("Energy","2_Energy_Refill_First_Time ","Level_"+Constants.CURRENT_LEVEL);
        Destroy(PopupManager.sInstance.popScreen());

    }
}
