/*
 * Holds AssetBundle settings in a ScriptableObject loaded lazily from Resources under ConfigName.
 * The static properties read fields of that loaded asset, so each throws if no such asset exists.
 * AssetVersion can be overridden at runtime and falls back to defaultAssetVersion while the
 * override is null or empty.
 */
using UnityEngine;

namespace VELBEVEX.AssetBundle
{
	public class AssetBundleConfig : ScriptableObject
	{
		public const string ConfigName = "AssetBundleConfig";

		[SerializeField]
		private LoadType loadType;

		[SerializeField]
		private string assetBundleFolderName;

		[SerializeField]
		private string defaultServerAddress;

		[SerializeField]
		private float timeOutSeconds;

		[SerializeField]
		private bool isAppendHashName;

		[SerializeField]
		private string filenameExtension = string.Empty;

		[SerializeField]
		private string defaultAssetVersion;
		private static string assetVersion;
		private static AssetBundleConfig instance = null;

		public static AssetBundleConfig Instance {
			get {
				// Unity's bool test also treats a destroyed asset as missing, so it is reloaded
				// after being unloaded; a failed load leaves null and is retried on the next
				// access.
				instance = !instance ? Resources.Load<AssetBundleConfig>(ConfigName) : instance;
				return instance;
			}
		}

		public static LoadType LoadType {
			get { return Instance.loadType; }
		}

		public static string AssetBundleFolderName {
			get { return Instance.assetBundleFolderName; }
		}

		public static string DefaultServerAddress {
			get { return Instance.defaultServerAddress; }
		}

		public static float TimeOutSeconds {
			get { return Instance.timeOutSeconds; }
		}

		public static bool IsAppendHashName {
			get { return Instance.isAppendHashName; }
		}

		public static string FilenameExtension {
			get { return Instance.filenameExtension; }
		}

		public static string AssetVersion {
			get { return !string.IsNullOrEmpty(assetVersion) ? assetVersion : Instance.defaultAssetVersion; }
			set { assetVersion = value; }
		}
	}
}
