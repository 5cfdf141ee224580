/*
 * On each enable, resets the text color, then over 0.5 seconds drops the text 0.5 units while
 * fading alpha to 0.3.
 */
using UnityEngine;

public class s_txtAnimation : MonoBehaviour
{
	void OnEnable()
	{
		iTween.Stop(gameObject);	
		transform.GetComponent<TextMesh>().GetComponent<MeshRenderer>().material.color = new Color(0.074f, 0.22f, 0.36f, 1);
		iTween.MoveTo(gameObject, iTween.Hash ("y", transform.localPosition.y - 0.5f, "time", 0.5f, "easeType", iTween.EaseType.linear));
		iTween.FadeTo(gameObject, iTween.Hash ("a", 0.3f, "time", 0.5f));
	}
}
