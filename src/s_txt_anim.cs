/*
 * Shows a floating coin or score label and then destroys its own object. setValue takes
 * "value;type": type 1 animates the coin text at once, and any other type animates the score text
 * after 1 s. If an object named p_mainscreen exists when the wait ends, the label is destroyed
 * without being shown.
 */
using UnityEngine;
using System.Collections;

public class s_txt_anim : MonoBehaviour
{
    string text;
    EasyFontTextMesh txt_score;
    EasyFontTextMesh txt_coin;

    void OnEnable()
    {
        txt_score = transform.Find("txt_score").GetComponent<EasyFontTextMesh>();
        txt_coin = transform.Find("txt_coin").GetComponent<EasyFontTextMesh>();

    }
    /// <summary>
    /// Example: "25;1" sets the coin text to "25". A missing ';' or a non-integer type makes the
    /// parse throw.
    /// </summary>
    void setValue(string text)
    {
        int type = int.Parse(text.Split(';')[1]);
        string value = text.Split(';')[0];
        if (type == 1) //COIN
        {
            txt_coin.Text = value;
            StartCoroutine(startAnim(0, txt_coin));
        }
        else // SCORE
        {
            txt_score.Text = value;
            StartCoroutine(startAnim(1, txt_score));
        }
    }

    IEnumerator startAnim(float wait, EasyFontTextMesh mesh)
    {
        yield return new WaitForSeconds(wait);
        if (GameObject.Find("p_mainscreen") == null)
        {
            // Only the score path waits 1 s, so this separates score (1) from coin (0).
            if (wait > 0.1f)
            {
                mesh.gameObject.SetActive(true);
                iTween.ScaleTo(transform.Find("txt_score").gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.3f, "loopType", iTween.LoopType.none, "EaseType", iTween.EaseType.linear));
                // Destruction is scheduled at 0.6 s, and the 0.1 s fade starts at 0.4 s, so it
                // finishes before the object is gone.
                Destroy(transform.gameObject, 0.6f);
                yield return new WaitForSeconds(0.4f);
                iTween.FadeTo(transform.Find("txt_score").gameObject, iTween.Hash("alpha", 0.2f, "time", 0.1f, "EaseType", iTween.EaseType.linear));
            }
            else
            {
                // The coin rises one unit over 0.5 s. It fades from 0.2 s to 0.5 s, ending just as
                // the scheduled Destroy fires.
                iTween.MoveTo(transform.gameObject, iTween.Hash("y", transform.localPosition.y + 1, "time", 0.5f, "loopType", iTween.LoopType.none, "EaseType", iTween.EaseType.linear));
                mesh.gameObject.SetActive(true);
                Destroy(transform.gameObject, 0.5f);
                yield return new WaitForSeconds(0.2f);
                iTween.FadeTo(transform.Find("txt_coin").gameObject, iTween.Hash("alpha", 0.1f, "time", 0.3f, "EaseType", iTween.EaseType.linear));
            }
        }
        else
        {
            Destroy(transform.gameObject);
        }
    }
}
