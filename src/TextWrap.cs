using System;
using UnityEngine;

/// <summary>
/// Breaks a TextMesh's text into lines at spaces so that no line is wider than maxWidth (world
/// units). The line length in characters comes from the measured width of the whole text.
/// </summary>
public class TextWrap : MonoBehaviour
{
	public float maxWidth = 5f;

	public void Wrapping()
	{
		TextMesh tMesh = GetComponent<TextMesh>();
		tMesh.text = tMesh.text.Replace("\n", " ");
		float width = GetComponent<MeshRenderer>().bounds.size.x;
		if (width <= maxWidth) {
			return;
		}
		int lineLength = Mathf.Max(1, (int)(tMesh.text.Length * maxWidth / width));
		string wrapped = string.Empty;
		string line = string.Empty;
		foreach (string word in tMesh.text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
			if (line.Length > 0 && line.Length + 1 + word.Length > lineLength) {
				wrapped += line + "\n";
				line = word;
			} else {
				line = (line.Length > 0) ? line + " " + word : word;
			}
		}
		tMesh.text = wrapped + line;
	}
}
