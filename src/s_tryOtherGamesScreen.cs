using UnityEngine;

/// <summary>
/// The other-games screen (prefabs/TryOtherGamesScreen from the main menu's btn-SpotAd, TryOtherGamesScreenLC over
/// the map after a won level): its text over a backdrop that takes the taps meant for the screens under it; back
/// closes it.
/// </summary>
public class s_tryOtherGamesScreen : MonoBehaviour
{
	public Transform backdrop;

	// While the screen is up its backdrop stands in front of the UI camera, where every tap meets it first.
	void OnEnable()
	{
		backdrop.parent = PopupManager.sInstance.UICamera.transform;
	}

	void OnDisable()
	{
		Destroy(backdrop.gameObject);
	}
}
