/*
 * Plays a looping freeze demonstration inside a help popup. A thumb slides to freeze_obj and
 * presses, then the nine bubbles bubble_fire_1 to bubble_fire_9 freeze while four ice sounds play.
 * Three seconds later the bubbles break with a glass effect and return to normal, with bubble 5
 * left showing the freeze sprite, and the thumb slides in again. thumbANimation, OnFreezeClick,
 * freezeBubbles and ResetBubbles call each other in this cycle. The continue text appears after
 * the first reset; tapping it closes the popup, and OnDisable then starts the level.
 */
using UnityEngine;
using System.Collections;

public class s_freezeHelp : MonoBehaviour {
	
	/// <summary>
	/// The thumb's target, offset by +0.2 in x and y.
	/// </summary>
	public Transform freeze_obj;
	
	/// <summary>
	/// StartFreezeSounds plays these in order, ice_1 to ice_4.
	/// </summary>
	public AudioClip ice_1;
	public AudioClip ice_2;
	public AudioClip ice_3;
	public AudioClip ice_4;
	
	private tk2dSprite freeze_Sprite;
	private GameObject Thumb ;
	private GameObject thumb_2;
	private Ray ray;
	private RaycastHit hit;
	void OnEnable () {
		s_classic_gameplay.isHelpRunning = true;
		
		Gesture.onTouchUpE += new Gesture.TouchUpHandler(shortTapEvent);
		Gesture.onMouse1DownE += new Gesture.Mouse1DownHandler (shortTapEvent);
		
		// In English the text comes from the FreezeTxt attribute. In other locales it is looked up
		// by its LocaleText TxtID.
		if(XMLParser.sInstance.currentHelpNode != null) {
			Transform HelpContainer = transform.Find ("helpContainer");
			TextMesh text = HelpContainer.Find ("text_1").GetComponent<TextMesh>();
			
			//	Localization Code
			if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
			//	End
				text.text = XMLParser.sInstance.currentHelpNode.Attribute ("FreezeTxt").Value;
			else
				LocaleManager.instance.SetLocaleTextID(text.gameObject, text.transform.GetComponent<LocaleText>().TxtID);

			text = null;
		}
		
		
	}
	void OnDisable () {
		s_classic_gameplay.isHelpRunning = false;
		Gesture.onTouchUpE -= new Gesture.TouchUpHandler(shortTapEvent);
		Gesture.onMouse1DownE -= new Gesture.Mouse1DownHandler (shortTapEvent);
		s_classic_gameplay.sInstance.startLevel ();
	}
	
	private void shortTapEvent (Vector2 pos) {
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		int mask = 1<<9;
		mask = ~mask;
		if(Physics.Raycast (ray, out hit, 20.0f, mask)) {
			if(hit.transform.name.Contains ("txt_continue")) {
				if(Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null) {
			        Camera.main.GetComponent<AudioSource>().Play ();	
		      }
				Invoke ("onContinueClick",0.1f);
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		Thumb = transform.Find ("bubble_container").Find ("thumb_obj").gameObject;
		thumb_2  = Thumb.transform.Find ("thumb").gameObject;
		Thumb.SetActive(true);
		
		// The thumb moves at speed 7 even while Time.timeScale is 0. On arrival it calls
		// thumbANimation with 1 on this object.
		iTween.MoveTo (Thumb,iTween.Hash("x",freeze_obj.position.x + 0.2f,"y",freeze_obj.position.y + 0.2f,"speed",7,"easeType",iTween.EaseType.linear,"oncomplete","thumbANimation","oncompletetarget",gameObject,"oncompleteparams",1,"ignoretimescale",true));
		
		// The continue text stays hidden until ResetBubbles shows it, so one freeze runs before
		// the player can leave.
		transform.Find ("bg/txt_continue").gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Only the argument 1 turns the thumb to y 25 over 0.3 s, which then calls OnFreezeClick.
	/// </summary>
	void thumbANimation (int bubble) {
		if(bubble == 1 ) {
			iTween.RotateTo (thumb_2,iTween.Hash("y",25,"time",0.3f,"easeType",iTween.EaseType.linear,"oncomplete","OnFreezeClick","oncompletetarget",gameObject,"ignoretimescale",true));
		}
	}
	
	/// <summary>
	/// Shows the pressed thumb sprite, plays a pop effect at the middle bubble (bubble_fire_5), and
	/// starts the freeze.
	/// </summary>
	void OnFreezeClick () {
		tk2dSprite sprite = thumb_2.GetComponent<tk2dSprite> ();
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("up","down"));
		callParticle ("pop effect",transform.Find ("bubble_container").Find ("bubble_fire_5").transform,0.0f,-0.2f);
		StartCoroutine (freezeBubbles ());
	}
	
	IEnumerator freezeBubbles ()
	{
		Transform bubble_container = transform.Find ("bubble_container");
		for(int i = 1; i <= 9; i++) {
			// Each bubble gets the first freeze sprite, and its animator is turned on and played
			// from frame 0.
			tk2dSprite sprite = bubble_container.Find ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
			sprite.spriteId = sprite.GetSpriteIdByName ("bubble-freeze-1");
			sprite.GetComponent<tk2dSpriteAnimator>().enabled = true;
			sprite.GetComponent<tk2dSpriteAnimator>().PlayFromFrame (0);
		}
		
		// The sounds run alongside this coroutine. After 0.2 s the thumb is released and hidden,
		// and 3 s later the reset begins.
		StartCoroutine (StartFreezeSounds());
		yield return new WaitForSeconds(0.2f);
		tk2dSprite thumbSprite = thumb_2.GetComponent<tk2dSprite> ();
		thumbSprite.spriteId = thumbSprite.GetSpriteIdByName (thumbSprite.CurrentSprite.name.Replace ("down","up"));
		Thumb.SetActive (false);
		yield return new WaitForSeconds(3.0f);
		StartCoroutine (ResetBubbles());
		
	}
	
	/// <summary>
	/// Each clip starts after the previous clip's length has passed. Nothing plays when sound is
	/// off. An AudioSource must be on this object.
	/// </summary>
	IEnumerator StartFreezeSounds () 
	{
		if(Constants.SOUND_STATUS == 1) {
			GetComponent<AudioSource>().clip = ice_1;
			GetComponent<AudioSource>().Play ();
			yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length);
			GetComponent<AudioSource>().clip = ice_2;
			GetComponent<AudioSource>().Play ();
			yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length);
			GetComponent<AudioSource>().clip = ice_3;
			GetComponent<AudioSource>().Play ();
			yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length);
			GetComponent<AudioSource>().clip = ice_4;
			GetComponent<AudioSource>().Play ();
		}
	}
	
	IEnumerator ResetBubbles () {
		transform.Find ("bg/txt_continue").gameObject.SetActive (true);
		Transform bubble_container = transform.Find ("bubble_container");
		// The thumb is parked at local y 10 until it is shown again.
		Thumb.transform.localPosition = new Vector3 (Thumb.transform.localPosition.x,10.0f,Thumb.transform.localPosition.z);
		for(int i = 1; i <= 9; i++) {
			tk2dSprite sprite = bubble_container.Find ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
			callParticle ("glass break",sprite.transform,0.0f,-0.2f);
			// The animators are stopped and turned off so the static sprite set next stays in
			// place.
			if(sprite.GetComponent<tk2dSpriteAnimator>() != null) {
				sprite.GetComponent<tk2dSpriteAnimator>().Stop ();
			    sprite.GetComponent<tk2dSpriteAnimator>().enabled =false;
			}
			sprite.spriteId = sprite.GetSpriteIdByName ("active_1_0");
			
		}
		yield return new WaitForSeconds(1.5f);
		// After 1.5 s, bubble 5 shows the freeze sprite again. The thumb returns after a 0.5 s
		// delay and moves over 0.6 s, which restarts the cycle.
		for(int i = 1; i <= 9; i++) {
			tk2dSprite sprite = bubble_container.Find ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
			if(i == 5) {
				sprite.spriteId = sprite.GetSpriteIdByName ("bubble-freeze-1");
			}
			else {
				sprite.spriteId = sprite.GetSpriteIdByName ("active_1_0");
			}
		}
		Thumb.SetActive(true);
		iTween.MoveTo (Thumb,iTween.Hash("delay",0.5f,"x",freeze_obj.position.x + 0.2f,"y",freeze_obj.position.y + 0.2f,"time",0.6f,"easeType",iTween.EaseType.linear,"oncomplete","thumbANimation","oncompletetarget",gameObject,"oncompleteparams",1,"ignoretimescale",true));
		
	}
	
	/// <summary>
	/// Spawns the named prefab from the gameplay particle pool at Go's position, shifted by offset
	/// in y and zoffset in z. It then hands the particle to the gameplay for despawning.
	/// </summary>
	private void callParticle (string particle_name, Transform Go, float offset = 0.0f, float zoffset = -0.2f)
	{
		
		Transform particle = s_classic_gameplay.sInstance.ParticlePool.Spawn (s_classic_gameplay.sInstance.ParticlePool.prefabs[particle_name]);
		particle.transform.position = new Vector3 (Go.position.x,Go.position.y + offset,Go.position.z + zoffset);
		particle.gameObject.SetActive(true);
		s_classic_gameplay.sInstance.despawnParticleForFreezeHelp (particle);
	}
	
	private void onContinueClick () {
		PopupManager.sInstance.onBackButtonPressed ();
	}
}
