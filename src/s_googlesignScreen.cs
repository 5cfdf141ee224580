/*
 * Runs a sign-in prompt screen: OnEnable sets the localized sign-later text and subscribes to
 * short taps, and Start unlocks input. Tapping the close button or the arrow closes the screen.
 * The sign-in button closes the screen too, then starts a sign-in request if the internet is
 * reachable and otherwise shows a no-internet message. Each tap locks input for one second and
 * runs its action half a second later.
 */
using UnityEngine;

public class s_googlesignScreen : MonoBehaviour {
	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Starts false, so taps are ignored until Start runs.
	/// </summary>
	private bool allow_touch = false;
	private float delay = 1.0f;
	
	
	void OnEnable(){

		string text = LocaleManager.instance.GetLocaleString("google_signin_screen_msg_7") + " " + LocaleManager.instance.GetLocaleString("google_signin_screen_msg_8");
		// For these four locales only the second message is shown, instead of both messages joined
		// by a space.
		if(LocaleManager.instance.currentLocale == LocaleManager.Locales.DE || LocaleManager.instance.currentLocale == LocaleManager.Locales.VI || LocaleManager.instance.currentLocale == LocaleManager.Locales.ZHsi || LocaleManager.instance.currentLocale == LocaleManager.Locales.ZHtr){
			text= LocaleManager.instance.GetLocaleString("google_signin_screen_msg_8");
		}
		transform.Find ("sign_later").GetComponent<TextMesh>().text = text;
			// Wrapping comes after the text is assigned so that it works on the new string.
			transform.Find ("sign_later").GetComponent<WrapTextMesh>().Wrap();
		Gesture.onShortTapE += new Gesture.ShortTapHandler(shortTapEvent);

	}
	void OnDisable(){
		Gesture.onShortTapE -= new Gesture.ShortTapHandler(shortTapEvent);
	}
	
	void Start(){
		allow_touch = true;

	}
	
	void onButtonClick(GameObject Go){
		allow_touch = false;
		PopupManager.sInstance.AddButtonTapEffect(Go,delay/2);
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click", delay);	
	}

	private void Enable_Click(){
		allow_touch = true;
	}
	
	void shortTapEvent(Vector2 pos){
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray, out hit, 20)){
			if(hit.transform.name.Contains("btn_google_close") && allow_touch ){
				onButtonClick( hit.transform.gameObject);
				Invoke ("OnCloseClick",delay/2);
				
			}
			else if( hit.transform.name.Contains("btn_g+") && allow_touch){
				onButtonClick(hit.transform.gameObject);
				Invoke ("ongplusClick",delay/2);
			}
			else if(hit.transform.name.Contains("arrow") && allow_touch ){
				onButtonClick( hit.transform.gameObject);
				Invoke ("OnCloseClick",delay/2);
			}
		}
	}
	void ongplusClick(){
		PopupManager.sInstance.onBackButtonPressed();
		// onBackButtonPressed runs first, so this screen closes whatever the connectivity result.
		if(PopupManager.sInstance.isInternetAvailable())
		{
		
			GooglePlayGameServices.sinstance.RequestManager("googleScreen");
			// The analytics label depends on whether a main screen exists: 'App_Launch' if it
			// does, 'Level_Complete' if not.
			if (GameObject.Find ("p_mainscreen") == null)
				PopupManager.logFlurryEvent("Social","2_Connect_G+","Level_Complete");
			else
			PopupManager.logFlurryEvent("Social","2_Connect_G+","App_Launch");
		}
		else
			PopupManager.sInstance.ShowMessage("NoInternet", string.Empty, string.Empty, 0);


    }
	void OnCloseClick(){
		
		PopupManager.sInstance.onBackButtonPressed ();
	}

}
