/*
 * Plays a boss-appearance animation; once its Show state ends, it runs the caller's callback and
 * then destroys its own object, with the subscription made in SetUp.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Lorvolin
{
    /// <summary>
    /// ボス出現演出用コントローラー
    /// </summary>
    public class BossAppearController : MonoBehaviour
    {
        [SerializeField] private Animator animator;

        /// <summary>
        /// アニメーション再生完了通知
        /// </summary>
        /// <param name="onCompleted"></param>
        public void SetUp(Action onCompleted)
        {
            animator.EndAsObservable("Show").Subscribe(_ => 
            {
                onCompleted();
                Destroy(gameObject);
            });
        }
    }
}
