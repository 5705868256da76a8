/*
 * Static helpers for curve and angle math: cubic and quadratic Bezier points in 2D and 3D, the
 * angle from one point to another, clamped range mapping, and interpolation of long values.
 */
using UnityEngine;

namespace CommonLibrary
{
    public class MathfUtils
    {
        /// <summary>
        /// 三次ベジェ曲線
        /// </summary>
        /// <returns>The bezier vector3 from4 points.</returns>
        /// <param name="p1">P1.</param>
        /// <param name="p2">P2.</param>
        /// <param name="p3">P3.</param>
        /// <param name="p4">P4.</param>
        /// <param name="t">T.</param>
        public static UnityEngine.Vector3 GetBezierVector3From4Points(UnityEngine.Vector3 p1, UnityEngine.Vector3 p2, UnityEngine.Vector3 p3, UnityEngine.Vector3 p4, float t)
        {
            // Clamping t to 0..1 means out-of-range values return the end points p1 or p4 instead
            // of extrapolating past them.
            if (t > 1.0f) t = 1.0f;
            if (t < 0.0f) t = 0.0f;
            // The weights (1-t)^3, 3(1-t)^2t, 3(1-t)t^2 and t^3 always sum to 1; at t=0.5 they are
            // 0.125, 0.375, 0.375 and 0.125, so the inner points bend the curve but are not
            // reached.
            var x = Mathf.Pow(1f - t, 3) * p1.x + 3f * Mathf.Pow(1f - t, 2) * t * p2.x + 3f * (1f - t) * Mathf.Pow(t, 2) * p3.x + Mathf.Pow(t, 3) * p4.x;
            var y = Mathf.Pow(1f - t, 3) * p1.y + 3f * Mathf.Pow(1f - t, 2) * t * p2.y + 3f * (1f - t) * Mathf.Pow(t, 2) * p3.y + Mathf.Pow(t, 3) * p4.y;
            var z = Mathf.Pow(1f - t, 3) * p1.z + 3f * Mathf.Pow(1f - t, 2) * t * p2.z + 3f * (1f - t) * Mathf.Pow(t, 2) * p3.z + Mathf.Pow(t, 3) * p4.z;

            return new Vector3(x, y, z);
        }

        public static UnityEngine.Vector3 GetBezierVector3From3Points(UnityEngine.Vector3 p1, UnityEngine.Vector3 p2, UnityEngine.Vector3 p3, float t)
        {
            // Quadratic weights (1-t)^2, 2(1-t)t and t^2 at t=0.5 are 0.25, 0.5 and 0.25, so the
            // midpoint is pulled toward p2 without touching it.
            if (t > 1.0f) t = 1.0f;
            if (t < 0.0f) t = 0.0f;
            var x = Mathf.Pow(1f - t, 2) * p1.x + 2f * (1f - t) * t * p2.x + Mathf.Pow(t, 2) * p3.x;
            var y = Mathf.Pow(1f - t, 2) * p1.y + 2f * (1f - t) * t * p2.y + Mathf.Pow(t, 2) * p3.y;
            var z = Mathf.Pow(1f - t, 2) * p1.z + 2f * (1f - t) * t * p2.z + Mathf.Pow(t, 2) * p3.z;

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// ベジェ曲線の現在座標を返す
        /// </summary>
        /// <param name="p1">制御点 A</param>
        /// <param name="p2">制御点 B</param>
        /// <param name="p3">制御点 C</param>
        /// <param name="p4">制御点 D</param>
        /// <param name="t">Time</param>
        /// <returns></returns>
        public static Vector2 GetBezierVector2From4Points(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, float t)
        {
            // Same clamped cubic as the Vector3 version, without the z term.
            if (t > 1.0f) t = 1.0f;
            if (t < 0.0f) t = 0.0f;
            var x = Mathf.Pow(1f - t, 3) * p1.x + 3f * Mathf.Pow(1f - t, 2) * t * p2.x + 3f * (1f - t) * Mathf.Pow(t, 2) * p3.x + Mathf.Pow(t, 3) * p4.x;
            var y = Mathf.Pow(1f - t, 3) * p1.y + 3f * Mathf.Pow(1f - t, 2) * t * p2.y + 3f * (1f - t) * Mathf.Pow(t, 2) * p3.y + Mathf.Pow(t, 3) * p4.y;

            return new Vector2(x, y);
        }

        public static Vector2 GetBezierVector2From3Points(Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            if (t > 1.0f) t = 1.0f;
            if (t < 0.0f) t = 0.0f;
            var x = Mathf.Pow(1f - t, 2) * p1.x + 2f * (1f - t) * t * p2.x + Mathf.Pow(t, 2) * p3.x;
            var y = Mathf.Pow(1f - t, 2) * p1.y + 2f * (1f - t) * t * p2.y + Mathf.Pow(t, 2) * p3.y;

            return new Vector2(x, y);
        }

        /// <summary>
        /// ２点の間の角度を取得
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static float GetAim(Vector2 p1, Vector2 p2)
        {
            float dx = p2.x - p1.x;		//X
            float dy = p2.y - p1.y;		//Y
				
            // Atan2 takes dy first and returns -π..π, so the result runs from -180 to 180 degrees
            // from the +x axis; p2 straight above p1 gives 90.
            float rad = Mathf.Atan2(dy,dx);
            return rad*Mathf.Rad2Deg;
        }

        /// <summary>
        /// 線形補完
        /// </summary>
        /// <param name="x">線形補完したい値</param>
        /// <param name="in_min">値（入力範囲の下限）</param>
        /// <param name="in_max">値（入力範囲の上限）</param>
        /// <param name="out_min">値（出力範囲の下限）</param>
        /// <param name="out_max">値（出力範囲の上限）</param>
        public static float Map(float x, float in_min, float in_max, float out_min, float out_max)
        {
            // x is clamped to the input range first, so Map(15, 0, 10, 0, 100) returns 100 and
            // Map(5, 0, 10, 0, 100) returns 50. When in_min equals in_max, the float division is
            // 0/0 and gives NaN.
            if(x < in_min){
                x = in_min;
            }
            if(x > in_max){
                x = in_max;
            }
            
            return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
        }

        /// <summary>
        /// long型の線形補間（Lerp）値を返す
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static long LerpLong(long a, long b, float t)
        {
            // The difference is scaled as a float and truncated toward zero before a is added, so
            // LerpLong(0, 10, 0.25f) gives 2. Because t is not clamped, values outside 0..1
            // extrapolate.
            return (long)((b - a) * t) + a;
        }
    }
}
