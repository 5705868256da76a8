/*
 * Static properties wrap Unity's legacy touch input. They report whether exactly one or two
 * fingers are down, whether the first touch began or ended, where the first touch is, and how far
 * apart two touches are. Position and distance fall back to zero unless IsSingleTap or IsDoubleTap
 * holds.
 */
using UnityEngine;

namespace CommonLibrary
{
    /// <summary>
    /// 入力情報を管理するクラスです。
    /// </summary>
    public static class InputManager
    {
        /// <summary>
        /// タップが始まったか
        /// </summary>
        public static bool IsBeganSingleTap
        {
            get
            {
                // touchCount is checked first so Input.touches[0] is never read with no finger
                // down; this is true for any count above zero, not only one.
                return 0 < Input.touchCount && Input.touches[0].phase == TouchPhase.Began;
            }
        }

        /// <summary>
        /// タップを終了したか
        /// </summary>
        public static bool IsEndSingleTap
        {
            get
            {
                return 0 < Input.touchCount && Input.touches[0].phase == TouchPhase.Ended;
            }
        }

        /// <summary>
        /// 一点タッチの位置
        /// </summary>
        public static Vector2 SinglePosition
        {
            get
            {
                Vector2 ret = Vector2.zero;
                if (IsSingleTap)
                {

                    // A second finger makes the count two, so the position then reads as
                    // Vector2.zero.
                    ret = Input.GetTouch(0).position;
                }
                return ret;
            }
        }

        /// <summary>
        /// ダブルピンチの距離
        /// </summary>
        public static float DoubleDistance
        {
            get
            {
                float ret = 0.0f;
                if (IsDoubleTap)
                {
                    // Screen-pixel gap between the two touches; touches at (0,0) and (3,4) give 5.
                    ret = (Input.GetTouch(1).position - Input.GetTouch(0).position).magnitude;
                }
                return ret;
            }
        }

        /// <summary>
        /// ワンタッチか
        /// </summary>
        public static bool IsSingleTap
        {
            get
            {
                return Input.touchCount == 1;
            }
        }

        /// <summary>
        /// ダブルタッチか
        /// </summary>
        public static bool IsDoubleTap
        {
            get
            {
                return Input.touchCount == 2;
            }
        }
    }
}
