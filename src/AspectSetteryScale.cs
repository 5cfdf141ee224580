/*
 * Stretches the object only along y. Awake records the local position and scale, then multiplies
 * scale y and position y by CameraAspectSetter's multiplier. Each OnResolutionChanged event while
 * enabled recomputes both from the recorded originals, so x and z keep their authored values.
 */
using UnityEngine;

public class AspectSetteryScale : MonoBehaviour {
	Transform thisObject;
	Vector3 originalPosition;
	Vector3 originalScale;
	
	void Awake() {
		thisObject = transform; originalPosition = transform.localPosition; originalScale = transform.localScale;
		// For example, scale (1, 2, 1) with a multiplier of 0.5 becomes (1, 1, 1).
		thisObject.localScale = new Vector3(originalScale.x, originalScale.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalScale.z);
		thisObject.localPosition = new Vector3(originalPosition.x, originalPosition.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.z);
	}
	
	void OnEnable () {
        CameraAspectSetter.OnResolutionChanged += OnResolutionChanged;
    }
    void OnDisable () {
        CameraAspectSetter.OnResolutionChanged -= OnResolutionChanged;
    }
	
	void OnResolutionChanged () {
		thisObject.localScale = new Vector3(originalScale.x, originalScale.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalScale.z);
		thisObject.localPosition = new Vector3(originalPosition.x, originalPosition.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.z);
	}
}
