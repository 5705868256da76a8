/*
 * Base for loaders that fetch one AssetBundle and pull several named assets out of it in one pass.
 * LoadFiles is the shared request-and-extract routine available to concrete Load overrides.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// AssetLoader最適化用
	/// </summary>
	public abstract class OptimizedAssetLoaderBase : AssetLoaderBase
	{
		public abstract void Load<T>(string assetBundleName, IEnumerable<string> assetNames, bool isAutoUnload, Action<T[]> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object;

		protected void LoadFiles<T>(string assetBundleName, IEnumerable<string> assetNames, bool isAutoUnload, Action<T[]> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object
		{
			Request(assetBundleName
				, ab => {
					var ret = assetNames.Select(assetName => ab.LoadAsset<T>(assetName)).ToArray();
					// Succeeds if at least one asset loaded, and missing names stay null at their
					// own index so the order matches assetNames; only an all-null or empty result
					// reports ErrorType.Null.
					if (ret == null || !ret.Any(asset => asset != null)) {
						errorEvent(new AssetBundleException(ErrorType.Null));
						AssetBundleLog.Error("Null", assetBundleName);
					} else {
						completedEvent(ret);
					}
					// Auto-unload runs after either callback, and a failed request always unloads
					// the bundle before its error is reported.
					if (isAutoUnload) {
						Unload(assetBundleName);
					}
				}
				, err => {
					Unload(assetBundleName);
					errorEvent(err);
				}
				, retryHandlingEvent
			); 
		}
	}
}
