/*
 * Plays a looping key-collecting demo in which a thumb sprite glides to three bubbles and then to
 * the key, tapping each one. Each iTween move names thumbANimation as its completion callback with
 * a step number, thumbANimation plays the press and passes that number to OnBubbleClickEvent, and
 * that method starts the next move. Steps run 1 to 4, then ResetBubbles restarts at 1. All tweens
 * and waits ignore time scale, and OnEnable raises the shared s_classic_gameplay.isHelpRunning
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class s_keyHelp : MonoBehaviour {

	public Transform key_obj;
	public Transform Thumb;
	public Transform bubble_1;
	public Transform bubble_2;
	public Transform bubble_3;

	/// <summary>
	/// Child "thumb" of Thumb, found in Start; its sprite is swapped for the press and it is
	/// rotated, while Thumb itself is what moves.
	/// </summary>
	GameObject thumb_2 =null;
	public Transform Bubble_container;
	void OnEnable(){
		s_classic_gameplay.isHelpRunning = true;
	}
	// Use this for initialization
	void Start () {
		thumb_2 = Thumb.transform.Find ("thumb").gameObject;
		// Targets are offset by +0.2 on x and y so the thumb stops beside the bubble's centre, and
		// "oncompleteparams" 1 is the step number handed to thumbANimation.
		iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (bubble_1.position.x+0.2f),"y",(bubble_1.position.y+0.2f),"speed" , 7, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 1, "ignoretimescale",true));
		transform.Find ("bg/txt_continue").gameObject.SetActive (false);
	}
	IEnumerator thumbANimation(int bubble){
		yield return StartCoroutine(WaitRealtime(0.1f));
		tk2dSprite sprite = thumb_2.GetComponent<tk2dSprite>();
		// The press lasts 0.1 s real time, with "up" in the sprite name replaced by "down", and is
		// swapped back before the step is handled.
		sprite.spriteId = sprite.GetSpriteIdByName(sprite.CurrentSprite.name.Replace("up","down"));
		yield return StartCoroutine(WaitRealtime(0.1f));

		sprite.spriteId = sprite.GetSpriteIdByName(sprite.CurrentSprite.name.Replace("down","up"));
		OnBubbleClickEvent(bubble);
	}
	void OnBubbleClickEvent(int bubble_no){
		// A step number outside 1 to 4 only rotates the thumb and starts no move, so the chain
		// stops there.
		iTween.RotateTo(thumb_2, iTween.Hash("y",25 ,"time", 0.3f,"easeType", iTween.EaseType.linear,"ignoretimescale",true));
		if (bubble_no == 1) {
			callParticle ("pop effect",bubble_1.transform,0,-0.2f);
			tk2dSprite sprite1 = bubble_1.GetComponent<tk2dSprite> ();
			sprite1.spriteId = sprite1.GetSpriteIdByName ("disable_1_0");
			sprite1 = null;
			// Each bubble step greys out its bubble, hides one key piece (key_5, then key_1, then
			// key_7) and moves to the next target with the next step number.
			Bubble_container.Find ("key_5").gameObject.SetActive (false);
			iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (bubble_2.position.x+0.2f),"y",(bubble_2.position.y+0.2f),"speed" , 7, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 2, "ignoretimescale",true));
		} else if (bubble_no == 2) {
			callParticle ("pop effect",bubble_2.transform,0,-0.2f);
			tk2dSprite sprite2 = bubble_2.GetComponent<tk2dSprite> ();
			sprite2.spriteId = sprite2.GetSpriteIdByName ("disable_1_0");
			sprite2 = null;
			Bubble_container.Find ("key_1").gameObject.SetActive (false);
			iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (bubble_3.position.x+0.2f),"y",(bubble_3.position.y+0.2f),"speed" , 7, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 3, "ignoretimescale",true));
		}else if (bubble_no == 3) {
			callParticle ("pop effect",bubble_3.transform,0,-0.2f);
			tk2dSprite sprite3 = bubble_3.GetComponent<tk2dSprite> ();
			sprite3.spriteId = sprite3.GetSpriteIdByName ("disable_1_0");
			sprite3 = null;
			Bubble_container.Find ("key_7").gameObject.SetActive (false);
			iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (key_obj.position.x+0.2f),"y",(key_obj.position.y+0.2f),"speed" , 7, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 4, "ignoretimescale",true));
		}else if (bubble_no == 4) {
			callParticle ("pop effect",key_obj.transform,0,-0.2f);
			tk2dSprite key_sprite = key_obj.GetComponent<tk2dSprite>();
			key_sprite.spriteId = key_sprite.GetSpriteIdByName("key");
			key_sprite = null;
			// The key step hides every key piece from 1 to 9, then parks the thumb hidden at local
			// (2.5, 6.5) before ResetBubbles runs.
			for (int i=1; i<=9; i++) {
				Bubble_container.Find ("key_"+i).gameObject.SetActive (false);
			}
			Thumb.gameObject.SetActive (false);
			Thumb.transform.localPosition = new Vector3(2.5f,6.5f,Thumb.transform.localPosition.z);
			StartCoroutine(ResetBubbles ());

		}
	}
	IEnumerator ResetBubbles(){
		transform.Find ("bg/txt_continue").gameObject.SetActive (true);
		// A trail particle is spawned just in front of the key (z - 0.1), flown to (1.5, 4.5) in
		// 0.5 s and destroyed after 1 s.
		Transform Particle_trail = PopupManager.sInstance.SpawnObjectFromResource("Particles","key trail V 2").transform;
		Particle_trail.parent = transform;
		Particle_trail.transform.position = new Vector3(key_obj.transform.position.x,key_obj.transform.position.y,key_obj.transform.position.z - 0.1f);
		Particle_trail.gameObject.SetActive (true);
		// This tween and the waits run on real time, as the thumb's tweens do, so the loop goes on
		// while time scale is zero.
		iTween.MoveTo(Particle_trail.gameObject, iTween.Hash("x", (1.5f),"y",(4.5f),"time" , 0.5f, "easeType", iTween.EaseType.linear, "ignoretimescale",true));
		yield return StartCoroutine(WaitRealtime(1f));
		Destroy (Particle_trail.gameObject);
		yield return StartCoroutine(WaitRealtime(1f));
		tk2dSprite sprite = null;
		// Bubbles bubble_fire_1 to 9 and key pieces 1 to 9 are all restored, so each loop begins
		// on the same board.
		for (int i=1; i<=9; i++) {
			sprite = Bubble_container.Find ("bubble_fire_"+i).GetComponent<tk2dSprite>();
			sprite.spriteId = sprite.GetSpriteIdByName ("active_1_0");
		}
		for (int i=1; i<=9; i++) {
			Bubble_container.Find ("key_"+i).gameObject.SetActive (true);
		}
		yield return StartCoroutine(WaitRealtime(1f));
		Thumb.gameObject.SetActive (true);
		iTween.MoveTo(Thumb.gameObject, iTween.Hash("x", (bubble_1.position.x+0.2f),"y",(bubble_1.position.y+0.2f),"speed" , 7, "easeType", iTween.EaseType.linear,"oncomplete", "thumbANimation", "oncompletetarget", this.gameObject, "oncompleteparams", 1, "ignoretimescale",true));

	}
	/// <summary>
	/// Waits in real time, so the demo's steps still come while Time.timeScale is 0.
	/// </summary>
	IEnumerator WaitRealtime(float seconds){
		// Example: called with 0.1 at realtimeSinceStartup 12.0, it yields one frame at a time
		// until the clock reaches 12.1. A value of zero or less finishes at once.
		float pauseEndTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < pauseEndTime) {
			yield return 0;
		}
	}
	void callParticle (string particle_name,Transform Go,float offset=0.0f,float zoffset=-0.2f)
	{
		// Takes the effect from the s_classic_gameplay particle pool by prefab name, places it at
		// Go shifted by offset on y and zoffset on z, and passes it to
		// despawnParticleForFreezeHelp.
		Transform particle = s_classic_gameplay.sInstance.ParticlePool.Spawn(s_classic_gameplay.sInstance.ParticlePool.prefabs[particle_name]);
		particle.transform.position = new Vector3(Go.position.x, Go.position.y+offset,Go.position.z+zoffset);
		particle.gameObject.SetActive (true);
		s_classic_gameplay.sInstance.despawnParticleForFreezeHelp(particle);
	}
}
