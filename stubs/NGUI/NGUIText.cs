// Stand-in for NGUI's NGUIText (text measuring with a fixed width per character, half the font
// size) and NGUITools.GetActive.
using UnityEngine;

public static class NGUIText
{
	public static int fontSize = 16;

	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
	}
}

public static class NGUITools
{
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}
}
