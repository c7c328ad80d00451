/*
 * Lazily loads a key/value text asset the first time Instance is read, then answers lookups by
 * section and key. Values are stored under "section/key"; keys that come before any header sit
 * under "/key".
 */
using System.Collections.Generic;
using UnityEngine;

// The plug-ins' settings for this platform, read from Resources/PluginPlatformData: "[Section]" lines, then "Key=Value" lines.
public class PluginPlatformData
{
	private static PluginPlatformData m_Instance;

	private Dictionary<string, string> m_Data = new Dictionary<string, string>();

	public static PluginPlatformData Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new PluginPlatformData();
				TextAsset asset = Resources.Load<TextAsset>("PluginPlatformData");
				if (asset != null)
				{
					m_Instance.Parse(asset.text);
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Lines are trimmed, so "\r" endings and indentation are ignored. The value is everything
	/// after the first '=', and a repeated key keeps its last value. For example, "[Ads]" followed
	/// by "Id = a=b" maps "Ads/Id" to "a=b".
	/// </summary>
	private void Parse(string i_Text)
	{
		string section = string.Empty;
		foreach (string rawLine in i_Text.Split('\n'))
		{
			string line = rawLine.Trim();
			if (line.StartsWith("[") && line.EndsWith("]"))
			{
				section = line.Substring(1, line.Length - 2);
			}
			else if (line.Contains("="))
			{
				int equal = line.IndexOf('=');
				m_Data[section + "/" + line.Substring(0, equal).Trim()] = line.Substring(equal + 1).Trim();
			}
		}
	}

	public string GetData(string i_Section, string i_Key)
	{
		string value;
		// A missing key gives "".
		return m_Data.TryGetValue(i_Section + "/" + i_Key, out value) ? value : string.Empty;
	}
}
