/*
 * Picks the entry of texts for the stored "language" preference, which defaults to 0.
 */
using UnityEngine;

public class MLUtils
{
	public static string GetText(string[] texts)
	{
		int l = PlayerPrefs.GetInt("language", 0);
		return texts[l];
	}
}
