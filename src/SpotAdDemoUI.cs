/*
 * Draws a scaled test panel whose buttons call SpotAdManager to load data, show an ad on a new
 * object named SpotAd, or destroy that object by name, and labels the last action.
 */
using UnityEngine;

public class SpotAdDemoUI : MonoBehaviour
{
	private string status = string.Empty;


	void OnGUI ()
	{
		Debug.Log ("SpotAd");

		int Width = 320;
		int Height = 480;
		// Stretches the fixed 320x480 layout to the screen; at 640x960 both ratios are 2.
		float ratioH = (float)Screen.height / (float)Height;
		float ratioW = (float)Screen.width / (float)Width;
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.AngleAxis (0, new Vector3 (1, 1, 1)), new Vector3 (ratioW, ratioH, 1f));

		if (GUI.Button (new Rect (60, 50, 200, 40), "Init Spot Json Data")) {
			status = "Ad Initialized";
			SpotAdManager.instance.InitSpotJsonData ();
		}
		if (GUI.Button (new Rect (60, 100, 200, 40), "Spot Ad")) {
			status = "Ad Displayed";
			GameObject adObj = new GameObject ("SpotAd");
			SpotAdManager.instance.ShowSpotAD (adObj, null);
		} else if (GUI.Button (new Rect (60, 150, 200, 40), "Dismiss Spot Ad")) {
			// Each dismiss click removes just one object named SpotAd.
			if (GameObject.Find ("SpotAd") != null) {
				status = "Ad Dismissed";
				GameObject.Destroy (GameObject.Find ("SpotAd").gameObject);
			} else {
				status = "No Any Ad To Dismiss";
			}
		}

		GUI.Label (new Rect (60, 20, 200, 40), status);
	}

}
