/*
 * Drops a banner by 1.04 units, scaled by the camera aspect multiplier, with a bounce. It holds
 * the banner three seconds, then slides it up to y 7.95, and it measures its tweens and waits in
 * real time rather than scaled time.
 */
using System.Collections;
using UnityEngine;

public class s_GoalCompleted : MonoBehaviour {

    public bool goalcompleted;

    void Start() {

        // RemovePopup is named as the completion callback, so the three-second hold starts after
        // the 0.5 second drop.
        iTween.MoveTo(gameObject, iTween.Hash("y", transform.position.y - 1.04f * CameraAspectSetter.CurrentCameraAspectMultiplier, "ignoretimescale", true, "EaseType", iTween.EaseType.easeOutBounce, "time", 0.5f, "oncomplete", "RemovePopup"));

        StartCoroutine("playAudio");
    }

    IEnumerator RemovePopup() {
        // realtimeSinceStartup ignores Time.timeScale, which matches the ignoretimescale tweens.
        float pauseEndTime = Time.realtimeSinceStartup + 3.0f;
        while (Time.realtimeSinceStartup < pauseEndTime) {
            yield return 0;
        }
        iTween.MoveTo(gameObject, iTween.Hash("y", 7.95f, "EaseType", iTween.EaseType.linear, "ignoretimescale", true, "time", 1f));
    }

    IEnumerator playAudio() {
        yield return new WaitForSeconds(0f);

        // The sound plays only when goalcompleted is false, after half a second of real time, as
        // the hold in RemovePopup waits.
        if (!goalcompleted) {
            float soundTime = Time.realtimeSinceStartup + 0.5f;
            while (Time.realtimeSinceStartup < soundTime) {
                yield return 0;
            }
            if (Constants.SOUND_STATUS == 1 && transform.GetComponent<AudioSource>() != null) {
                transform.GetComponent<AudioSource>().Play();
            }
        }
    }

}
