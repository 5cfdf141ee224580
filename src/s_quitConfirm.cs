/*
 * Drives a yes/no confirmation popup shown over the pause screen. On enable it fills in the
 * localized message and starts listening for short taps; on disable it stops listening. Each tap
 * is ray-cast from the popup manager's UI camera. The first hit on a yes, no or close button locks
 * further taps, plays a click sound when sound is on, and starts a punch-scale tween whose
 * completion calls OnYesClick or OnNoClick. Both callbacks first close the popup through the
 * back-button path; yes then retries or quits through the pause screen.
 */
using UnityEngine;

public class s_quitConfirm : MonoBehaviour {
	/// <summary>
	/// When true, confirming retries the level instead of quitting it.
	/// </summary>
	public bool LevelRetry;
	Ray ray;
	RaycastHit hit;
	TextMesh msg_txt;
	/// <summary>
	/// Cleared on the first accepted button tap. Nothing in this class sets it back to true, so
	/// each instance acts on at most one button.
	/// </summary>
	bool allow_touch=true;

	void OnEnable () {
		Gesture.onShortTapE+=shortTapEvent;

		string MSG_FOR_PAUSE = LocaleManager.instance.GetLocaleFormattedTextID_TextMesh("quit_game_message_2", "###", "1");
		transform.Find("msg_txt").GetComponent<TextMesh>().text = MSG_FOR_PAUSE;
		// The text is re-wrapped only when a WrapTextMesh is attached, because the new text can
		// change the line breaks.
		if(transform.Find("msg_txt").GetComponent<WrapTextMesh>())
		{
			transform.Find("msg_txt").GetComponent<WrapTextMesh>().Wrap();
		}
	}

	void OnDisable(){
		Gesture.onShortTapE-=shortTapEvent;
	}


	void shortTapEvent(Vector2 pos) {
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		// Only colliders within 20 units count. Names are matched with Contains, so any object
		// whose name includes the button text acts as that button.
		if (Physics.Raycast(ray ,out hit, 20)) {
			if(hit.transform.name.Contains("btn_yes")&&allow_touch)
			{
				allow_touch=false;

				if(Constants.SOUND_STATUS == 1)
					if(Camera.main.GetComponent<AudioSource>()!=null) 
				{
					Camera.main.GetComponent<AudioSource>().Play();
				}

				// ignoretimescale keeps the punch running while the game is paused. The action
				// itself runs only when the half-second tween finishes.
				iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y",1.5, "time",.5f,"ignoretimescale",true,"oncomplete","OnYesClick","oncompletetarget",gameObject));
			}
			else if(hit.transform.name.Contains("btn_no")&&allow_touch)
			{
				allow_touch=false;

				if(Constants.SOUND_STATUS == 1)
					if(Camera.main.GetComponent<AudioSource>()!=null) 
				{
					Camera.main.GetComponent<AudioSource>().Play();
				}
				
				iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y",1.5, "time",.5f,"ignoretimescale",true,"oncomplete","OnNoClick","oncompletetarget",gameObject));
			}
			else if(hit.transform.name.Contains("btn_close")&&allow_touch){
				allow_touch=false;
				
				// The close button plays this popup's own AudioSource instead of the main
				// camera's, and then behaves like no.
				if(Constants.SOUND_STATUS == 1)
					if(GetComponent<AudioSource>()!=null) 
				{
					GetComponent<AudioSource>().Play();
				}
				
				iTween.PunchScale(hit.transform.gameObject, iTween.Hash("x", -1.5f, "y",1.5, "time",.5f,"ignoretimescale",true,"oncomplete","OnNoClick","oncompletetarget",gameObject));
			}
		}

	}

	void OnNoClick(){
		PopupManager.sInstance.onBackButtonPressed();
	}

	/// <summary>
	/// If no object named p_pauseScreen exists, closing the popup is all that happens.
	/// </summary>
	void OnYesClick(){
		PopupManager.sInstance.onBackButtonPressed();
		GameObject pauseScreen = GameObject.Find("p_pauseScreen");
		if(pauseScreen!=null)
		{
			if(LevelRetry)
			{
				// With no energy left, a retry becomes a quit, and the no-energy popup is
				// requested on a delay.
				if(Constants.energy>0)
				{
					pauseScreen.GetComponent<s_pauseScreen>().OnReLoadClick();
				}
				else
				{
					pauseScreen.GetComponent<s_pauseScreen>().OnQuitClick();
					PopupManager.sInstance.callpopuponDelay("p_No_Energy_Left");
				}
			}
			else
			{
				pauseScreen.GetComponent<s_pauseScreen>().OnQuitClick();
			}

		}
	}
}
