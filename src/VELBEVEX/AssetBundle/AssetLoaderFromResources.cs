/*
 * Serves load calls straight from Resources instead of bundles, so the base manifest, queue and
 * cache go unused. Load builds a Resources path from the bundle and asset names and hands it to
 * LoadResources. LoadResources polls the async request each frame, and when nothing is found it
 * retries with AssetLoader.Variants appended as extensions. A static count of in-flight requests
 * replaces the base IsLoading check.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;

namespace VELBEVEX.AssetBundle
{
	public class AssetLoaderFromResources : AssetLoaderBase
	{
		public  AssetLoaderFromResources() { }
		public override bool IsLoading { get { return 0 < loadingCount; } }

		/// <summary>
		/// Incremented per LoadAsync and decremented when that request finishes, before any variant
		/// retry counts itself again.
		/// </summary>
		private static int loadingCount = 0;
		private static AssetLoaderFromResources instance = null;

		/// <summary>
		/// Lazily creates one persistent GameObject holding the loader; later calls return it until
		/// Release clears it.
		/// </summary>
		public static AssetLoaderFromResources CreateInstance()
		{
			if (null == instance)
			{
				var go = new GameObject(typeof(AssetLoaderFromResources).ToString());
				instance = go.AddComponent<AssetLoaderFromResources>();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}

		public override void Initialize(Action completedEvent, Action<AssetBundleException> errorEvent)
		{
			completedEvent();
		}

		public override void Load<T>(string assetBundleName, string assetName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent)
		{
			// Bundle "chara" with asset "face" becomes the Resources path "chara/face"; the unload
			// and retry arguments are not used.
			LoadResources(string.Format("{0}/{1}", assetBundleName, assetName), completedEvent, errorEvent);
		}

		public override void Load<T>(string assetBundleName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent)
		{
			LoadResources(assetBundleName, completedEvent, errorEvent);
		}

		public override void LoadScene(string assetBundleName, string sceneName, LoadSceneMode sceneMode = LoadSceneMode.Additive, Action<Scene> completedEvent = null, Action<AssetBundleException> errorEvent = null)
		{
			var async = SceneManager.LoadSceneAsync(sceneName, sceneMode);
			this.UpdateAsObservable()
				.Where(_ => async.isDone)
				.Take(1)
				.Subscribe(_ => 
				{
					if (null != completedEvent)
					{
						completedEvent(SceneManager.GetSceneByName(sceneName));
					}
				});
		}

		public override void UnloadScene(string assetBundleName, string sceneName, bool isUnloadScene, Action completedEvent)
		{
			if (isUnloadScene)
			{
				SceneManager.UnloadSceneAsync(sceneName)
					.AsAsyncOperationObservable()
					.First(o => o.isDone)
					.Subscribe(_ =>
					{
						if (null != completedEvent)
						{
							completedEvent();
						}
					});
			}
		}

		public override CachedAssetBundleData Download(string assetBundleName, Action completedEvent, Action<AssetBundleException> errorEvent = null, RetryHandlingDelegate retryHandlingEvent = null)
		{
			// Resources LoadAsync这件事本身就很可以所以不需要预加载
			completedEvent();
			return null;
		}

		public override float DownloadProgress(string assetBundleName)
		{
			return 1;
		}

		public override bool IsAlreadyDownloaded(string assetBundleName, bool isDependencies = false)
		{
			return false;
		}

		public override void Release()
		{
			// Skips the base release and just discards the singleton and its GameObject.
			instance = null;
			Destroy(gameObject);
		}

		protected override void LoadManifest(string url, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent)
		{
			// 负责。。。没用的方法
		}

		protected override void LoadBundle(CachedAssetBundleData cachedAssetData, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent)
		{
			// 负责。。。没用的方法
		}

		private void LoadResources<T>(string resourcePath, Action<T> completedEvent, Action<AssetBundleException> errorEvent, int variantIndex = 0) where T : UnityEngine.Object
		{
			var loadRequest = Resources.LoadAsync<T>(resourcePath);
			loadingCount++;//不去修改
			this.UpdateAsObservable()
				.First(_ => loadRequest.isDone)
				.Select(_ => loadRequest.asset as T)
				.Subscribe(res =>
					{
						loadingCount--;
						if (null != res)
						{
							completedEvent(res);
							AssetBundleLog.Succeeded(resourcePath);
						}
						else if (null != AssetLoader.Variants && variantIndex < AssetLoader.Variants.Length)
						{
							// Trace for "Cover_Character_01" with variants {"a","b"}: it has no
							// dot, so it becomes "Cover_Character_01.a" and recurses at the same
							// index. If that fails the ".a" is cut and the dotless path recurses
							// at index 1, which tries ".b". Once the index reaches Variants.Length
							// the Null error is raised.
							var splitNames = resourcePath.Split('/');
							for (int i = 0; i < splitNames.Length; ++i)
							{
								// Every segment carrying an extension loses it, and the loop keeps
								// going in this case.
								var extPos = splitNames[i].IndexOf('.');
								if (0 <= extPos)
								{
									splitNames[i] = splitNames[i].Substring(0, extPos);//NAME.EXT格式剪掉EXT
								}
								else
								{
									var isFoundExt = false;
									for (int j = i + 1; j < splitNames.Length; ++j)
									{
										if (0 <= splitNames[j].IndexOf('.'))
										{
											isFoundExt = true;
											break;
										}
									}
									if (false == isFoundExt)
									{
										// The variant goes on the first dot-free segment that has
										// no dotted segment after it, and only one segment gets it
										// per pass.
										splitNames[i] += string.Format(".{0}", AssetLoader.Variants[variantIndex]);
										break;
									}
								}
							}
							var joinPath = string.Join("/", splitNames);
							if (0 <= joinPath.IndexOf('.'))
							{
								// 原本带有EXT继续调用。给第三个参数0的话会递归调用产生死循环。
								LoadResources(joinPath, completedEvent, errorEvent, variantIndex);
							}
							else
							{
								// AB的格式如Cover_Character_01（没有EXT），使用variants拼上EXT。给第三个参数0的话会产生不必要的递归调用。
								LoadResources(joinPath, completedEvent, errorEvent, variantIndex + 1);
							}
						}
						else
						{
							errorEvent(new AssetBundleException(ErrorType.Null));
							AssetBundleLog.Error("Null", resourcePath);
						}
					});
		}
	}
}
