// Stand-in for NGUI's Localization: reads a KEY,English,... CSV table (first row the header; quoted
// fields may hold commas, quotes and line breaks) and answers the English text of a key.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static bool LoadCSV(TextAsset asset, bool merge)
	{
		if (asset == null) return false;
		List<List<string>> rows = ReadCSV(asset.text);
		if (rows.Count == 0) return false;
		int column = rows[0].IndexOf("English");
		if (column < 1) column = 1;
		if (!merge) mDictionary.Clear();
		for (int i = 1; i < rows.Count; ++i)
		{
			List<string> row = rows[i];
			if (row.Count > column && row[0].Length > 0) mDictionary[row[0]] = row[column];
		}
		return true;
	}

	/// <summary>The English text of key, or the key itself when the table lacks it.</summary>
	public static string Get(string key)
	{
		string text;
		if (key != null && mDictionary.TryGetValue(key, out text)) return text;
		return key;
	}

	static List<List<string>> ReadCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(field.ToString()); field.Length = 0; }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				row.Add(field.ToString()); field.Length = 0;
				if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
				row = new List<string>();
			}
			else field.Append(c);
		}
		row.Add(field.ToString());
		if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
		return rows;
	}
}
