/*
 * Effect for releasing an attendant slot; SetUp ties its lifetime to the "Show" state and can move
 * itself and all of its descendants onto the FrontUI layer.
 */
using Unity.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin {
    public class ReleaseAttendantEffectController : MonoBehaviour {

        public void SetUp(bool isFrontUI = false) {

            // 再生終わったら削除
            Animator anim = GetComponent<Animator>();
            anim.DestroyWhenFinished("Show");

            if (isFrontUI) {
                // フロントにUI描画する
                foreach (GameObject go in gameObject.DescendantsAndSelf()) {
                    // Each object needs its own assignment, because a Unity layer is set per
                    // GameObject and is not inherited from the parent.
                    go.layer = LayerMask.NameToLayer("FrontUI");
                }
            }
        }
    }
}
