/// <summary>
/// A goal (achievement) being counted during play: its store id, the count so far and its status (1 = completed).
/// </summary>
public class GamePlay_goalList {
	public string goalId;
	public int totalcount;
	public int status;

	public GamePlay_goalList(string goalId, int totalcount, int status) {
		this.goalId = goalId;
		this.totalcount = totalcount;
		this.status = status;
	}
}
