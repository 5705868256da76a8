/*
 * Builds the popup that confirms raising a character's protection level. SetUp first binds the yes
 * button to the caller's action, then lists up to MAX_PROTECTION_LV protection jewel entries for
 * the character's protection type. If the level is not yet at its maximum, it loads one icon for
 * each item needed for the next level and enables yes only when every requirement is met. At the
 * maximum level yes is disabled and the max label is shown. Icons arrive through load callbacks,
 * but the button state is decided straight away from HasRequiredQuantity.
 */
using CommonLibrary;
using Lorvolin.Master;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {
    /// <summary>
    /// 守護石装備確認ポップアップ
    /// </summary>
    public class ProtectionJewelConfirmPopupController : PopupControllerBase {

        /// <summary>Protection Jewel item.</summary>
        [SerializeField]
        private ProtectionJewelListItemController protectionJeweListItemPrefab;

        /// <summary>Protection Jewel item holder.</summary>
        [SerializeField]
        private RectTransform protectionJewelListItemHolderTr;

        /// <summary>Required item button prefab.</summary>
        [SerializeField]
        private ItemIconButtonController requiredItemButtonPrefab;

        /// <summary>Required item holder.</summary>
        [SerializeField]
        private RectTransform requiredItemIconHolderTr;

        /// <summary>Max lvテキスト.</summary>
        [SerializeField]
        private Text maxLvText;

        /// <summary>YES button.</summary>
        [SerializeField]
        private Button yesButton;

        /// <summary>
        ///  Set up.
        /// </summary>
        /// <param name="charaData">BattleCharaData.</param>
        /// <param name="onYesButtonClicked">On yes button clicked.</param>
        public void SetUp(BattleCharaData charaData, Action onYesButtonClicked) {
            // yesボタン設定
            yesButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // The caller's action runs before Hide, so it happens while the popup is still
                    // visible.
                    onYesButtonClicked();
                    Hide();
                });

            // 守護石Masterから、キャラの「Type」に対応しているものを取得
            var protectionJewelMas = MasterDataManager.Instance.GetProtectionJewelMasterListByType(charaData.Master.ProtectionType);

            // 守護石アイテム生成
            foreach (var protection in protectionJewelMas.Take(Define.MAX_PROTECTION_LV)) {
                // Passing false keeps the item's local layout under the holder instead of its
                // world position.
                var item = Instantiate(protectionJeweListItemPrefab, protectionJewelListItemHolderTr, false);
                // Each entry receives the character's current protection level alongside its own
                // master data.
                item.SetUp(protection, charaData.OwnData.ProtectionLv);
            }

            // 次のレベルに上げるための必要なアイテム取得
            if (!charaData.OwnData.IsProtectionLvMax) {
                // The next-level requirements are fetched only below the maximum level; the else
                // branch handles the maximum level.
                var requiredItemDatasOfNextLv = charaData.GetNextLvProtectionJewelItemList();
                // Starts true, so an empty requirement list leaves yes enabled.
                var hasAllRequiredItem = true;
                // Each requirement gets its own icon and also feeds the all-items check below.
                foreach (var requiredItem in requiredItemDatasOfNextLv) {
                    // 必要な守護石「Icon」取得
                    var itemMaster = MasterDataManager.Instance.GetItemMasterById(requiredItem.ItemData.Master.Id);
                    // The foreach variable is fresh on each pass, so every load callback sees its
                    // own requiredItem and itemMaster.
                    ResourceLoader.LoadItemInfo(itemMaster.ResourceName, (itemInfo) => {
                        // 必要な守護石「Icon」設定
                        var iconButton = Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
                        // The held count is read when the callback runs, so it reflects the
                        // quantity at load time.
                        iconButton.SetUpAsRequiredItem(
                            icon: itemInfo.IconSprite,
                            requiredCount: requiredItem.RequiredQuantity,
                            hasCount: requiredItem.ItemData.OwnData.Quantity,
                            onClicked: () =>
                            {
                                // The info popup reads the quantity when the icon is clicked, not
                                // when the icon was built.
                                PopupManager.Instance.ItemInfoPopupController.SetUp(
                                    title: itemMaster.Name,
                                    icon: itemInfo.IconSprite,
                                    quantity: requiredItem.ItemData.OwnData.Quantity,
                                    description: itemMaster.Description
                                );
                            });

                    });

                    // This check does not depend on the icon loading, so the button state is known
                    // before any icon appears.
                    if (!requiredItem.HasRequiredQuantity) {
                        // One short item is enough: with needs of 3 and 2 and holdings of 3 and 1,
                        // yes ends up disabled.
                        hasAllRequiredItem = false;
                    }
                }
                // Assigned in both directions here, so the result depends only on this call's
                // requirements.
                yesButton.interactable = hasAllRequiredItem;
            }
            else {
                // No further level exists, so confirmation is blocked outright.
                yesButton.interactable = false;
            }

            // The label is tied to the same max flag, so it shows exactly when the else branch
            // disabled the button.
            maxLvText.enabled = charaData.OwnData.IsProtectionLvMax;
        }
    }
}
