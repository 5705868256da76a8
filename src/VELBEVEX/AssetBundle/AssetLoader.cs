/*
 * Static facade over one AssetLoaderBase chosen lazily from AssetBundleConfig.LoadType, with a
 * separate loader type for each of Network, StreamingAssets and ResourcesLoad. The callback-style
 * methods forward straight to that loader. The LoadAsObservable, LoadSceneAsObservable and
 * DownloadAsObservable wrappers turn its completed and error callbacks into observables that emit
 * and then complete. The loader lives until Release clears it, and the next call then builds a new
 * one. RetryHandling chooses between a retry listener and the plain error callback.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;

namespace VELBEVEX.AssetBundle
{
    public class AssetLoader
    {
        private static AssetLoaderBase loader = null;

        private static AssetLoaderBase Loader
        {
            get
            {
                // If LoadType matches no case, loader stays null and every caller of Loader gets a
                // NullReferenceException.
                if (loader == null)
                {
                    switch (AssetBundleConfig.LoadType)
                    {
                        case LoadType.Network:
                            loader = AssetLoaderFromUnityWebRequest.CreateInstance();
                            break;
                        case LoadType.StreamingAssets:
                            loader = AssetLoaderFromStreamingAssets.CreateInstance();
                            break;
                        case LoadType.ResourcesLoad:
                            loader = AssetLoaderFromResources.CreateInstance();
                            break;
                    }
                }

                return loader;
            }
        }

        /// <summary>
        /// Global retry listener, used by RetryHandling whenever a call supplies no listener of its
        /// own.
        /// </summary>
        public static event RetryHandlingDelegate RetryHandlingEvent;

        /// <summary>
        /// Bundleバリアント一覧。
        /// 優先順位は配列indexが小さい順です。
        /// </summary>
        public static string[] Variants
        {
            get;
            set;
        }

        /// <summary>
        /// IsLoading, Exception, Initialize and the load methods go through Loader and so create
        /// the loader on first use.
        /// </summary>
        public static bool IsLoading
        {
            get { return Loader.IsLoading; }
        }

        public static AssetBundleException Exception
        {
            get { return Loader.Exception; }
        }

        public static IEnumerable<CachedAssetBundleData> CachedAssetList
        {
            get
            {
                // Reads the field rather than Loader, so this returns null instead of creating a
                // loader when none exists yet.
                return loader != null ? loader.CachedAssetList : null;
            }
        }

        /// <summary>
        /// Factory
        /// </summary>
        public static void Initialize(Action completedEvent, Action<AssetBundleException> errorEvent)
        {
            Loader.Initialize(completedEvent, errorEvent);
        }

        public static IObservable<Unit> LoadCompletedAsObservable
        {
            get
            {
                // Emits one Unit on the first update of the loader component in which IsLoading is
                // false, which can be the very first if nothing is loading, then completes.
                return Loader.UpdateAsObservable()
                    .Where(_ => !IsLoading)
                    .Take(1);
            }
        }

        /// <summary>
        /// UniRx版=Asset読み込み。
        /// </summary>
        public static IObservable<T> LoadAsObservable<T>(string assetBundleName, string assetName, bool isAutoUnload = false, RetryHandlingDelegate retryHandlingEvent = null) where T : UnityEngine.Object
        {
            // The load starts at subscribe time, once per subscription; the returned disposable
            // does nothing, so disposing the subscription does not stop the request.
            return Observable.Create<T>(
                observer =>
                {
                    Loader.Load<T>(assetBundleName, assetName, isAutoUnload,
                        (T obj) =>
                        {
                            observer.OnNext(obj);
                            observer.OnCompleted();
                        },
                        (AssetBundleException ex) => observer.OnError(ex),
                        retryHandlingEvent);
                    return Disposable.Create(() => { });
                }
            );
        }

        /// <summary>
        /// UniRx版=Asset読み込み。
        /// </summary>
        public static IObservable<T> LoadAsObservable<T>(string assetBundleName, bool isAutoUnload = false, RetryHandlingDelegate retryHandlingEvent = null) where T : UnityEngine.Object
        {
            return Observable.Create<T>(
                observer =>
                {
                    Loader.Load<T>(assetBundleName, isAutoUnload,
                        (T obj) =>
                        {
                            observer.OnNext(obj);
                            observer.OnCompleted();
                        },
                        (AssetBundleException ex) => observer.OnError(ex),
                        retryHandlingEvent);
                    return Disposable.Create(() => { });
                }
            );
        }

        /// <summary>
        /// UniRx版=指定した複数Asset読み込み。配列はOrder保障
        /// AssetBundle-Graphにおいて1AssetGroup=1AssetBundle
        /// </summary>
        public static IObservable<T[]> LoadAsObservable<T>(string assetBundleName, IEnumerable<string> assetNames, bool isAutoUnload = true, RetryHandlingDelegate retryHandlingEvent = null) where T : UnityEngine.Object
        {
            // Optimized loaders fetch the bundle once for all names, and other loaders fall back
            // to one single-asset load per name; unlike the single-asset overloads, isAutoUnload
            // defaults to true here.
            var optLoader = Loader as OptimizedAssetLoaderBase;
            if (optLoader != null)
            {
                return Observable.Create<T[]>(
                    observer =>
                    {
                        optLoader.Load<T>(assetBundleName, assetNames, isAutoUnload,
                            obj =>
                            {
                                // An exception thrown by a subscriber's OnNext is routed to
                                // OnError instead of escaping into the loader's callback.
                                try
                                {
                                    observer.OnNext(obj);
                                    observer.OnCompleted();
                                }
                                catch (Exception ex)
                                {
                                    observer.OnError(ex);
                                }
                            },
                            observer.OnError,
                            retryHandlingEvent);
                        return Disposable.Create(() => { });
                    }
                );
            }
            else
            {
                // Each load is tagged with its index, and the loads are merged so they run
                // concurrently, then collected and sorted by index; names {a,b} that finish b then
                // a still yield [a,b], and any single failure fails the whole result.
                return Observable.Merge(
                        assetNames.Select((assetName, i) => LoadAsObservable<T>(assetBundleName, assetName, isAutoUnload, retryHandlingEvent)
                            .Select(obj => new { obj, i }))
                    )
                    .ToList()
                    .Select(list => list.OrderBy(pair => pair.i).Select(pair => pair.obj).ToArray());
            }
        }

        /// <summary>
        /// UniRx版=Scene読み込み。
        /// </summary>
        public static IObservable<Unit> LoadSceneAsObservable(string assetBundleName, LoadSceneMode sceneMode = LoadSceneMode.Additive)
        {
            return Observable.Create<Unit>(
                observer =>
                {
                    // The scene name is the text after the last '/': "scenes/title" gives "title",
                    // and a name with no '/' is used whole because LastIndexOf returns -1.
                    string assetName = assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1);

                    // The loaded Scene passed to the callback is discarded, and subscribers only
                    // receive Unit.
                    Loader.LoadScene(assetBundleName, assetName, sceneMode,
                        obj =>
                        {
                            try
                            {
                                observer.OnNext(Unit.Default);
                                observer.OnCompleted();
                            }
                            catch (Exception ex)
                            {
                                observer.OnError(ex);
                            }
                        },
                        ex => observer.OnError(ex));

                    return Disposable.Create(() => { });
                }
            );
        }

        /// <summary> UniRx版=AssetBundleDownload。 </summary>
        public static IObservable<float> DownloadAsObservable(string assetBundleName, RetryHandlingDelegate retryHandlingEvent = null)
        {
            return Observable.Create<float>(
                observer =>
                {
                    // A bundle already downloaded (checked with isDependencies false) emits 1.0
                    // and completes synchronously during subscribe.
                    if (!Loader.IsAlreadyDownloaded(assetBundleName, false))
                    {
                        // The completion callback emits a final 1.0, and the returned data object
                        // is polled below for intermediate progress.
                        var assetData = Loader.Download(assetBundleName,
                            () =>
                            {
                                try
                                {
                                    observer.OnNext(1.0f);
                                    observer.OnCompleted();
                                }
                                catch (Exception ex)
                                {
                                    observer.OnError(ex);
                                }
                            },
                            ex => observer.OnError(ex),
                            retryHandlingEvent);

                        // Polling happens only while the download is still running after Download
                        // returns; when it is null or already complete, only the callbacks report
                        // the outcome.
                        if (assetData != null && !assetData.IsLoadCompleted)
                        {
                            // UniRx.Observable.FromMicroCoroutineは遅い
                            IDisposable disp = Disposable.Empty;
                            // Checks every loader update: it stops once loading completes or the
                            // loader records an exception, skips frames before the download
                            // starts, and emits TotalProgress only when it changes; this poll's
                            // completion also completes the observer.
                            disp = Loader.UpdateAsObservable()
                                .TakeWhile(_ => (Loader.Exception == null) && !assetData.IsLoadCompleted)
                                .SkipWhile(_ => !assetData.IsStartLoading)
                                .Select(_ => assetData.TotalProgress)
                                .Distinct()
                                .Subscribe(
                                    rate =>
                                    {
                                        try
                                        {
                                            observer.OnNext(rate);
                                        }
                                        catch (Exception ex)
                                        {
                                            observer.OnError(ex);
                                            // Updates arrive on later frames, after disp holds the
                                            // real subscription, so this dispose stops the poll
                                            // once a subscriber has thrown.
                                            disp.Dispose();
                                        }
                                    },
                                    ex => observer.OnError(ex),
                                    () => observer.OnCompleted()
                                );
                        }
                    }
                    else
                    {
                        observer.OnNext(1.0f);
                        observer.OnCompleted();
                    }

                    return Disposable.Create(() => { });
                }
            );
        }

        /// <summary>
        /// Scene読み込み。
        /// </summary>
        public static void LoadScene(string assetBundleName, LoadSceneMode sceneMode = LoadSceneMode.Additive, Action<UnityEngine.SceneManagement.Scene> completedEvent = null, Action<AssetBundleException> errorEvent = null)
        {
            // Uses the same last-'/' naming rule as LoadSceneAsObservable, and so does UnloadScene
            // below.
            string assetName = assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1);

            Loader.LoadScene(assetBundleName, assetName, sceneMode, completedEvent, errorEvent);
        }

        /// <summary>
        /// Scene破棄。
        /// </summary>
        public static void UnloadScene(string assetBundleName, bool isUnloadScene = true, Action completedEvent = null)
        {
            string assetName = assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1);

            Loader.UnloadScene(assetBundleName, assetName, isUnloadScene, completedEvent);
        }

        /// <summary>
        /// Asset破棄。
        /// Labelが0のときはisForceRelease扱いに変更。
        /// </summary>
        public static void UnloadAsset(string assetBundleName, bool isForceRelease = false)
        {
            Loader.Unload(assetBundleName, isForceRelease);
        }

        /// <summary>
        /// Asset全体のDownloadの進捗状況を返す。
        /// </summary>
        public static float DownloadProgress()
        {
            return Loader.DownloadProgress();
        }

        /// <summary>
        /// 指定したAssetBundleのDownloadの進捗状況を返す。
        /// </summary>
        public static float DownloadProgress(string assetBundleName)
        {
            return Loader.DownloadProgress(assetBundleName);
        }

        /// <summary>
        /// AssetBundle取得済みか
        /// </summary>
        public static bool IsAlreadyDownloaded(string assetBundleName, bool isDependencies = true)
        {
            return Loader.IsAlreadyDownloaded(assetBundleName, isDependencies);
        }

        /// <summary>
        /// AssetBundle取得・読込時のエラーハンドリング。
        /// Listenerが設定されていなかったら自動でerrorEvent()が実行されます。
        /// </summary>
        public static void RetryHandling(AssetBundleException exception, Action retryEvent, Action errorEvent, Action ignoreEvent, RetryHandlingDelegate customRetryHandlingEvent)
        {
            // グローバルリスナーよりローカル優先
            RetryHandlingDelegate exec = customRetryHandlingEvent ?? RetryHandlingEvent;

            // A listener runs only when there is something to retry, so a null retryEvent takes
            // the error path even if a listener is set; the listener receives all three actions.
            if (exec != null && retryEvent != null)
            {
                exec(exception, retryEvent, errorEvent, ignoreEvent);
            }
            else
            {
                // errorEvent must not be null on this path, or a NullReferenceException is thrown.
                errorEvent();
            }
        }

        public static void Release()
        {
            if (null != loader)
            {
                loader.Release();
                // Clearing the field makes the next Loader access build a fresh loader from the
                // current LoadType.
                loader = null;
            }
        }

        public static void SetVariant(string variant)
        {
        }
    }
}
