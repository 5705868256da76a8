/*
 * Confirms that a support character will evolve, using two required item stacks: the fixed
 * evolution item and the release seal item named by the character it evolves into. SetUp disables
 * the yes button when any requirement fails, adds one required-item icon per stack as each
 * resource loads, and on yes may first ask to detach the character from a battle character.
 */
using Lorvolin.Master;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class EvolutionConfirmPopupController : PopupControllerBase
    {
        [SerializeField]
        ItemIconButtonController requiredItemButtonPrefab;
        [SerializeField]
        RectTransform requiredItemIconHolderTr;
        [SerializeField]
        Button yesButton;

        public void SetUp(SupportCharaData supportCharaData, System.Action onYesButtonClicked)
        {
            // The evolution item and its count are fixed constants, but the seal item comes from
            // the target character's master, so it differs per evolution.
            var awakeningItem = new ItemData(CommonLibrary.Define.EVOLUTION_ITEM_ID);
            var requiredAwakeningItemCount = CommonLibrary.Define.EVOLUTION_REQUIRED_ITEM_COUNT;
            var afterChara = new BattleCharaData(supportCharaData.Master.EvolveToCharaId);
            var releaseSealItem = new ItemData(afterChara.Master.ReleaseSealItemId);
            var requiredReleaseSealCount = CommonLibrary.Define.EVOLUTION_RELEASESEAL_ITEM_COUNT;

            // The three checks run independently and only ever disable the button; none of them
            // re-enables it, so any single failure is enough. If, say, 3 seals are required and 2
            // are owned, the button is disabled even when every other check passes.
            if (awakeningItem.OwnData.Quantity < requiredAwakeningItemCount || releaseSealItem.OwnData.Quantity < requiredReleaseSealCount)
            {
                yesButton.interactable = false;
            }
            if (!(supportCharaData.IsEvolvable))
            {
                yesButton.interactable = false;
            }
            if (!(supportCharaData.OwnData.IsSecondEffectOpen)) // 解放スキルが開いていない
            {
                yesButton.interactable = false;
            }

            {
                // Each icon is instantiated inside the load callback, so it appears only after its
                // resource has loaded. Tapping an icon opens the shared item info popup with the
                // item's owned quantity.
                ResourceLoader.LoadItemInfo(awakeningItem.Master.ResourceName, i =>
                {
                    var clone = Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
                    clone.SetUpAsRequiredItem(i.IconSprite, requiredAwakeningItemCount, awakeningItem.OwnData.Quantity, () =>
                    {
                        PopupManager.Instance.ItemInfoPopupController.SetUp(awakeningItem.Master.Name, i.IconSprite, awakeningItem.OwnData.Quantity, awakeningItem.Master.Description);
                    });
                });
                ResourceLoader.LoadItemInfo(releaseSealItem.Master.ResourceName, i =>
                {
                    var clone = Instantiate(requiredItemButtonPrefab, requiredItemIconHolderTr, false);
                    clone.SetUpAsRequiredItem(i.IconSprite, requiredReleaseSealCount, releaseSealItem.OwnData.Quantity, () =>
                    {
                        PopupManager.Instance.ItemInfoPopupController.SetUp(releaseSealItem.Master.Name, i.IconSprite, releaseSealItem.OwnData.Quantity, releaseSealItem.Master.Description);
                    });
                });
            }

            // はいボタン
            yesButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // An id above zero means the support character is attached to that battle
                // character; zero or less takes the direct path.
                var attendingBattleCharaId = CommonLibrary.GameManager.Instance.GetAttendingBattleCharaIdBySupportCharaId(supportCharaData.Id);
                if (attendingBattleCharaId > 0) // 出陣中のお供キャラの進化は確認しつつ外す
                {
                    var battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(attendingBattleCharaId);
                    // The message reads: the support character is set as companion for the named
                    // battle character; detach it and evolve?
                    var message = string.Format("{0}は{1}にお供キャラとして設定されています。\n解除して進化しますか？", supportCharaData.Master.ShortName, battleCharaMaster.ShortName);
                    // Only the OK action detaches, evolves and hides this popup; cancelling leaves
                    // this popup open and changes nothing.
                    PopupManager.Instance.OKCancelPopupController.SetUp("確認", message,
                        () =>
                        {
                            CommonLibrary.GameManager.Instance.DetachSpecificAttendingSupportChara(supportCharaData.Id);
                            onYesButtonClicked();
                            Hide();
                        });
                }
                else
                {
                    onYesButtonClicked();
                    Hide();
                }
                // The OK sound plays on every click, including when only the detach confirmation
                // is opened.
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }
    }
}
