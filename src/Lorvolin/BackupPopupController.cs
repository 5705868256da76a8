/*
 * Drives the backup popup. It shows the saved user code and password when they are fixed, and
 * keeps the backup button disabled with a countdown while the next backup time has not come. A
 * click runs a Firebase backup behind the loading UI: Connect, then either DoBackUp directly or
 * GenerateUserCodeAndPassword, which retries until the server reports a free code and then calls
 * DoBackUp. Every failure path goes through ShowError, which shows an OK popup, hides the loading
 * UI and disconnects.
 */
using System;
using CommonLibrary;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class BackupPopupController : PopupControllerBase
	{
		[SerializeField]
		private Button aboutBackupButton;
		[SerializeField]
		private Text userCodeText;
		[SerializeField]
		private Text passwordText;
		[SerializeField]
		private Button backupButton;
		[SerializeField]
		private Text backupCoolTimeText;

		/// <summary>
		/// Counts taken-code retries across the recursive GenerateUserCodeAndPassword calls, and is
		/// reset to zero only when the limit is hit.
		/// </summary>
		private int userCodeGenerationRetryCounter;

		private readonly int MaxUserCodeRetry = 20;

		public void SetUp()
		{
			var userCode = GameManager.Instance.PlayerInfo.BackUpUserCode;
			var password = GameManager.Instance.PlayerInfo.BackUpPassword;

			// Re-evaluated every frame. While within the cool time the button is disabled and the
			// countdown is shown, and both flip back when it ends.
			this.ObserveEveryValueChanged(x => GameManager.Instance.PlayerInfo.IsWithInNextBackUpTime())
				.Subscribe(b => {
					backupButton.interactable = !b;
					backupCoolTimeText.enabled = b;
				});

			// Updates the countdown at most once every 5 frames, and only during the cool time.
			this.UpdateAsObservable()
				.ThrottleFirstFrame(5)
				.Where(x => GameManager.Instance.PlayerInfo.IsWithInNextBackUpTime())
				.Subscribe(_ => {
					var span = GameManager.Instance.PlayerInfo.NextBackUpValidDateTime - DateTime.Now;
					// Example: a remaining span of 1 h 5 min 9 s shows as 01:05:09 after the
					// prefix. Hours excludes whole days, so a span over 24 hours shows only the
					// remainder.
					backupCoolTimeText.text = string.Format("あと{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
				});

			// Unfixed credentials leave both texts untouched; they are generated on the first
			// backup.
			if (GameManager.Instance.PlayerInfo.IsBackUpUserCodeAndPasswordFixed())
			{
				userCodeText.text = userCode;
				passwordText.text = password;
			}

			backupButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ => {
				LoadingUIManager.Show(
					() => {
						FirebaseManager.Instance.Connect(
							() => {
								// Runs only after a successful connection, and the loading UI
								// stays up until DoBackUp or ShowError hides it.
								if (GameManager.Instance.PlayerInfo.IsBackUpUserCodeAndPasswordFixed())
								{
									DoBackUp();
								}
								else
								{
									GenerateUserCodeAndPassword();
								}
							},
							errorType => {
								ShowError(errorType);
							}
						);
					}
				);

				SoundEffectManager.Instance.PlayOkButtonSound();
			});

			aboutBackupButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ => {
				Application.OpenURL(Define.ABOUT_BACKUP_RESTORE_URL);
			});
		}

		private void GenerateUserCodeAndPassword()
		{
			// After MaxUserCodeRetry (20) taken codes in a row, this shows the limit error and
			// resets the counter so that a later tap starts over.
			if (userCodeGenerationRetryCounter >= MaxUserCodeRetry)
			{
				ShowError(FirebaseManager.FirebaseErrorType.UserCodeGenerationLimitOver);
				userCodeGenerationRetryCounter = 0;
				return;
			}

			// A fresh code and password are written into PlayerInfo before the check, so DoBackUp
			// uploads with the last code that passed.
			GameManager.Instance.PlayerInfo.GenerateBackUpUserCodeAndPassword();
			var userCode = GameManager.Instance.PlayerInfo.BackUpUserCode;
			FirebaseManager.Instance.IsUserCodeAlreadyExists(
				userCode,
				exists => {
					if (exists)
					{
						// On a clash, the retry is counted and the method calls itself again after
						// 15 frames with a newly generated code.
						userCodeGenerationRetryCounter++;

						// 再びFirebaseにリクエストすると同じ値が返ってくることが多いため、
						// 間に遅延処理を挟む。
						// Invokeがスケールする値に依存しているため、ここでは15フレーム待ち
						this.DelayFrame(15).Subscribe(_ => {
							GenerateUserCodeAndPassword();
						});
					}
					else
					{
						DoBackUp();
					}
				},
				errorType => {
					ShowError(errorType);
				}
			);
		}

		/// <summary>
		/// Builds the save data and inserts or updates it on the server. On success it updates the
		/// in-memory backup info first, so the BackUpCount given to the achievement check and the
		/// code shown by the result popup reflect this backup.
		/// </summary>
		private void DoBackUp()
		{
			var saveData = GameManager.Instance.CreateBackupSaveData();
			FirebaseManager.Instance.InsertOrUpdateSaveData(
				saveData,
				() => {
					// 正常にセーブできたら、そのデータをオンメモリーにも反映する
					GameManager.Instance.PlayerInfo.UpdateBackUpInfo();

					LoadingUIManager.Hide();
					FirebaseManager.Instance.Disconnect();
					AchievementManager.Instance.CheckBackUp(GameManager.Instance.PlayerInfo.BackUpCount);
					PopupManager.Instance.BackupResultPopupController.SetUp();
					Hide();
				},
				errorType => {
					ShowError(errorType);
				}
			);
		}

		/// <summary>
		/// Error types not listed in the switch keep the generic message.
		/// </summary>
		private void ShowError(FirebaseManager.FirebaseErrorType errorType)
		{
			var message = "エラーが発生しました";
			switch (errorType)
			{
				case FirebaseManager.FirebaseErrorType.Cancelled:
					message = "キャンセルしました";
					break;
				case FirebaseManager.FirebaseErrorType.CannotConnect:
					message = "サーバーに接続できませんでした";
					break;
				case FirebaseManager.FirebaseErrorType.InsertDataFailed:
					message = "バックアップに失敗しました";
					break;
				case FirebaseManager.FirebaseErrorType.UserCodeGenerationLimitOver:
					message = "バックアップに失敗しました。\n時間をおいて再度お試しください";
					break;
				default:
					break;
			}
			PopupManager.Instance.OKPopupController.SetUp("エラー", message);
			LoadingUIManager.Hide();
			FirebaseManager.Instance.Disconnect();
		}
	}
}
