/// <summary>
/// Int mode codes held in Constants.GAMEMODETYPE; a connected multiplayer match sets MULTIPLAYER.
/// </summary>
public static class GameMode {
	public const int CLASSIC = 1;
	public const int MULTIPLAYER = 2;
	public const int FUN = 3;
}
