/*
 * Decides whether a character may be revived and shows the items this needs. Yes is disabled if
 * the player lacks one revive item or REVIVE_RELEASESEAL_ITEM_COUNT of the character's
 * release-seal item. It is also disabled if the character is not at a revivable level, has not
 * reached the maximum release-seal level, or has reached the maximum revive count. Each check only
 * turns the button off. The two icons are created inside separate load callbacks, so their order
 * in the holder follows whichever callback runs first. Yes runs the caller's action, hides the
 * popup and plays the OK sound.
 */
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    /// <summary>
    /// All five checks must pass for yes to stay enabled.
    /// </summary>
    public class ReviveConfirmPopupController : PopupControllerBase {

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
        /// Set up.
        /// </summary>
        /// <param name="charaData">charaData.</param>
        /// <param name="onYesButtonClicked">On yes button clicked.</param>
        public void SetUp(BattleCharaData charaData, System.Action onYesButtonClicked) {
            // 蘇生石
            var reviveItem = new ItemData(Define.REVIVE_ITEM_ID);
            // Reviving costs exactly one revive item.
            var requiredReviveItemCount = 1;

            // 封印解除素材
            var releaseSealItem = new ItemData(charaData.Master.ReleaseSealItemId);
            // The seal-item cost comes from one fixed value shared by every character; only the
            // item id varies per character.
            var requiredReleaseSealCount = Define.REVIVE_RELEASESEAL_ITEM_COUNT;

            // 蘇生石、封印解除素材が足りなかったらボタン無効
            if (reviveItem.OwnData.Quantity < requiredReviveItemCount
                || releaseSealItem.OwnData.Quantity < requiredReleaseSealCount) {
                // Either shortage alone blocks revival, for example 1 revive item held but too few
                // seal items.
                yesButton.interactable = false;
            }

            // 蘇生の条件について判定
            if (!charaData.IsRevivableLv) {
                // A character below the revivable level cannot be revived.
                yesButton.interactable = false;
            }

            // The release-seal level must be at its maximum before revival is allowed.
            if (!charaData.IsMaxReleaseSealLv) {
                yesButton.interactable = false;
            }

            // Once the revive count is at its limit, no further revive is offered.
            if (charaData.IsMaxReviveCount) {
                yesButton.interactable = false;
            }

            // 必要な蘇生石のアイコンをロード
            ResourceLoader.LoadItemInfo(reviveItem.Master.ResourceName, (itemInfo) => {
                // 必要な蘇生石「Icon」設定
                var iconButton = GameObject.Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
                // The icon shows the fixed requirement of 1 against the owned count.
                iconButton.SetUpAsRequiredItem(
                    icon: itemInfo.IconSprite,
                    requiredCount: requiredReviveItemCount,
                    hasCount: reviveItem.OwnData.Quantity,
                    onClicked: () =>
                    {
                        // The info popup reads the revive item's quantity when the icon is
                        // clicked.
                        PopupManager.Instance.ItemInfoPopupController.SetUp(
                            title: reviveItem.Master.Name,
                            icon: itemInfo.IconSprite,
                            quantity: reviveItem.OwnData.Quantity,
                            description: reviveItem.Master.Description
                        );
                    });
            });

            // 必要な封印解除素材のアイコンをロード
            ResourceLoader.LoadItemInfo(releaseSealItem.Master.ResourceName, (itemInfo) => {
                // 必要な封印解除素材「Icon」設定
                var iconButton = GameObject.Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
                // The seal-item icon uses the same required count that was checked above.
                iconButton.SetUpAsRequiredItem(
                    icon: itemInfo.IconSprite,
                    requiredCount: requiredReleaseSealCount,
                    hasCount: releaseSealItem.OwnData.Quantity,
                    onClicked: () =>
                    {
                        // Quantity is read at click time, as with the revive item.
                        PopupManager.Instance.ItemInfoPopupController.SetUp(
                            title: releaseSealItem.Master.Name,
                            icon: itemInfo.IconSprite,
                            quantity: releaseSealItem.OwnData.Quantity,
                            description: releaseSealItem.Master.Description
                        );
                    });
            });

            // yesボタン設定
            yesButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // The caller's action runs first, then Hide, then the sound.
                    onYesButtonClicked();
                    Hide();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
        }
    }
}
