/// <summary>
/// One board of a level from Level-design.xml (see the comment at the top of that file for the board format).
/// </summary>
public class leveldesign_details {
	public int totalBoard;
	public string board;

	public leveldesign_details(int totalBoard, string board) {
		this.totalBoard = totalBoard;
		this.board = board;
	}
}
