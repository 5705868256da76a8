/*
 * Lists the items gained from an expedition as icon buttons showing the gained quantity. Each
 * button opens the item info popup; an empty list shows the no-item text instead.
 */
using CommonLibrary;
using Lorvolin.Master;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class ExpeditionResultItemListPopupController : PopupControllerBase
    {
        [SerializeField]
        ItemIconButtonController itemButtonPrefab;
        [SerializeField]
        RectTransform itemIconHolderTr;
        [SerializeField]
        Text noItemText; // アイテムが無い場合に表示するテキスト

        public void SetUp(List<GottenItemData> gottenItemList)
        {
            // The no-item text is shown only for an empty list; an empty list also skips the loop
            // below.
            noItemText.enabled = !(gottenItemList.Any());

            foreach (var gottenItemData in gottenItemList)
            {
                // The button is created right away, so the buttons keep the list's order even
                // though each is filled in later when its icon loads.
                var itemButtonController = Instantiate(itemButtonPrefab, itemIconHolderTr, false);
                ResourceLoader.LoadItemInfo(gottenItemData.ItemData.Master.ResourceName, i =>
                {
                    itemButtonController.SetUpAsOwnedItem(i.IconSprite, gottenItemData.Quantity, () =>
                    {
                        var itemData = gottenItemData.ItemData;
                        // The info popup shows the total owned quantity from OwnData, not the
                        // amount gained on this expedition.
                        PopupManager.Instance.ItemInfoPopupController.SetUp(itemData.Master.Name, i.IconSprite, itemData.OwnData.Quantity, itemData.Master.Description);
                    });
                });
            }
        }
    }
}
