/*
 * Lets the player pick a character to summon with a selectable gacha ticket. SetUp checks once
 * whether at least one ticket is owned and loads the ticket icon. It then adds an icon for each
 * valid character, ordered by character type and then by id. Tapping a character builds a
 * confirmation message from its short name. Confirming passes the id and type to the caller and
 * hides this popup. When no ticket is held, every character icon is non-interactive.
 */
using CommonLibrary;
using Lorvolin.Master;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    /// <summary>
    /// 選択ガチャ確認ポップアップ
    /// </summary>
    public class SelectGachaConfirmPopupController : PopupControllerBase {

        /// <summary>Required item button prefab.</summary>
        [SerializeField]
        private ItemIconButtonController requiredItemButtonPrefab;

        /// <summary>Required item holder.</summary>
        [SerializeField]
        private RectTransform requiredItemIconHolderTr;

        /// <summary>Character icon prefab.</summary>
        [SerializeField]
        private CharacterIconController characterIconPrefab;

        /// <summary>Character icon holder.</summary>
        [SerializeField]
        private RectTransform charaIconHolderTr;

        /// <summary>
        /// Set up.
        /// </summary>
        /// <param name="onCharaSelected">On chara selected.</param>
        public void SetUp(System.Action<int, CharaType> onCharaSelected) {
            // The ticket's quantity is read once here and reused by the checks below.
            var ticketItemData = new ItemData(Define.SELECTABLE_GACHATICKET_ITEM_ID);
            // One ticket is needed per summon.
            var requiredCount = 1;
            // With a quantity of 0 this is false (1 <= 0), which disables every character icon
            // below.
            var hasRequiredCount = requiredCount <= ticketItemData.OwnData.Quantity;

            // 必要な選択ガチャ券
            ResourceLoader.LoadItemInfo(ticketItemData.Master.ResourceName, (itemInfo) => {
                // 必要な選択ガチャ券「Icon」設定
                var iconButton = GameObject.Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
                // The ticket icon shows the same requirement of 1 against the owned count.
                iconButton.SetUpAsRequiredItem(
                    icon: itemInfo.IconSprite,
                    requiredCount: requiredCount,
                    hasCount: ticketItemData.OwnData.Quantity,
                    onClicked: () =>
                    {
                        // Quantity is read at click time for the info popup.
                        PopupManager.Instance.ItemInfoPopupController.SetUp(
                            title: ticketItemData.Master.Name,
                            icon: itemInfo.IconSprite,
                            quantity: ticketItemData.OwnData.Quantity,
                            description: ticketItemData.Master.Description);
                    });
            });

            // ピックアップガチャの読み込み
            var charaList = GachaProcessor.GetValidCharaList();

            // 選択ガチャから呼び出せるキャラを表示
            foreach (var gacha in charaList.OrderBy(x => x.CharaType).ThenBy(x => x.Id)) {
                // Icons are added in the sorted order, so the holder lists characters grouped by
                // type and then ascending id.
                var characterIconController = Instantiate(characterIconPrefab, charaIconHolderTr, false);
                // The stored CharaType value is cast to the enum, and the handler receives the id
                // and type back from the icon.
                characterIconController.SetUpAsAction(gacha.CharaId, (CharaType)gacha.CharaType, (charaId, charaType) => {

                    // 召喚するか確認
                    var message = string.Empty;
                    // Stays empty if the type matches neither case, leaving the name out of the
                    // message.
                    var nicknameStr = string.Empty;
                    // Battle and support characters come from different master lists, so the short
                    // name is looked up by type.
                    switch (charaType) {
                        case CharaType.BattleChara: {
                            var battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(charaId);
                            nicknameStr = battleCharaMaster.ShortName;
                            break;
                        }
                        case CharaType.SupportChara: {
                            var supportCharaMaster = MasterDataManager.Instance.GetSupportCharaMasterById(charaId);
                            nicknameStr = supportCharaMaster.ShortName;
                            break;
                        }
                    }
                    // The selected character's short name is placed into the confirmation prompt.
                    message = string.Format("{0}を召喚しますか？", nicknameStr);

                    // A second confirmation step appears before anything is reported to the
                    // caller.
                    PopupManager.Instance.OKCancelPopupController
                        .SetUp(
                            caption: "選択召喚",
                            message: message,
                            yesButtonText: "召喚",
                            noButtonText: "やめる",
                            onYesButtonClicked: () =>
                            {
                                // Only the confirmation's yes passes the choice on; tapping an
                                // icon alone does not.
                                onCharaSelected(charaId, charaType);
                                // Hides this selection popup; the confirmation popup is set to
                                // hide itself.
                                Hide();
                            },
                            hideAutomatically: true);
                });

                // チケットが足りない場合はボタン無効
                characterIconController.SetButtonInteractive(hasRequiredCount);
            }
        }
    }
}
