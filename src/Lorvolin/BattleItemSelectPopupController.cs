/*
 * Fills a popup with one button for each item master marked as a battle item, and each button
 * shows the owned quantity. Tapping a button opens the use-confirm popup. When that popup reports
 * a use, the item id goes to onItemUsed and this popup closes.
 */
using System;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class BattleItemSelectPopupController : PopupControllerBase
	{
		[SerializeField]
		private ItemIconButtonController itemButtonPrefab;
		[SerializeField]
		private RectTransform itemIconHolderTr;

		public void SetUp(Action<int> onItemUsed)
		{
			foreach (var itemMaster in MasterDataManager.Instance.ItemMaster.param.Where(x => x.IsBattleItem))
			{
				var itemData = new ItemData(itemMaster.Id);

				// Buttons are created in master order right away, but their icons and tap handlers
				// are set only when each resource load finishes.
				var itemButton = Instantiate(itemButtonPrefab, itemIconHolderTr, false);

				ResourceLoader.LoadItemInfo(
					itemMaster.ResourceName,
					i => {
						itemButton.SetUpAsOwnedItem(
							i.IconSprite,
							itemData.OwnData.Quantity,
							() => PopupManager.Instance.BattleUseItemConfirmPopupController.SetUp(
								itemData,
								i.IconSprite,
								id => {
									onItemUsed(id);
									Hide();
								}
							)
						);
					}
				);
			}
		}
	}
}
