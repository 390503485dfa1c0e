using UnityEngine;

/// <summary>
/// PlayerPrefs whose values are stored as "value:check", the check being a hash of key and value,
/// so a value edited by hand (or copied from another key) reads as the caller's default.
/// </summary>
public static class HashedPlayerPrefs
{
	private const char SEPARATOR = ':';

	public static int GetInt(string key, int defaultValue)
	{
		string stored = PlayerPrefs.GetString(key, "");
		int separator = stored.LastIndexOf(SEPARATOR);
		if (separator < 0)
		{
			return defaultValue;
		}

		string value = stored.Substring(0, separator);
		int result;
		if (stored.Substring(separator + 1) != Check(key, value) || !int.TryParse(value, out result))
		{
			return defaultValue;
		}
		return result;
	}

	public static void SetInt(string key, int value)
	{
		string text = value.ToString();
		PlayerPrefs.SetString(key, text + SEPARATOR + Check(key, text));
	}

	public static bool GetBool(string key, bool defaultValue)
	{
		return GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		SetInt(key, value ? 1 : 0);
	}

	/// <summary>
	/// 32-bit FNV-1a over the characters; string.GetHashCode differs from run to run.
	/// </summary>
	private static string Check(string key, string value)
	{
		string text = key + SEPARATOR + value;
		uint hash = 2166136261;
		for (int i = 0; i < text.Length; i++)
		{
			hash = unchecked((hash ^ text[i]) * 16777619);
		}
		return hash.ToString("x8");
	}
}
