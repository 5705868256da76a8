/*
 * Shows one item's name, icon, owned count and description, with a use button. With zero owned,
 * the count turns red and the button is disabled. Using the item passes its master id to the
 * callback, plays the OK sound and hides the popup.
 */
using System;
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class BattleUseItemConfirmPopupController : PopupControllerBase
	{
		[SerializeField]
		private Text itemNameText;
		[SerializeField]
		private Image itemIconImage;
		[SerializeField]
		private Text itemQuantityText;
		[SerializeField]
		private HyphenationJpn descriptionText;
		[SerializeField]
		private Button useButton;

		public void SetUp(ItemData itemData, Sprite itemIconSprite, Action<int> onUseButtonClicked)
		{
			itemNameText.text = itemData.Master.Name;
			itemIconImage.sprite = itemIconSprite;
			// Example: owning 3 shows x3 in white.
			itemQuantityText.text = string.Format("x{0}", itemData.OwnData.Quantity);
			itemQuantityText.color = (itemData.OwnData.Quantity > 0) ? Color.white : Color.red;
			descriptionText.SetText(itemData.Master.Description);
			useButton.interactable = itemData.OwnData.Quantity > 0;

			useButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ => {
				onUseButtonClicked(itemData.Master.Id);
				SoundEffectManager.Instance.PlayOkButtonSound();
				Hide();
			});
		}
	}
}
