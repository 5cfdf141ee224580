/*
 * Makes a hint sprite pulse in alpha for as long as it is enabled.
 */
using UnityEngine;
using System.Collections;

public class s_hintBubbleAnimation : MonoBehaviour {

	private tk2dSprite  sprite;


	void OnEnable() {

		sprite = transform.GetComponent<tk2dSprite>();
		StartCoroutine (alphatoZero ());
	}

	IEnumerator alphatoZero () {
		// Fades from 1.0 toward 0.3 in steps of 0.075 every 0.05 s, rises back at half that speed,
		// then restarts itself, so the pulse never ends.
		for (float i = 1.0f; i >= 0.3f; i -= 0.075f) {
			sprite.color = new Color(1f,1f,1f,i);		
			yield return new WaitForSeconds(0.05f);
		}
		for (float i = 0.3f; i <= 1.0f; i += 0.075f) {
			sprite.color = new Color(1f,1f,1f,i);		
			yield return new WaitForSeconds(0.1f);
		}
		StartCoroutine (alphatoZero ());
		
		
	}
}
