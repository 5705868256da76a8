/*
 * Builds the popup that confirms unlocking a support slot for a character. SetUp walks the
 * required-item list for the given slot index. It places one icon per item, fills each icon once
 * its resources load, and tracks whether every requirement is met. If any requirement falls short,
 * the yes button is disabled. Yes runs the caller's action, hides the popup and plays the OK
 * sound.
 */
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    /// <summary>
    /// 追加ステータス解放ポップアップコントローラー.
    /// </summary>
    public class ReleaseSupportConfirmPopupController : PopupControllerBase {

        /// <summary>Required item button prefab.</summary>
        [SerializeField]
        private ItemIconButtonController requiredItemButtonPrefab;

        /// <summary>Required item holder.</summary>
        [SerializeField]
        private RectTransform requiredItemIconHolderTr;

        /// <summary>YES button.</summary>
        [SerializeField]
        private Button yesButton;

        /// <summary>
        /// SetUpUI.
        /// </summary>
        /// <param name="charaData">charaData.</param>
        /// <param name="slotIndex">slotIndex.</param>
        /// <param name="onYesButtonClicked">On yes button clicked.</param>
        public void SetUp(
            BattleCharaData charaData,
            int slotIndex,
            System.Action onYesButtonClicked
        ) {
            // Starts true, so a slot with no required items leaves yes as it was.
            var hasAllRequiredItem = true;
            foreach (var requiredItem in charaData.GetReleaseSupportRequiredItemList(slotIndex)) {
                // The icon is created before its load starts, so icons keep the list's order
                // whatever order the loads finish in.
                var itemIcon = GameObject.Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
                // The callback fills the icon created just above, captured together with this
                // pass's requiredItem.
                ResourceLoader.LoadItemInfo(requiredItem.ItemData.Master.ResourceName, (itemInfo) => {
                    // 必要なアイテム「Icon」設定
                    itemIcon.SetUpAsRequiredItem(
                        icon: itemInfo.IconSprite,
                        requiredCount: requiredItem.RequiredQuantity,
                        hasCount: requiredItem.ItemData.OwnData.Quantity,
                        onClicked: () =>
                        {
                            // Quantity is read at click time for the info popup.
                            PopupManager.Instance.ItemInfoPopupController.SetUp(
                                title: requiredItem.ItemData.Master.Name,
                                icon: itemInfo.IconSprite,
                                quantity: requiredItem.ItemData.OwnData.Quantity,
                                description: requiredItem.ItemData.Master.Description
                                );
                        });
                });

                // This is evaluated right away, independent of the icon load.
                if (!requiredItem.HasRequiredQuantity) {
                    hasAllRequiredItem = false;
                }
            }

            // This only disables; nothing in this method sets yes back to interactable.
            if (!hasAllRequiredItem) {
                yesButton.interactable = false;
            }

            // yesボタン設定
            yesButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // The caller's action runs before Hide and the sound.
                    onYesButtonClicked();
                    Hide();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
        }
    }
}
