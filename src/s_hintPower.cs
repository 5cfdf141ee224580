/*
 * Places a hint on a key bubble in two phases. For its first 0.2 s the trigger collects the
 * numbers of the eligible bubbles it overlaps. Start then turns off the collider, jumps to a
 * random collected bubble and turns the collider back on, so the bubbles overlapping the new spot
 * trigger again. In this second phase each non-key neighbour is recorded in
 * mlist_keyAdjecentBubble, given one hint object, removed from skull generation and has its
 * animation stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class s_hintPower : MonoBehaviour {
	public int key_bubble;
	private bool key_selected;
	private List<int> mlist_keyBubbles;
	private int bubble_number;
	
	void OnEnable () {
		// Created in OnEnable so the list exists before the first trigger event arrives.
		mlist_keyBubbles = new List<int>();

	}
	
	IEnumerator Start () {
		yield return new WaitForSeconds (0.2f);
		// Turning the collider off during the move and on again after it makes the overlaps at the
		// new position arrive as fresh trigger entries.
		transform.GetComponent<Collider>().enabled = false;
		// If nothing was collected, the collider stays off and no hint is placed.
		if (mlist_keyBubbles != null && mlist_keyBubbles.Count > 0) {
			int randomIndex = UnityEngine.Random.Range (0, mlist_keyBubbles.Count);
			transform.position = s_classic_gameplay.sInstance.Container.Find ("bubble_" + mlist_keyBubbles [randomIndex]).position;
			key_bubble = mlist_keyBubbles [randomIndex];
			mlist_keyBubbles.Clear ();
			key_selected = true;
			transform.GetComponent<Collider>().enabled = true;

		}

	}

    void OnTriggerEnter(Collider other) {

		if(other.name.Contains("bubble") && !other.tag.Contains("bubble-gap")  && !other.tag.Contains("skull") && !other.tag.Contains("disable")) {
		
			if(key_selected == false) {
				if(other.tag.Contains("Keybubble")) {
					// bubble_number keeps the last Keybubble-tagged bubble seen while collecting,
					// and it is the value stored with each neighbour later.
					bubble_number = int.Parse(other.name.Split('_')[1]);
				}
				mlist_keyBubbles.Add(int.Parse(other.name.Split('_')[1]));           
				
			}
			else if(!other.GetComponent<tk2dSprite>().CurrentSprite.name.Contains("key")){
				// The name check stops a bubble from getting a second hint marker or a duplicate
				// entry.
				if(s_classic_gameplay.sInstance.Container.Find("hint_bubble_" + other.name.Split('_')[1])  == null) {
					s_classic_gameplay.sInstance.mlist_keyAdjecentBubble.Add (new bubbleDetails(bubble_number,other.tag,int.Parse(other.name.Split('_')[1]),other.GetComponent<tk2dSprite>().spriteId));
					
					Transform hint = Instantiate(s_classic_gameplay.sInstance.GO_hint);
					hint.name = "hint_bubble_" + other.name.Split('_')[1];
					hint.transform.parent = s_classic_gameplay.sInstance.Container;
					hint.transform.position = other.transform.position;
				}
				if(s_classic_gameplay.sInstance.mlist_SkullGeneration.Contains(int.Parse(other.name.Split('_')[1]))) {
					s_classic_gameplay.sInstance.mlist_SkullGeneration.RemoveAt(s_classic_gameplay.sInstance.mlist_SkullGeneration.IndexOf(int.Parse(other.name.Split('_')[1])));
				}
				if(other.transform.GetComponent<tk2dSpriteAnimator>() != null) {
					other.transform.GetComponent<tk2dSpriteAnimator>().Stop();
				}


				
			}
		}
	}
}
