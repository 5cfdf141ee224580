/*
 * Handles taps on a popup whose close button, matched by its exact name, closes it half a second
 * after the tap effect; each tap locks input for one second.
 */
using UnityEngine;

public class s_invitefriendsscreen : MonoBehaviour {

	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// False until Start runs, so taps that arrive before then are ignored.
	/// </summary>
	private bool allow_touch = false;
	private float delay = 1.0f;
	
	void Start () {
		allow_touch = true;
	}
	
	void OnEnable(){
		Gesture.onShortTapE += new Gesture.ShortTapHandler(shortTapEvent);
	}
	
	void OnDisable(){
		Gesture.onShortTapE -= new Gesture.ShortTapHandler(shortTapEvent);
	}
	
	void shortTapEvent(Vector2 pos){
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray, out hit, 20)){
			if(hit.transform.name.Contains ("btn_invitefriends") && allow_touch){
			}
				
		    else if(hit.transform.name == "btn_close" && allow_touch){
				onButtonClick( hit.transform.gameObject);
				Invoke("closePopup", delay/2);
			}
		}
	}
	
	void closePopup() {
		PopupManager.sInstance.onBackButtonPressed();
	}
	
	void onButtonClick(GameObject Go){
		allow_touch = false;
		PopupManager.sInstance.AddButtonTapEffect(Go,delay/2);
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click", delay);
	}
	
	private void Enable_Click(){
		allow_touch = true;
	}
	
}
