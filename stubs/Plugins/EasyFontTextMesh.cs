// Replacement for the EasyFontTextMesh text component, written from the game's calls (not the maker's code): it holds the text and its look. Draws nothing.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour {
	public string Text = "";
	public float Size = 1f;
	public Color FontColorTop = Color.white;
	public Color FontColorBottom = Color.white;
	public bool EnableOutline;
}
