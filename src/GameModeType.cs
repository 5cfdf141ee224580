/// <summary>
/// GameMode's three mode codes as an enum, with the same values.
/// </summary>
public enum GameModeType {
	CLASSIC = 1,
	MULTIPLAYER = 2,
	FUN = 3
}
