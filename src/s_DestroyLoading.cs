/*
 * After 15 seconds, destroys the screen popped from PopupManager.
 */
using System.Collections;
using UnityEngine;

public class s_DestroyLoading : MonoBehaviour {

	IEnumerator Start () {
        yield return new WaitForSeconds(15f);
        Destroy(PopupManager.sInstance.popScreen());
    }

}
