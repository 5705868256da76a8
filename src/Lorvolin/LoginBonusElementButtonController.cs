/*
 * Fills one day's cell of the login bonus display with the day number, the reward quantity and a
 * reward icon loaded according to reward type. The icon is made transparent first and becomes
 * opaque only in the load callback. The tap handler, which opens the item or character info popup,
 * is attached in that same callback. Item icons are drawn at twice their native size, while
 * character icons are set to a fixed 128 by 128.
 */
using System;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class LoginBonusElementButtonController: MonoBehaviour
    {
        [SerializeField]
        private Text dateText;

        [SerializeField]
        private Image rewardImage;

        [SerializeField]
        private Button rewardButton;

        [SerializeField]
        private Text quantityText;

        private RectTransform rewardImageTr;

        public void SetUp(LoginBonusMaster.Param loginBonusMaster, int date, bool isToday)
        {
            // The RectTransform is cached because each load callback resizes the icon through it.
            this.rewardImageTr = this.rewardImage.GetComponent<RectTransform>();

            // The day number is shown with its day suffix, so day 3 shows as "3日目".
            this.dateText.text = $"{date}日目";
            this.quantityText.text = $"{loginBonusMaster.Quantity}";

            // Color is a struct, so the copy is edited and then assigned back. The callbacks below
            // capture this same local and keep its RGB when they restore alpha to 1.
            Color rewardImageColor = this.rewardImage.color;
            rewardImageColor.a = 0.0f;
            this.rewardImage.color = rewardImageColor;

            // Reward types other than the three handled cases leave the icon transparent and give
            // it no tap handler.
            RewardType rewardType = (RewardType)loginBonusMaster.BonusType;
            switch (rewardType)
            {
                case RewardType.Item:
                    ItemMaster.Param itemMaster = MasterDataManager.Instance.GetItemMasterById(loginBonusMaster.BonusId);
                    ResourceLoader.LoadItemInfo(itemMaster.ResourceName, (ItemInfoScriptableObject i) =>
                    {
                        rewardImageColor.a = 1.0f;
                        this.rewardImage.color = rewardImageColor;
                        this.rewardImage.sprite = i.IconSprite;
                        // The native size is doubled, so a 64 by 64 sprite ends up 128 by 128, the
                        // same size that character icons are given.
                        this.rewardImage.SetNativeSize();
                        this.rewardImageTr.sizeDelta *= 2.0f;
                        this.rewardButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                        {
                            // The popup shows the bonus quantity from the login bonus master, not
                            // a count the player owns.
                            PopupManager.Instance.ItemInfoPopupController.SetUp(itemMaster.Name, i.IconSprite, loginBonusMaster.Quantity, itemMaster.Description);
                        });
                    });
                    break;
                case RewardType.BattleChara:
                    BattleCharaMaster.Param battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(loginBonusMaster.BonusId);
                    ResourceLoader.LoadBattleCharaImageInfo(battleCharaMaster.ResourceName, (BattleCharaImageScriptableObject i) =>
                    {
                        rewardImageColor.a = 1.0f;
                        this.rewardImage.color = rewardImageColor;
                        this.rewardImage.sprite = i.IconSprite;
                        this.rewardImageTr.sizeDelta = new Vector2(128, 128);
                        this.rewardButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                        {
                            PopupManager.Instance.CharaInfoPopupController.SetUp(CharaType.BattleChara, loginBonusMaster.BonusId);
                        });
                    });
                    break;
                case RewardType.SupportChara:
                    SupportCharaMaster.Param supportCharaMaster = MasterDataManager.Instance.GetSupportCharaMasterById(loginBonusMaster.BonusId);
                    ResourceLoader.LoadSupportCharaInfo(supportCharaMaster.ResourceName, (SupportCharaInfoScriptableObject sc) =>
                    {
                        rewardImageColor.a = 1.0f;
                        this.rewardImage.color = rewardImageColor;
                        this.rewardImage.sprite = sc.IconSprite;
                        this.rewardImageTr.sizeDelta = new Vector2(128, 128);
                        this.rewardButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                        {
                            PopupManager.Instance.CharaInfoPopupController.SetUp(CharaType.SupportChara, loginBonusMaster.BonusId);
                        });
                    });
                    break;
                default:
                    break;
            }
        }
    }
}
