/*
 * Initialises locales, then after one second keeps this object across scenes and loads Main.
 */
using UnityEngine;

public class s_LoadMainScene : MonoBehaviour {

    void Start() {
        LocaleManager.init();
        Invoke("loading" , 1f);

    }

    public void loading() {
        DontDestroyOnLoad(gameObject);
        Application.LoadLevel("Main");
    }

}
