/*
 * Fits the main orthographic camera to the screen's height-to-width ratio, using 1.5 as the base.
 * Taller screens get a larger orthographic size in proportion, and the ratio is stored in a static
 * multiplier for other code to read. Screens at or below the base get a fixed camera aspect of
 * 0.667 instead. Listeners of OnResolutionChanged are called after every recalculation, and both
 * public methods have the same body.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Camera))]
public class CameraAspectSetter : MonoBehaviour 
{		
	/// <summary>
	/// This is only written on screens taller than 1.5, so on other screens it keeps its last
	/// value, which starts at 1.
	/// </summary>
	public static float CurrentCameraAspectMultiplier = 1f;

	public float oldCameraAspect = 0f;
	[HideInInspector]
	public float BaseCameraAspect = 1.5f;
	
	[HideInInspector]
	public float BaseCameraOrthoSize = 5f;
	
	[HideInInspector]
	public float CurrentCameraAspect = 1.5f;

	[HideInInspector]
	public float CurrentCameraOrthoSize = 5f;
	public float oldCamerOrthoSize = 5f;
	public float oldCameraAspectMultiplier = 1f;	


	public static event Action OnResolutionChanged;
    void OnEnable()
    {	
        recalculateAspect();	
    }

    public void recalculateAspect()
    {        
        CurrentCameraAspect = (float)Screen.height / (float)Screen.width;       
		if(CurrentCameraAspect > 1.5f )
		{
       			// Example: at 1080x2160 the ratio is 2.0, giving a size of 2.0 * 5 / 1.5 ≈ 6.67
       			// and a multiplier of about 1.33.
       			CurrentCameraOrthoSize = CurrentCameraAspect * BaseCameraOrthoSize / 1.5f;
			Camera.main.orthographicSize = CurrentCameraOrthoSize;
			CurrentCameraAspectMultiplier = CurrentCameraAspect / 1.5f;
		}
		else
		{
			// At a ratio of 1.333 (for example 4:3) the orthographic size stays unchanged and only
			// the aspect is fixed. This acts on Camera.main, not necessarily the camera on this
			// object.
			Camera.main.aspect = (0.667f); 
		}
		if(OnResolutionChanged!=null)
		{
			OnResolutionChanged();
		}
    }

	public void CalculateResolutionForIOS()
	{
		CurrentCameraAspect = (float)Screen.height / (float)Screen.width;        
		if(CurrentCameraAspect > 1.5f)
		{
			CurrentCameraOrthoSize = (CurrentCameraAspect * BaseCameraOrthoSize) / 1.5f;
			Camera.main.orthographicSize = CurrentCameraOrthoSize;
			CurrentCameraAspectMultiplier = CurrentCameraAspect / 1.5f;
		}
		else
		{
			Camera.main.aspect = (0.667f); 
		}
		if(OnResolutionChanged!=null)
		{
			OnResolutionChanged();
		} 
	}
}
