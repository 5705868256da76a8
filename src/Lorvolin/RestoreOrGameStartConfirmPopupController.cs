/*
 * Offers a choice between starting a new game and restoring. The closeButton inherited from the
 * base class acts as the new-game button, and restoreButton triggers the restore. Each button runs
 * its callback and then plays the OK sound. Neither handler hides the popup itself.
 */
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    /// <summary>
    /// リストア確認ポップアップ
    /// </summary>
    public class RestoreOrGameStartConfirmPopupController : PopupControllerBase {

        /// <summary>Restore button.</summary>
        [SerializeField]
        private Button restoreButton;

        /// <summary>
        /// SetUpUI
        /// </summary>
        /// <param name="onNewGameButtonClicked">On new game button clicked.</param>
        /// <param name="onRestoreButtonClicked">On restore button clicked.</param>
        public void SetUp(System.Action onNewGameButtonClicked, System.Action onRestoreButtonClicked) {
            // newゲームボタン設定
            closeButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // The base class's close button is reused here as the new-game trigger.
                    onNewGameButtonClicked();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });

            // リストアボタン設定
            restoreButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // Restore gets the same callback-then-sound order as new game.
                    onRestoreButtonClicked();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
        }
    }
}
