/*
 * Scales both x and y of the recorded local position by CameraAspectSetter's multiplier, in Awake
 * and again on each OnResolutionChanged event while enabled. Unless the GameObject is named
 * exactly "Banner", its local scale x and y are also forced to 1 each time, keeping the current z.
 */
using UnityEngine;

public class AspectSetter_modified : MonoBehaviour {
	Transform thisObject;
	Vector3 originalPosition;
	Vector3 originalScale;
	
	void Awake() {
		thisObject = transform; originalPosition = transform.localPosition; originalScale = transform.localScale;
		thisObject.localPosition = new Vector3(originalPosition.x * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.z);
		// The name comparison is exact and case-sensitive, so any other name, including "banner",
		// gets its scale reset.
		if(this.gameObject.name == "Banner"){} else {
			thisObject.localScale = new Vector3(1, 1, thisObject.localScale.z);
		}
	}
	
	void OnEnable () {
        CameraAspectSetter.OnResolutionChanged += OnResolutionChanged;
    }
    void OnDisable () {
        CameraAspectSetter.OnResolutionChanged -= OnResolutionChanged;
    }
	
	void OnResolutionChanged () {
		thisObject.localPosition = new Vector3(originalPosition.x * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.z);
		if(this.gameObject.name != "Banner") {
			thisObject.localScale = new Vector3(1, 1, thisObject.localScale.z);
		}
	}
}
