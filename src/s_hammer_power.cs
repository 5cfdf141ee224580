using UnityEngine;
using System.Collections;

public class s_hammer_power : MonoBehaviour {
	// Use this for initialization
	IEnumerator Start () {
		yield return new WaitForSeconds (0.15f);
		iTween.ScaleTo(transform.Find("Sprite").gameObject,iTween.Hash("x",0,"y",0,"time",0.8f ));
		iTween.ScaleTo(transform.Find("CounterText").gameObject,iTween.Hash("x",0,"y",0,"time",0.8f ));
	}
	
	// Update is called once per frame
	void Update () {
	}
}
