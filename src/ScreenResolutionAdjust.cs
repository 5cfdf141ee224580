using UnityEngine;
using UnityEngine.UI;

public class ScreenResolutionAdjust : MonoBehaviour {

	public CanvasScaler canvasScaler;
	public RectTransform bottomPanel;
	public RectTransform topPanel;
	public RectTransform leftPanel;
	public RectTransform rightPanel;

	void Start () {
		float delta = 0;
		// Screens taller than 1.775 height per width get top and bottom bars; 1080x2340 gives
		// (2340-1917)/2 = 211.5 each.
		if ((float)Screen.height/(float)Screen.width > 1.775f) {
			delta = (Screen.height - Screen.width * 1.775f)/2f;
			canvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);
			topPanel.sizeDelta = new Vector2(Screen.width, delta);
			bottomPanel.sizeDelta = new Vector2(Screen.width, delta);
			topPanel.gameObject.SetActive(true);
			bottomPanel.gameObject.SetActive(true);
		} else {
			// Side bars take the width beyond height/1.5; 1536x2048 gives 85.33 each. Between 1.5
			// and 1.775 height per width there is no such width, and no bars.
			delta = (Screen.width - Screen.height / 1.5f)/2f;
			canvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);
			if (delta > 0) {
				leftPanel.sizeDelta = new Vector2(delta, Screen.height);
				rightPanel.sizeDelta = new Vector2(delta, Screen.height);
				leftPanel.gameObject.SetActive(true);
				rightPanel.gameObject.SetActive(true);
			}
		}
	}
	
}
