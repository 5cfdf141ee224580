/*
 * Shows a drag tutorial. It waits 0.7 s after Start, then slides "thumb_obj" to x = -2 in a
 * looping linear tween; 2.8 s later the thumb stops and hides and "txt_continue" appears, about
 * 3.5 s in. Tapping continue plays the camera sound and closes the popup 0.1 s later. Disabling it
 * tells "p_gameplay_classic" that scroll help is done.
 */
using UnityEngine;

public class s_scrollHelp : MonoBehaviour
{
    private GameObject Thumb;
    private Ray ray;
    private RaycastHit hit;

    void OnEnable()
    {
        s_classic_gameplay.isHelpRunning = true;
        Gesture.onTouchUpE += shortTapEvent;
        // Here the mouse handler is tied to button-down, not button-up as in the power help.
        // OnDisable must remove the same event.
        Gesture.onMouse1DownE += shortTapEvent;
    }

    void OnDisable()
    {
        s_classic_gameplay.isHelpRunning = false;
        Gesture.onTouchUpE -= shortTapEvent;
        Gesture.onMouse1DownE -= shortTapEvent;
        // RequireReceiver makes Unity log an error if "p_gameplay_classic" lacks
        // "scrollHelpComplete".
        GameObject.Find("p_gameplay_classic").SendMessage("scrollHelpComplete", SendMessageOptions.RequireReceiver);
    }

    void shortTapEvent(Vector2 pos)
    {
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        // Ignores layer 9 only, as in the other help popups.
        int layerMask = 1 << 9;
        layerMask = ~layerMask;
        if (Physics.Raycast(ray, out hit, 20, layerMask))
        {
            if (hit.transform.name.Contains("txt_continue"))
            {
                if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null)
                {
                    Camera.main.GetComponent<AudioSource>().Play();
                }
                // Closing goes through Invoke, so it happens 0.1 s after the tap instead of inside
                // the tap handler.
                Invoke("onContinueClick", .1f);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        Invoke("startDragAnimation", .7f);
    }

    private void onContinueClick()
    {
        PopupManager.sInstance.onBackButtonPressed();
    }

    void startDragAnimation()
    {
        Thumb = transform.Find("thumb_obj").gameObject;

        // "ignoretimescale" keeps the demo moving even if gameplay time is scaled or paused.
        iTween.MoveTo(Thumb, iTween.Hash("x", -2f,
                                         "time", 1.3f,
                                         "loopType", "loop",
                                         "easeType", iTween.EaseType.linear,
                                         "oncomplete", "thumbANimation",
                                         "oncompletetarget", gameObject,
                                         "oncompleteparams", 0,
                                         "ignoretimescale", true));

        // Timed from this call, not from Start, so continue appears 0.7 + 2.8 = 3.5 s after the
        // popup starts.
        Invoke("enableContinue", 2.8f);
    }

    void enableContinue()
    {
        // Stops the loop first so the tween doesn't keep moving the thumb after it is hidden.
        iTween.Stop(Thumb, true);

        Thumb.SetActive(false);

        transform.Find("txt_continue").gameObject.SetActive(true);
    }

    void destroyObject()
    {
        Destroy(gameObject);
    }
}
