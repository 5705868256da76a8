/*
 * Shows one received reward with its icon, name and quantity, choosing how to load and size the
 * icon by reward type. Items and characters load their icons asynchronously, so the name is set at
 * once and the sprite arrives in a callback; BGM uses a shared icon set at once.
 */
using UnityEngine.UI;
using CommonLibrary;
using UnityEngine;

namespace Lorvolin
{
    public class GetRewardPopupController : PopupControllerBase
    {
        [SerializeField]
        Image rewardImage;
        [SerializeField]
        Text quantityText;
        [SerializeField]
        Text rewardNameText;

        public void SetUp(RewardType rewardType, int rewardId, int quantity)
        {
            // The transform is fetched before the callbacks so each one can resize the same image.
            var rewardImageTr = rewardImage.GetComponent<RectTransform>();
            switch(rewardType)
            {
                // Each case looks up its own master table by rewardId, so the id only has meaning
                // together with the reward type.
                case RewardType.Item:
                    {
                        var itemMaster = Lorvolin.MasterDataManager.Instance.GetItemMasterById(rewardId);
                        ResourceLoader.LoadItemInfo(itemMaster.ResourceName, i =>
                        {
                            rewardImage.sprite = i.IconSprite;
                            // Items first take the sprite's native size and are then doubled; a
                            // 64x64 icon ends up 128x128.
                            rewardImage.SetNativeSize();
                            rewardImageTr.sizeDelta = rewardImageTr.sizeDelta * 2; // アイテムなら 得られる時の画像がちょっと大きいより
                        });
                        // The name is set before the icon has loaded, so for a moment the name can
                        // show next to the previous sprite.
                        rewardNameText.text = itemMaster.Name;
                    }
                    break;
                case RewardType.BattleChara:
                    {
                        var battleCharaMaster = Lorvolin.MasterDataManager.Instance.GetBattleCharaMasterById(rewardId);
                        ResourceLoader.LoadBattleCharaImageInfo(battleCharaMaster.ResourceName, bc =>
                        {
                            rewardImage.sprite = bc.IconSprite;
                            // Character icons are forced to 128x128 whatever the sprite's native
                            // size, with no SetNativeSize call.
                            rewardImageTr.sizeDelta = new Vector2(128f, 128f);
                        });
                        rewardNameText.text = battleCharaMaster.Name;
                    }
                    break;
                case RewardType.SupportChara:
                    {
                        var supportCharaMaster = Lorvolin.MasterDataManager.Instance.GetSupportCharaMasterById(rewardId);
                        ResourceLoader.LoadSupportCharaInfo(supportCharaMaster.ResourceName, sc =>
                        {
                            rewardImage.sprite = sc.IconSprite;
                            rewardImageTr.sizeDelta = new Vector2(128f, 128f);
                        });
                        rewardNameText.text = supportCharaMaster.Name;
                    }
                    break;
                case RewardType.Bgm:
                    {
                        // BGM rewards use the shared BGM mark at its native size, not doubled, and
                        // load nothing.
                        var bgmMaster = Lorvolin.MasterDataManager.Instance.GetBgmMasterById(rewardId);
                        rewardNameText.text = bgmMaster.Name;
                        rewardImage.sprite = CommonIconManager.Instance.BgmMarkIcon;
                        rewardImage.SetNativeSize();
                    }
                    break;
            }
            // The quantity is written for every reward type, characters included; an unlisted type
            // leaves the image and name unchanged.
            quantityText.text = string.Format("{0}", quantity);
        }
    }
}
