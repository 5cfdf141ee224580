/// <summary>
/// A bubble changed by a freeze, key or infection effect, with what it was before, so it can be restored:
/// the owner (freeze or key bubble) number, the bubble's tag, its number and its sprite id.
/// </summary>
public class bubbleDetails {
	public int ownerBubbleNumber;
	public string bubbleTag;
	public int bubbleNumber;
	public int bubbleSprite;

	public bubbleDetails(int ownerBubbleNumber, string tag, int bubbleNumber, int spriteId) {
		this.ownerBubbleNumber = ownerBubbleNumber;
		bubbleTag = tag;
		this.bubbleNumber = bubbleNumber;
		bubbleSprite = spriteId;
	}
}
