// Stand-in for the cloud key-value store: a working local replacement. Values live in memory, 0
// for a key never set; Save writes them all to one file (JCLOUDDATA_FILE, by default
// cloud.jcloud in the working folder), which the first access reads back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public static class JCloudData
{
	private static Dictionary<string, string> values;

	private static string FilePath
	{
		get { return Environment.GetEnvironmentVariable("JCLOUDDATA_FILE") ?? "cloud.jcloud"; }
	}

	private static Dictionary<string, string> Values
	{
		get
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int separator = line.IndexOf('=');
						if (separator > 0)
						{
							values[line.Substring(0, separator)] = line.Substring(separator + 1);
						}
					}
				}
			}
			return values;
		}
	}

	internal static void Forget()
	{
		values = null;
	}

	public static int GetInt(string key)
	{
		string value;
		return Values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
	}

	public static void SetInt(string key, int value)
	{
		Values[key] = value.ToString(CultureInfo.InvariantCulture);
	}

	public static float GetFloat(string key)
	{
		string value;
		return Values.TryGetValue(key, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : 0f;
	}

	public static void SetFloat(string key, float value)
	{
		Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
	}

	public static bool Save()
	{
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> entry in Values)
		{
			lines.Add(entry.Key + "=" + entry.Value);
		}
		File.WriteAllLines(FilePath, lines);
		return true;
	}
}
