// Replacement for the PlayerPrefsX helper: string arrays kept in one PlayerPrefs string.
using UnityEngine;

public static class PlayerPrefsX
{
	const char Separator = '\u001f';

	public static bool SetStringArray(string key, string[] stringArray)
	{
		PlayerPrefs.SetString(key, string.Join(Separator.ToString(), stringArray));
		return true;
	}

	public static string[] GetStringArray(string key)
	{
		string stored = PlayerPrefs.GetString(key);
		return stored.Length == 0 ? new string[0] : stored.Split(Separator);
	}
}
