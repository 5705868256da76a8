/*
 * Tracks one AssetBundle through its load: callers attach completion and error callbacks, a loader
 * sets progress, and then LoadCompleted or Error fires the callbacks and drops them. A reference
 * count, starting at one for the creator and raised by each Register, decides when Release unloads
 * the bundle. Releasing cascades into the dependencies and returns every entry that was freed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// 読み込み待ち・読み込み済みのAssetBundle一つ分。依存するAssetBundleと参照数を持つ
	/// </summary>
	public class CachedAssetBundleData
	{
		private readonly CachedAssetBundleData[] dependencies;
		private Action<UnityEngine.AssetBundle> completedEvent;
		private Action<AssetBundleException> errorEvent;
		private UnityEngine.AssetBundle assetBundle;
		private float progress;
		/// <summary> 参照数（Requestされた回数） </summary>
		private int referenceCount = 1;

		public CachedAssetBundleData(string assetBundleName, CachedAssetBundleData[] dependencies, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent)
		{
			AssetBundleName = assetBundleName;
			this.dependencies = dependencies;
			this.completedEvent = completedEvent;
			this.errorEvent = errorEvent;
			RetryHandlingEvent = retryHandlingEvent;
		}

		public string AssetBundleName { get; private set; }
		public bool IsLoadCompleted { get; private set; }
		public bool IsReleased { get; private set; }
		public bool IsStartLoading { get; set; }
		public RetryHandlingDelegate RetryHandlingEvent { get; private set; }

		/// <summary> 自身の読み込みの進み具合 </summary>
		public float Progress
		{
			set { progress = value; }
		}

		/// <summary> 依存するAssetBundleを含めた進み具合 </summary>
		public float TotalProgress
		{
			get
			{
				var own = IsLoadCompleted ? 1f : progress;
				// Each dependency counts as one equal share, whatever its own subtree holds; for
				// example, own progress 0.5 with two finished dependencies gives (0.5+1+1)/3 ≈
				// 0.83.
				return (own + dependencies.Sum(d => d.TotalProgress)) / (dependencies.Length + 1);
			}
		}

		/// <summary>
		/// 既にあるデータへの読み込み依頼。読み込み済みならすぐにコールバックを呼ぶ
		/// </summary>
		public void Register(Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent)
		{
			// The count rises even when the bundle is already loaded, so every Register needs a
			// matching Release.
			referenceCount++;
			if (IsLoadCompleted)
			{
				completedEvent(assetBundle);
				return;
			}
			this.completedEvent += completedEvent;
			this.errorEvent += errorEvent;
		}

		/// <summary>
		/// 読み込み完了。AssetBundleを持ち、コールバックを呼ぶ
		/// </summary>
		public void LoadCompleted(UnityEngine.AssetBundle assetBundle)
		{
			this.assetBundle = assetBundle;
			IsLoadCompleted = true;
			// Callbacks are detached before they are invoked, so a later Register during or after
			// the call runs immediately instead of being stored.
			var completed = completedEvent;
			completedEvent = null;
			errorEvent = null;
			completed?.Invoke(assetBundle);
		}

		/// <summary>
		/// 読み込み失敗。エラーのコールバックを呼ぶ
		/// </summary>
		public void Error(AssetBundleException exception)
		{
			// IsLoadCompleted stays false and the reference count is unchanged, so the entry can
			// still be released.
			var error = errorEvent;
			completedEvent = null;
			errorEvent = null;
			error?.Invoke(exception);
		}

		/// <summary>
		/// 参照を一つ減らし（forceなら全て）、参照が無くなったものを依存先を含めて解放して返す
		/// </summary>
		public IEnumerable<CachedAssetBundleData> Release(bool force)
		{
			var releasedList = new List<CachedAssetBundleData>();
			// For example, after two Registers the count is 3, so the third Release(false) unloads
			// the bundle; force skips straight to zero.
			referenceCount = force ? 0 : referenceCount - 1;
			if (referenceCount > 0 || IsReleased)
			{
				return releasedList;
			}
			IsReleased = true;
			if (assetBundle != null)
			{
				// Unload(false) frees the bundle itself but leaves objects already loaded from it
				// in place.
				assetBundle.Unload(false);
				assetBundle = null;
			}
			releasedList.Add(this);
			foreach (var dependency in dependencies)
			{
				releasedList.AddRange(dependency.Release(force));
			}
			return releasedList;
		}

		/// <summary>
		/// ファイル名（設定によりハッシュ付き）
		/// </summary>
		public string GetFilename(AssetBundleManifest manifest)
		{
			var filename = AssetBundleName.ToLower();
			if (AssetBundleConfig.IsAppendHashName)
			{
				// For example, "UI/Title" becomes "ui/title_" followed by the manifest hash when
				// hashed names are enabled.
				filename = string.Format("{0}_{1}", filename, manifest.GetAssetBundleHash(AssetBundleName));
			}
			return filename;
		}
	}
}
