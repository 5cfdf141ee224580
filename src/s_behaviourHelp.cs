/*
 * Shows a help popup with three texts and an icon that cycles through clown bubble frames.
 * isHelpRunning stays set while the popup is enabled. Tapping the continue text closes the popup
 * through the popup manager's back handling, and OnDisable then starts the level.
 */
using UnityEngine;
using System.Collections;

public class s_behaviourHelp : MonoBehaviour {

	
	private tk2dSprite icon;
	
	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Frame suffix for the icon, counting 3, 2, 1 and then back to 3.
	/// </summary>
	private int count = 3;
	
	void OnEnable () {
		s_classic_gameplay.isHelpRunning = true;
		Gesture.onTouchUpE += new Gesture.TouchUpHandler(shortTapEvent);
		Gesture.onMouse1DownE += new Gesture.Mouse1DownHandler (shortTapEvent);
		
		// In English each text comes from an attribute of the help node. In other locales it is
		// looked up by the TxtID of its LocaleText.
		if(XMLParser.sInstance.currentHelpNode != null) {
		    Transform HelpContainer = transform.Find ("helpContainer");
		    TextMesh text = HelpContainer.Find ("text_1").GetComponent<TextMesh>();
			
			//	Localization Code
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
			//	End
				text.text = XMLParser.sInstance.currentHelpNode.Attribute ("OnHappyTxt").Value;
			else
				LocaleManager.instance.SetLocaleTextID(text.gameObject, text.transform.GetComponent<LocaleText>().TxtID);

			text = null;
			
			text = HelpContainer.Find ("text_2").GetComponent<TextMesh>();
			
			//	Localization Code
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
			//	End
				text.text = XMLParser.sInstance.currentHelpNode.Attribute ("OnRegularTxt").Value;
			else
				LocaleManager.instance.SetLocaleTextID(text.gameObject, text.transform.GetComponent<LocaleText>().TxtID);

			text = null;
			
			text = HelpContainer.Find ("text_3").GetComponent<TextMesh>();
			
			//	Localization Code
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
			//	End
				text.text = XMLParser.sInstance.currentHelpNode.Attribute ("OnSadTxt").Value;
			else
				LocaleManager.instance.SetLocaleTextID(text.gameObject, text.transform.GetComponent<LocaleText>().TxtID);

			text = null;
		}
		
		icon = transform.Find ("bg/icon").GetComponent<tk2dSprite> ();
		
		count = 3;
		// The loop is stopped by name first, so re-enabling the object still leaves a single anim
		// loop.
		StopCoroutine ("anim");
		StartCoroutine ("anim");
	}
	
	/// <summary>
	/// Every 0.8 s the icon changes. With count 3 it shows "bubbleClown-3" and count drops to 2,
	/// then it shows 2, then 1. At 0, count wraps back to 3, so the cycle repeats every 2.4 s.
	/// </summary>
	IEnumerator anim () {
		
		yield return new WaitForSeconds(0.8f);
		icon.spriteId = icon.GetSpriteIdByName ("bubbleClown-" + count);
		count--;
		if(count <= 0) count = 3;
		StartCoroutine ("anim");
		
	}
	
	void OnDisable () {
		s_classic_gameplay.isHelpRunning = false;
		Gesture.onTouchUpE -= new Gesture.TouchUpHandler(shortTapEvent);
		Gesture.onMouse1DownE -= new Gesture.Mouse1DownHandler (shortTapEvent);
		// Closing this help starts the level.
		s_classic_gameplay.sInstance.startLevel ();
	}
	
	private void shortTapEvent (Vector2 pos) {
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		int mask = 1<<9;
		mask = ~mask;
		if(Physics.Raycast (ray, out hit, 20.0f, mask)) {
			// If sound is on, the main camera's AudioSource plays, and the popup closes 0.1 s
			// later through onContinueClick.
			if(hit.transform.name.Contains ("txt_continue")) {
				if(Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null) {
			        Camera.main.GetComponent<AudioSource>().Play ();	
		      }
				Invoke ("onContinueClick",0.1f);
			}
		}
	}
	
	private void onContinueClick () {
		PopupManager.sInstance.onBackButtonPressed ();
	}
	
	
}
