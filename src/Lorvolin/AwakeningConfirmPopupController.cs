/*
 * Fills a confirmation popup for awakening a support character. It shows the second buff text and
 * disables the yes button when the owned awakening item count is below the master's required
 * quantity or when the second effect is already open. It adds one required-item icon once that
 * item's resources load, and clicking yes runs the caller's callback, hides the popup and plays
 * the OK sound.
 */
using System;
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class AwakeningConfirmPopupController : PopupControllerBase
	{
		[SerializeField]
		private Text effect2Text;
		[SerializeField]
		private ItemIconButtonController requiredItemButtonPrefab;
		[SerializeField]
		private RectTransform requiredItemIconHolderTr;

		[SerializeField]
		private Button yesButton;

		public void SetUp(SupportCharaData charaData, Action onYesButtonClicked)
		{
			effect2Text.text = charaData.SecondBuff;

			var itemData = new ItemData(charaData.Master.AwakeningItemId);
			var requiredCount = charaData.Master.AwakeningItemQuantity;
			// Example: owning 2 items against a required 3 disables yes, while owning 3 or more
			// leaves the button as it was.
			if (itemData.OwnData.Quantity < requiredCount)
			{
				yesButton.interactable = false;
			}
			if (charaData.OwnData.IsSecondEffectOpen)
			{
				yesButton.interactable = false;
			}

			// The icon button is created inside the load callback, so it appears only after the
			// item resources arrive. Tapping it opens the item info popup with the item's name,
			// icon, owned count and description.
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

			// The callback runs before Hide, so the caller acts while the popup is still open.
			yesButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ => {
				onYesButtonClicked();
				Hide();
				SoundEffectManager.Instance.PlayOkButtonSound();
			});

		}
	}
}
