/// <summary>
/// One placeholder of a locale string (e.g. "###") and the value that replaces it.
/// </summary>
public class TextFormation
{
	public string Key;
	public string Value;

	public TextFormation(string key, string value)
	{
		Key = key;
		Value = value;
	}
}
