/*
 * Plays a looping tutorial in which chocolate infection spreads bubble by bubble, then a pointer
 * taps a bubble and the infected bubbles turn back, before the grid resets and the cycle starts
 * again. Start launches StartInfection with 6 after 2 seconds, and each infecting call schedules
 * the next in the order 6, 15, 8, 21, then 0. Step 0 sends the pointer to bubble_1_obj, and
 * arrival runs OnInfectinoClick, whose end starts ResetBubbles, which restarts the chain at 6.
 * Closing the screen calls startLevel from OnDisable.
 */
using UnityEngine;
using System.Collections;

public class s_infectionHelp : MonoBehaviour
{
	public Transform bubble_1_obj;
	public AudioClip infection_generation;
	public AudioClip infection_die;
	private tk2dSprite freeze_Sprite;
	/// <summary>
	/// Pointer object, found under bubble_container; its parent is where every bubble_fire child is
	/// looked up.
	/// </summary>
	private GameObject Thumb;
	private GameObject thumb_2;
	private Ray ray;
	private RaycastHit hit;

	private void OnEnable ()
	{
		s_classic_gameplay.isHelpRunning = true;
		s_classic_gameplay.sInstance.progress_bar.gameObject.SetActive (false);

		Gesture.onTouchUpE += shortTapEvent;
		// The mouse handler is bound to button down while touch uses up; OnDisable removes the
		// same pair.
		Gesture.onMouse1DownE += shortTapEvent;
		
		if (XMLParser.sInstance.currentHelpNode != null) {
			Transform helpContainer = transform.FindChild ("helpContainer");


			TextMesh text_msg = helpContainer.FindChild ("text_1").GetComponent<TextMesh> ();
		}
	}

	private void OnDisable ()
	{
		s_classic_gameplay.isHelpRunning = false;
		Gesture.onTouchUpE -= shortTapEvent;
		Gesture.onMouse1DownE -= shortTapEvent;
		// Leaving the help starts the level.
		s_classic_gameplay.sInstance.startLevel ();
	}

	private void shortTapEvent (Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		int layerMask = 1 << 9;
		layerMask = ~layerMask;
		// txt_continue is inactive until the first ResetBubbles, and an inactive object's collider
		// is not hit, so continue works only after one full pass. Layer 9 is excluded and rays
		// stop at 20 units.
		if (Physics.Raycast (ray, out hit, 20, layerMask) && hit.transform.name.Contains ("txt_continue")) {
			if (Constants.SOUND_STATUS == 1) {
				if (Camera.main.GetComponent<AudioSource> () != null)
					Camera.main.GetComponent<AudioSource> ().Play ();
			}
			
			// The popup closes 0.1 seconds later, after the click sound starts.
			Invoke ("onContinueClick", 0.1f);
		}
	}

	private void Start ()
	{
		Thumb = transform.FindChild ("bubble_container").FindChild ("thumb_obj").gameObject;
		thumb_2 = Thumb.transform.FindChild ("thumb").gameObject;
		StartCoroutine (StartInfection (6, 2f));

		transform.FindChild ("bg").FindChild ("txt_continue").gameObject.SetActive (false);
	}

	/// <summary>
	/// Runs when the pointer arrives: a press held 0.2 then 0.3 seconds, then bubble 9 pops.
	/// Bubbles 6, 8, 15 and 21, the four the chain infected, go back to active with the infected
	/// die effect, and 0.3 seconds later the reset begins.
	/// </summary>
	private IEnumerator OnInfectinoClick ()
	{
		yield return new WaitForSeconds (0.2f);

		tk2dSprite sprite = thumb_2.GetComponent<tk2dSprite> ();
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("up", "down"));


		yield return new WaitForSeconds (0.3f);
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("down", "up"));

		tk2dSprite bubble = Thumb.transform.parent.FindChild ("bubble_fire_9").GetComponent<tk2dSprite> ();
		bubble.spriteId = bubble.GetSpriteIdByName ("disable_1_0");
		callParticle ("pop effect", bubble.transform, 0, -0.2f);

		bubble = null;
		bubble = Thumb.transform.parent.FindChild ("bubble_fire_6").GetComponent<tk2dSprite> ();
		bubble.spriteId = bubble.GetSpriteIdByName ("active_1_0");
		callParticle ("infected die", bubble.transform, 0, -0.2f);

		bubble = null;
		bubble = Thumb.transform.parent.FindChild ("bubble_fire_8").GetComponent<tk2dSprite> ();
		bubble.spriteId = bubble.GetSpriteIdByName ("active_1_0");
		callParticle ("infected die", bubble.transform, 0, -0.2f);

		bubble = Thumb.transform.parent.FindChild ("bubble_fire_15").GetComponent<tk2dSprite> ();
		bubble.spriteId = bubble.GetSpriteIdByName ("active_1_0");
		callParticle ("infected die", bubble.transform, 0, -0.2f);

		bubble = null;
		bubble = Thumb.transform.parent.FindChild ("bubble_fire_21").GetComponent<tk2dSprite> ();
		bubble.spriteId = bubble.GetSpriteIdByName ("active_1_0");
		callParticle ("infected die", bubble.transform, 0, -0.2f);

		yield return new WaitForSeconds (0.3f);

		StartCoroutine (ResetBubbles ());
	}

	/// <summary>
	/// Each branch for 6, 15, 8 and 21 flashes a source bubble, 5 or 20, and turns the numbered
	/// bubble to chocolate with a generate effect and sound. It flashes that bubble 0.1 seconds
	/// later and schedules the next step after 1.2 seconds. A value not handled does nothing, so
	/// the chain stops.
	/// </summary>
	private IEnumerator StartInfection (int bubble, float time)
	{
		yield return new WaitForSeconds (time);

		if (bubble == 6) {
			StartCoroutine (infectionAnim (Thumb.transform.parent.FindChild ("bubble_fire_5")));

			tk2dSprite bubble_sprite = Thumb.transform.parent.FindChild ("bubble_fire_6").GetComponent<tk2dSprite> ();

			bubble_sprite.spriteId = bubble_sprite.GetSpriteIdByName ("bubble-chocolate");
			// Zero scale hides the bubble until ScaleTo, delayed 0.4 seconds, grows it to 1 over
			// 0.3 seconds.
			bubble_sprite.transform.localScale = new Vector3 (0, 0, 1);

			callParticle ("infected generate", bubble_sprite.transform, 0, -0.2f);
			iTween.ScaleTo (bubble_sprite.gameObject, iTween.Hash ("delay", 0.4f, "x", 1, "y", 1, "time", 0.3f));

			// Plays only when SOUND_STATUS is 1 (sound on), as the continue click does.
			if (Constants.SOUND_STATUS == 1) {
				transform.GetComponent<AudioSource> ().clip = infection_generation;
				transform.GetComponent<AudioSource> ().Play ();
			}

			yield return new WaitForSeconds (0.1f);
			StartCoroutine (infectionAnim (bubble_sprite.transform));
			StartCoroutine (StartInfection (15, 1.2f));
		} else if (bubble == 15) {
			StartCoroutine (infectionAnim (Thumb.transform.parent.FindChild ("bubble_fire_20")));

			tk2dSprite bubble_sprite = Thumb.transform.parent.FindChild ("bubble_fire_15").GetComponent<tk2dSprite> ();

			bubble_sprite.spriteId = bubble_sprite.GetSpriteIdByName ("bubble-chocolate");
			bubble_sprite.transform.localScale = new Vector3 (0, 0, 1);

			callParticle ("infected generate", bubble_sprite.transform, 0, -0.2f);
			iTween.ScaleTo (bubble_sprite.gameObject, iTween.Hash ("delay", 0.4f, "x", 1, "y", 1, "time", 0.3f));
			if (Constants.SOUND_STATUS == 1) {
				transform.GetComponent<AudioSource> ().clip = infection_generation;
				transform.GetComponent<AudioSource> ().Play ();
			}

			yield return new WaitForSeconds (0.1f);
			StartCoroutine (infectionAnim (bubble_sprite.transform));		
			StartCoroutine (StartInfection (8, 1.2f));
		} else if (bubble == 21) {
			StartCoroutine (infectionAnim (Thumb.transform.parent.FindChild ("bubble_fire_20")));

			tk2dSprite bubble_sprite = Thumb.transform.parent.FindChild ("bubble_fire_21").GetComponent<tk2dSprite> ();

			bubble_sprite.spriteId = bubble_sprite.GetSpriteIdByName ("bubble-chocolate");
			bubble_sprite.transform.localScale = new Vector3 (0, 0, 1);

			callParticle ("infected generate", bubble_sprite.transform, 0, -0.2f);
			iTween.ScaleTo (bubble_sprite.gameObject, iTween.Hash ("delay", 0.4f, "x", 1, "y", 1, "time", 0.3f));
			if (Constants.SOUND_STATUS == 1) {
				transform.GetComponent<AudioSource> ().clip = infection_generation;
				transform.GetComponent<AudioSource> ().Play ();
			}

			yield return new WaitForSeconds (0.1f);
			StartCoroutine (infectionAnim (bubble_sprite.transform));
			StartCoroutine (StartInfection (0, 1.2f));
		} else if (bubble == 8) {
			StartCoroutine (infectionAnim (Thumb.transform.parent.FindChild ("bubble_fire_5")));

			tk2dSprite bubble_sprite = Thumb.transform.parent.FindChild ("bubble_fire_8").GetComponent<tk2dSprite> ();

			bubble_sprite.spriteId = bubble_sprite.GetSpriteIdByName ("bubble-chocolate");
			bubble_sprite.transform.localScale = new Vector3 (0, 0, 1);

			callParticle ("infected generate", bubble_sprite.transform, 0, -0.2f);
			iTween.ScaleTo (bubble_sprite.gameObject, iTween.Hash ("delay", 0.4f, "x", 1, "y", 1, "time", 0.3f));
			if (Constants.SOUND_STATUS == 1) {
				transform.GetComponent<AudioSource> ().clip = infection_generation;
				transform.GetComponent<AudioSource> ().Play ();
			}

			yield return new WaitForSeconds (0.1f);
			StartCoroutine (infectionAnim (bubble_sprite.transform));
			StartCoroutine (StartInfection (21, 1.2f));
		} else if (bubble == 0) {
			Thumb.gameObject.SetActive (true);
			// Speed 17 makes travel time depend on distance; the pointer stops 0.2 right of and
			// above bubble_1_obj, and no params are passed to OnInfectinoClick.
			iTween.MoveTo (Thumb, iTween.Hash ("x", bubble_1_obj.position.x + 0.2f, "y", bubble_1_obj.position.y + 0.2f, "speed", 17, "easeType", iTween.EaseType.linear, "oncomplete", "OnInfectinoClick", "oncompletetarget", transform.gameObject, "ignoretimescale", true));
		}
	}

	private IEnumerator ResetBubbles ()
	{
		transform.FindChild ("bg").FindChild ("txt_continue").gameObject.SetActive (true);
		// Parks the hidden pointer at local (2, 5.25), keeping z, as the start point for the next
		// move.
		Thumb.transform.localPosition = new Vector3 (2, 5.25f, Thumb.transform.localPosition.z);
		Thumb.gameObject.SetActive (false);
		yield return new WaitForSeconds (1f);

		// Bubbles 1 to 24 go back to active except 5 and 16 to 20; 5 and 20 are the flashing
		// sources, and 16 to 19 are left as they are.
		for (int i = 1; i <= 24; i++) {
			switch (i) {
			case 5:
			case 16:
			case 17:
			case 18:
			case 19:
			case 20:
				continue;
			}
			tk2dSprite sprite = Thumb.transform.parent.FindChild ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
			sprite.spriteId = sprite.GetSpriteIdByName ("active_1_0");

		}
		yield return new WaitForSeconds (0.1f);
		// Zero delay skips the 2-second wait that Start uses, so the next cycle begins at once.
		StartCoroutine (StartInfection (6, 0.0f));
	}

	/// <summary>
	/// Spawns the named prefab from the gameplay pool at Go, with offset added on y and zoffset on
	/// z; despawning is left to gameplay.
	/// </summary>
	private void callParticle (string particle_name, Transform Go, float offset = 0, float zoffset = -0.2f)
	{
		Transform particle = s_classic_gameplay.sInstance.ParticlePool.Spawn (s_classic_gameplay.sInstance.ParticlePool.prefabs [particle_name]);
		particle.transform.position = new Vector3 (Go.position.x, Go.position.y + offset, Go.position.z + zoffset);
		particle.gameObject.SetActive (true);
		s_classic_gameplay.sInstance.despawnParticleForFreezeHelp (particle);
	}

	/// <summary>
	/// Flashes a bubble by changing its sprite name from bubble-chocolate to bubble-chocolate1 and
	/// back twice, 0.2 seconds per state and 0.8 seconds in all. A name without that text is left
	/// unchanged by Replace.
	/// </summary>
	private IEnumerator infectionAnim (Transform bubble)
	{
		tk2dSprite sprte_infection = bubble.GetComponent<tk2dSprite> ();
		sprte_infection.spriteId = sprte_infection.GetSpriteIdByName (sprte_infection.CurrentSprite.name.Replace ("bubble-chocolate", "bubble-chocolate1"));
		yield return new WaitForSeconds (0.2f);
		sprte_infection.spriteId = sprte_infection.GetSpriteIdByName (sprte_infection.CurrentSprite.name.Replace ("bubble-chocolate1", "bubble-chocolate"));
		yield return new WaitForSeconds (0.2f);
		sprte_infection.spriteId = sprte_infection.GetSpriteIdByName (sprte_infection.CurrentSprite.name.Replace ("bubble-chocolate", "bubble-chocolate1"));
		yield return new WaitForSeconds (0.2f);
		sprte_infection.spriteId = sprte_infection.GetSpriteIdByName (sprte_infection.CurrentSprite.name.Replace ("bubble-chocolate1", "bubble-chocolate"));
		yield return new WaitForSeconds (0.2f);
	}

	private void onContinueClick ()
	{
		PopupManager.sInstance.onBackButtonPressed ();
	}
}
