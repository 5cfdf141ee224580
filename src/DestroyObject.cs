using UnityEngine;

public class DestroyObject : MonoBehaviour 
{
    public float Delay = 0;
    public bool PlaySounds = false;
    public bool isDisableBackButton = true;
    void OnEnable()
    {
        // Blocks back and clicks until the effect despawns, so it cannot be dismissed early.
        if (isDisableBackButton)
        {
            PopupManager.sInstance.disableBackButton = true;
            PopupManager.sInstance.disableClick();
        }
        if(Constants.SOUND_STATUS==1)
        if(PlaySounds)
        {
            if(GetComponent<AudioSource>()!=null)
            GetComponent<AudioSource>().Play();
        }
        // The tween exists only as a timer: it moves to the x it is at and calls DespawnObject after
        // Delay seconds, even while the game is paused.
        iTween.MoveTo(gameObject, iTween.Hash("x", transform.position.x, "time", Delay, "ignoretimescale", true, "oncomplete", "DespawnObject", "oncompletetarget", this.gameObject));
    }    

    void DespawnObject()
    {
        if (isDisableBackButton)
        {
            PopupManager.sInstance.disableBackButton = false;
            PopupManager.isbackButtonAvailable = true;
        }
        if (this.transform != null && this.transform.gameObject != null)
            Destroy(this.gameObject);
    }

    /// <summary>
    /// Re-enables back in every case, even when this object did not disable it.
    /// </summary>
    void OnDisable()
    {
        PopupManager.sInstance.disableBackButton = false;
        PopupManager.isbackButtonAvailable = true;
    }
}
