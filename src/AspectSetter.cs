/*
 * Rescales this object's transform using CameraAspectSetter's static multiplier. Awake records the
 * authored local position and scale, then multiplies scale x and y and position y by the
 * multiplier. While enabled, the component listens to CameraAspectSetter.OnResolutionChanged and
 * recomputes these values from the recorded originals, so repeated events never compound.
 */
using UnityEngine;

public class AspectSetter : MonoBehaviour {
	Transform thisObject;
	Vector3 originalPosition;
	Vector3 originalScale;
	
	void Awake() {
		thisObject = transform; originalPosition = transform.localPosition; originalScale = transform.localScale;
		// With original scale (2, 2, 1) and a multiplier of 1.5, this yields (3, 3, 1); z is never
		// touched.
		thisObject.localScale = new Vector3(originalScale.x * CameraAspectSetter.CurrentCameraAspectMultiplier, originalScale.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalScale.z);
		thisObject.localPosition = new Vector3(originalPosition.x, originalPosition.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.z);
	}
	
	void OnEnable () {
        CameraAspectSetter.OnResolutionChanged += OnResolutionChanged;
    }
    void OnDisable () {
        CameraAspectSetter.OnResolutionChanged -= OnResolutionChanged;
    }
	
	void OnResolutionChanged () {
		thisObject.localScale = new Vector3(originalScale.x * CameraAspectSetter.CurrentCameraAspectMultiplier, originalScale.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalScale.z);
		thisObject.localPosition = new Vector3(originalPosition.x, originalPosition.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.z);
	}
}
