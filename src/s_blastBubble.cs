/*
 * Drives one blast bubble. It grows to 1.9 times its size and is destroyed after 0.2 seconds,
 * leaving a 1.5 second explosion effect just in front of it at z minus 0.2. Every collider its
 * trigger touches during that time is handled by type through s_classic_gameplay.sInstance.
 */
using UnityEngine;

//This script is responsible for exploding any blast  bubble and also to destroy other bubbles. 
public class s_blastBubble : MonoBehaviour {
	void Start () 
	{
		
		//Starts explotion of balst effect
		iTween.ScaleTo(transform.gameObject,iTween.Hash("x",1.9f,"y",1.9f,"time",0.2f));
		Destroy (transform.gameObject,0.2f);
		
		Transform explosion=PopupManager.sInstance.SpawnObjectFromResource("Particles", "explosion V 2").transform;
		explosion.parent=s_classic_gameplay.sInstance.Container.transform;
		explosion.position=new Vector3(transform.position.x,transform.position.y,transform.position.z-0.2f);
		explosion.gameObject.SetActive(true);
		Destroy(explosion.gameObject,1.5f);
	}
	
	//on trigger enter of any bubble the bubble destroy
	void OnTriggerEnter(Collider other) 
	{	
		// Another blast bubble starts its own blast, giving chain reactions.
		if(other.tag.Contains("blast-bubble"))
		{
			StartCoroutine(s_classic_gameplay.sInstance.onBlastClick(other.transform));
		}

		if(!other.transform.tag.Contains("disable") && !other.transform.tag.Contains("skull"))
		{
			// Ordinary bubbles are cleared through onBubbleClick, while gaps, frozen ones,
			// disabled ones and skulls are left out. In game mode 1 a goal counter advances, with
			// one more for jokers.
			if(other.name.Contains("bubble") && !other.tag.Contains("bubble-gap") && !other.tag.Contains("freeze-active") && !other.tag.Contains("blast-bubble"))
			{
				if(Constants.GAMEMODETYPE == 1)
				{
					GameDataManager.setGameplayGoals(7,1);
					if(other.transform.tag.Contains("joker"))
					{
						GameDataManager.setGameplayGoals(6,1);
					}
				}
				s_classic_gameplay.sInstance.onBubbleClick(other.transform,2);
			}
		}
		
		
		if(other.transform.tag.Contains("chocolate"))
		{
			// The bubble number is the part of the name after the first underscore, so "bubble_12"
			// gives 12. An entry with that number must be in mlist_ChocolateBubbles.
			int index=s_classic_gameplay.sInstance.mlist_ChocolateBubbles.FindIndex(details => details.bubbleNumber == int.Parse(other.name.Split(new char[]{'_'})[1]));
			tk2dSprite spriteChild=other.GetComponent<tk2dSprite>();
			
			
			//UPDATE SCORE_XML
			s_classic_gameplay.sInstance.UpdateScore_xml("Infection","default",1,0);
			
			// A saved sprite of 0 means there is nothing to restore, so a random active sprite is
			// picked, since Random.Range(1,3) yields 1 or 2. Otherwise the saved sprite and tag
			// come back. The entry is then removed so it is restored only once.
			if(s_classic_gameplay.sInstance.mlist_ChocolateBubbles[index].bubbleSprite == 0)
			{
				spriteChild.spriteId=spriteChild.GetSpriteIdByName("active_"+Random.Range(1,3)+"_"+Constants.GamePlay_theme);
				spriteChild.tag="normal-active";
			}
			else
			{
				spriteChild.spriteId=s_classic_gameplay.sInstance.mlist_ChocolateBubbles[index].bubbleSprite;
				spriteChild.transform.tag=s_classic_gameplay.sInstance.mlist_ChocolateBubbles[index].bubbleTag;
			}
			
			s_classic_gameplay.sInstance.mlist_ChocolateBubbles.RemoveAt(index);
		}
		if(other.transform.tag.Contains("skull"))
		{
			s_classic_gameplay.sInstance.destroySkullOnBlast(other.transform,true);
		}
		
		
	}
	
}
