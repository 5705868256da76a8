/*
 * Builds the popup that confirms releasing one more seal level for a character. It shows "Lv.
 * current/max" and reads the owned amount of the character's release-seal item. That amount is
 * compared with the quantity the next release needs. Yes is switched off when the item is short or
 * the count has reached the maximum. The single required-item icon is loaded through a callback.
 * Pressing yes runs the caller's action, hides the popup and plays the OK sound.
 */
using CommonLibrary;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    /// <summary>
    /// 封印解除確認ポップアップ
    /// </summary>
    public class ReleaseSealConfirmPopupController : PopupControllerBase {

        /// <summary>封印解除lvテキスト.</summary>
        [SerializeField]
        private Text lvText;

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
        /// <param name="onYesButtonClicked">On yes button clicked.</param>
        public void SetUp(
                BattleCharaData charaData,
                Action onYesButtonClicked
            ) {
            // 封印解除Lvテキスト設定
            lvText.text = string.Format("Lv. {0}/{1}",
                charaData.OwnData.SealReleasedCount,
                Define.MAX_RELEASE_SEAL_LV);

            // アイテムデータ取得
            var itemData = new ItemData(charaData.Master.ReleaseSealItemId);

            // 必要なアイテムの数取得
            var requiredCount = charaData.GetNextReleaseSealItemQuantity();

            // 次のレベルに上げるための必要なアイテムなかったら、ボタン無効
            if (itemData.OwnData.Quantity < requiredCount) {
                // With 3 owned and 5 required, yes is disabled here.
                yesButton.interactable = false;
            }

            // 封印解除レベルが最大なら、ボタン無効
            if (charaData.OwnData.SealReleasedCount >= Define.MAX_RELEASE_SEAL_LV) {
                // Using >= means a count at or above the maximum blocks yes. Like the check above,
                // this only turns the button off and never back on.
                yesButton.interactable = false;
            }

            // 必要なアイテムのアイコンをロード
            ResourceLoader.LoadItemInfo(itemData.Master.ResourceName, (itemInfo) => {
                // 必要な守護石「Icon」設定
                var iconButton = GameObject.Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
                // The callback captures requiredCount and itemData from SetUp, so the icon shows
                // the same numbers that were used for the button checks.
                iconButton.SetUpAsRequiredItem(
                    icon: itemInfo.IconSprite,
                    requiredCount: requiredCount,
                    hasCount: itemData.OwnData.Quantity,
                    onClicked: () =>
                    {
                        // Tapping the icon opens the shared item info popup for the seal item.
                        PopupManager.Instance.ItemInfoPopupController.SetUp(
                            title: itemData.Master.Name,
                            icon: itemInfo.IconSprite,
                            quantity: itemData.OwnData.Quantity,
                            description: itemData.Master.Description
                            );
                    });
            });

            // yesボタン設定
            yesButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // The caller's action runs first, then the popup hides, then the sound plays.
                    onYesButtonClicked();
                    Hide();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
        }
    }
}
