/*
 * Builds and caches the base URL that AssetBundles are fetched from, chosen by
 * AssetBundleConfig.LoadType, and maps the running platform to its bundle subfolder name. Each
 * value is computed on first read and kept once it is non-null. Later changes to
 * ResourceServerAddress or AssetVersion therefore do not alter an already built PlatformBaseUrl.
 */
using System;
using UnityEngine;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// AssetBundleユーティリティ
	/// </summary>
	public static class AssetBundleUtil
	{
		private static string platformBaseUrl = null;

		/// <summary>
		/// AssetBundle取得先URL
		/// </summary>
		public static string PlatformBaseUrl {
			get { return platformBaseUrl ?? (platformBaseUrl = GetAssetBundleUrl()); }
		}

		private static string platformFolderForAssetBundles;

		public static string PlatformFolderForAssetBundles {
			get { return platformFolderForAssetBundles ?? (platformFolderForAssetBundles = GetPlatformFolderForAssetBundles(Application.platform)); }
		}

		private static string resourceServerAddress;

		public static string ResourceServerAddress {
			get { return resourceServerAddress; }
			set { resourceServerAddress = value; }
		}

		// リソース取得先を決める
		private static string GetAssetBundleUrl()
		{
			string assetURL = null;

			if (AssetBundleConfig.Instance != null) {
				switch (AssetBundleConfig.LoadType) {
				case LoadType.Network:
					// ネットワークから取得する
					// ResourceServerAddressが設定されていればそれを優先する
					ResourceServerAddress = ResourceServerAddress ?? AssetBundleConfig.DefaultServerAddress;
					// The unset ResourceServerAddress is written back with the default, and it is
					// joined directly to the folder name, so it must end with a separator: server
					// "S/", folder "AB", version "1" on Android give "S/AB/1/Android".
					assetURL = string.Format("{0}{1}/{2}/{3}", ResourceServerAddress, AssetBundleConfig.AssetBundleFolderName, AssetBundleConfig.AssetVersion, PlatformFolderForAssetBundles);
					break;
				case LoadType.StreamingAssets:
					// StreamingAssetsから取得する
					assetURL = string.Format("{0}/{1}/{2}/{3}", Application.streamingAssetsPath, AssetBundleConfig.AssetBundleFolderName, AssetBundleConfig.AssetVersion, PlatformFolderForAssetBundles);
					break;
				case LoadType.ResourcesLoad:
					// プロジェクト直下のAssetBundleフォルダから取得する
					assetURL = string.Format("file://{0}/{1}/{2}", Application.dataPath.Replace("Assets", AssetBundleConfig.AssetBundleFolderName), AssetBundleConfig.AssetVersion, PlatformFolderForAssetBundles);
					break;
				}
			}

			// Null when the config asset is missing or the load type matches no case.
			return assetURL;
		}

		public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
		{
			switch (platform) {
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.WindowsPlayer:
				return "Windows";
			case RuntimePlatform.OSXPlayer:
				return "OSX";
			case RuntimePlatform.WebGLPlayer:
				return "WebGL";
			// The editor and other platforms get null, so PlatformFolderForAssetBundles recomputes
			// it on every read.
			default:
				return null;
			}
		}
	}
}
