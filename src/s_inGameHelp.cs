/*
 * Pauses the game and shows a level-specific hint that points a pulsing pointer at one bubble,
 * then forwards a tap on the highlight to gameplay as a click on that bubble. OnEnable sets time
 * scale to 0 and subscribes the tap handlers; OnDisable restores both. setValue must run with the
 * target before a tap arrives, since shortTapEvent clicks the stored bubble.
 */
using UnityEngine;

public class s_inGameHelp : MonoBehaviour
{
	private Ray ray;
	private RaycastHit hit;
	private bool allowTouch = true;
	private float delay = 1f;
	private Transform helpContainer_3;
	private GameObject bubble;
	private GameObject thumbs;

	private void OnEnable ()
	{
		s_classic_gameplay.isHelpRunning = true;
		Time.timeScale = 0.0f;

		Gesture.onTouchUpE += shortTapEvent;
		Gesture.onMouse1UpE += shortTapEvent;
		
		helpContainer_3 = transform.FindChild ("helpContainer_3");
		TextMesh text_msg = helpContainer_3.FindChild ("bg").FindChild ("text_1").GetComponent<TextMesh> ();
		// Levels 1 and 7 have their own hint text; every other level uses inst_3.
		if (Constants.CURRENT_LEVEL == 1)
			LocaleManager.instance.SetLocaleTextID (text_msg.gameObject, "inst_1_e");
		else if (Constants.CURRENT_LEVEL == 7)
			LocaleManager.instance.SetLocaleTextID (text_msg.gameObject, "inst_7");
		else
			LocaleManager.instance.SetLocaleTextID (text_msg.gameObject, "inst_3");
	}

	private void OnDisable ()
	{
		s_classic_gameplay.isHelpRunning = false;
		Time.timeScale = 1.0f;
		Gesture.onTouchUpE -= shortTapEvent;
		Gesture.onMouse1UpE -= shortTapEvent;
	}

	private void setValue (GameObject Go)
	{
		bubble = Go;

		// The highlight mask and the pointer follow the bubble, while the text box stays centred
		// on x, 1.1 below the mask.
		Transform thumb_mask = transform.FindChild ("helpContainer_3").FindChild ("mask_2");
		thumb_mask.position = new Vector3 (bubble.transform.position.x, bubble.transform.position.y, 0.5f);

		GameObject bg_text = transform.FindChild ("helpContainer_3").FindChild ("bg").gameObject;
		bg_text.transform.position = new Vector3 (0.0f, thumb_mask.position.y - 1.1f, bg_text.transform.position.z);

		thumbs = transform.FindChild ("helpContainer_3").FindChild ("thumb_obj").gameObject;
		thumbs.transform.position = new Vector3 (Go.transform.position.x + 0.7f, Go.transform.position.y + 0.2f, Go.transform.position.z - 4f);
		thumbsAnimation (thumbs);
	}

	private void shortTapEvent (Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		// Rays up to 20 units hit every layer except 9. Only a hit on the mask_2 highlight counts,
		// and only while allowTouch is set.
		int layerMask = 1 << 9;
		layerMask = ~layerMask;
		if (Physics.Raycast (ray, out hit, 20, layerMask) && hit.transform.name.Contains ("mask_2") && allowTouch) {
			s_classic_gameplay.sInstance.onBubbleClick (bubble.transform, 0);
			PopupManager.sInstance.onBackButtonPressed ();
		}
	}

	private void Enable_Click ()
	{
		allowTouch = true;
	}

	private void thumbsAnimation (GameObject thumb2)
	{
		tk2dSprite sprite = thumb2.transform.FindChild ("thumb").GetComponent<tk2dSprite> ();
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("up", "down"));
		
		// A MoveTo to the pointer's own x moves nothing and serves as a timer that ignores the
		// zero time scale. The pointer shows down for 0.2 seconds, then thumbsAnimation2 shows up
		// for 2 seconds and calls back here, so the loop runs on.
		iTween.MoveTo (thumb2, iTween.Hash ("ignoretimescale", true, "x", thumb2.transform.position.x, "time", 0.2f, "loopType", iTween.LoopType.none, "oncomplete", "thumbsAnimation2", "oncompletetarget", transform.gameObject, "oncompleteparams", thumb2));
	}

	private void thumbsAnimation2 (GameObject thumb2)
	{
		tk2dSprite sprite = thumb2.transform.FindChild ("thumb").GetComponent<tk2dSprite> ();
		sprite.spriteId = sprite.GetSpriteIdByName (sprite.CurrentSprite.name.Replace ("down", "up"));

		iTween.MoveTo (thumb2, iTween.Hash ("ignoretimescale", true, "x", thumb2.transform.position.x, "time", 2f, "loopType", iTween.LoopType.none, "oncomplete", "thumbsAnimation", "oncompletetarget", transform.gameObject, "oncompleteparams", thumb2));
	}

	private void onButtonClick (GameObject Go)
	{
		// Blocks taps for delay, 1 second, with the tap effect over half of it; Enable_Click
		// clears the block through Invoke.
		allowTouch = false;
		if (Go != null) {
			PopupManager.sInstance.AddButtonTapEffect (Go, delay / 2.0f);
		}
		//To prevent any touch event
		PopupManager.sInstance.disableClick (delay);
		Invoke ("Enable_Click", delay);
	}
}
