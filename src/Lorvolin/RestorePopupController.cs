/*
 * Restores save data from the server using a user code and password typed into the popup. A click
 * first checks that both fields are filled. It then shows the loading UI, connects, and looks up
 * the save data. On success the data is applied, loading is hidden, the connection is closed and
 * the completion callback runs. A failure at either the connect step or the lookup step goes to
 * ShowError, which turns the error type into a message and performs the same loading and
 * connection cleanup.
 */
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {
    /// <summary>
    /// リストアポップアップ
    /// </summary>
    public class RestorePopupController : PopupControllerBase {

        /// <summary>About restore button.</summary>
        [SerializeField]
        private Button aboutRestoreButton;

        /// <summary>User code input field.</summary>
        [SerializeField]
        private InputField userCodeInputField;

        /// <summary>Password input field.</summary>
        [SerializeField]
        private InputField passwordInputField;

        /// <summary>Restore button.</summary>
        [SerializeField]
        private Button restoreButton;

        /// <summary>
        /// SetUp.
        /// </summary>
        /// <param name="onRestoreCompleted">On restore completed.</param>
        public void SetUp(System.Action onRestoreCompleted) {
            // リストアボタン
            restoreButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // ユーザーコードとパスワードを取得
                    var userCode = userCodeInputField.text;
                    // Both fields are read at click time, not when SetUp runs.
                    var password = passwordInputField.text;
                    // The sound plays before validation, so even a rejected click gives audio
                    // feedback.
                    SoundEffectManager.Instance.PlayOkButtonSound();

                    // ユーザーコードもしくはパスワードが入力が空白のとき
                    if (string.IsNullOrEmpty(userCode) || string.IsNullOrEmpty(password)) {
                        // An empty field shows an error without touching the loading UI or the
                        // connection.
                        PopupManager.Instance.OKPopupController.SetUp(
                            "エラー",
                            "ユーザーコードとパスワードは必須です"
                        );
                        // Returning here means no connection is opened, so there is nothing to
                        // clean up.
                        return;
                    }

                    // リストア処理
                    LoadingUIManager.Show(() => {
                        // The connection starts only inside the Show callback, after the loading
                        // UI is up.
                        FirebaseManager.Instance.Connect(() => {
                            // The lookup runs only once Connect reports success; a Connect failure
                            // goes to the second handler below.
                            FirebaseManager.Instance.SelectSaveDataByUserCode(
                                userCode,
                                password,
                                (saveData) =>
                                {
                                    // セーブデータを適用
                                    GameManager.Instance.ApplyRestoreSaveData(saveData);

                                    // Loading is hidden and the connection closed before
                                    // onRestoreCompleted, so the completion handler starts with
                                    // both already released.
                                    LoadingUIManager.Hide();
                                    FirebaseManager.Instance.Disconnect();

                                    // リストア完了時の処理
                                    onRestoreCompleted();
                                },
                                (errorType) =>
                                {
                                    // A lookup failure goes to ShowError, which hides loading and
                                    // disconnects.
                                    ShowError(errorType);
                                }
                            );
                        }, (errorType) => {
                            // A connect failure takes the same cleanup path as a lookup failure.
                            ShowError(errorType);
                        });
                    });
                });

            // リストア説明ボタン
            aboutRestoreButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // Opens the explanation page in the system browser.
                    Application.OpenURL(Define.ABOUT_BACKUP_RESTORE_URL);
                });
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="errorType">Error type.</param>
        private void ShowError(FirebaseManager.FirebaseErrorType errorType) {
            // エラーメッセージ取得
            var errorMessage = "エラーが発生しました";
            // Any error type without a case below keeps the generic message.
            switch (errorType) {
                case FirebaseManager.FirebaseErrorType.Cancelled: {
                    errorMessage = "キャンセルしました";
                    break;
                }

                case FirebaseManager.FirebaseErrorType.CannotConnect: {
                    errorMessage = "サーバーに接続できませんでした";
                    break;
                }

                case FirebaseManager.FirebaseErrorType.InsertDataFailed: {
                    errorMessage = "リストアに失敗しました";
                    break;
                }

                // DataNotFound and PasswordIncorrect share one message, so the popup does not say
                // which of the two was wrong.
                case FirebaseManager.FirebaseErrorType.DataNotFound:
                case FirebaseManager.FirebaseErrorType.PasswordIncorrect: {
                    errorMessage = "ユーザーコードもしくはパスワードが違います";
                    break;
                }

                case FirebaseManager.FirebaseErrorType.RestoreInvalid: {
                    errorMessage = "同じデータで24時間以内にリストアできません";
                    break;
                }
            }

            // エラーポップアップ表示
            PopupManager.Instance.OKPopupController.SetUp("エラー", errorMessage);

            // ローディング非表示
            LoadingUIManager.Hide();
            // Both failure paths end here, so the loading UI and connection are released on every
            // error.
            FirebaseManager.Instance.Disconnect();
        }
    }
}
