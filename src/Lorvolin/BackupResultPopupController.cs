/*
 * Shows the backup user code and password currently held in PlayerInfo. BackupPopupController
 * calls SetUp after a successful backup, once the in-memory backup info has been updated.
 */
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class BackupResultPopupController : PopupControllerBase
	{
		[SerializeField]
		private Text userCodeText;
		[SerializeField]
		private Text passwordText;

		public void SetUp()
		{
			userCodeText.text = GameManager.Instance.PlayerInfo.BackUpUserCode;
			passwordText.text = GameManager.Instance.PlayerInfo.BackUpPassword;
		}
	}
}
