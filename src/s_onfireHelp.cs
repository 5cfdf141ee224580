/*
 * Runs a looping demo of a finger swipe that sets bubbles on fire, with a thumb moving through six
 * waypoints, onfire_obj_1 to onfire_obj_6. Each iTween move calls thumbANimation on completion
 * with the next waypoint number. After the sixth waypoint, ResetBubbles restores all 30 bubbles
 * and starts again at 1. While enabled, it holds s_classic_gameplay.isHelpRunning and sends any
 * touch-up or mouse press to the popup manager's back action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class s_onfireHelp : MonoBehaviour {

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
		s_classic_gameplay.isHelpRunning = true;
		Gesture.onTouchUpE +=  shortTapEvent;
		Gesture.onMouse1DownE += shortTapEvent;
		// The caption is read from the help node's OnFireTxt attribute only when this object sits
		// at the scene root and a help node is loaded.
		if (transform.parent == null && XMLParser.sInstance.currentHelpNode != null) {
			Transform helpContainer = transform.Find ("helpContainer");
			TextMesh help_txt = helpContainer.Find ("text_1").GetComponent<TextMesh> ();
			help_txt.text = XMLParser.sInstance.currentHelpNode.Attribute ("OnFireTxt").Value;
			help_txt = null;

		}
	}
	void OnDisable(){
		s_classic_gameplay.isHelpRunning = false;
		Gesture.onTouchUpE -=  shortTapEvent;
		Gesture.onMouse1DownE -= shortTapEvent;
		// Disabling clears the flag and, again only for a root object, calls startLevel.
		if (transform.parent == null) {
			s_classic_gameplay.sInstance.startLevel ();
		}
	}
	void shortTapEvent(Vector2 pos) {
		PopupManager.sInstance.onBackButtonPressed ();
	}
	// Use this for initialization
	void Start () {
		Thumb = transform.Find("bubble_container").Find ("thumb_obj").gameObject;
		thumb_2 = Thumb.transform.Find ("thumb").gameObject;
		// The first approach moves at speed 5, while each swipe leg below takes a fixed 1 s.
		iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (onfire_obj_1.position.x),"y",(onfire_obj_1.position.y),"speed" , 5, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 1, "ignoretimescale",true));

	}

	IEnumerator thumbANimation(int bubble){
		if (bubble == 1) {
			Thumb.transform.Find ("touch trail").gameObject.SetActive (true);
			iTween.RotateTo(thumb_2, iTween.Hash("y",25 ,"time", 0.3f,"easeType", iTween.EaseType.linear,"ignoretimescale",true));
			yield return new WaitForSeconds (0.5f);
			// The collider is enabled only at the first waypoint, after a 0.5 s wait, so the
			// approach from the start point touches nothing.
			Thumb.GetComponent<Collider> ().enabled = true;
			iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (onfire_obj_2.transform.position.x),"y",(onfire_obj_2.transform.position.y),"time" , 1f, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 2, "ignoretimescale",true));
		} else if (bubble == 2) {
			iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", (onfire_obj_3.transform.position.x), "y", (onfire_obj_3.transform.position.y), "time", 1f, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 3, "ignoretimescale",true));
		} else if (bubble == 3) {
			iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", (onfire_obj_4.transform.position.x), "y", (onfire_obj_4.transform.position.y), "time", 1f, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 4, "ignoretimescale",true));
		} else if (bubble == 4) {
			iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", (onfire_obj_5.transform.position.x), "y", (onfire_obj_5.transform.position.y), "time", 1f, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 5, "ignoretimescale",true));
		} else if (bubble == 5) {
			iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", (onfire_obj_6.transform.position.x), "y", (onfire_obj_6.transform.position.y), "time", 1f, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 6, "ignoretimescale",true));
		}else{
			// The collider goes off with the trail, so the move back to the first waypoint burns
			// nothing, as on the first loop.
			Thumb.GetComponent<Collider> ().enabled = false;
			Thumb.transform.Find ("touch trail").gameObject.SetActive (false);
			iTween.RotateTo(thumb_2, iTween.Hash("y",0 ,"time", 0.3f,"easeType", iTween.EaseType.linear,"ignoretimescale",true));
			// Any step number other than 1 to 5 ends the swipe here, not only 6.
			StartCoroutine(ResetBubbles());
		}
	}

	public IEnumerator ResetBubbles(){
		// The thumb stays hidden through the 1.5 s pause, is put back at local (-2.7, 6.25), and
		// then bubble_fire_1 to 30 are set active again.
		Thumb.gameObject.SetActive (false);
		yield return new WaitForSeconds (1.5f);
		Transform bubble_container = transform.Find("bubble_container");
		Thumb.transform.localPosition = new Vector3(-2.7f,6.25f,Thumb.transform.localPosition.z);
		tk2dSprite sprite = null;
		for (int i = 1; i <= 30; i++) {
			sprite = bubble_container.Find ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
			sprite.spriteId = sprite.GetSpriteIdByName ("active_1_0");
		}
		Thumb.gameObject.SetActive (true);
		// Repeats the Start move to step 1 after an extra 0.5 s delay.
		iTween.MoveTo (Thumb.gameObject, iTween.Hash ("delay", 0.5f,"x", (onfire_obj_1.position.x), "y", (onfire_obj_1.position.y), "speed", 5, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 1, "ignoretimescale",true));
	}
}
