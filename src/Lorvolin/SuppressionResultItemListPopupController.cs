/*
 * Shows the items gained from a suppression battle as icon buttons, each with its gained quantity,
 * and runs the caller's callback when the popup is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Lorvolin
{
    public class SuppressionResultItemListPopupController : PopupControllerBase
    {
        [SerializeField] private ItemIconButtonController itemButtonPrefab;
        [SerializeField] private RectTransform itemIconHolderTr;
        [SerializeField] private Text noItemText;

        public void SetUp(List<GottenItemData> gottenItemList, Action onCloseButtonClicked)
        {
            // The no-item text is shown only when the list is empty.
            noItemText.enabled = !gottenItemList.Any();

            foreach (var gottenItemData in gottenItemList)
            {
                // Buttons are instantiated in list order before loading, so the layout follows
                // gottenItemList; the icon and quantity are filled in when the load callback runs.
                var itemButtonController = Instantiate(itemButtonPrefab, itemIconHolderTr, false);
                ResourceLoader.LoadItemInfo(gottenItemData.ItemData.Master.ResourceName, item =>
                {
                    itemButtonController.SetUpAsOwnedItem(item.IconSprite, gottenItemData.Quantity, () =>
                    {
                        var itemData = gottenItemData.ItemData;
                        // The info popup shows the currently owned quantity from OwnData, not the
                        // amount gained in this battle.
                        PopupManager.Instance.ItemInfoPopupController.SetUp(itemData.Master.Name, item.IconSprite, itemData.OwnData.Quantity, itemData.Master.Description);
                    });
                });
            }

            closeButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                onCloseButtonClicked();
            });
        }
    }
}
