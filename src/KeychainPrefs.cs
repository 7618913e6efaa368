using UnityEngine;

/// <summary>
/// Values that outlive a reinstall on the device. There is no keychain here, so they are kept in
/// PlayerPrefs.
/// </summary>
public static class KeychainPrefs {
	public static int GetInt(string key, int defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}
}
