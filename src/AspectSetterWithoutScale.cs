/*
 * Moves the object vertically but never rescales it. Awake records the local position and
 * multiplies its y by CameraAspectSetter's multiplier. Each OnResolutionChanged event while
 * enabled recomputes y from the recorded original and leaves x and z as authored.
 */
using UnityEngine;

public class AspectSetterWithoutScale : MonoBehaviour
{
    Transform thisObject;
    Vector3 originalPosition;
    Vector3 originalScale;

    void Awake()
    {
        thisObject = transform; originalPosition = transform.localPosition; originalScale = transform.localScale;
        thisObject.localPosition = new Vector3(originalPosition.x, originalPosition.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.z);
    }

    void OnEnable()
    {
        // Unity runs Awake before OnEnable, so originalPosition is already recorded before any
        // event can arrive.
        CameraAspectSetter.OnResolutionChanged += OnResolutionChanged;
    }
    void OnDisable()
    {
        CameraAspectSetter.OnResolutionChanged -= OnResolutionChanged;
    }

    void OnResolutionChanged()
    {
        thisObject.localPosition = new Vector3(originalPosition.x, originalPosition.y * CameraAspectSetter.CurrentCameraAspectMultiplier, originalPosition.z);
    }
}
