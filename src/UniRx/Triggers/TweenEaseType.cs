/*
 * Selects the easing curve that TweenAsObservable passes to MathfUtilsEx.GetMovingRateByEaseType.
 */
namespace UniRx.Triggers
{
	/// <summary>
	/// 緩急の種類（MathfUtilsEx.GetMovingRateByEaseTypeで使う）
	/// </summary>
	public enum TweenEaseType
	{
		Linear = 0,
		EaseIn,
		EaseOut,
		EaseInOut,
	}
}
