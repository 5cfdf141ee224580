/*
 * Plays a looping tutorial in which a pointer taps four bubbles in turn, a hammer drops on each,
 * and a group of bubbles is cleared, after which the grid is restored and the loop starts again.
 * Each iTween move of Thumb ends by calling thumbANimation with a step number. That plays a press
 * and starts startHammerAnimation for the step. Steps 1 to 3 schedule the next move with the step
 * plus one, and step 4 passes 5, which falls to ResetBubbles; its last move restarts at step 1.
 */
using UnityEngine;
using System.Collections;

public class s_hammerHelp : MonoBehaviour
{
	public Transform freeze_obj;
	public Transform Thumb;
	public Transform bubble_1;
	public Transform bubble_2;
	public Transform bubble_3;
	/// <summary>
	/// Child named thumb under Thumb; its sprite is swapped for each press and it is rotated every
	/// step.
	/// </summary>
	private GameObject thumb_2;
	public Transform Bubble_container;

	private void OnEnable ()
	{
		s_classic_gameplay.isHelpRunning = true;
	}

	private void Start ()
	{
		// Must be set before the first move ends, since thumbANimation reads it.
		thumb_2 = Thumb.FindChild ("thumb").gameObject;
		
		Transform sendObj = Bubble_container.FindChild ("bubble_fire_15");
		// Speed rather than time is given, so travel time grows with distance; oncompleteparams 1
		// makes the arrival run step 1.
		iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", sendObj.position.x, "y", sendObj.position.y, "speed", 7, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", transform.gameObject, "oncompleteparams", 1, "ignoretimescale", true));

		// The continue prompt stays hidden until ResetBubbles shows it at the end of the first
		// pass.
		transform.FindChild ("bg").FindChild ("txt_continue").gameObject.SetActive (false);
	}

	/// <summary>
	/// Fakes a tap by swapping up for down in the current sprite name and back, 0.1 seconds apart;
	/// a name without up is left unchanged by Replace.
	/// </summary>
	private IEnumerator thumbANimation (int step)
	{

		yield return new WaitForSeconds (0.1f);

		tk2dSprite sprite = thumb_2.GetComponent<tk2dSprite> ();
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("up", "down"));

		yield return new WaitForSeconds (0.1f);
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("down", "up")); 
		
		StartCoroutine (startHammerAnimation (step));
	}

	/// <summary>
	/// Any step outside 1 to 4 leaves targetBubble null, so only the reset runs and no hammer spawns.
	/// </summary>
	private IEnumerator startHammerAnimation (int step)
	{
		Transform targetBubble = null;
		if (step == 1)
			targetBubble = Bubble_container.FindChild ("bubble_fire_15");
		else if (step == 2)
			targetBubble = Bubble_container.FindChild ("bubble_fire_8");
		else if (step == 3)
			targetBubble = Bubble_container.FindChild ("bubble_fire_21");
		else if (step == 4)
			targetBubble = Bubble_container.FindChild ("bubble_fire_4");
		else {
			StartCoroutine (ResetBubbles ());
		}

		// Runs on every call, the reset path included, so the pointer faces forward again.
		iTween.RotateTo (thumb_2, iTween.Hash ("y", 0, "time", 0.3f, "easeType", iTween.EaseType.linear));

		if (targetBubble != null) {
			// The hammer is parented to this object, and its counter text and sprite children are
			// hidden.
			Transform hammer_hitter = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "Hammer-hitter").transform;
			hammer_hitter.transform.FindChild ("CounterText").gameObject.SetActive (false);
			hammer_hitter.transform.FindChild ("Sprite").gameObject.SetActive (false);
			hammer_hitter.transform.parent = transform;
			// Placed 0.71 below the target on y and 0.2 lower on z.
			hammer_hitter.position = new Vector3 (targetBubble.transform.position.x, targetBubble.transform.position.y - 0.71f, targetBubble.transform.position.z - 0.2f);

			// After half a second the hammer effect plays on the target and the hammer is removed.
			yield return new WaitForSeconds (0.5f);

			callParticle ("hammer power", targetBubble, 0, -0.2f);

			Destroy (hammer_hitter.gameObject);

			// The next move starts before this step's bubbles clear, so the clearing shows while
			// the pointer travels.
			if (step == 1) {
				Transform sendObj = Bubble_container.FindChild ("bubble_fire_8");
				iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", sendObj.position.x, "y", sendObj.position.y, "speed", 7, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", transform.gameObject, "oncompleteparams", 2, "ignoretimescale", true));
				destroyBubbles (step);

			} else if (step == 2) {
				
				Transform sendObj = Bubble_container.FindChild ("bubble_fire_21");
				iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", sendObj.position.x, "y", sendObj.position.y, "speed", 7, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", transform.gameObject, "oncompleteparams", 3, "ignoretimescale", true));
				destroyBubbles (step);

			} else if (step == 3) {

				Transform sendObj = Bubble_container.FindChild ("bubble_fire_4");
				iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", sendObj.position.x, "y", sendObj.position.y, "speed", 7, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", transform.gameObject, "oncompleteparams", 4, "ignoretimescale", true));
				destroyBubbles (step);

			} else if (step == 4) {
				destroyBubbles (step);

				// Step 4 has no next target, so step 5 is passed to reach the reset branch.
				StartCoroutine (startHammerAnimation (5));
			}
		}
	}

	/// <summary>
	/// Shows continue, waits 2 seconds, restores all 25 bubbles, then after 1 more second sends the
	/// pointer to bubble 15 with step 1, so the tutorial repeats with no end.
	/// </summary>
	private IEnumerator ResetBubbles ()
	{
		transform.FindChild ("bg").FindChild ("txt_continue").gameObject.SetActive (true);
		yield return new WaitForSeconds (2f);

		tk2dSprite sprite = null;

		for (int i = 1; i <= 25; i++) {
			sprite = Bubble_container.FindChild ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
			// Bubbles 11 to 19 get the freeze sprite back, the same range step 1 breaks with the
			// glass effect; the rest return to the active sprite.
			if (i >= 11 && i <= 19)
				sprite.spriteId = sprite.GetSpriteIdByName ("bubble-freeze-1");
			else
				sprite.spriteId = sprite.GetSpriteIdByName ("active_1_0");
		}

		yield return new WaitForSeconds (1f);
		Transform sendObj = Bubble_container.FindChild ("bubble_fire_15");
		iTween.MoveTo (Thumb.gameObject, iTween.Hash ("x", sendObj.position.x, "y", sendObj.position.y, "speed", 7, "easeType", iTween.EaseType.linear, "oncomplete", "thumbANimation", "oncompletetarget", transform.gameObject, "oncompleteparams", 1, "ignoretimescale", true));
	}

	/// <summary>
	/// Disables one group per step, with a particle on each bubble. Step 1 takes 11 to 19, step 2
	/// takes 5 to 10 plus 20 and 23, step 3 takes 20 to 25, and step 4 takes 1 to 4, so together
	/// they cover all 25. Bubbles 20 and 23 are hit in both steps 2 and 3.
	/// </summary>
	private void destroyBubbles (int step)
	{
		tk2dSprite sprite;
		if (step == 1) {
			for (int i = 11; i <= 19; i++) {

				sprite = Bubble_container.FindChild ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
				sprite.spriteId = sprite.GetSpriteIdByName ("disable_1_0");
				callParticle ("glass break", sprite.transform, 0, -0.2f);
				
			}
		} else if (step == 2) {
			
			for (int i = 5; i <= 10; i++) {

				sprite = Bubble_container.FindChild ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
				sprite.spriteId = sprite.GetSpriteIdByName ("disable_1_0");
				callParticle ("pop effect", sprite.transform, 0, -0.2f);
			}
			sprite = Bubble_container.FindChild ("bubble_fire_20").GetComponent<tk2dSprite> ();
			sprite.spriteId = sprite.GetSpriteIdByName ("disable_1_0");
			callParticle ("pop effect", sprite.transform, 0, -0.2f);

			sprite = Bubble_container.FindChild ("bubble_fire_23").GetComponent<tk2dSprite> ();
			sprite.spriteId = sprite.GetSpriteIdByName ("disable_1_0");
			callParticle ("pop effect", sprite.transform, 0, -0.2f);

		} else if (step == 3) {
			
			for (int i = 20; i <= 25; i++) {

				sprite = Bubble_container.FindChild ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
				sprite.spriteId = sprite.GetSpriteIdByName ("disable_1_0");
				callParticle ("pop effect", sprite.transform, 0, -0.2f);

			}
		} else if (step == 4) {
			
			for (int i = 1; i <= 4; i++) {
				
				sprite = Bubble_container.FindChild ("bubble_fire_" + i).GetComponent<tk2dSprite> ();
				sprite.spriteId = sprite.GetSpriteIdByName ("disable_1_0");
				callParticle ("pop effect", sprite.transform, 0, -0.2f);
			}
		}
			
	}

	private void callParticle (string particle_name, Transform Go, float offset = 0, float zoffset = -0.2f)
	{
		// Spawns by name from the pool's prefabs table and places it at the target, with offset
		// added to y and zoffset to z; despawning is handed back to gameplay.
		Transform particle = s_classic_gameplay.sInstance.ParticlePool.Spawn (s_classic_gameplay.sInstance.ParticlePool.prefabs [particle_name]);
		particle.transform.position = new Vector3 (Go.position.x, Go.position.y + offset, Go.position.z + zoffset);
		particle.gameObject.SetActive (true);
		s_classic_gameplay.sInstance.despawnParticleForFreezeHelp (particle);
	}
}
