/*
 * Fills one achievement row from an AchievementData: a title formatted with the condition value,
 * the description, a reward icon and quantity chosen by reward type, and a stamp that shows
 * progress. SetUp stores the data that UpdateInfo and the row click handler read, so SetUp must
 * run first. For item and character rewards the icon is set inside a resource-load callback, and
 * that callback also wires the reward button to an info popup; the BGM reward is wired at once.
 * Clicking the row while the achievement is achieved but not obtained opens the reward popup and
 * then calls onRewardObtained.
 */
using System;
using CommonLibrary;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// 実績リストボタンコントローラークラス
    /// </summary>
    public class AchievementListButtonController : MonoBehaviour
    {
        [SerializeField] private Text achievementText;
        [SerializeField] private Text descriptionText;
        [SerializeField] private Image rewardImage;
        [SerializeField] private Text quantityText;
        [SerializeField] private Image stampImage;
        [SerializeField] private Image stampImageFade;
        [SerializeField] private Sprite achievedSprite;
        [SerializeField] private Sprite obtainedSprite;
        [SerializeField] private Button button;
        [SerializeField] private Button rewardButton;
        [SerializeField] private Animator stampAnimator;

        /// <summary>
        /// Set by SetUp and read by UpdateInfo and the row click handler, so calling UpdateInfo
        /// before SetUp would dereference null.
        /// </summary>
        private AchievementData achievementData;
        private RectTransform rewardImageTr;

        /// <summary>
        /// セットアップ
        /// </summary>
        public void SetUp(AchievementData achievementData, Action onRewardObtained)
        {
            this.achievementData = achievementData;
            // Cached so the load callbacks below can resize the icon.
            rewardImageTr = rewardImage.GetComponent<RectTransform>();

            // The master name is used as a format string: a name "Win {0} battles" with
            // ConditionValue 10 shows "Win 10 battles", and a name with no format item shows
            // unchanged.
            achievementText.text = string.Format(achievementData.Master.Name, achievementData.Master.ConditionValue);
            descriptionText.text = achievementData.Master.Description;

            // The reward type is stored as a number and cast; a value matching none of the four
            // cases leaves the reward image, quantity text and reward button as they were.
            RewardType rewardType = (RewardType)achievementData.Master.RewardType;

            switch (rewardType)
            {
                case RewardType.Item:
                    // Looked up before the load so that both the quantity text and the popup
                    // closure can use the item's name and description.
                    var itemMaster = MasterDataManager.Instance.GetItemMasterById(achievementData.Master.RewardId);
                    quantityText.text = string.Format("{0}", achievementData.Master.RewardQuantity);
                    ResourceLoader.LoadItemInfo(itemMaster.ResourceName, i =>
                    {
                        rewardImage.sprite = i.IconSprite;
                        rewardImage.SetNativeSize();
                        // Native size is doubled for items: a 40x40 sprite ends up 80x80.
                        rewardImageTr.sizeDelta = rewardImageTr.sizeDelta * 2f;

                        // The reward button is subscribed only inside the load callback, so it
                        // does nothing until the icon has loaded.
                        rewardButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                        {
                            PopupManager.Instance.ItemInfoPopupController.SetUp(itemMaster.Name, i.IconSprite, achievementData.Master.RewardQuantity, itemMaster.Description);
                            SoundEffectManager.Instance.PlayOkButtonSound();
                        });
                    });
                    break;
                case RewardType.BattleChara:
                    var charaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(achievementData.Master.RewardId);
                    // Character rewards carry no count, so the quantity text is cleared.
                    quantityText.text = string.Empty;
                    ResourceLoader.LoadBattleCharaImageInfo(charaMaster.ResourceName, i =>
                    {
                        rewardImage.sprite = i.IconSprite;
                        // Character icons are forced to 128x128 whatever the sprite's size, unlike
                        // item icons, which scale from native size.
                        rewardImageTr.sizeDelta = new Vector2(128, 128);

                        rewardButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                        {
                            PopupManager.Instance.CharaInfoPopupController.SetUp(CharaType.BattleChara, achievementData.Master.RewardId);
                            SoundEffectManager.Instance.PlayOkButtonSound();
                        });
                    });
                    break;
                case RewardType.SupportChara:
                    var supportCharaMaster = MasterDataManager.Instance.GetSupportCharaMasterById(achievementData.Master.RewardId);
                    quantityText.text = string.Empty;
                    ResourceLoader.LoadSupportCharaInfo(supportCharaMaster.ResourceName, sc =>
                    {
                        rewardImage.sprite = sc.IconSprite;
                        rewardImageTr.sizeDelta = new Vector2(128, 128);

                        rewardButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                        {
                            PopupManager.Instance.CharaInfoPopupController.SetUp(CharaType.SupportChara, achievementData.Master.RewardId);
                            SoundEffectManager.Instance.PlayOkButtonSound();
                        });
                    });
                    break;
                case RewardType.Bgm:
                    quantityText.text = string.Empty;
                    // The BGM icon comes from a shared icon set rather than a load, so the image
                    // and the button are ready immediately.
                    rewardImage.sprite = CommonIconManager.Instance.BgmMarkIcon;
                    rewardImage.SetNativeSize();
                    rewardButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                    {
                        // A BgmData is built from the reward id at click time, so the popup sees
                        // the track's state as it is when tapped.
                        BgmData bgmData = new BgmData(achievementData.Master.RewardId);
                        PopupManager.Instance.BgmInfoPopupController.SetUp(bgmData);
                        SoundEffectManager.Instance.PlayOkButtonSound();
                    });
                    break;
            }

            // Draws the stamp from the flags as they are at setup.
            UpdateInfo();

            // Row clicks are ignored unless the achievement is achieved but not yet obtained; only
            // then does the reward popup get the reward type, id and quantity.
            button.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // 報酬獲得ポップアップを表示
                if (this.achievementData.IsAchievedButNotObtained)
                {
                    PopupManager.Instance.GetRewardPopupController.SetUp((RewardType)this.achievementData.Master.RewardType, this.achievementData.Master.RewardId, this.achievementData.Master.RewardQuantity);
                    // Runs right after the popup is set up; this row does not change its own flags
                    // or stamp here.
                    onRewardObtained();

                    SoundEffectManager.Instance.PlayOkButtonSound();
                }
            });
        }

        /// <summary>
        /// 情報を更新
        /// </summary>
        public void UpdateInfo()
        {
            // The three states are tested in order, so the last branch is reached only when
            // IsAchieved and IsObtained are both true.
            if (!achievementData.IsAchieved)
            {
                // 未達成
                stampImage.enabled = false;
                stampAnimator.Play("Idle");
            }
            else if (!achievementData.IsObtained)
            {
                // 達成済み、未受け取り
                stampImage.enabled = true;
                stampImage.sprite = achievedSprite;
                // The fade image gets the same sprite so the Glow animation has something to fade.
                stampImageFade.sprite = achievedSprite;
                stampAnimator.Play("Glow");
            }
            else
            {
                // 取得済み
                button.interactable = false;
                stampImage.enabled = true;
                stampImage.sprite = obtainedSprite;
                stampAnimator.Play("Idle");
            }
        }
    }
}
