/*
 * Shows the upcoming login bonuses, grants today's bonus as soon as it sets up, and after a delay
 * opens the reward popup for it. It also creates a render texture so an effect camera can draw
 * into the popup's raw image. The close callback given to SetUp runs whenever the popup hides,
 * whether from the close button or a direct Hide call.
 */
using Lorvolin.Master;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using CommonLibrary;

namespace Lorvolin
{
    public class LoginBonusPopupController : PopupControllerBase
    {
        [SerializeField]
        RectTransform contentsHolderTr;
        [SerializeField]
        LoginBonusElementButtonController loginBonusElementButtonPrefab;
        [SerializeField]
        RawImage effectRawImage;
        [SerializeField]
        Camera effectCamera;

        /// <summary>
        /// Kept from SetUp so that Hide can call it later.
        /// </summary>
        System.Action onClosed;

        /// <summary>
        /// Created in SetUp and shared by the effect camera and the raw image.
        /// </summary>
        RenderTexture renderTexture;

        public void SetUp(System.Action onClosed)
        {
            this.onClosed = onClosed;

            var totalLoginCount = GameManager.Instance.PlayerInfo.TotalLoginCount;
            var upcomingLoginBonusList = Lorvolin.LoginBonusManager.GetUpcomingLoginBonusList();

            for (var i = 0; i < upcomingLoginBonusList.Count; ++i)
            {
                var master = upcomingLoginBonusList[i];
                var elementButtonController = Instantiate(loginBonusElementButtonPrefab, contentsHolderTr, false);
                // Each row gets the login day it is for: with 10 total logins the rows are days
                // 10, 11, 12 and so on, and only the first row is marked as today.
                elementButtonController.SetUp(master, totalLoginCount + i, (i == 0));
            }
            // Index 0 is today's bonus, so the list must hold at least one entry.
            var todaysLoginBonus = upcomingLoginBonusList[0];

            // Today's reward is granted here, before anything is shown; a BGM reward or any other
            // type is not granted by this switch.
            switch ((RewardType)todaysLoginBonus.BonusType)
            {
                case RewardType.Item:
                    GameManager.Instance.AddItemOwnData(todaysLoginBonus.BonusId, todaysLoginBonus.Quantity);
                    break;
                case RewardType.BattleChara:
                    GameManager.Instance.AddBattleCharaOwnData(todaysLoginBonus.BonusId);
                    break;
                case RewardType.SupportChara:
                    GameManager.Instance.AddSupportCharaOwnData(todaysLoginBonus.BonusId);
                    break;
            }

            // The close button stays hidden until the reward popup opens, so the popup cannot be
            // closed during the 1.5 second wait.
            closeButton.gameObject.SetActive(false);

            Observable.Timer(System.TimeSpan.FromSeconds(1.5)).Subscribe(_ =>
            {
                // The delayed popup uses the same type, id and quantity that were just granted.
                PopupManager.Instance.GetRewardPopupController.SetUp((RewardType)todaysLoginBonus.BonusType, todaysLoginBonus.BonusId, todaysLoginBonus.Quantity);
                closeButton.gameObject.SetActive(true);
            });

            // The header is refreshed after granting so it reflects the new reward.
            HeaderManager.Instance.Refresh();

            // A 300x300 ARGB32 texture with a 32-bit depth buffer; the camera renders into it and
            // the raw image displays it.
            renderTexture = new RenderTexture(300, 300, 32, RenderTextureFormat.ARGB32);
            effectCamera.targetTexture = renderTexture;
            effectRawImage.texture = renderTexture;
        }

        public override void Hide()
        {
            base.Hide();
            // Because Hide is virtual, the base close button handler also reaches this override,
            // so onClosed runs on every close.
            onClosed();
        }

        void OnDestroy()
        {
            // The texture made in SetUp is released with the popup.
            Destroy(renderTexture);
        }
    }
}
