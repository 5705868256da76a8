#define ENABLE_ASSETBUNDLE_LOG

using UnityEngine;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// ログ(FastPath対策)。
	/// </summary>
	public static class AssetBundleLog
	{
		/// <summary>
		/// 通常のLog
		/// </summary>
		public static void Add(object log)
		{
			#if ENABLE_ASSETBUNDLE_LOG
			Debug.Log(log.ToString());
			#endif
		}
		/// <summary>
		/// 成功時のログ
		/// </summary>
		public static void Succeeded(string assetBundleName, string assetName = null, bool isAlreadyLoaded = false)
		{
			#if ENABLE_ASSETBUNDLE_LOG
			if (assetName == null) {
				if (!isAlreadyLoaded) {
					Format("Load Succeeded: {0}", assetBundleName);
				} else {
					Format("Load cached: {0}", assetBundleName);
				}
			} else {
				if (!isAlreadyLoaded) {
					Format("Load Succeeded: {0} - {1}", assetBundleName, assetName);
				} else {
					Format("Load Cached: {0} - {1}", assetBundleName, assetName);
				}
			}
			#endif
		}

		/// <summary>
		/// エラー時のログ
		/// </summary>
		public static void Error(string error, string assetBundleName, string assetName = null)
		{
			#if ENABLE_ASSETBUNDLE_LOG
			if (assetName == null) {
				Error(string.Format("{0}: {1}", error, assetBundleName));
			} else {
				Error(string.Format("{0}: {1} - {2}", error, assetBundleName, assetName));
			}
			#endif
		}

		/// <summary>
		/// 書式付きログ
		/// </summary>
		public static void Format(string format, params object[] logs)
		{}

		/// <summary>
		/// 複数ログの区切りを表示
		/// </summary>
		public static void AddLine()
		{
			#if ENABLE_ASSETBUNDLE_LOG
			Debug.Log("---");
			#endif
		}

		/// <summary>
		/// エラーログ
		/// </summary>
		public static void Error(object log)
		{
			#if ENABLE_ASSETBUNDLE_LOG
			Debug.LogError(string.Format("<color=red>{0}</color>", log.ToString()));
			#endif
		}
	}
}
