/*
 * Runs the one-screen tutorial for a power-up, shown only on levels 6, 15, 20 and 24, each with
 * its own panel and power. While enabled it marks gameplay help as running, routes every tap
 * through a raycast from PopupManager's UI camera, and fills the panel text from the current help
 * XML node in English or from locale IDs otherwise. The first tap on "txt_continue" hides the
 * panel, shows "button_next" and starts a looping thumb animation that points at a "mask" placed
 * for that level. A tap on the mask fires the level's power in "p_gameplay_classic" and closes the
 * popup. Disabling it restarts the level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class s_powerHelp : MonoBehaviour
{
    /// <summary>
    /// Step counter for OnNextButtonClick; OnEnable resets it to 1 each time the popup opens.
    /// </summary>
    private int currentPowerHelp;

    /// <summary>
    /// Seconds of click lock in onButtonClick; the tap effect on the button runs for half of it
    /// (0.5 s).
    /// </summary>
    private float delay = 1.0f;
    /// <summary>
    /// Kept as fields and overwritten by every tap; nothing reads them between taps.
    /// </summary>
    Ray ray;
    RaycastHit hit;
    /// <summary>
    /// Guards that let freeze and key hint fire at most once. They are set below and never cleared
    /// in this class, so they last for this component's lifetime, not per enable.
    /// </summary>
    private bool freeze_called;
    private bool hint_called;

    /// <summary>
    /// One panel per power, each expected to have a child "text_1" with a TextMesh and, for
    /// non-English locales, a LocaleText.
    /// </summary>
    public Transform onfire_power;
    public Transform hammer_power;
    public Transform freeze_Power;
    public Transform key_Locator;

    /// <summary>
    /// Turns on the help flag and the tap handlers, swaps in localized text, then shows the one
    /// panel that matches the current level.
    /// </summary>
    void OnEnable()
    {
        s_classic_gameplay.isHelpRunning = true;
        // These are static events, so every += needs the matching -= in OnDisable, or a stale
        // handler stays registered after this popup goes away.
        Gesture.onTouchUpE += shortTapEvent;
        Gesture.onMouse1UpE += shortTapEvent;

        // help txt changed to locale
        s_classic_gameplay.sInstance.progress_bar.gameObject.SetActive(false);
        // Without a help node, all four texts keep whatever the prefab holds. The same pattern is
        // used for each panel: English takes the XML attribute, and any other locale resolves the
        // panel's own LocaleText ID.
        if (XMLParser.sInstance.currentHelpNode != null)
        {
            TextMesh helpText = onfire_power.Find("text_1").GetComponent<TextMesh>();

            if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
            {
                helpText.text = XMLParser.sInstance.currentHelpNode.Attribute("OnFireTxt").Value;
            }
            else
            {
                LocaleManager.instance.SetLocaleTextID(helpText.gameObject, helpText.transform.GetComponent<LocaleText>().TxtID);
            }

            helpText = null;

            helpText = hammer_power.Find("text_1").GetComponent<TextMesh>();

            if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
            {
                helpText.text = XMLParser.sInstance.currentHelpNode.Attribute("HammerTxt").Value;
            }
            else
            {
                LocaleManager.instance.SetLocaleTextID(helpText.gameObject, helpText.transform.GetComponent<LocaleText>().TxtID);
            }

            helpText = null;

            helpText = freeze_Power.Find("text_1").GetComponent<TextMesh>();

            if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
            {
                helpText.text = XMLParser.sInstance.currentHelpNode.Attribute("freezePowerTxt").Value;
            }
            else
            {
                LocaleManager.instance.SetLocaleTextID(helpText.gameObject, helpText.transform.GetComponent<LocaleText>().TxtID);
            }

            helpText = null;

            helpText = key_Locator.Find("text_1").GetComponent<TextMesh>();

            if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
            {
                helpText.text = XMLParser.sInstance.currentHelpNode.Attribute("KeyLocatorTxt").Value;
            }
            else
            {
                LocaleManager.instance.SetLocaleTextID(helpText.gameObject, helpText.transform.GetComponent<LocaleText>().TxtID);
            }

            helpText = null;
        }


        currentPowerHelp = 1;

        // Any level other than 6, 15, 20 or 24 activates no panel, and the tap handler likewise
        // does nothing for those levels.
        switch (Constants.CURRENT_LEVEL)
        {
            case 6:
                onfire_power.gameObject.SetActive(true);
                break;

            case 15:
                freeze_Power.gameObject.SetActive(true);
                // On the freeze level the shared "txtbox" is moved to z = -3 while the panel is
                // up. The continue branch of shortTapEvent puts it at z = -0.7.
                Transform txtBox = GameObject.Find("txtbox").transform;
                txtBox.localPosition = new Vector3(txtBox.localPosition.x,
                                                    txtBox.localPosition.y,
                                                    -3);
                break;

            case 20:
                hammer_power.gameObject.SetActive(true);
                break;

            case 24:
                key_Locator.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Undoes OnEnable in reverse: it clears the help flag, unsubscribes both handlers, and only
    /// then hands control back to gameplay through startLevel.
    /// </summary>
    void OnDisable()
    {
        s_classic_gameplay.isHelpRunning = false;
        Gesture.onTouchUpE -= shortTapEvent;
        Gesture.onMouse1UpE -= shortTapEvent;
        s_classic_gameplay.sInstance.startLevel();
    }

    void Enable_Click()
    {
        
    }

    /// <summary>
    /// Locks all popup clicks for `delay` seconds and queues Enable_Click for the same moment. A
    /// null button skips only the tap effect; the lock still applies.
    /// </summary>
    void onButtonClick(GameObject Go)
    {
        if (Go != null)
        {
            PopupManager.sInstance.AddButtonTapEffect(Go, delay / 2);
        }
        PopupManager.sInstance.disableClick(delay);
        Invoke("Enable_Click", delay);
    }

    /// <summary>
    /// Both tap sources end here. Only the first collider hit within 20 units counts, and its name
    /// picks the branch: continue or mask.
    /// </summary>
    void shortTapEvent(Vector2 pos)
    {
        ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
        // 1 << 9 selects layer 9 alone, and the inversion turns it into "every layer except 9", so
        // colliders on that layer never block the ray.
        int layerMask = 1 << 9;
        layerMask = ~layerMask;
        if (Physics.Raycast(ray, out hit, 20, layerMask))
        {
            // Matching uses Contains, so any object whose name includes "txt_continue" triggers
            // this branch.
            if (hit.transform.name.Contains("txt_continue"))
            {
                if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null)
                {
                    Camera.main.GetComponent<AudioSource>().Play();
                }
                // "button_next" must have children "mask" and "thumb". The mask's place along x
                // tells the player which power slot to tap.
                GameObject continueButton = transform.Find("button_next").gameObject;
                continueButton.SetActive(true);
                Transform mask = continueButton.transform.Find("mask");
                GameObject thumb = continueButton.transform.Find("thumb").gameObject;

                switch (Constants.CURRENT_LEVEL)
                {
                    case 6:
                        onfire_power.gameObject.SetActive(false);
                        // The x values for levels 6, 15, 20 and 24 are -2.8, -1.95, -1.1 and
                        // -0.15. y scales with the aspect multiplier, so a multiplier of 1.2 gives
                        // y = -4.5 × 1.2 = -5.4.
                        mask.transform.localPosition = new Vector3(-2.8f, -4.5f * CameraAspectSetter.CurrentCameraAspectMultiplier, 0.6f);
                        break;
                        
                    case 15:
                        freeze_Power.gameObject.SetActive(false);
                        Transform txtBox = GameObject.Find("txtbox").transform;
                        txtBox.localPosition = new Vector3(txtBox.localPosition.x,
                                                    txtBox.localPosition.y,
                                                    -.7f);
                        mask.transform.localPosition = new Vector3(-1.95f, -4.5f * CameraAspectSetter.CurrentCameraAspectMultiplier, 0.6f);
                        break;

                    case 20:
                        hammer_power.gameObject.SetActive(false);
                        mask.transform.localPosition = new Vector3(-1.1f, -4.5f * CameraAspectSetter.CurrentCameraAspectMultiplier, 0.6f);
                        break;

                    case 24:
                        key_Locator.gameObject.SetActive(false);
                        mask.transform.localPosition = new Vector3(-0.15f, -4.5f * CameraAspectSetter.CurrentCameraAspectMultiplier, 0.6f);
                        break;
                }
                // Started once per continue tap. A second continue tap starts another loop on the
                // same thumb.
                StartCoroutine(thumbsAnimation(thumb, mask));
            }

            else if (hit.transform.name.Contains("mask"))
            {
                switch (Constants.CURRENT_LEVEL)
                {
                    case 6:
                        //Call OnFire power here
                        if (GameObject.Find("p_gameplay_classic").transform.Find("power_container/power_1").GetComponent<iTween>() == null)
                        {
                            // iTween keeps an iTween component on an object while it tweens, so
                            // the tap effect is added only when the power button isn't already
                            // animating. Fire has no once-only guard, so each mask tap starts it
                            // again.
                            PopupManager.sInstance.AddButtonTapEffect(GameObject.Find("p_gameplay_classic").transform.Find("power_container/power_1").gameObject, .5f);
                        }
                        s_classic_gameplay.sInstance.StartOnFire();
                        break;

                    // The flag is checked before the button effect and the message. Later mask
                    // taps on level 15 skip both, but still play the sound and close the popup
                    // below.
                    case 15:
                        //Call freeze power here
                        if (freeze_called == false)
                        {
                            if (GameObject.Find("p_gameplay_classic").transform.Find("power_container/power_2").GetComponent<iTween>() == null)
                            {
                                PopupManager.sInstance.AddButtonTapEffect(GameObject.Find("p_gameplay_classic").transform.Find("power_container/power_2").gameObject, .5f);
                            }
                            freeze_called = true;
                            // RequireReceiver makes Unity log an error if no component on
                            // "p_gameplay_classic" has this method.
                            GameObject.Find("p_gameplay_classic").SendMessage("startFreezeTimerPowerCall", SendMessageOptions.RequireReceiver);
                        }
                        break;
                    case 20:
                        //Call Hammer power here
                        if (GameObject.Find("p_gameplay_classic").transform.Find("power_container/power_3").GetComponent<iTween>() == null)
                        {
                            PopupManager.sInstance.AddButtonTapEffect(GameObject.Find("p_gameplay_classic").transform.Find("power_container/power_3").gameObject, .5f);
                        }
                        // Hammer, like fire, has no once-only guard.
                        GameObject.Find("p_gameplay_classic").SendMessage("StartHammer", SendMessageOptions.RequireReceiver);
                        break;
                    case 24:
                        //Call Key Hint power here
                        if (hint_called == false)
                        {
                            if (GameObject.Find("p_gameplay_classic").transform.Find("power_container/power_4").GetComponent<iTween>() == null)
                            {
                                PopupManager.sInstance.AddButtonTapEffect(GameObject.Find("p_gameplay_classic").transform.Find("power_container/power_4").gameObject, .5f);
                            }
                            // Set before sending, so the hint is marked as used even if the
                            // receiver fails.
                            hint_called = true;
                            GameObject.Find("p_gameplay_classic").SendMessage("startHintPower", SendMessageOptions.RequireReceiver);
                        }
                        break;
                }

                // Sound and closing run for every level after any mask hit, including levels that
                // match no case.
                if (Constants.SOUND_STATUS == 1 && Camera.main.GetComponent<AudioSource>() != null)
                {
                    Camera.main.GetComponent<AudioSource>().Play();
                }
                PopupManager.sInstance.onBackButtonPressed();
            }
        }
    }

    /// <summary>
    /// Walks the panels in the order fire, hammer, key, freeze, showing one at a time. Step 4
    /// changes nothing, and step 5 destroys whatever screen PopupManager pops.
    /// </summary>
    private void OnNextButtonClick(Transform hit)
    {

        if (currentPowerHelp == 1)
        {
            onfire_power.gameObject.SetActive(false);
            hammer_power.gameObject.SetActive(true);
            currentPowerHelp = 2;
        }
        else if (currentPowerHelp == 2)
        {
            hammer_power.gameObject.SetActive(false);
            key_Locator.gameObject.SetActive(true);
            currentPowerHelp = 3;
        }
        else if (currentPowerHelp == 3)
        {
            key_Locator.gameObject.SetActive(false);
            freeze_Power.gameObject.SetActive(true);
            currentPowerHelp = 4;
        }
        else if (currentPowerHelp == 4)
        {

        }
        else if (currentPowerHelp == 5)
        {
            Destroy(PopupManager.sInstance.popScreen());
        }
    }

    /// <summary>
    /// One loop lasts about 2.2 s. The thumb glides for 2 s toward the mask (x + 0.2), shows a 0.1
    /// s "down" press, returns to "up" for 0.1 s, and snaps back to (0, -1.88, -0.5).
    /// </summary>
    IEnumerator thumbsAnimation(GameObject thumb, Transform mask)
    {
        iTween.MoveTo(thumb, iTween.Hash("x", mask.localPosition.x + .2f,
                                              "y", mask.localPosition.y,
                                              "time", 2f,
                                              "loopType", (iTween.LoopType.none)));
        // The wait matches the 2 s move time, so the press swap starts as the thumb arrives.
        yield return new WaitForSeconds(2f);                                                                   

        tk2dSprite sprite = thumb.GetComponent<tk2dSprite>();
        // The press works by renaming the current sprite, so the thumb sprite names must contain
        // "up" and "down" and be otherwise identical.
        sprite.spriteId = sprite.GetSpriteIdByName(sprite.CurrentSprite.name.Replace("up", "down"));
        yield return new WaitForSeconds(.1f);
        sprite.spriteId = sprite.GetSpriteIdByName(sprite.CurrentSprite.name.Replace("down", "up"));
        yield return new WaitForSeconds(.1f);
        thumb.transform.localPosition = new Vector3(0, -1.88f, -.5f);
        // Restarts itself with no end condition of its own, so the cycle repeats while this object
        // stays active.
        StartCoroutine(thumbsAnimation(thumb,mask));
    }
}
