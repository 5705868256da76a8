/*
 * Maps a progress value through a simple polynomial ease curve.
 */
using UniRx.Triggers;
using UnityEngine;

public class MathfUtilsEx
{
    /// <summary>
    /// イージングタイプに沿った値を取得する
    /// </summary>
    /// <param name="easeType">イージングタイプ</param>
    /// <param name="movingRate">バリデートされていない値</param>
    /// <returns>値(0.0~1.0)</returns>
    public static float GetMovingRateByEaseType(float movingRate, TweenEaseType easeType)
    {
        // At t = 0.5, EaseIn gives 0.25, EaseOut gives 0.75 and EaseInOut (3t² − 2t³) gives 0.5.
        // Input is not clamped, so t = 1.2 under EaseIn gives 1.44.
        switch (easeType)
        {
            case TweenEaseType.EaseIn:
                return Mathf.Pow(movingRate, 2f);
            case TweenEaseType.EaseOut:
                return movingRate * (2f - movingRate);
            case TweenEaseType.EaseInOut:
                return Mathf.Pow(movingRate, 2f) * (3f - 2f * movingRate);
            case TweenEaseType.Linear:
            default:
                return movingRate;
        }
    }
}
