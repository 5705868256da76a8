/*
 * Adds a fixed 0.3 s delay before scene changes and callbacks using UniRx timers. FadeOut(string)
 * loads the named scene when the timer fires, and FadeIn only calls back.
 */
using System;
using UniRx;
using UnityEngine.SceneManagement;

namespace CommonLibrary
{
	/// <summary>
	/// フェードを挟んだ画面遷移。フェードの絵は無いので、フェードの時間だけ待つ
	/// </summary>
	public static class TransitionManager
	{
		/// <summary> フェードにかける秒数 </summary>
		private const float FadeSeconds = 0.3f;

		/// <summary>
		/// フェードアウトしてからシーンを読み込む
		/// </summary>
		public static void FadeOut(string sceneName)
		{
			FadeOut(() => SceneManager.LoadScene(sceneName));
		}

		/// <summary>
		/// フェードアウトしてからコールバックを呼ぶ
		/// </summary>
		public static void FadeOut(Action onFadedOut)
		{
			Observable.Timer(TimeSpan.FromSeconds(FadeSeconds)).Subscribe(_ => onFadedOut());
		}

		/// <summary>
		/// フェードインしてからコールバックを呼ぶ
		/// </summary>
		public static void FadeIn(Action onCompleted = null)
		{
			// onCompleted may be null; the delay still runs.
			Observable.Timer(TimeSpan.FromSeconds(FadeSeconds)).Subscribe(_ => onCompleted?.Invoke());
		}
	}
}
