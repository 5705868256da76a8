/*
 * Fetches the manifest and bundles with WWW from AssetBundleUtil.PlatformBaseUrl. Every public
 * load call only queues a delegate through SetManifestLoadedDelegate. The base pump runs that
 * delegate once the manifest is loaded, and it then follows the shared LoadFile, LoadFiles or
 * LoadSceneFile path. LoadBundle copies progress into the cache entry each frame and ends the load
 * when the request is done or after a stall.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;

namespace VELBEVEX.AssetBundle
{
	public class AssetLoaderFromStreamingAssets : OptimizedAssetLoaderBase
	{
		public AssetLoaderFromStreamingAssets() { }

		private static AssetLoaderFromStreamingAssets instance = null;

		public static AssetLoaderFromStreamingAssets CreateInstance()
		{
			if (null == instance)
			{
				var go = new GameObject();
				instance = go.AddComponent<AssetLoaderFromStreamingAssets>();
				go.name = instance.GetType().ToString();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}

		public override void Load<T>(string assetBundleName, string assetName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent)
		{
			SetManifestLoadedDelegate(() =>
				{ 
					LoadFile(assetBundleName, assetName, isAutoUnload, completedEvent, errorEvent, retryHandlingEvent);
				});
		}

		public override void Load<T>(string assetBundleName, IEnumerable<string> assetNames, bool isAutoUnload, Action<T[]> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent)
		{
			SetManifestLoadedDelegate(() =>
			{
				// The bundle name is lowered here before it reaches LoadFiles.
				LoadFiles(assetBundleName.ToLower(), assetNames, isAutoUnload, completedEvent, errorEvent, retryHandlingEvent);
			});
		}

		public override void Load<T>(string assetBundleName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent)
		{
			SetManifestLoadedDelegate(() =>
				{
					// The asset name is the text after the last '/': "ui/title" loads "title", and
					// a name without '/' is used whole.
					var assetName = assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1);
					LoadFile(assetBundleName, assetName, isAutoUnload, completedEvent, errorEvent, retryHandlingEvent);
				});
		}

		public override void LoadScene(string assetBundleName, string sceneName, LoadSceneMode sceneMode = LoadSceneMode.Additive, Action<Scene> completedEvent = null, Action<AssetBundleException> errorEvent = null)
		{
			SetManifestLoadedDelegate(() =>
				{
					LoadSceneFile(assetBundleName, sceneName, sceneMode, completedEvent, errorEvent);
				});
		}

		public override void Release()
		{
			base.Release();
			// Releases cached entries and the manifest through the base, then destroys the
			// singleton's GameObject.
			Destroy(gameObject);
			instance = null;
		}

		protected override void LoadManifest(string url, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent)
		{
			var loadRequest = new WWW(url);
			this.UpdateAsObservable()
				.First(_ => loadRequest.isDone)
				.Subscribe(_ =>
					{
						var bundle = loadRequest.assetBundle;
						// The bundle is read before Dispose; a null bundle becomes a Null error.
						loadRequest.Dispose();
						if (null != bundle)
						{
							completedEvent(bundle);
						}
						else
						{
							errorEvent(new AssetBundleException(ErrorType.Null));
						}
					});
		}

		protected override void LoadBundle(CachedAssetBundleData cachedAssetData, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent)
		{
			var path = AssetBundleUtil.PlatformBaseUrl.UrlCombine(cachedAssetData.GetFilename(assetBundleManifest));
			var loadRequest = new WWW(path);
			// Stall timer: time accumulates while progress stays unchanged and resets whenever
			// progress moves, so a slow but moving download does not time out. With a 10-second
			// setting, progress stuck at 0.4 for 10 seconds ends the load.
			var stopTime = 0f;
			var progress = 0f;
			this.UpdateAsObservable()
				.Do(_ => 
				{
					if(progress == loadRequest.progress)
					{
						stopTime += Time.deltaTime;
					}
					else
					{
						progress = loadRequest.progress;
						stopTime = 0;
					}
				})
				.TakeWhile(_ => !loadRequest.isDone && stopTime < AssetBundleConfig.TimeOutSeconds)
				.Subscribe(p =>
					{
						cachedAssetData.Progress = loadRequest.progress;
					}, 
					() =>
					{
						// Runs both when the request finished and when the stall limit cut the
						// stream short; only the first case can succeed.
						if (loadRequest.isDone)
						{
							var bundle = loadRequest.assetBundle;
							if (null != bundle)
							{
								completedEvent(bundle);
							}
							else
							{
								errorEvent(new AssetBundleException(ErrorType.Null));
							}
						}
						else
						{
							errorEvent(new AssetBundleException(ErrorType.Timeout));
						}
						loadRequest.Dispose();
					});
		}
	}
}
