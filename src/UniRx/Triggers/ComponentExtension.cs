/*
 * Builds per-frame float streams from elapsed time. Each public method reuses RateAsObservable's
 * 0-to-1 progress, mapping it linearly, through an ease curve, or passing it through unchanged. A
 * stream stops early if its component is destroyed.
 */
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	/// <summary>
	/// フレームごとに値を流すComponentの拡張。Componentが破棄されると止まる
	/// </summary>
	public static class ComponentExtension
	{
		/// <summary>
		/// fromからtoまで、duration秒かけて直線的に変わる値を毎フレーム流し、toを流して完了する
		/// </summary>
		public static IObservable<float> NumberCountAsObservable(this Component component, float from, float to, float duration, bool ignoreTimeScale = false)
		{
			return RateAsObservable(component, duration, ignoreTimeScale).Select(rate => Mathf.Lerp(from, to, rate));
		}

		/// <summary>
		/// fromからtoまで、duration秒かけて緩急をつけて変わる値を毎フレーム流し、toを流して完了する
		/// </summary>
		public static IObservable<float> TweenAsObservable(this Component component, float from, float to, float duration, TweenEaseType easeType, bool isRealTime)
		{
			return RateAsObservable(component, duration, isRealTime).Select(rate => Mathf.Lerp(from, to, MathfUtilsEx.GetMovingRateByEaseType(rate, easeType)));
		}

		/// <summary>
		/// seconds秒の間、経過の割合（0〜1）を毎フレーム流し、時間が来たら完了する
		/// </summary>
		public static IObservable<float> TimerAsObservable(this Component component, float seconds)
		{
			// Uses scaled time, so pausing Time.timeScale also pauses the timer.
			return RateAsObservable(component, seconds, false);
		}

		/// <summary>
		/// 購読してからの経過時間のduration秒に対する割合を毎フレーム流し、1を流して完了する
		/// </summary>
		private static IObservable<float> RateAsObservable(Component component, float duration, bool ignoreTimeScale)
		{
			return Observable.Create<float>(observer =>
			{
				// These counters are created inside Create, so each subscription keeps its own
				// clock.
				var elapsed = 0f;
				var isCompleted = false;
				return Observable.EveryUpdate()
					.TakeWhile(_ => !isCompleted)
					.Subscribe(_ =>
					{
						// For example, with a duration of 2 and frames of 0.5 s the stream emits
						// 0.25, 0.5 and 0.75, then emits 1 and completes; a duration of 0 emits 1
						// on the first frame.
						elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
						isCompleted = elapsed >= duration;
						observer.OnNext(isCompleted ? 1f : elapsed / duration);
						if (isCompleted)
						{
							observer.OnCompleted();
						}
					});
			}).TakeUntilDestroy(component);
		}
	}
}
