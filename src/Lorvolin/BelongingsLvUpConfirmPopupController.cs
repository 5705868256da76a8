/*
 * Confirms raising a battle character's belongings level. It shows the current level out of
 * Define.MAX_BELONGINGS_LV and disables yes when the owned belongings item count is below the
 * amount for the next level or the level is already at the maximum. The required item appears as
 * an icon button once its resources load, and yes runs the callback, hides the popup and plays the
 * OK sound.
 */
using System;
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class BelongingsLvUpConfirmPopupController : PopupControllerBase
	{
		[SerializeField]
		private Text lvText;
		[SerializeField]
		private ItemIconButtonController requiredItemButtonPrefab;
		[SerializeField]
		private RectTransform requiredItemIconHolderTr;

		[SerializeField]
		private Button yesButton;

		public void SetUp(BattleCharaData charaData, Action onYesButtonClicked)
		{
			lvText.text = string.Format("lv. {0}/{1}", charaData.OwnData.BelongingsLv, Define.MAX_BELONGINGS_LV);

			var itemData = new ItemData(charaData.Master.BelongingsId);
			// The requirement comes from the character data for the next level, not from a fixed
			// master quantity.
			var requiredCount = charaData.GetNextBelongingsLvUpQuantity();
			if (itemData.OwnData.Quantity < requiredCount)
			{
				yesButton.interactable = false;
			}
			// This is checked separately from the item count, so reaching the maximum disables yes
			// even when there are enough items.
			if (charaData.OwnData.BelongingsLv >= Define.MAX_BELONGINGS_LV)
			{
				yesButton.interactable = false;
			}

			ResourceLoader.LoadItemInfo(
				itemData.Master.ResourceName,
				i => {
					var btn = Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
					btn.SetUpAsRequiredItem(
						i.IconSprite,
						requiredCount,
						itemData.OwnData.Quantity,
						() => PopupManager.Instance.ItemInfoPopupController.SetUp(
							itemData.Master.Name,
							i.IconSprite,
							itemData.OwnData.Quantity,
							itemData.Master.Description
						)
					);
				}
			);

			yesButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ => {
				onYesButtonClicked();
				Hide();
				SoundEffectManager.Instance.PlayOkButtonSound();
			});
		}
	}
}
