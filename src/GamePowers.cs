/// <summary>
/// An in-game power offered in a level: its type, the progress at which it appears, and the power id.
/// </summary>
public class GamePowers {
	public int type;
	public int progress;
	public int id;

	public GamePowers(int type, int progress, int id) {
		this.type = type;
		this.progress = progress;
		this.id = id;
	}
}
