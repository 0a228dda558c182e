// Stand-in for EncryptedPlayerPrefs (not rebuilt): plain PlayerPrefs underneath; this stand-in does not encrypt.
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	public static int GetInt(string key, int defaultValue = 0)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}
}
