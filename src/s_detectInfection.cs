using UnityEngine;

/// <summary>
/// Either cures infected bubbles it touches, or, when detectFreeze is set, turns touched bubbles
/// into frozen ones tied to freezeBubbleNumber.
/// </summary>
public class s_detectInfection : MonoBehaviour {
	
	public bool detectFreeze;					// boolean to detect the collider associated with the freeze bubble
	public int freezeBubbleNumber;				// bubble number of that freeze bubble
	
	void OnTriggerEnter(Collider other){
		
		// when infection is to be imapct onto chocolate bubble
		if(!detectFreeze && other.tag.Contains("chocolate")){
			
			//.. storing bubble number on which the collider has apprached...
			int infectedBubbleIndex = s_classic_gameplay.sInstance.mlist_ChocolateBubbles.FindIndex(delegate(bubbleDetails details) {
				// Same "prefix_number" naming rule as the blast collider; an unlisted number gives
				// -1 and the list lookup below throws.
				return details.bubbleNumber == (int.Parse(other.name.Split(new char[]{'_'})[1]));
			});
			
			//... retriving sprite componenet for current bubble....
			tk2dSprite infectedBubbleSprite = other.GetComponent<tk2dSprite>();
			
			//...counting infection as an objective...
			s_classic_gameplay.sInstance.UpdateScore_xml("Infection", "default",1, 0);
			s_classic_gameplay.sInstance.callParticle("infected die", other.transform, 0f, -0.2f);
			
			if(Constants.GAMEMODETYPE == 1)
			{
				// Goals are logged only when game mode type is 1.
				GameDataManager.setGameplayGoals(5,1);//logging in objective only for the Challenge Mode
			}
			
			//... if bubble is scaled because of touch changing the sprite from active back to idle state...
			if(s_classic_gameplay.sInstance.mlist_ChocolateBubbles[infectedBubbleIndex].bubbleSprite == 0){
				// The upper bound is exclusive, so only variants 1 and 2 are chosen.
				infectedBubbleSprite.spriteId = infectedBubbleSprite.GetSpriteIdByName("active_" + Random.Range(1,3)+"_"+Constants.GamePlay_theme);
				infectedBubbleSprite.tag = "normal-active";
			}
			// else setting that bubble type with respective bubble-type-number
			else{
				infectedBubbleSprite.spriteId = s_classic_gameplay.sInstance.mlist_ChocolateBubbles[infectedBubbleIndex].bubbleSprite;
				infectedBubbleSprite.transform.tag = s_classic_gameplay.sInstance.mlist_ChocolateBubbles[infectedBubbleIndex].bubbleTag;
				// Clown bubbles need a fresh animator with the clown library; any old animator is
				// removed first so only one remains.
				if(infectedBubbleSprite.transform.tag.Contains("clown")){
					if(infectedBubbleSprite.GetComponent<tk2dSpriteAnimator>() != null){
						Destroy( infectedBubbleSprite.transform.GetComponent<tk2dSpriteAnimator>() );
					}
					tk2dSpriteAnimator	sprAnimator = infectedBubbleSprite.gameObject.AddComponent<tk2dSpriteAnimator>();
					sprAnimator.playAutomatically = true;
					sprAnimator.Library = Resources.Load("Animations/clown_animation", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
					sprAnimator.DefaultClipId = sprAnimator.GetClipIdByName(sprAnimator.Library.clips[0].name);
					// Starting at a random time up to 4 seconds keeps several clown bubbles from
					// animating in step.
					sprAnimator.PlayFrom(Random.Range(0f, 4f));
					sprAnimator = null;
				}
			}
			if(Constants.SOUND_STATUS == 1)
			{
				// Stopping before swapping the clip restarts the cure sound even if it is already
				// playing.
				s_classic_gameplay.sInstance.extra_bubbles.Find("infection_audio").GetComponent<AudioSource>().Stop();
				s_classic_gameplay.sInstance.extra_bubbles.Find("infection_audio").GetComponent<AudioSource>().clip = s_classic_gameplay.sInstance.infection_die;
				s_classic_gameplay.sInstance.extra_bubbles.Find("infection_audio").GetComponent<AudioSource>().Play();
			}
			// removing infected bubble's index from list
			s_classic_gameplay.sInstance.mlist_ChocolateBubbles.RemoveAt(infectedBubbleIndex);
		}
		
		// when fast effect range colldier to detect bubbles to be changed to freeze bubble
		if(detectFreeze && !other.tag.Contains("bubble-gap") && other.name.Contains("bubble") && !other.tag.Contains("skull") && !other.tag.Contains("freeze-active")){
			
			// killing the flow of bubble movement
			iTween.Stop(other.gameObject);
			
			// defining local scale of current bubble
			other.transform.localScale = Vector3.one;
			
			// storing sprite component
			tk2dSprite detectedBubbleSprite = other.GetComponent<tk2dSprite>();
			
			// storing data which can be changed in reults-screen
			s_classic_gameplay.sInstance.mlist_FreezeAdjecentBubbles.Add(new bubbleDetails(freezeBubbleNumber, other.tag, int.Parse(other.name.Split(new char[]{'_'})[1]), detectedBubbleSprite.spriteId));
			
			// in case if this is a skull box then removing the skull box particles and mechanism
			if(s_classic_gameplay.sInstance.mlist_SkullGeneration.Contains(int.Parse(other.name.Split(new char[]{'_'})[1]))){
				// The skull entry is removed so the frozen bubble no longer takes part in skull
				// generation.
				s_classic_gameplay.sInstance.mlist_SkullGeneration.RemoveAt(s_classic_gameplay.sInstance.mlist_SkullGeneration.IndexOf(int.Parse(other.name.Split(new char[]{'_'})[1])));
			}
			
			// getting sprite id and changing bubble's active sprite
			detectedBubbleSprite.spriteId = detectedBubbleSprite.GetSpriteIdByName("bubble-freeze-1");
			// An existing animator would keep playing the old clips, so it is replaced and the
			// freeze clip is started by hand; a new one relies on playAutomatically.
			if(other.transform.GetComponent<tk2dSpriteAnimator>() != null){
				Destroy(other.GetComponent<tk2dSpriteAnimator>());
				detectedBubbleSprite.spriteId = detectedBubbleSprite.GetSpriteIdByName("bubble-freeze-1");
				tk2dSpriteAnimator	sprAnimator = other.gameObject.AddComponent<tk2dSpriteAnimator>();
				sprAnimator.playAutomatically = true;
				sprAnimator.Library = Resources.Load("Animations/freeaze_bubble", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
				sprAnimator.DefaultClipId = sprAnimator.GetClipIdByName(sprAnimator.Library.clips[0].name);
				sprAnimator.Play();
				sprAnimator = null;
			}else{
				tk2dSpriteAnimator	sprAnimator = other.gameObject.AddComponent<tk2dSpriteAnimator>();
				sprAnimator.playAutomatically = true;
				sprAnimator.Library = Resources.Load("Animations/freeaze_bubble", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
				sprAnimator.DefaultClipId = sprAnimator.GetClipIdByName(sprAnimator.Library.clips[0].name);
				sprAnimator = null;
			}
			// changing the status as active freeze bubble
			other.tag = "freeze-active";
		}
	}
}
