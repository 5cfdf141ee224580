/*
 * Plays a looping scripted demo of three bubble taps: a skull, a dynamite blast and a time-penalty
 * bubble. A moving thumb triggers each step. Each iTween move ends by calling thumbANimation with
 * a step number 1 to 3. That call rotates the tapping thumb and names the next handler:
 * OnSkullClick, onBlastClick or Negative_BubbleCLick. Each handler plays its effect and moves the
 * thumb to the next target. ResetBubbles restores the board, shows continue and sends the thumb
 * back to step 1. OnEnable and OnDisable mirror the power help: help flag, tap handlers, localized
 * text and restarting the level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class s_skullDynamitehelp : MonoBehaviour
{
    public Transform blast_obj;
    public Transform skull_obj;
    public Transform negative_obj;
    private tk2dSprite blast_sprite;
    private tk2dSprite skull_sprite;

    /// <summary>
    /// Thumb is the container that travels between bubbles. thumb_2 is its child "thumb", which is
    /// rotated and sprite-swapped to look like a press.
    /// </summary>
    private GameObject Thumb;
    private GameObject thumb_2;
    private Ray ray;
    private RaycastHit hit;

    void OnEnable()
    {
        s_classic_gameplay.isHelpRunning = true;

        s_classic_gameplay.sInstance.progress_bar.gameObject.SetActive(false);

        Gesture.onTouchUpE += shortTapEvent;
        Gesture.onMouse1DownE += shortTapEvent;

        // Fills text_1 to text_3 under "helpContainer" from the skull, dynamite and popped
        // attributes in English, or from each LocaleText ID otherwise.
        if (XMLParser.sInstance.currentHelpNode != null)
        {
            // Help Txt changed to Locale
            Transform helpContainer = transform.Find("helpContainer");
            TextMesh helpText = helpContainer.Find("text_1").GetComponent<TextMesh>();

            if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
            {
                helpText.text = XMLParser.sInstance.currentHelpNode.Attribute("skullTxt").Value;
            }
            else
            {
                LocaleManager.instance.SetLocaleTextID(helpText.gameObject, helpText.transform.GetComponent<LocaleText>().TxtID);
            }

            helpText = null;

            helpText = helpContainer.Find("text_2").GetComponent<TextMesh>();

            if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
            {
                helpText.text = XMLParser.sInstance.currentHelpNode.Attribute("dynamiteTxt").Value;
            }
            else
            {
                LocaleManager.instance.SetLocaleTextID(helpText.gameObject, helpText.transform.GetComponent<LocaleText>().TxtID);
            }

            helpText = null;

            helpText = helpContainer.Find("text_3").GetComponent<TextMesh>();

            if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
            {
                helpText.text = XMLParser.sInstance.currentHelpNode.Attribute("PoppedTxt").Value;
            }
            else
            {
                LocaleManager.instance.SetLocaleTextID(helpText.gameObject, helpText.transform.GetComponent<LocaleText>().TxtID);
            }

            helpText = null;
        }
    }


    /// <summary>
    /// Must release the static tap events before startLevel resumes play.
    /// </summary>
    void OnDisable()
    {
        s_classic_gameplay.isHelpRunning = false;
        Gesture.onTouchUpE -= shortTapEvent;
        Gesture.onMouse1DownE -= shortTapEvent;
        s_classic_gameplay.sInstance.startLevel();
    }

    void shortTapEvent(Vector2 pos)
    {
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        int layerMask = 1 << 9;
        layerMask = ~layerMask;
        if (Physics.Raycast(ray, out hit, 20, layerMask))
        {
            if (hit.transform.name.Contains("txt_continue"))
            {
                // Plays this object's own AudioSource, not the main camera's as the power help
                // does.
                if (Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
                {
                    GetComponent<AudioSource>().Play();
                }
                Invoke("onContinueClick", .1f);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Expects the path bubble_container/thumb_obj/thumb; both references are needed before the
        // first tween below.
        Thumb = transform.Find("bubble_container").Find("thumb_obj").gameObject;
        thumb_2 = Thumb.transform.Find("thumb").gameObject;

        // First move at speed 7 toward the skull plus 0.2 on x and y; "oncompleteparams" 1 selects
        // the skull step.
        iTween.MoveTo(Thumb, iTween.Hash("x", skull_obj.position.x + .2f,
                                         "y", skull_obj.position.y + .2f,
                                         "speed", 7,
                                         "easeType", iTween.EaseType.linear,
                                         "oncomplete", "thumbANimation",
                                         "oncompletetarget", gameObject,
                                         "oncompleteparams", 1,
                                         "ignoretimescale", true));
        // Continue stays hidden until ResetBubbles runs, so the player sees the whole sequence
        // once before it can be dismissed.
        transform.Find("bg/txt_continue").gameObject.SetActive(false);
    }

    /// <summary>
    /// Step numbers map 1 → OnSkullClick, 2 → onBlastClick, 3 → Negative_BubbleCLick. Any other
    /// value leaves the demo stopped.
    /// </summary>
    void thumbANimation(int bubble)
    {
        if (bubble == 1)
        {
            iTween.RotateTo(thumb_2, iTween.Hash("y", 25,
                                                "time", .3f,
                                                "easeType", iTween.EaseType.linear,
                                                "oncomplete", "OnSkullClick",
                                                "oncompletetarget", gameObject,
                                                "ignoretimescale", true));
        }

        else if (bubble == 2)
        {
            iTween.RotateTo(thumb_2, iTween.Hash("y", 25,
                                                "time", .3f,
                                                "easeType", iTween.EaseType.linear,
                                                "oncomplete", "onBlastClick",
                                                "oncompletetarget", gameObject,
                                                "ignoretimescale", true));
        }
        else if (bubble == 3)
        {
            iTween.RotateTo(thumb_2, iTween.Hash("y", 25,
                                                "time", .3f,
                                                "easeType", iTween.EaseType.linear,
                                                "oncomplete", "Negative_BubbleCLick",
                                                "oncompletetarget", gameObject,
                                                "ignoretimescale", true));
        }
    }

    /// <summary>
    /// Presses the thumb, shows the skull's "spider" child for 1 s, then sends the thumb to the
    /// blast bubble after an extra 1 s iTween delay.
    /// </summary>
    IEnumerator OnSkullClick()
    {
        StartCoroutine(thumbsAnimation(thumb_2));

        skull_obj.Find("spider").gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        skull_obj.Find("spider").gameObject.SetActive(false);

        iTween.MoveTo(Thumb, iTween.Hash("delay", 1f,
                                        "x", blast_obj.position.x + .2f,
                                         "y", blast_obj.position.y + .2f,
                                         "speed", 7,
                                         "easeType", iTween.EaseType.linear,
                                         "oncomplete", "thumbANimation",
                                         "oncompletetarget", gameObject,
                                         "oncompleteparams", 2,
                                         "ignoretimescale", true));

    }

    /// <summary>
    /// Hides the blast bubble's "power" child and spawns two effects. The explosion at the bubble
    /// is destroyed after 1.5 s. "Skull_Blast" is parented to this popup at local (0, 0, -1), then
    /// grows to 2.5 and drops to y = -8 after 1 s.
    /// </summary>
    IEnumerator onBlastClick()
    {
        blast_obj.Find("power").gameObject.SetActive(false);
        Transform particle = PopupManager.sInstance.SpawnObjectFromResource("Particles", "explosion V 2").transform;
        particle.position = blast_obj.position;
        particle.gameObject.SetActive(true);
        Destroy(particle.gameObject, 1.5f);


        Transform Skull_Blast = PopupManager.sInstance.SpawnObjectFromResource("Particles", "Skull_Blast").transform;
        Skull_Blast.transform.parent = transform;
        Skull_Blast.transform.localPosition = new Vector3(0, 0, -1);

        iTween.ScaleTo(Skull_Blast.gameObject, iTween.Hash("x", 2.5f,
                                                           "y", 2.5f,
                                                           "speed", 15,
                                                           "easeType", iTween.EaseType.linear));
        iTween.MoveTo(Skull_Blast.gameObject, iTween.Hash("delay",1f,
                                                          "y", -8f,
                                                           "speed", 15,
                                                           "easeType", iTween.EaseType.easeInCirc));
        if (Constants.SOUND_STATUS == 1 && GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }

        // A fixed 3.5 s lifetime covers the 1 s delay plus the fall. The fall time depends on
        // distance at speed 15.
        Destroy(Skull_Blast.gameObject,3.5f);
        // Greys out all nine bubbles at once; the thumb moves on only after the 1.5 s wait.
        BlastBubble();
        yield return new WaitForSeconds(1.5f);

        // This target is offset +0.6 on x, unlike +0.2 for the others.
        iTween.MoveTo(Thumb, iTween.Hash("x", negative_obj.position.x + .6f,
                                        "y", negative_obj.position.y + .2f,
                                         "speed", 7,
                                         "easeType", iTween.EaseType.linear,
                                         "oncomplete", "thumbANimation",
                                         "oncompletetarget", gameObject,
                                         "oncompleteparams", 3,
                                         "ignoretimescale", true));
        
    }

    /// <summary>
    /// Pops the negative bubble in two stages. It grows from zero to 1.5 over 0.5 s with the
    /// "sec-minus-1" sprite, then regrows from zero to 1 with the disabled sprite. The 1.5 s wait
    /// covers that 0.3 s tween before the reset.
    /// </summary>
    IEnumerator Negative_BubbleCLick()
    {
        tk2dSprite sprite = negative_obj.GetComponent<tk2dSprite>();
        StartCoroutine(thumbsAnimation(thumb_2));
        callParticle("pop effect", sprite.transform, 0, -.2f);
        sprite.transform.localScale = new Vector3(0, 0, 0);
        sprite.spriteId = sprite.GetSpriteIdByName("sec-minus-1");
        iTween.ScaleTo(sprite.gameObject, iTween.Hash("x", 1.5, "y", 1.5, "time", .5f));
        yield return new WaitForSeconds(.5f);

        sprite.transform.localScale = new Vector3(0, 0, 0);
        sprite.spriteId = sprite.GetSpriteIdByName("disable_1_0");
        iTween.ScaleTo(sprite.gameObject, iTween.Hash("x", 1, "y", 1, "time", .3f));
        yield return new WaitForSeconds(1.5f);

        ResetBubbles();
    }

    /// <summary>
    /// A single press: "up" becomes "down" in the current sprite name, then reverts 0.1 s later, so
    /// the names must differ only in that word.
    /// </summary>
    IEnumerator thumbsAnimation(GameObject thumb)
    {
        tk2dSprite sprite = thumb.GetComponent<tk2dSprite>();
        sprite.spriteId = sprite.GetSpriteIdByName(sprite.CurrentSprite.name.Replace("up", "down"));
        yield return new WaitForSeconds(.1f);
        sprite.spriteId = sprite.GetSpriteIdByName(sprite.CurrentSprite.name.Replace("down", "up"));
    }

    void BlastBubble()
    {
        Transform bubble_container = transform.Find("bubble_container");
        // Bubbles are looked up by name, "bubble_fire_1" to "bubble_fire_9", so the container must
        // hold all nine or Find returns null.
        for (int i = 1; i <= 9; i++)
        {
            tk2dSprite sprite = bubble_container.Find("bubble_fire_" + i).GetComponent<tk2dSprite>();
            sprite.spriteId = sprite.GetSpriteIdByName("disable_1_0");
            StartCoroutine(thumbsAnimation(thumb_2));
            callParticle("pop effect", sprite.transform, 0, -.2f);
        }
    }

    private void onContinueClick()
    {
        PopupManager.sInstance.onBackButtonPressed();
    }

    /// <summary>
    /// Rebuilds the starting board and loops the demo. Bubble 5 gets the active sprite and its
    /// "power" child shown again, bubble 9 the skull sprite, and the rest the active sprite.
    /// </summary>
    void ResetBubbles()
    {
        transform.Find("bg/txt_continue").gameObject.SetActive(true);
        Transform bubble_container = transform.Find("bubble_container");

        for (int i = 1; i <= 9; i++)
        {
            tk2dSprite sprite = bubble_container.Find("bubble_fire_" + i).GetComponent<tk2dSprite>();
            if (i == 5)
            {
                sprite.spriteId = sprite.GetSpriteIdByName("active_1_0");
                sprite.transform.Find("power").gameObject.SetActive(true);
            }
            else if (i == 9)
            {
                sprite.spriteId = sprite.GetSpriteIdByName("bubble-skull");
            }
            else
            {
                sprite.spriteId = sprite.GetSpriteIdByName("active_1_0");
            }
        }


        // The return to the skull uses a fixed 0.6 s instead of speed 7. Step 1 starts the cycle
        // again, so the demo repeats until the popup closes.
        iTween.MoveTo(Thumb, iTween.Hash("x", skull_obj.position.x + .2f,
                                         "y", skull_obj.position.y + .2f,
                                         "time", .6f,
                                         "easeType", iTween.EaseType.linear,
                                         "oncomplete", "thumbANimation",
                                         "oncompletetarget", gameObject,
                                         "oncompleteparams", 1,
                                         "ignoretimescale", true));
    }

    /// <summary>
    /// Takes a pooled particle by prefab name and places it at the target, shifted by `offset` on y
    /// and `zoffset` on z. A target at (1, 2, 0) with the defaults gives (1, 2, -0.2).
    /// </summary>
    void callParticle(string particle_name, Transform Go, float offset = 0, float zoffset = -0.2f)
    {
        Transform particle = s_classic_gameplay.sInstance.ParticlePool.Spawn(s_classic_gameplay.sInstance.ParticlePool.prefabs[particle_name]);
        particle.transform.position = new Vector3(Go.position.x, Go.position.y + offset, Go.position.z + zoffset);
        particle.gameObject.SetActive(true);
        // Returned to the pool after its ParticleSystem's duration, so the prefab must carry a
        // ParticleSystem on its root.
        StartCoroutine(despawnparticle(particle, particle.GetComponent<ParticleSystem>().duration));
    }

    IEnumerator despawnparticle(Transform particle, float time)
    {
        yield return new WaitForSeconds(time);
        // Unparented before despawn so the pooled instance doesn't stay attached to another
        // object.
        particle.parent = null;
        s_classic_gameplay.sInstance.ParticlePool.Despawn(particle.transform);

    }
}
