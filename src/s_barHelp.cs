/*
 * Runs a four-step tutorial about the progress bar over the classic gameplay screen, and keeps the
 * current step in currentShowedHelp. OnEnable hides the timer and power widgets, fills the step
 * texts and stores "bar_help" as 1 in PlayerPrefs. It then shows step 1. shortTapEvent handles
 * taps and Update handles the Escape key. OnNextButtonClick closes the current step, the public
 * enable_help opens steps 2 and 3, and startLastHelp opens step 4 after a one-second wait.
 * OnDisable undoes what OnEnable changed, and it resets the gameplay if step 4 was reached.
 */
using UnityEngine;
using System.Collections;

public class s_barHelp : MonoBehaviour {

/// <summary>
/// Holds 1 to 4 for the step on screen and 0 before OnEnable runs. Every branch in
/// OnNextButtonClick, enable_help and OnDisable depends on it.
/// </summary>
private int currentShowedHelp = 0;
private Ray ray; 
private RaycastHit hit;
private Transform helpContainer_1;
private Transform helpContainer_2;
private Transform helpContainer_3;
private Transform helpContainer_4;	
/// <summary>
/// Gates tap handling in shortTapEvent. A next-button tap clears it, and Enable_Click sets it again
/// after delay seconds.
/// </summary>
private bool allowTouch =  true;
/// <summary>
/// Seconds used three ways: as the wait before Enable_Click, halved as the tap-effect time, and as
/// the click block set in OnDisable.
/// </summary>
private float delay = 1.0f;
private bool isBackButtonAvailable =  true;
	
	
	void OnEnable() {		
		PopupManager.sInstance.disableClick();	
		s_classic_gameplay.sInstance.timer_box.gameObject.SetActive(false);
		s_classic_gameplay.sInstance.power_container.gameObject.SetActive(false);
		s_classic_gameplay.isHelpRunning = true;
		// OnDisable removes these handlers using new delegate instances. Delegate equality
		// compares target and method, so those removals match these additions.
		Gesture.onTouchUpE += new Gesture.TouchUpHandler(shortTapEvent);
		Gesture.onMouse1UpE += new Gesture.Mouse1UpHandler(shortTapEvent);
		
		helpContainer_1 = transform.Find("helpContainer_1");
		helpContainer_2 =transform.Find("helpContainer_2");
		helpContainer_3 = transform.Find("helpContainer_3");
		helpContainer_4 = transform.Find("helpContainer_4");
		
	
		// With no help node, the texts keep what the prefab holds. In English each string comes
		// from an attribute of the node. In other locales the text is looked up by the TxtID of
		// the LocaleText on the same object.
		if (XMLParser.sInstance.currentHelpNode != null) {
			TextMesh txtIntroducing = helpContainer_1.Find ("text_1").GetComponent<TextMesh> ();
			
			//	Localization Code
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
			//	End
				txtIntroducing.text = XMLParser.sInstance.currentHelpNode.Attribute ("barIntroduceText").Value;
			else
				LocaleManager.instance.SetLocaleTextID(txtIntroducing.gameObject, txtIntroducing.transform.GetComponent<LocaleText>().TxtID);
			
			txtIntroducing = null;
			
			txtIntroducing = helpContainer_2.Find ("text_1").GetComponent<TextMesh> ();
			
			//	Localization Code
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
			//	End
				txtIntroducing.text = XMLParser.sInstance.currentHelpNode.Attribute ("barFillText").Value;
			else
                LocaleManager.instance.SetLocaleTextID(txtIntroducing.gameObject, txtIntroducing.transform.GetComponent<LocaleText>().TxtID);
			txtIntroducing = null;

			txtIntroducing = helpContainer_3.Find ("text_1").GetComponent<TextMesh> ();
			
			//	Localization Code
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
			//	End
				txtIntroducing.text = XMLParser.sInstance.currentHelpNode.Attribute ("bubblePlaceText").Value;
			else
				LocaleManager.instance.SetLocaleTextID(txtIntroducing.gameObject, txtIntroducing.transform.GetComponent<LocaleText>().TxtID);

			txtIntroducing = null;
			
			txtIntroducing = helpContainer_4.Find ("text_1").GetComponent<TextMesh> ();
			
			//	Localization Code
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
			//	End
				txtIntroducing.text = XMLParser.sInstance.currentHelpNode.Attribute ("helpFinishedText").Value;
			else
				LocaleManager.instance.SetLocaleTextID(txtIntroducing.gameObject, txtIntroducing.transform.GetComponent<LocaleText>().TxtID);

			txtIntroducing = null;
			
		}	
		
		
		// Stored as 1 every time this help is enabled.
		PlayerPrefs.SetInt ("bar_help",1);
		currentShowedHelp = 1;
		
		// The bar's z is set to -3.2 while a step refers to it. OnNextButtonClick sets it back to
		// -0.6.
		Transform  progressBar = GameObject.Find ("ProgressBar").transform;
		progressBar.localPosition = new Vector3   (progressBar.localPosition.x, progressBar.localPosition.y, -3.2f);
		
		helpContainer_1.gameObject.SetActive  (true);
		
		GameObject arrow = helpContainer_1.Find ("arrow").gameObject;
		// The arrow moves between its start and y 3.0 every 0.5 s, in a linear ping-pong loop.
		iTween.MoveTo (arrow,iTween.Hash("y",3.0f,"time",0.5f,"loopType",iTween.LoopType.pingPong,"EaseType",iTween.EaseType.linear));
	}
	
	
	
	/// <summary>
	/// Turns off the popup manager's back handling while this help is up. OnDisable turns it back
	/// on.
	/// </summary>
	void Start () {	
		 PopupManager.isbackButtonAvailable = false;
		
	}
	
	void Update () {
		
		// In steps 1, 2 and 4, Escape acts like the next button and passes null, so no button is
		// hidden. Step 3 ignores Escape because it is closed by tapping the thumb. When no step
		// container is showing, Escape opens the pause screen, but only if gameplay accepts touch
		// and no pause screen exists yet.
		if(Input.GetKeyDown(KeyCode.Escape))  { 
		    if(isBackButtonAvailable) {	

		    if(helpContainer_1.gameObject.activeSelf) {
				OnNextButtonClick(null);	
		    }
			else if(helpContainer_2.gameObject.activeSelf) {
				OnNextButtonClick(null);	
			}	
			else if (helpContainer_3.gameObject.activeSelf) {
				return;
			}
			else if(helpContainer_4.gameObject.activeSelf) {
				OnNextButtonClick(null);	
			}	
			else {
				if(s_classic_gameplay.sInstance.allowTouch) {
				if(GameObject.Find ("p_pauseScreen") == null) {
					PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource ("prefabs","p_pauseScreen"));	
				   }  
			    }
			}

		  }
		}
	
	}
	
	void OnDisable() {
		s_classic_gameplay.sInstance.timer_box.gameObject.SetActive(true);
		s_classic_gameplay.sInstance.power_container.gameObject.SetActive(true);
		s_classic_gameplay.isHelpRunning = false;	
		PopupManager.isbackButtonAvailable = true;
		Gesture.onTouchUpE -= new Gesture.TouchUpHandler(shortTapEvent);
		Gesture.onMouse1UpE -= new Gesture.Mouse1UpHandler (shortTapEvent);
		
		// The gameplay is reset on close only when the help reached step 4.
		if(currentShowedHelp == 4) {
			s_classic_gameplay.sInstance.callReset ();	
		}
		// Blocks clicks for delay (1 s) after the help closes.
		PopupManager.sInstance.disableClick(delay);
	}
	
	private void shortTapEvent (Vector2 pos) {
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		// 1<<9 inverted gives a mask of every layer except 9. The 20-unit ray cast from the UI
		// camera therefore skips that layer.
		int mask = 1<<9;
		mask = ~mask;
		if(Physics.Raycast (ray, out hit, 20.0f, mask)) {
			// A next-button tap clears allowTouch. onButtonClick then plays the tap effect and
			// schedules Enable_Click before the step closes.
			if(hit.transform.name.Contains ("nextbutton") && allowTouch) {
				allowTouch = false;
			    onButtonClick(hit.transform.gameObject);
				OnNextButtonClick (hit.transform);
				
			}
			else if(hit.transform.name.Contains ("thumb_obj") && allowTouch) {
						
				// On a thumb tap, bubble_22 is retagged and given the disabled sprite for the
				// current theme. It is then destroyed through the gameplay coroutine, using the
				// first level's bar fill value. Gameplay touch stays off until startLastHelp opens
				// step 4 a second later.
				Transform bubble  =  s_classic_gameplay.sInstance.Container.Find ("bubble_22").transform;
				bubble.tag ="normal-disable";
				tk2dSprite sprite = bubble.GetComponent<tk2dSprite> ();
				sprite.spriteId = sprite.GetSpriteIdByName ("disable_1_" + Constants.GamePlay_theme);
				StartCoroutine (s_classic_gameplay.sInstance.OnDestroyBubblesEnabled (s_classic_gameplay.sInstance.Container.Find ("bubble_22"), true, Levelmanager.LevelList[0].barFillValue));
				
				helpContainer_3.transform.gameObject.SetActive (false);
				transform.Find ("black").gameObject.SetActive (false);
				s_classic_gameplay.sInstance.allowTouch = false;
				StartCoroutine (startLastHelp());
			}
				
		}
		
	}
	
	/// <summary>
	/// After one second this turns gameplay touch back on, shows the black overlay and opens step
	/// 4.
	/// </summary>
	IEnumerator startLastHelp ()
	{
		yield return new WaitForSeconds (1.0f);
		s_classic_gameplay.sInstance.allowTouch = true;
		transform.Find ("black").gameObject.SetActive (true);
		currentShowedHelp = 4;
		helpContainer_4.transform.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// hit is the tapped button, or null when called from Escape. In steps 1 to 3, the step's
	/// container and the overlay are hidden. Only step 3 moves straight on to step 4; steps 1 and 2
	/// wait for enable_help. From step 4 on, the screen popped from PopupManager is destroyed.
	/// </summary>
	private void OnNextButtonClick (Transform hit)
	{
		s_classic_gameplay.isHelpRunning = false;
		
		Transform  progressBar = GameObject.Find ("ProgressBar").transform;
		progressBar.localPosition = new Vector3   (progressBar.localPosition.x, progressBar.localPosition.y, -0.6f);
		
		
		if(currentShowedHelp == 1) {
			helpContainer_1.gameObject.SetActive (false);	
			transform.Find ("black").gameObject.SetActive (false);
			if(hit != null)
				hit.transform.gameObject.SetActive (false);
		}
		else if(currentShowedHelp == 2) {
			helpContainer_2.gameObject.SetActive (false);	
			transform.Find ("black").gameObject.SetActive (false);
		if(hit != null)
			hit.transform.gameObject.SetActive (false);
		}
		else if(currentShowedHelp == 3) {
			helpContainer_3.gameObject.SetActive (false);	
			transform.Find ("black").gameObject.SetActive (false);
		    if(hit != null)
				hit.transform.gameObject.SetActive (false);
			StartCoroutine(startLastHelp());
		}
		else if(currentShowedHelp >= 4) {
			Destroy (PopupManager.sInstance.popScreen());
		}
	}
	
	/// <summary>
	/// Called from other code to open the next step: step 1 goes to 2 and step 2 goes to 3. From
	/// any other step, this object is destroyed.
	/// </summary>
	public void enable_help (int powerbubble = 0)
	{
		s_classic_gameplay.isHelpRunning = true;
		
		if(currentShowedHelp == 1) {
			currentShowedHelp = 2;
			helpContainer_2.gameObject.SetActive (true);
		    Transform  progressBar = GameObject.Find ("ProgressBar").transform;
		    progressBar.localPosition = new Vector3   (progressBar.localPosition.x, progressBar.localPosition.y, -3.2f);
			transform.Find ("black").gameObject.SetActive (true);
		    
		}
		else if(currentShowedHelp == 2) {
			currentShowedHelp = 3;
			helpContainer_3.gameObject.SetActive (true);
			Transform  progressBar = GameObject.Find ("ProgressBar").transform;
			progressBar.localPosition = new Vector3   (progressBar.localPosition.x, progressBar.localPosition.y, -3.2f);
			
			// The mask_2 highlight is moved onto bubble_22. The thumb moves to bubble_22 offset by
			// +0.6 x and +0.2 y over 0.2 s, and then its press loop starts.
			Vector3 position = s_classic_gameplay.sInstance.Container.Find ("bubble_22").transform.position; 
			
			helpContainer_3.Find ("mask_2").transform.position = new Vector3 (position.x,position.y ,helpContainer_3.Find ("mask_2").transform.position.z);
		    transform.Find ("black").gameObject.SetActive (true);
			iTween.MoveTo (helpContainer_3.Find ("thumb_obj").gameObject,iTween.Hash("x",position.x + 0.6,"y",position.y + 0.2,"time",0.2f));
			StartCoroutine (thumbsAnimation (helpContainer_3.Find ("thumb_obj/thumb").gameObject));
		}
		
		else 
			Destroy (transform.gameObject);
	
	}
	
	private void Enable_Click () {
		allowTouch = true;
	}
	
	/// <summary>
	/// Runs an endless press loop. After 0.3 s, "up" in the sprite name becomes "down", and 0.1 s
	/// later it changes back. After another 0.1 s the loop starts itself again, so each cycle takes
	/// 0.5 s.
	/// </summary>
	IEnumerator thumbsAnimation (GameObject thumb) 
	{
		yield return new WaitForSeconds(0.3f);
		tk2dSprite sprite = thumb.GetComponent<tk2dSprite> ();
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("up","down"));
		yield return new WaitForSeconds(0.1f);
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("down","up"));
		yield return new WaitForSeconds(0.1f);
		
		StartCoroutine (thumbsAnimation (thumb));
	}
	
	/// <summary>
	/// Shows the tap effect for delay / 2 = 0.5 s and turns taps back on after delay = 1 s.
	/// </summary>
	private void onButtonClick (GameObject Go)
	{
		allowTouch = false;
		if(Go != null)
			PopupManager.sInstance.AddButtonTapEffect (Go, delay / 2.0f);
		Invoke ("Enable_Click", delay);
	}
	
	/// <summary>
	/// Only sets the step number; no container is shown or hidden.
	/// </summary>
	private void BarIntroDuceHelp ()
	{
		currentShowedHelp = 1;	
	}
	
	private void BarFillHelp ()
	{
		currentShowedHelp = 2;	
	}
	
	private void BubbleTapHelp ()
	{
		
	}
}
