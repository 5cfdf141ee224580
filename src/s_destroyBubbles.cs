using UnityEngine;

/// <summary>
/// Blast collider that pops bubbles it touches and cures infected ones; raw_columnDestroy picks the
/// row-and-column cross, otherwise the radius collider.
/// </summary>
public class s_destroyBubbles : MonoBehaviour {
	
	public bool raw_columnDestroy;				// boolean to alter bubble destroyers direction

	private Transform horizontal;				// horizontal raw value
	private Transform verticle;					// verticle raw value
	private Transform sphere;					// spher collider
	private GameObject shockwave2;				// shock wave particle
	private GameObject shockwave3;				// shock wave particle
	private GameObject shockwave4;				// shock wave particle
	private GameObject shockwave5;				// shock wave particle
	private GameObject fillbar_wave;			// wave impact
	
	void OnTriggerEnter(Collider other){
					// Just to remove any acdident where in a child gameobject is tagged as disable
		if(!other.transform.tag.Contains("disable") && !other.transform.tag.Contains("skull") && other.name.Contains("bubble") && !other.tag.Contains("bubble-gap")){
			// Disabled, skull and gap objects are skipped, and a name must contain "bubble" to be
			// popped.
			s_classic_gameplay.sInstance.onBubbleClick(other.transform, 1);
		}
		
		
		// bubbles effected by infection
		if(other.transform.tag.Contains("chocolate")){
			
			//.. storing bubble number on which the collider has apprached...
			int infectedBubbleIndex = s_classic_gameplay.sInstance.mlist_ChocolateBubbles.FindIndex(delegate(bubbleDetails details) {
				// Bubble names are expected as "prefix_number"; a name without an underscore
				// throws, and FindIndex returns -1 when the number is not listed, which makes the
				// later indexing throw.
				return details.bubbleNumber == (int.Parse(other.name.Split(new char[]{'_'})[1]));
			});
			
			//... retriving sprite componenet for current bubble....
			tk2dSprite infectedBubbleSprite = other.GetComponent<tk2dSprite>();
			
			//...counting infection as an objective...
			s_classic_gameplay.sInstance.UpdateScore_xml("Infection", "default",1, 0);
			
			//... if bubble is scaled because of touch changing the sprite from active back to idle state...
			if(s_classic_gameplay.sInstance.mlist_ChocolateBubbles[infectedBubbleIndex].bubbleSprite == 0){
				// Random.Range with ints excludes the upper bound, so this picks "active_1" or
				// "active_2" only.
				infectedBubbleSprite.spriteId = infectedBubbleSprite.GetSpriteIdByName("active_" + Random.Range(1,3)+"_"+Constants.GamePlay_theme);
				infectedBubbleSprite.tag = "normal-active";
			}
			// else setting that bubble type with respective bubble-type-number
			else{
				infectedBubbleSprite.spriteId = s_classic_gameplay.sInstance.mlist_ChocolateBubbles[infectedBubbleIndex].bubbleSprite;
				infectedBubbleSprite.transform.tag = s_classic_gameplay.sInstance.mlist_ChocolateBubbles[infectedBubbleIndex].bubbleTag;
			}
			
			// removing infected bubble's index from list
			s_classic_gameplay.sInstance.mlist_ChocolateBubbles.RemoveAt(infectedBubbleIndex);
		}
	}
	
	/// <summary>
	/// The cross blast spawns one fill wave and four shockwaves moving left, right, down and up
	/// from this position; the radius blast only enables its sphere collider.
	/// </summary>
	void Start(){
		
		if(raw_columnDestroy){
			
			fillbar_wave = PopupManager.sInstance.SpawnObjectFromResource("Particles", "barfill_wave");
			fillbar_wave.transform.localPosition = this.transform.position;
			
			shockwave2 = PopupManager.sInstance.SpawnObjectFromResource("Particles", "bullet 2");
			shockwave2.transform.eulerAngles = new Vector3(0f, 0f, -90f);
			shockwave2.transform.localPosition = new Vector3(transform.position.x, transform.position.y, shockwave2.transform.position.z);
			// At speed 8 the horizontal waves cover 15 units in about 1.9 seconds and the vertical
			// ones 8 units in 1 second, both inside the 2 second cleanup below.
			iTween.MoveTo(shockwave2.gameObject, iTween.Hash("x", transform.position.x - 15f, "speed", 8, "easeType", iTween.EaseType.linear));
			
			shockwave3 = PopupManager.sInstance.SpawnObjectFromResource("Particles", "bullet 2");
			shockwave3.transform.eulerAngles = new Vector3(0f, 0f, 90f);
			shockwave3.transform.localPosition = new Vector3(transform.position.x, transform.position.y, shockwave3.transform.position.z);
			iTween.MoveTo(shockwave3.gameObject, iTween.Hash("x", transform.position.x + 15f, "speed", 8, "easeType", iTween.EaseType.linear));
			
			shockwave4 = PopupManager.sInstance.SpawnObjectFromResource("Particles", "bullet 2");
			shockwave4.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			shockwave4.transform.localPosition = new Vector3(transform.position.x, transform.position.y, shockwave4.transform.position.z);
			iTween.MoveTo(shockwave4.gameObject, iTween.Hash("y", transform.position.y - 8f, "speed", 8, "easeType", iTween.EaseType.linear));
			
			shockwave5 = PopupManager.sInstance.SpawnObjectFromResource("Particles", "bullet 2");
			shockwave5.transform.eulerAngles = new Vector3(0f, 0f, 180f);
			shockwave5.transform.localPosition = new Vector3(transform.position.x, transform.position.y, shockwave5.transform.position.z);
			iTween.MoveTo(shockwave5.gameObject, iTween.Hash("y", transform.position.y + 8f, "speed", 8, "easeType", iTween.EaseType.linear));
			
			// Shockwaves are spawned outside this object, so they must be removed explicitly;
			// OnDisable does the same if this object goes away first.
			Invoke("destroyShockWave", 2f);
			
			horizontal = transform.Find("horizontal");
			verticle = transform.Find("verticle");
			startColliderAimation1();
		}
		else{
			sphere = transform.Find("collider_3");
			startColliderAimation2();
		}
	}
		
	/// <summary>
	/// Null checks let this run twice, once from Invoke and once from OnDisable, and cover the
	/// radius mode where nothing was spawned.
	/// </summary>
	void destroyShockWave(){
		// destroying game-objects of shckWave
		if(fillbar_wave != null)Destroy(fillbar_wave.gameObject);
		if(shockwave2 != null)Destroy(shockwave2.gameObject);
		if(shockwave3 != null)Destroy(shockwave3.gameObject);
		if(shockwave4 != null)Destroy(shockwave4.gameObject);
		if(shockwave5 != null)Destroy(shockwave5.gameObject);
	}
	
	void OnDisable(){
		destroyShockWave();
	}
	
	/// <summary>
	/// Stretches the row collider to 150 on x and the column collider to 50 on y, then shrinks both
	/// back to 1 after 0.8 seconds, after the 0.7 second grow has finished.
	/// </summary>
	void startColliderAimation1(){ 
		
		horizontal.gameObject.SetActive(true);
		verticle.gameObject.SetActive(true);
		
		iTween.ScaleTo(horizontal.gameObject, iTween.Hash("x", 150, "time", 0.7f));
		iTween.ScaleTo(verticle.gameObject	, iTween.Hash("y", 50, "time", 0.7f));
		
		// diminishing the collider size after 0.8 seconds of the beginning 
		// so the colliders can be recycled and to give the creative effect as well
		iTween.ScaleTo(horizontal.gameObject, iTween.Hash("delay", 0.8f, "x", 1, "time", 0.1f));
		iTween.ScaleTo(verticle.gameObject	, iTween.Hash("delay", 0.8f, "y", 1, "time", 0.1f));
	}
	
	void startColliderAimation2(){
		sphere.gameObject.SetActive(true);
	}
}
