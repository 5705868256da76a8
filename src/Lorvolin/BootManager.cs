/*
 * Waits for the game manager to finish initialising, then moves to the title scene with a fade
 * once the boot animation ends.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Lorvolin
{
    using CommonLibrary;

    /// <summary>
    /// ブートシーン管理クラス
    /// </summary>
    public class BootManager : MonoBehaviour
    {
        [SerializeField]
        private Animator bootAnimator;

        /// <summary>
        /// 準備処理
        /// </summary>
        void Start()
        {
            // 初期化処理完了時のイベントをサブスクライブしておく
            GameManager.Instance.InitializedEvent += Initialize;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Initialize()
        {
            // アニメーション終了時にシーン遷移
            bootAnimator.EndAsObservable().Subscribe(_ =>
            {
                // This fade-out runs only after both the init event and the animation end have
                // fired.
                TransitionManager.FadeOut(Define.SCENE_NAME_TITLE);
            });
        }
    }
}
