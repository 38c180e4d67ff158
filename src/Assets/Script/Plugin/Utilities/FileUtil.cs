// Keeps text under a key in the device's PlayerPrefs.
using UnityEngine;

namespace Assets.Script.Plugin.Utilities
{
	public static class FileUtil
	{
		public static bool SavePlayerPrefs(string key, string data)
		{
			PlayerPrefs.SetString(key, data);
			PlayerPrefs.Save();
			return true;
		}

		public static string LoadPlayerPrefs(string key)
		{
			return PlayerPrefs.GetString(key);
		}
	}
}
