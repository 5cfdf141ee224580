/*
 * Handles taps on a popup: OnEnable subscribes to short taps and hides Container1, and Start
 * unlocks input. The close button, matched by its exact name, closes the popup half a second after
 * the tap effect. The claim and more-free buttons only play the tap effect and lock input for one
 * second. onSuccess swaps one child for another and removes the box collider from the hidden
 * child's parent.
 */
using UnityEngine;

public class s_hourlyscreen : MonoBehaviour {
	private Ray ray;
	private RaycastHit hit;
	private bool allow_touch = false;
	private float delay = 1.0f;

	void Start () {
		allow_touch = true;
	}
	
	void OnEnable(){
		Gesture.onShortTapE += new Gesture.ShortTapHandler(shortTapEvent);
		transform.Find ("Container1").gameObject.SetActive (false);
	}

	void OnDisable(){
		Gesture.onShortTapE -= new Gesture.ShortTapHandler(shortTapEvent);
	}
	
	void shortTapEvent(Vector2 pos){
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray, out hit, 20)){
			if(hit.transform.name.Contains("btn_claim") && allow_touch){
				onButtonClick( hit.transform.gameObject);
			}
			else if(hit.transform.name.Contains("btn_hb_morefree") && allow_touch){
				onButtonClick( hit.transform.gameObject);
			}

			else if(hit.transform.name == "btn_close" && allow_touch){
				onButtonClick( hit.transform.gameObject);
				Invoke("closePopup", delay/2);
			}

		}
	}
	
	void onSuccess(Transform toHide,Transform toShow) {
		// Removing the parent's BoxCollider stops later raycasts from hitting that area.
		Destroy (toHide.parent.gameObject.GetComponent<BoxCollider>());
		toHide.gameObject.SetActive (false);
		toShow.gameObject.SetActive(true);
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
