/*
 * Revive effect with no input or state; SetUp only ties its lifetime to the Animator's "Show"
 * state.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin {
    public class ReviveEffectController : MonoBehaviour {

        public void SetUp() {

            // 再生終わったら削除
            Animator anim = GetComponent<Animator>();
            anim.DestroyWhenFinished("Show");
        }
    }
}
