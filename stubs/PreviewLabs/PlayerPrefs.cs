// Stand-in for the PreviewLabs PlayerPrefs plugin (PreviewLabs.PlayerPrefs): a pass-through to UnityEngine.PlayerPrefs.
namespace PreviewLabs
{
	/// <summary>Keys and values, kept by <see cref="UnityEngine.PlayerPrefs"/>.</summary>
	public static class PlayerPrefs
	{
		public static bool HasKey(string key) => UnityEngine.PlayerPrefs.HasKey(key);

		public static string GetString(string key, string defaultValue = "") => UnityEngine.PlayerPrefs.GetString(key, defaultValue);

		public static void SetString(string key, string value) => UnityEngine.PlayerPrefs.SetString(key, value);

		public static int GetInt(string key, int defaultValue = 0) => UnityEngine.PlayerPrefs.GetInt(key, defaultValue);

		public static void SetInt(string key, int value) => UnityEngine.PlayerPrefs.SetInt(key, value);

		public static float GetFloat(string key, float defaultValue = 0f) => UnityEngine.PlayerPrefs.GetFloat(key, defaultValue);

		public static void SetFloat(string key, float value) => UnityEngine.PlayerPrefs.SetFloat(key, value);

		public static void DeleteKey(string key) => UnityEngine.PlayerPrefs.DeleteKey(key);

		public static void DeleteAll() => UnityEngine.PlayerPrefs.DeleteAll();

		/// <summary>Writes every key out.</summary>
		public static void Flush() => UnityEngine.PlayerPrefs.Save();
	}
}
