using UnityEngine;

/// <summary>
/// Privacy consent popup, shown at launch until the player answers and from the settings toggle.
/// Agreeing stores AgreePolicy 1 and starts what waits for consent; declining stores 0.
/// </summary>
public class s_GDPRpopup : MonoBehaviour {
	Ray ray;
	RaycastHit hit;
	bool allow_touch = true;
	float delay = 0.5f;

	void OnEnable() {
		Gesture.onShortTapE += shortTapEvent;
	}

	void OnDisable() {
		Gesture.onShortTapE -= shortTapEvent;
	}

	void shortTapEvent(Vector2 pos) {
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray, out hit, 20)) {
			if (hit.transform.name == "btn_agree" && allow_touch) {
				onButtonClick(hit.transform.gameObject);
				Invoke("OnAgreeClick", delay / 2);
			}
			else if (hit.transform.name == "btn_decline" && allow_touch) {
				onButtonClick(hit.transform.gameObject);
				Invoke("OnDeclineClick", delay / 2);
			}
		}
	}

	void onButtonClick(GameObject Go) {
		allow_touch = false;
		PopupManager.sInstance.AddButtonTapEffect(Go, delay / 2);
		PopupManager.sInstance.disableClick(delay);
	}

	/// <summary>
	/// Runs what the launch skipped without consent: the cloud data files, Play Games and the mega
	/// bonus, then the main menu's popups.
	/// </summary>
	void OnAgreeClick() {
		PlayerPrefs.SetInt("AgreePolicy", 1);
		PlayerPrefs.Save();
		closePopup();
		CloudDataController.sInstance.callCheckAndCreateCloudStateFile();
		if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") {
			GooglePlayGameServices.sinstance.InitGPGS();
		}
		s_megaBonusManager.sInstance.CallOnEnable();
		s_megaBonusManager.sInstance.initMegaBonus();
		GameObject mainscreen = GameObject.Find("p_mainscreen");
		if (mainscreen != null) {
			mainscreen.GetComponent<s_mainscreen>().CallPopups();
		}
	}

	void OnDeclineClick() {
		PlayerPrefs.SetInt("AgreePolicy", 0);
		PlayerPrefs.Save();
		closePopup();
	}

	void closePopup() {
		Destroy(PopupManager.sInstance.popScreen());
	}
}
