/*
 * Handles a quit-confirmation popup: tapping the back button punches its scale and then destroys
 * the popup, while tapping the quit button punches and then quits the application.
 */
using UnityEngine;

public class scr_QuitGame : MonoBehaviour
{

	private Ray ray;
	private RaycastHit hit;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnEnable ()
	{
		Gesture.onTouchDownE += shortTapEvent;
		Gesture.onMouse1DownE += shortTapEvent;
	}

	void OnDisable ()
	{
		Gesture.onTouchDownE -= shortTapEvent;
		Gesture.onMouse1DownE -= shortTapEvent;
	}

	void shortTapEvent(Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay (pos);
		if (Physics.Raycast (ray, out hit))
		{
			if (hit.transform.name.Contains ("btn_back"))
			{
				// The tap sound plays only when sound is on and an AudioSource is attached.
				if(Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
				{
					GetComponent<AudioSource>().Play();
				}
				// ignoretimescale lets the punch play even at time scale zero, and
				// oncompletetarget sends the callback to this popup rather than the button.
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f,"ignoretimescale",true, "oncomplete", "OnCloseClick", "oncompletetarget", transform.gameObject));
			}		
			else if (hit.transform.name.Contains ("btn_quit"))
			{
				if(Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
				{
					GetComponent<AudioSource>().Play();
				}
				iTween.PunchScale(hit.transform.gameObject,iTween.Hash("x", -1.5f, "y", 1.5, "time", 0.5f,"ignoretimescale",true, "oncomplete", "onQuitClick", "oncompletetarget", transform.gameObject));
			}
		}
	}

	void OnCloseClick()
	{
		Destroy(gameObject);
	}

	void onQuitClick()
	{
		Application.Quit ();
	}
}
