/*
 * Evolution effect whose lifetime is tied to the "Show" state, while onFadedOut runs from a
 * separate DelayTime(1) timer rather than from the end of the animation.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin {
    public class EvolutionEffectController : MonoBehaviour {

        public void SetUp(Action onFadedOut) {

            // 再生終わったら削除
            Animator anim = GetComponent<Animator>();
            anim.DestroyWhenFinished("Show");

            // 再生終わったタイミングでメッセージ表示
            this.DelayTime(1)
                .Subscribe(_ => {
                    onFadedOut();
                });
        }
    }
}
