/*
 * Plays a short "time out" popup: the object scales in while a watch shakes and its two hands
 * spin, then the hands are turned into physics bodies and knocked off. After that a ring animation
 * plays, two extra clock children are shown, and the popup returned by PopupManager is destroyed.
 * OnEnable caches the child transforms and the ring animator. The Start coroutine reads them, and
 * it relies on OnEnable running first on the first activation. The timeline is 1.7 s of spinning,
 * 0.3 s of falling hands, then 1 s of ring animation, about 3 s in all.
 */
using UnityEngine;
using System.Collections;

public class s_timeOutAnimation : MonoBehaviour
{
    private Transform watch;
    private Transform arrow_small;
    private Transform arrow_big;
    private tk2dSpriteAnimator ring;

    void OnEnable()
    {

        if (Constants.SOUND_STATUS == 1)
        {
            transform.GetComponent<AudioSource>().Play();
        }

        watch = transform.Find("watch");
        arrow_small = watch.Find("arrow_small");
        arrow_big = watch.Find("arrow_big");
        ring = transform.Find("ring_animation").GetComponent<tk2dSpriteAnimator>();
    }

    IEnumerator Start()
    {
        if (Constants.SOUND_STATUS == 1)
        {
            transform.GetComponent<AudioSource>().Play();
        }

        iTween.ScaleTo(transform.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.4f, "easeType", iTween.EaseType.linear));


        //WATCH
        iTween.ShakeRotation(watch.gameObject, iTween.Hash("delay", 0f, "z", 20, "time", 0.8f, "easeType", iTween.EaseType.linear, "loopType", "Loop"));
        // RotateBy with z 1 turns the hand one full revolution every 0.4 s and loops. The big hand
        // turns one way and the small hand (z -1) the other.
        iTween.RotateBy(arrow_big.gameObject, iTween.Hash("isLocal", true, "delay", 0f, "z", 1, "time", 0.4f, "easeType", iTween.EaseType.linear, "loopType", "Loop"));
        iTween.RotateBy(arrow_small.gameObject, iTween.Hash("isLocal", true, "delay", 0f, "z", -1, "time", 0.4f, "easeType", iTween.EaseType.linear, "loopType", "Loop"));

        yield return new WaitForSeconds(1.7f);
        // The looping tweens must be stopped before physics takes over, or they would keep
        // rotating the hands against the rigidbodies.
        iTween.Stop(arrow_big.gameObject);
        iTween.Stop(arrow_small.gameObject);
        // Reparenting to the popup root detaches the hands from the still-shaking watch, so they
        // fall on their own.
        arrow_big.transform.parent = transform;
        arrow_small.transform.parent = transform;

        arrow_big.gameObject.AddComponent<Rigidbody>();
        arrow_small.gameObject.AddComponent<Rigidbody>();

        arrow_big.GetComponent<Rigidbody>().mass = 3;
        arrow_small.GetComponent<Rigidbody>().mass = 3;
        // These constraints keep each hand in its XY plane, so it can only slide in X/Y and spin
        // about Z.
        arrow_big.GetComponent<Rigidbody>().constraints =
        RigidbodyConstraints.FreezePositionZ |
         RigidbodyConstraints.FreezeRotationY |
          RigidbodyConstraints.FreezeRotationX;

        arrow_small.GetComponent<Rigidbody>().constraints =
        RigidbodyConstraints.FreezePositionZ |
         RigidbodyConstraints.FreezeRotationY |
          RigidbodyConstraints.FreezeRotationX;
        arrow_big.GetComponent<Rigidbody>().useGravity = true;
        arrow_big.GetComponent<Rigidbody>().isKinematic = false;
        arrow_small.GetComponent<Rigidbody>().useGravity = true;
        arrow_small.GetComponent<Rigidbody>().isKinematic = false;
        // VelocityChange ignores the mass of 3. The side push at world point (0, 25.5, 0) adds
        // spin, and the upward 6 lifts each hand before gravity pulls it down; big goes right,
        // small goes left.
        arrow_big.gameObject.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.right * 8, new Vector3(0, 25.5f, 0), ForceMode.VelocityChange);
        arrow_big.gameObject.GetComponent<Rigidbody>().AddForce(Vector3.up * 6, ForceMode.VelocityChange);
        arrow_small.gameObject.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.left * 8, new Vector3(0, 25.5f, 0), ForceMode.VelocityChange);
        arrow_small.gameObject.GetComponent<Rigidbody>().AddForce(Vector3.up * 6, ForceMode.VelocityChange);

        yield return new WaitForSeconds(0.3f);
        ring.Play();

        transform.Find("timerclock_1").gameObject.SetActive(true);
        transform.Find("timerclock_2").gameObject.SetActive(true);

        iTween.ShakeRotation(watch.gameObject, iTween.Hash("z", 20, "time", 0.8f, "easeType", iTween.EaseType.linear));
        iTween.MoveTo(ring.gameObject, iTween.Hash("y", 0.9f, "time", 0.2f, "easeType", iTween.EaseType.linear));
        yield return new WaitForSeconds(1f);
        // Runs about 3 s after Start began and removes whatever popup popScreen returns.
        Destroy(PopupManager.sInstance.popScreen());
    }
}
