/*
 * Lists the items that can be found at one expedition place, as icon buttons with no quantity that
 * open the item info popup.
 */
using System.Linq;
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class GettableItemListPopupController : PopupControllerBase
    {
        [SerializeField]
        ItemIconButtonController itemButtonPrefab;
        [SerializeField]
        RectTransform itemIconHolderTr;

        public void SetUp(int expeditionPlaceId)
        {
            // Filtering keeps the master table's order; a place with no rows adds no buttons.
            var masterList = MasterDataManager.Instance.ExpeditionItemMaster.param.Where(x => x.PlaceId == expeditionPlaceId);
            foreach (var master in masterList)
            {
                var itemData = new ItemData(master.ItemId);
                var itemButtonController = Instantiate(itemButtonPrefab, itemIconHolderTr, false);
                ResourceLoader.LoadItemInfo(itemData.Master.ResourceName, i =>
                {
                    // The button shows no count, but the info popup still shows how many of the
                    // item the player owns.
                    itemButtonController.SetUpAsNoQuantity(i.IconSprite, () =>
                    {
                        PopupManager.Instance.ItemInfoPopupController.SetUp(itemData.Master.Name, i.IconSprite, itemData.OwnData.Quantity, itemData.Master.Description);
                    });
                });
            }
        }
    }
}
