/*
 * Scales the blue_bg child under BG up to 1 over 0.4 seconds and holds until 2.4 seconds. It then
 * shrinks it to 0 over 0.4 seconds, waits those same 0.4 seconds and destroys the screen popped
 * from PopupManager.
 */
using System.Collections;
using UnityEngine;

public class s_AllKeyFoundAnim_spider : MonoBehaviour {

    Transform BG;

    Transform blue_bg;
    
    void OnEnable() {
        BG = transform.Find("BG");

        blue_bg = BG.Find("blue_bg");
    }
    
    // Use this for initialization
    IEnumerator Start() {
        
        iTween.ScaleTo(blue_bg.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.4f, "easeType", iTween.EaseType.linear));
        
        yield return new WaitForSeconds(2.4f);
        iTween.ScaleTo(blue_bg.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.4f, "easeType", iTween.EaseType.linear));
        yield return new WaitForSeconds(0.4f);

        Destroy(PopupManager.sInstance.popScreen());

    }
    

}
