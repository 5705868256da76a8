/*
 * Turns a button's clicks into a stream that passes the first click, then ignores further clicks
 * until intervalSeconds have passed.
 */
using System;
using UnityEngine.UI;

namespace UniRx
{
	/// <summary>
	/// Buttonの拡張
	/// </summary>
	public static class ButtonExtension
	{
		/// <summary>
		/// クリックを流す。前のクリックからintervalSeconds秒以内のクリックは無視する（連打防止）
		/// </summary>
		public static IObservable<Unit> OnClickAsObservableWithTime(this Button button, float intervalSeconds = 0.5f)
		{
			return button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(intervalSeconds));
		}
	}
}
