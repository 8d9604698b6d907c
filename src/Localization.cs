using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, read once from Resources/Localization (one KEY=text a line). A key the file
/// lacks is shown as the key itself.
/// </summary>
public class Localization
{
	private static Dictionary<string, string> strings;

	public static string Localize(string key)
	{
		if (Localization.strings == null)
		{
			Localization.strings = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("Localization") as TextAsset;
			foreach (string line in asset.text.Split('\n'))
			{
				int separator = line.IndexOf('=');
				if (separator > 0)
				{
					Localization.strings[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
				}
			}
		}
		string text;
		return Localization.strings.TryGetValue(key, out text) ? text : key;
	}
}
