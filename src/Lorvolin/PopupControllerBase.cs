/*
 * Base for the popups: it wires the close button once in Awake and closes by playing the
 * animator's "Hide" state, then removing the popup. Subclasses call Hide after their own actions
 * and may override it, as the login bonus popup does.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    // 各ポップアップ管理クラスのベース
    public class PopupControllerBase : MonoBehaviour
    {
        /// <summary>
        /// Subclasses can reach this button, for instance to hide it for a while.
        /// </summary>
        [SerializeField]
        protected Button closeButton;

        // Use this for initialization
        void Awake()
        {
            // ☓ボタンを登録する
            closeButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // Hide is virtual, so an override runs here as well, before the cancel sound
                // plays.
                Hide();
                SoundEffectManager.Instance.PlayCancelButtonSound();
            });
        }

        // 削除エフェクト付き
        public virtual void Hide()
        {
            // The popup needs an Animator with a state named "Hide"; the same name is passed to
            // DestroyWhenFinished.
            var animator = GetComponent<Animator>();
            animator.Play("Hide");
            animator.DestroyWhenFinished("Hide");
        }
    }
}
