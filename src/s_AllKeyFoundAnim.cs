/*
 * Plays a timed celebration popup. It fades in and spins a background, two stars, a ribbon and a
 * key, holds for 2.4 seconds, then fades and shrinks them before destroying the screen popped from
 * PopupManager. OnEnable caches the child transforms under BG, and Start, the fade coroutines and
 * changeRibbon all depend on that, so OnEnable must run first. changeRibbon is the only public
 * entry point and swaps the ribbon title when the game mode type is 2.
 */
using System.Collections;
using UnityEngine;

public class s_AllKeyFoundAnim : MonoBehaviour {

    /// <summary>
    /// Container looked up on every enable; if no child named BG exists, the Find calls on it below
    /// throw.
    /// </summary>
    Transform BG;

    Transform blue_bg;
    Transform key;
    Transform ribbon;
    Transform star1;
    Transform star2;

    void OnEnable() {
        BG = transform.Find("BG");

        blue_bg = BG.Find("blue_bg");
        key = BG.Find("key");
        ribbon = BG.Find("ribbon");
        star1 = BG.Find("star1");
        star2 = BG.Find("star2");

        star2 = BG.Find("star2");
    }

    void OnDisable() {
    }

    /// <summary>
    /// Depends on ribbon from OnEnable, so it works only after the object has been enabled; it
    /// writes the title text directly, then assigns a locale ID to the same title.
    /// </summary>
    public void changeRibbon() {
        if (Constants.GAMEMODETYPE == 2) {
            ribbon.Find("title_txt").GetComponent<EasyFontTextMesh>().Text = "Opponent Wins";
            LocaleManager.instance.SetLocaleTextID(ribbon.Find("title_txt").gameObject, "multiplayer_message_11");
        }
    }

    // Use this for initialization
    IEnumerator Start() {

        StartCoroutine(MyFadeSprite(blue_bg));
        StartCoroutine(MyFade(star1));
        StartCoroutine(MyFade(star2));
        StartCoroutine(MyFade(ribbon));
        StartCoroutine(MyFadeSprite(key));

        // Grows the whole popup to scale 1 over 0.4 seconds. The stars and background spin without
        // end, in opposite directions, while the stars drift for 5 seconds, which is longer than
        // the 2.4 second hold, so they are still moving when the fade-out starts.
        iTween.ScaleTo(transform.gameObject, iTween.Hash("x", 1, "y", 1, "time", 0.4f, "easeType", iTween.EaseType.linear));
        iTween.RotateTo(star1.gameObject, iTween.Hash("z", 720f, "speed", 60, "loopType", iTween.LoopType.loop, "easeType", iTween.EaseType.linear));
        iTween.RotateTo(star2.gameObject, iTween.Hash("z", -720f, "speed", 60, "loopType", iTween.LoopType.loop, "easeType", iTween.EaseType.linear));
        iTween.RotateTo(blue_bg.gameObject, iTween.Hash("z", -720f, "speed", 30, "loopType", iTween.LoopType.loop, "easeType", iTween.EaseType.linear));
        iTween.MoveTo(star1.gameObject, iTween.Hash("islocal",true,"x", -2.3f, "y", 1f, "time", 5f, "loopType", iTween.LoopType.none, "easeType", iTween.EaseType.linear));
        iTween.MoveTo(star2.gameObject, iTween.Hash("islocal",true,"x", 1.2f, "y", 2.3f, "time", 5f, "loopType", iTween.LoopType.none, "easeType", iTween.EaseType.linear));

        yield return new WaitForSeconds(2.4f);
        EasyFontTextMesh txt = ribbon.Find("title_txt").GetComponent<EasyFontTextMesh>();
        txt.EnableOutline = false;
        StartCoroutine(MyFadeOutEasy(txt));
        // Shrinks to half size in 0.4 seconds and hides the title through on_Complete; the 0.7
        // second wait below outlasts this tween before the popup's screen is destroyed.
        iTween.ScaleTo(transform.gameObject, iTween.Hash("x", 0.5, "y", 0.5, "time", 0.4f, "easeType", iTween.EaseType.linear, "oncomplete", "on_Complete", "oncompletetarget", transform.gameObject));
        StartCoroutine(MyFadeOutSprite(blue_bg));
        StartCoroutine(MyFadeOut(star1));
        StartCoroutine(MyFadeOut(star2));
        StartCoroutine(MyFadeOut(ribbon));
        StartCoroutine(MyFadeOutSprite(key));

        yield return new WaitForSeconds(0.7f);

        Destroy(PopupManager.sInstance.popScreen());

    }
    
    void on_Complete() {
        ribbon.Find("title_txt").gameObject.SetActive(false);
    }

    IEnumerator MyFade(Transform go) {
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        // Alpha climbs 0.5, 0.54 and so on in about 13 steps of roughly one frame each; the next
        // value, about 1.02, fails the test, so the last alpha is near 0.98.
        for (var i = 0.5f; i <= 1f; i += 0.04f) {
            sprite.color = new Color(1f, 1f, 1f, i);
            yield return new WaitForSeconds(0);
        }
    }

    IEnumerator MyFadeOut(Transform go) {
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        // Reverse of MyFade for tk2d sprites: starting at 0.5 and going down by 0.04, it ends near
        // 0.02 after about 13 frames.
        for (var i = 0.5f; i >= 0f; i -= 0.04f) {
            sprite.color = new Color(1f, 1f, 1f, i);
            yield return new WaitForSeconds(0);
        }
    }

    IEnumerator MyFadeSprite(Transform go) {
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        for (var i = 0.5f; i <= 1f; i += 0.04f) {
            sprite.color = new Color(1f, 1f, 1f, i);
            yield return new WaitForSeconds(0);
        }
    }

    IEnumerator MyFadeOutSprite(Transform go) {
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        for (var i = 0.5f; i >= 0f; i -= 0.04f) {
            sprite.color = new Color(1f, 1f, 1f, i);
            yield return new WaitForSeconds(0);
        }
    }

    IEnumerator MyFadeOutEasy(EasyFontTextMesh text) {
        for (var i = 0.5f; i >= 0f; i -= 0.1f) {

            text.FontColorTop = new Color(1f, 1f, 1f, i);
            text.FontColorBottom = new Color(1f, 1f, 1f, i);
            text.Text = text.Text;

            // On the 0.1 step and the final near-zero step, the colours are forced to full
            // transparency, which absorbs float drift from repeated subtraction.
            if (i < 0.2) {
                text.FontColorTop = new Color(1f, 1f, 1f, 0f);
                text.FontColorBottom = new Color(1f, 1f, 1f, 0f);
            }

            yield return new WaitForSeconds(0);
        }
    }

}
