/*
 * Records which bubbles touch this chocolate piece: its collider reports trigger contacts for 0.2
 * s after Start and is then switched off.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class s_chocolate : MonoBehaviour
{
	public Transform chocolate_bubble;

	int bubbleNumber;
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	private IEnumerator Start ()
	{
	  yield return new WaitForSeconds(0.2f);
	  transform.GetComponent<Collider>().enabled = false;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.name.Contains("bubble") && !other.tag.Contains("disable") && other.tag != "chocolate" && !other.tag.Contains("bubble-gap") && !other.tag.Contains("blast"))
		{
			// All digits in the name are joined into the number, so "bubble12" gives 12; it goes
			// into the root's s_classic_gameplay adjacency list.
			bubbleNumber = Int32.Parse(Regex.Replace(other.name, "[^0-9]+", string.Empty));
			transform.root.GetComponent<s_classic_gameplay>().mlist_ChocolateAdjecentBubbles.Add(bubbleNumber);
		}
	}
}
