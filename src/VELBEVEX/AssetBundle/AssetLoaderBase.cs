/*
 * Loads asset bundles through one shared queue that handles one bundle at a time and is driven by
 * Unity's per-frame update. Initialize fetches the platform manifest first, and only then calls
 * StartRequest, whose two update streams end once the manifest is null. Subclass load calls are
 * queued as delegates on the static ManifestLoadedEvent, which the first stream drains each frame.
 * Those delegates call Request, which appends CachedAssetBundleData entries to cachedAssetList,
 * putting dependencies ahead of the bundle that needs them. The second stream takes the first
 * unfinished entry and passes it to the subclass's LoadBundle. On success it stores the bundle in
 * the entry, and on failure it routes the error through AssetLoader.RetryHandling.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;

namespace VELBEVEX.AssetBundle
{
	public abstract class AssetLoaderBase : MonoBehaviour
	{
		/// <summary>
		/// Static, so queued requests are shared by every loader instance; the pump copies and
		/// clears it before running the handlers.
		/// </summary>
		protected static event ManifestLoadedDelegate ManifestLoadedEvent;


		public virtual bool IsLoading
		{
			// Busy while a queued request has not been drained yet or any cached entry is
			// unfinished.
			get { return null != ManifestLoadedEvent || cachedAssetList.Any(l => !l.IsLoadCompleted); }
		}

		private const string ManifestBundleName = "AssetBundleManifest";	
		protected AssetBundleManifest assetBundleManifest;
		/// <summary>
		/// Entry currently handed to LoadBundle; while this or Exception is non-null no other entry
		/// starts, which keeps loads one at a time.
		/// </summary>
		protected CachedAssetBundleData loadingAsset;	
		/// <summary>
		/// Snapshot of loadingAsset taken at the start of each pump frame, so DownloadProgress can
		/// tell that the slot changed during this frame.
		/// </summary>
		protected CachedAssetBundleData previousAsset;
		public abstract void Load<T>(string assetBundleName, string assetName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object;
		public abstract void Load<T>(string assetBundleName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object;
		public abstract void LoadScene(string assetBundleName, string sceneName, LoadSceneMode sceneMode = LoadSceneMode.Additive, Action<Scene> completedEvent = null, Action<AssetBundleException> errorEvent = null);
		protected abstract void LoadManifest(string url, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent);
		protected abstract void LoadBundle(CachedAssetBundleData cachedAssetData, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent);
		
		public virtual AssetBundleException Exception
		{
			get;
			protected set;
		}

		public IEnumerable<CachedAssetBundleData> CachedAssetList { get { return cachedAssetList; } }
		/// <summary>
		/// Order matters because the pump always starts the first unfinished entry.
		/// </summary>
		protected LinkedList<CachedAssetBundleData> cachedAssetList = new LinkedList<CachedAssetBundleData>();



		public virtual void Initialize(Action completedEvent, Action<AssetBundleException> errorEvent)
		{
			// A loaded manifest means the pump is already running, so this finishes at once
			// instead of starting a second pair of streams.
			if (null != assetBundleManifest)
			{
				completedEvent();
				return;
			}
			var url = AssetBundleUtil.PlatformBaseUrl.UrlCombine(AssetBundleUtil.PlatformFolderForAssetBundles + AssetBundleConfig.FilenameExtension);
			AssetBundleLog.Format("LoadManifest: {0}", url);
			LoadManifest(url,
				bundle =>
				{ 
					if (null != bundle)
					{
						assetBundleManifest = bundle.LoadAsset<AssetBundleManifest>(ManifestBundleName);
						// Unload(false) frees the bundle but keeps the extracted manifest usable;
						// StartRequest has to come after the assignment because its streams stop
						// while the manifest is null.
						bundle.Unload(false);
						bundle = null;
						StartRequest();
						completedEvent();
					}
					else
					{
						errorEvent(new AssetBundleException(ErrorType.Null));
					}
				},
				ex =>
				{
					errorEvent(ex);
				});
		}

		public virtual void UnloadScene(string assetBundleName, string sceneName, bool isUnloadScene, Action completedEvent)
		{
			if (isUnloadScene)
			{
				// Bundle release waits until the async scene unload reports done or yields null.
				SceneManager.UnloadSceneAsync(sceneName)
					.AsAsyncOperationObservable()
					.First(o => null == o || o.isDone)
					.Subscribe(_ =>
					{
						Unload(assetBundleName);
						if (null != completedEvent)
						{
							completedEvent();
						}
					});
			}
			else
			{
				Unload(assetBundleName);
			}
		}

		public virtual CachedAssetBundleData Download(string assetBundleName, Action completedEvent, Action<AssetBundleException> errorEvent = null, RetryHandlingDelegate retryHandlingEvent = null)
		{
			// The bundle goes through the normal queue and is then passed straight to Unload, so
			// the caller only learns that fetching finished.
			return Request(assetBundleName, asset =>
				{
					Unload(assetBundleName);
					completedEvent();
				}, errorEvent, retryHandlingEvent);
		}

		public virtual float DownloadProgress()
		{
			// Differs only in a frame where the slot was filled or cleared after the pump's
			// snapshot; that frame reports 1, where a cleared slot would otherwise give 0.
			if (previousAsset != loadingAsset)
			{
				return 1;
			}
			return null != loadingAsset ? DownloadProgress(loadingAsset.AssetBundleName) : 0;
		}

		protected string GetAssetBundleUrl(string assetBundleName)
		{
			// For "UI/Title" this combines the base URL with "ui/title" and, when IsAppendHashName
			// is set, appends "_" plus the manifest hash looked up with the name as passed.
			var url = AssetBundleUtil.PlatformBaseUrl.UrlCombine(assetBundleName.ToLower());
			if (AssetBundleConfig.IsAppendHashName)
			{
				url = string.Format("{0}_{1}", url, assetBundleManifest.GetAssetBundleHash(assetBundleName));
			}
			return url;
		}

		public virtual float DownloadProgress(string assetBundleName)
		{
			var asset = cachedAssetList.FirstOrDefault(l => l.AssetBundleName.ToLower() == assetBundleName.ToLower());
			return null != asset ? asset.TotalProgress : 0;
		}

		public virtual bool IsAlreadyDownloaded(string assetBundleName, bool isDependencies = false)
		{
			if (null == assetBundleManifest)
			{
				return false;
			}
			// Counts as downloaded only if Unity's cache holds the manifest's hash for that URL;
			// with isDependencies every recursive dependency must pass the same test.
			if (false == Caching.IsVersionCached(GetAssetBundleUrl(assetBundleName), assetBundleManifest.GetAssetBundleHash(assetBundleName)))
			{
				return false;
			}
			if (isDependencies && GetDependenciesBundleName(assetBundleName).Any(dependencyAssetName => false == Caching.IsVersionCached(GetAssetBundleUrl(dependencyAssetName), assetBundleManifest.GetAssetBundleHash(dependencyAssetName))))
			{
				return false;
			}
			return true;
		}

		public virtual void Release()
		{
			// Releases every entry with force, and clearing the manifest ends both StartRequest
			// streams on their next frame.
			foreach (var asset in cachedAssetList)
			{
				asset.Release(true);
			}
			cachedAssetList.Clear();
			assetBundleManifest = null;
			ManifestLoadedEvent = null;
		}

		private void SetLoadingAssetFlag(CachedAssetBundleData asset)
		{
			loadingAsset = asset;
			loadingAsset.IsStartLoading = true;
		}

		protected void StartRequest()
		{
			// Copying and clearing the event before invoking it keeps handlers added while it runs
			// for the next frame, instead of wiping them.
			this.UpdateAsObservable()
				.TakeWhile(_ => null != assetBundleManifest)
				.Where(_ => null != ManifestLoadedEvent)
				.Subscribe(_ =>
					{
						var request = ManifestLoadedEvent;
						ManifestLoadedEvent = null;
						request();
					});

			// Each frame records previousAsset, then starts the first unfinished entry only if
			// nothing is loading and no error is waiting for a retry decision.
			this.UpdateAsObservable()
				.TakeWhile(_ => null != assetBundleManifest)
				.Do(_ => previousAsset = loadingAsset)
				.Where(_ => null == loadingAsset && null == Exception)
				.Select(_ => cachedAssetList.FirstOrDefault(l => false == l.IsLoadCompleted))
				.Where(asset => null != asset)
				.Subscribe(asset =>
				{
					SetLoadingAssetFlag(asset);
					var isAlreadyLoaded = IsAlreadyDownloaded(loadingAsset.AssetBundleName);
					LoadBundle(asset, 
						bundle =>
						{
							AssetBundleLog.Succeeded(loadingAsset.AssetBundleName, null, isAlreadyLoaded);
							// If the entry was released while its bundle was in flight, the bundle
							// is unloaded along with its objects instead of being stored.
							if (false == loadingAsset.IsReleased)
							{
								loadingAsset.LoadCompleted(bundle);
							}
							else
							{
								bundle.Unload(true);
							}
							loadingAsset = null;
						}, 
						ex =>
						{
							// Setting Exception halts the pump until one of the three handlers
							// below clears it.
							Exception = ex;
							AssetBundleLog.Error(ex.Message, loadingAsset.AssetBundleName);
							AssetLoader.RetryHandling(ex, 
								() =>
								{
									// Clears state only; the entry stays unfinished in the list,
									// so the pump picks it up again next frame.
									loadingAsset = null; 
									previousAsset = null;
									Exception = null;
								}, 
								() =>
								{
									// Exceptions from the entry's error callback are swallowed, so
									// the state below is still reset.
									try
									{
										loadingAsset.Error(ex);
									}
									catch{}
					                AssetBundleLog.Error("Error", loadingAsset.AssetBundleName);
									loadingAsset = null;
									previousAsset = null;
									Exception = null;
									// This path notifies the entry and then tears down the whole
									// loader.
									AssetLoader.Release();
								},
								() =>
								{
									try
									{
										loadingAsset.Error(ex);
									}
									catch{}
									AssetBundleLog.Error("Ignore", loadingAsset.AssetBundleName);
									// This path drops only the failed entry, so the queue moves
									// on.
									cachedAssetList.Remove(loadingAsset);
									loadingAsset = null;
									previousAsset = null;
									Exception = null;
								}, loadingAsset.RetryHandlingEvent);
						});
				});
		}

		protected CachedAssetBundleData Request(string assetBundleName, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent = null)
		{
			// Case-insensitive lookup: a repeat request adds its callbacks to the existing entry
			// rather than creating a second one.
			var assetData = cachedAssetList.FirstOrDefault(l => l.AssetBundleName.ToLower() == assetBundleName.ToLower());
			if (null != assetData)
			{
				assetData.Register(completedEvent, errorEvent);
			}
			else
			{
				// Each dependency is requested recursively with a no-op completion but the
				// caller's error handler, and it is added before this entry, so the pump loads it
				// first.
				var dependencies = assetBundleManifest.GetAllDependencies(assetBundleName);
				var dependenciesList = new List<CachedAssetBundleData>();
				foreach (var name in dependencies)
				{
					var req = Request(name, ab => {}, errorEvent, retryHandlingEvent);
					dependenciesList.Add(req);
				}
				assetData = new CachedAssetBundleData(assetBundleName, dependenciesList.ToArray(), completedEvent, errorEvent, retryHandlingEvent);
				cachedAssetList.AddLast(assetData);
			}

			return assetData;
		}

		protected void LoadFile<T>(string assetBundleName, string assetName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object
		{
			Request(assetBundleName,
				ab =>
		        {
		            var loadedAsset = ab.LoadAsset<T>(assetName);
		            if (null != loadedAsset)
		            {
		                completedEvent(loadedAsset);
		            }
		            else
		            {
		                errorEvent(new AssetBundleException(ErrorType.Null));
		                AssetBundleLog.Error("Null", assetBundleName, assetName);
		            }
		            // Auto-unload happens after either outcome, including the missing-asset case.
		            if (isAutoUnload)
		            {
		                Unload(assetBundleName);
		            }
				},
				err =>
				{
					Unload(assetBundleName);
					errorEvent(err);
				}, retryHandlingEvent);
		}

		protected void LoadSceneFile(string assetBundleName, string sceneName, LoadSceneMode sceneMode, Action<Scene> completedEvent, Action<AssetBundleException> errorEvent)
		{
			Request(assetBundleName,
				ab =>
				{
					// The scene is loaded by name only once its bundle is available; completion
					// polls isDone each frame and resolves the Scene by name.
					var async = SceneManager.LoadSceneAsync(sceneName, sceneMode);
					this.UpdateAsObservable()
						.First(_ => async.isDone)
						.Subscribe(_ => 
						{
							if (null != completedEvent)
							{
								completedEvent(SceneManager.GetSceneByName(sceneName));
							}
						});
				},
				err => 
				{
					Unload(assetBundleName);
					errorEvent(err);
				});
		}

		public void Unload(string mainAssetBundle, bool isForceRelease = false)
		{
			var lowerMainAssetBundle = mainAssetBundle.ToLower();
			// Only the entries that Release returns are removed; anything it keeps stays in the
			// list.
			var assetData = cachedAssetList.FirstOrDefault(l => l.AssetBundleName.ToLower() == lowerMainAssetBundle);
			
			if (null != assetData)
			{
				var releasedList = assetData.Release(isForceRelease);
				foreach (var expiredAsset in releasedList)
				{
					cachedAssetList.Remove(expiredAsset);
				}
			}
		}

		protected void SetManifestLoadedDelegate(ManifestLoadedDelegate manifestLoadedEvent)
		{
			// Requests only queue here; they run once a loaded manifest lets StartRequest drain
			// them.
			ManifestLoadedEvent += manifestLoadedEvent;
		}

		protected string[] GetDependenciesBundleName(string mainAssetBundleName)
		{
			var dependenciesList = new List<string>();
			// Recurses into each dependency before adding the direct list, and Distinct keeps the
			// first occurrence, so deeper names come first.
			var dependencies = assetBundleManifest.GetAllDependencies(mainAssetBundleName);
			foreach (var dependency in dependencies)
			{
				dependenciesList.AddRange(GetDependenciesBundleName(dependency));
			}
			dependenciesList.AddRange(dependencies);

			return dependenciesList.Distinct().ToArray();
		}
	}
}
