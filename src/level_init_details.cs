/// <summary>
/// The settings of one level, read from Level.xml; each field is named after its attribute.
/// </summary>
public class level_init_details {
	/// <summary>
	/// Starting seconds of the clock; a won level's time played is this plus each tapped time
	/// bubble's timeontap, minus the seconds left.
	/// </summary>
	public int time;
	public int keys;
	public int skull;
	/// <summary>
	/// Seconds between skull moves; 0 means the skulls never move.
	/// </summary>
	public int skullMove;
	public int refillBubble;
	/// <summary>
	/// Taps that fill the progress bar; a full bar refills the board only while refillBubble is
	/// above 0.
	/// </summary>
	public int barFillValue;
	public int timeaddbubble;
	public int timeontap;
	public int doublebubble;
	public int joker;
	/// <summary>
	/// Seconds between infection spreads; 0 means the infection never spreads.
	/// </summary>
	public int infectionTime;
	public int infectionBubble;
	public int freezeBubble;
	public int clownBubble;
	public int totalBoard;
	/// <summary>
	/// One-based board the level starts on, clamped to the boards read.
	/// </summary>
	public int statBoard;
	public int blastBubble;
	public int coinBubble;
	/// <summary>
	/// Coins per coin bubble, multiplied by Constants.coinMultiplier.
	/// </summary>
	public int coinValue;

	/// <summary>
	/// Each argument is copied unchecked into its same-named field.
	/// </summary>
	public level_init_details(int time, int keys, int skull, int skullMove, int refillBubble, int barFillValue, int timeaddbubble, int timeontap,
		int doublebubble, int joker, int infectionTime, int infectionBubble, int freezeBubble, int clownBubble, int totalBoard, int statBoard,
		int blastBubble, int coinBubble, int coinValue) {
		this.time = time;
		this.keys = keys;
		this.skull = skull;
		this.skullMove = skullMove;
		this.refillBubble = refillBubble;
		this.barFillValue = barFillValue;
		this.timeaddbubble = timeaddbubble;
		this.timeontap = timeontap;
		this.doublebubble = doublebubble;
		this.joker = joker;
		this.infectionTime = infectionTime;
		this.infectionBubble = infectionBubble;
		this.freezeBubble = freezeBubble;
		this.clownBubble = clownBubble;
		this.totalBoard = totalBoard;
		this.statBoard = statBoard;
		this.blastBubble = blastBubble;
		this.coinBubble = coinBubble;
		this.coinValue = coinValue;
	}
}
