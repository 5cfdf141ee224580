/*
 * Plays the six-waypoint swipe demo in a loop, with a unicorn riding the thumb and a board that
 * holds special bubbles. Moves chain through iTween completion callbacks to thumbANimation with
 * step numbers 1 to 6, and the last step calls ResetBubbles, which restarts at step 1.
 * ResetBubbles turns bubble 11 into a freeze bubble, makes bubble 8 active with its first child
 * shown, and turns bubble 29 into a skull; these are the three names s_onfirehelpTrigger handles
 * specially. This version sets no shared help flag, does nothing on taps, and starts no level when
 * disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class s_onfireHelpPower : MonoBehaviour {

	public Transform onfire_obj_1;
	public Transform onfire_obj_2;
	public Transform onfire_obj_3;
	public Transform onfire_obj_4;
	public Transform onfire_obj_5;
	public Transform onfire_obj_6;

	tk2dSprite onfire_sprite;
	GameObject Thumb;
	GameObject thumb_2 =null;
	void OnEnable(){
		Gesture.onTouchUpE +=  shortTapEvent;
		Gesture.onMouse1DownE += shortTapEvent;
		// The caption comes from the same OnFireTxt attribute, and only for a root-level object
		// with a help node loaded.
		if (transform.parent == null && XMLParser.sInstance.currentHelpNode != null) {
			Transform helpContainer = transform.Find ("helpContainer");
			TextMesh help_txt = helpContainer.Find ("text_1").GetComponent<TextMesh> ();
			help_txt.text = XMLParser.sInstance.currentHelpNode.Attribute ("OnFireTxt").Value;
			help_txt = null;

		}
	}
	void OnDisable(){
		Gesture.onTouchUpE -=  shortTapEvent;
		Gesture.onMouse1DownE -= shortTapEvent;

	}
	/// <summary>
	/// It is subscribed to touch-up and mouse press but has an empty body, so a tap has no effect
	/// on this demo.
	/// </summary>
	void shortTapEvent(Vector2 pos) {
		
	}
	// Use this for initialization
	void Start () {
		Thumb = transform.Find("bubble_container").Find ("thumb_obj").gameObject;
		thumb_2 = Thumb.transform.Find ("thumb").gameObject;
		iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (onfire_obj_1.position.x),"y",(onfire_obj_1.position.y),"speed" , 5, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 1, "ignoretimescale",true));
		// The continue text stays hidden until the first ResetBubbles.
		transform.Find ("bg/txt_continue").gameObject.SetActive (false);

	}

	IEnumerator thumbANimation(int bubble){
		// Looked up on each call, because the legs below set its world rotation.
		Transform unicorn = Thumb.transform.Find ("unicorn");
		if (bubble == 1) {
			Thumb.transform.Find ("touch trail").gameObject.SetActive (true);
			iTween.RotateTo(thumb_2, iTween.Hash("y",25 ,"time", 0.3f,"easeType", iTween.EaseType.linear,"ignoretimescale",true));
			yield return new WaitForSeconds (0.5f);
			// The unicorn and the collider come on together at the first waypoint after a 0.5 s
			// wait, so the approach itself hits nothing.
			Thumb.transform.Find ("unicorn").gameObject.SetActive (true);
			Thumb.GetComponent<Collider> ().enabled = true;
			iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (onfire_obj_2.transform.position.x),"y",(onfire_obj_2.transform.position.y),"time" , 1f, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 2, "ignoretimescale",true));
		} else if (bubble == 2) {
			iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", (onfire_obj_3.transform.position.x), "y", (onfire_obj_3.transform.position.y), "time", 1f, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 3, "ignoretimescale",true));
			// The rotation is set just after each leg starts: z -90 toward waypoint 3, y 180
			// toward 4, z 90 toward 5 and zero toward 6. The leg toward 2 keeps whatever rotation
			// the unicorn already had.
			unicorn.eulerAngles = new Vector3 (0,0,-90);
		} else if (bubble == 3) {
			iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", (onfire_obj_4.transform.position.x), "y", (onfire_obj_4.transform.position.y), "time", 1f, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 4, "ignoretimescale",true));
			unicorn.eulerAngles = new Vector3 (0,180,0);
		} else if (bubble == 4) {
			iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", (onfire_obj_5.transform.position.x), "y", (onfire_obj_5.transform.position.y), "time", 1f, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 5, "ignoretimescale",true));
			unicorn.eulerAngles = new Vector3 (0,0,90);
		} else if (bubble == 5) {
			iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", (onfire_obj_6.transform.position.x), "y", (onfire_obj_6.transform.position.y), "time", 1f, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 6, "ignoretimescale",true));
			unicorn.eulerAngles = new Vector3 (0,0,0);
		}else{
			// The collider goes off with the trail, so the move back to the first waypoint burns
			// nothing, as on the first loop.
			Thumb.GetComponent<Collider> ().enabled = false;
			Thumb.transform.Find ("touch trail").gameObject.SetActive (false);
			// The unicorn stays hidden from here until the next first waypoint.
			Thumb.transform.Find ("unicorn").gameObject.SetActive (false);
			iTween.RotateTo(thumb_2, iTween.Hash("y",0 ,"time", 0.3f,"easeType", iTween.EaseType.linear,"ignoretimescale",true));
			StartCoroutine(ResetBubbles());
		}
	}

	public IEnumerator ResetBubbles(){
		transform.Find ("bg/txt_continue").gameObject.SetActive (true);
		Thumb.gameObject.SetActive (false);
		yield return new WaitForSeconds (1.5f);
		Transform bubble_container = transform.Find("bubble_container");
		Thumb.transform.localPosition = new Vector3(-2.7f,6.25f,Thumb.transform.localPosition.z);
		tk2dSprite sprite = null;
		for (int i = 1; i <= 30; i++) {
			sprite = bubble_container.Find ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
			// Special bubbles are restored by index: 11 frozen, 8 active with its first child
			// shown again, 29 skull, and all others active.
			if (i == 11) {
				sprite.spriteId = sprite.GetSpriteIdByName ("bubble-freeze-1");
			} else if (i == 8) {
				sprite.spriteId = sprite.GetSpriteIdByName ("active_1_0");
				sprite.transform.GetChild (0).gameObject.SetActive (true);
			}else if (i == 29) {
				sprite.spriteId = sprite.GetSpriteIdByName ("bubble-skull");
			}else {
				sprite.spriteId = sprite.GetSpriteIdByName ("active_1_0");
			}
		}
		Thumb.gameObject.SetActive (true);
		iTween.MoveTo (Thumb.gameObject, iTween.Hash ("delay", 0.5f,"x", (onfire_obj_1.position.x), "y", (onfire_obj_1.position.y), "speed", 5, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 1, "ignoretimescale",true));
	}
}
