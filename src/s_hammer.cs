/*
 * Applies a hammer hit to each bubble collider it touches. A chocolate-infected bubble is first
 * cured, taking back its stored sprite and tag or a random active sprite. Eligible bubbles then go
 * to onBubbleClick, and freeze bubbles go through a separate call with a different code.
 */
using UnityEngine;
using System;

public class s_hammer : MonoBehaviour {
	public int freezeBubbleNumber;
	void OnTriggerEnter (Collider other) {
        if (other.tag.Contains("chocolate") ){
            // The bubble number is the part of the name after the first underscore, e.g.
            // 'bubble_12' gives 12; FindIndex returns -1 when nothing matches, so the list must
            // hold an entry for this bubble.
            int index = s_classic_gameplay.sInstance.mlist_ChocolateBubbles.FindIndex(details => details.bubbleNumber == int.Parse(other.name.Split('_')[1]));

			tk2dSprite infectedBubbleSprite = other.GetComponent<tk2dSprite>();
			s_classic_gameplay.sInstance.UpdateScore_xml("Infection","default",1,0);
        // A stored sprite id of 0 is treated as no sprite, so a random active sprite, variant 1 or
        // 2 of the current theme, is used instead.
        if(s_classic_gameplay.sInstance.mlist_ChocolateBubbles[index].bubbleSprite == 0)
        {
				infectedBubbleSprite.spriteId = infectedBubbleSprite.GetSpriteIdByName("active_"+UnityEngine.Random.Range(1,3)+"_"+Constants.GamePlay_theme);
				infectedBubbleSprite.tag = "normal-active";
        }else{
            infectedBubbleSprite.spriteId = s_classic_gameplay.sInstance.mlist_ChocolateBubbles[index].bubbleSprite;
					infectedBubbleSprite.transform.tag = s_classic_gameplay.sInstance.mlist_ChocolateBubbles[index].bubbleTag;
        }
        s_classic_gameplay.sInstance.mlist_ChocolateBubbles.RemoveAt(index);
        }
		// The tag is read after the cure above, so a cured bubble whose new tag is not excluded is
		// also clicked with 1 by the same hit.
		if(!other.tag.Contains("disable") && !other.tag.Contains("bubble-gap") && other.name.Contains("bubble") && !other.tag.Contains("skull") && !other.tag.Contains("freeze-active") && !other.tag.Contains("freeze-bubble")) {
		
			s_classic_gameplay.sInstance.onBubbleClick(other.transform ,1);
		}
		
		// Freeze bubbles are excluded above and are clicked here with 10 instead.
		if(other.tag.Contains("freeze-bubble")) {
			s_classic_gameplay.sInstance.onBubbleClick(other.transform ,10);
		}
	}
}
