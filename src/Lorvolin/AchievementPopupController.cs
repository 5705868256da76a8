/*
 * Builds one button per achievement from AchievementManager and attaches a claim handler to each.
 * When a button's callback fires, the reward named by the achievement's master row is granted
 * through GameManager and the achievement is marked obtained. Only then are that button, the
 * header and any running tutorial refreshed. The reward type is a master-data integer cast to
 * RewardType; an unmatched value grants nothing, but the achievement is still marked obtained.
 */
using Lorvolin.Master;
using UnityEngine;
using CommonLibrary;
using UniRx;
using Unity.Linq;
using UnityEngine.UI;

namespace Lorvolin
{
	public class AttendedSupportCharaChangedMessage
	{ }

	public class AchievementPopupController : PopupControllerBase
	{
		[SerializeField]
		private RectTransform achievementHolderTr = null;

		[SerializeField]
		private AchievementListButtonController achievementListButtonPrefab = null;

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void SetUp()
		{
			// Existing children of achievementHolderTr are not removed, so each call to SetUp adds
			// another full set of buttons.
			foreach (var achievementData in AchievementManager.Instance.AchievementList)
			{
				var achievementButtonController = Instantiate(achievementListButtonPrefab, achievementHolderTr, false);
				achievementButtonController.SetUp(achievementData, () =>
				{
					// 報酬獲得処理
					int rewardId = achievementData.Master.RewardId;
					int rewardQuantity = achievementData.Master.RewardQuantity;
					switch ((RewardType)achievementData.Master.RewardType)
					{
						case RewardType.Item:
							GameManager.Instance.AddItemOwnData(rewardId, rewardQuantity);
							break;

						case RewardType.BattleChara:
							GameManager.Instance.AddBattleCharaOwnData(rewardId);
							break;

						case RewardType.SupportChara:
							GameManager.Instance.AddSupportCharaOwnData(rewardId);
							break;

						case RewardType.Bgm:
							GameManager.Instance.SetUnlocked(rewardId, UnlockDataType.Bgm);
							break;
					}

					// ゲームマネージャーの方に完了情報保持してから、情報更新
					GameManager.Instance.SetAchievementObtained(achievementData.Id);
					achievementButtonController.UpdateInfo();

					// ヘッダー更新
					HeaderManager.Instance.Refresh();

					// チュートリアル中なら進める
					if (TutorialManager.IsValid)
					{
						TutorialManager.Instance.ApplyEvent("AchievementObtained");
					}
				});
			}
		}
	}
}
