/*
 * Fills a popup describing one suppression enemy from SuppressionEnemyData: name, species and
 * element, recommended level, time limit, cooldown, two gimmick names, description and the items
 * it can yield. While the enemy's cooldown is running, the Yes button is disabled and a countdown
 * to the cooldown end is shown. After the cooldown ends, the button becomes usable again, and
 * tapping it runs the caller's callback.
 */
using System;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    public class SuppressionEnemyInfoPopupController : PopupControllerBase
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text speciesText;
        [SerializeField] private Text recommendLvText;
        [SerializeField] private Text timeLimitText;
        [SerializeField] private Text coolTimeText;
        [SerializeField] private Text gimmick1Text;
        [SerializeField] private Text gimmick2Text;
        [SerializeField] private Text descriptionText;
        [SerializeField] private ItemIconButtonController itemIconPrefab;
        [SerializeField] private RectTransform itemHolderTr;
        [SerializeField] private RectTransform restTimeGroupTr;
        [SerializeField] private Text restTimeText;
        [SerializeField] private Button yesButton;

        public void SetUp(int id, Action onYesButtonClicked)
        {
            var data = new SuppressionEnemyData(id);

            titleText.text = data.EnemyMaster.Name;
            speciesText.text = Define.GetEnemySpeciesAndElement(data.Species, data.Element);
            // Shows the recommended level followed by 〜, e.g. 30 becomes "30〜".
            recommendLvText.text = $"{data.SuppressionEnemyMaster.RecommendLv}〜";
            // TimeLimit and CoolTime are treated as seconds, and TimeSpan.ToString gives hh:mm:ss,
            // e.g. 5400 shows as 01:30:00.
            var timeLimit = TimeSpan.FromSeconds(data.SuppressionEnemyMaster.TimeLimit);
            timeLimitText.text = timeLimit.ToString();
            var coolTime = TimeSpan.FromSeconds(data.SuppressionEnemyMaster.CoolTime);
            coolTimeText.text = coolTime.ToString();
            gimmick1Text.text = Define.GetSuppressionEnemyGimmickTypeName(data.GimmickType1);
            gimmick2Text.text = Define.GetSuppressionEnemyGimmickTypeName(data.GimmickType2);
            descriptionText.text = data.SuppressionEnemyMaster.Description;

            // 獲得が予定されているアイテムを表示
            foreach (var itemMaster in data.ItemMasterList)
            {
                var master = MasterDataManager.Instance.GetItemMasterById(itemMaster.ItemId);
                var ownData = GameManager.Instance.GetItemOwnDataById(itemMaster.ItemId);
                ResourceLoader.LoadItemInfo(master.ResourceName, item =>
                {
                    // Each icon is instantiated inside its load callback, so it appears only when
                    // that item's resources have loaded.
                    var itemButtonController = Instantiate(itemIconPrefab, itemHolderTr, false);
                    itemButtonController.SetUpAsNoQuantity(item.IconSprite, () =>
                    {
                        // ownData is looked up once during setup, and its Quantity is read when
                        // the icon is tapped.
                        PopupManager.Instance.ItemInfoPopupController.SetUp(master.Name, item.IconSprite, ownData.Quantity, master.Description);
                    });
                });
            }

            // YESボタンを使用不可かつクールタイム表示にするかを判定
            this.ObserveEveryValueChanged(x => data.SuppressionInfo.IsWithInCooltime).Subscribe(b =>
            {
                // While the cooldown runs, Yes is disabled and the remaining-time group is shown;
                // the observer re-checks every frame, so the popup unlocks by itself when the
                // cooldown ends.
                yesButton.interactable = !b;
                restTimeGroupTr.gameObject.SetActive(b);
            });

            // ThrottleFirstFrame(5) passes one frame and then skips the next five, so the
            // countdown text refreshes about every sixth frame and only during the cooldown.
            this.UpdateAsObservable().ThrottleFirstFrame(5).Where(x => data.SuppressionInfo.IsWithInCooltime).Subscribe(_ =>
            {
                var restTime = data.SuppressionInfo.CooltimeEndDateTime - DateTime.Now;
                // Only the hour, minute and second parts are formatted, each padded to two digits,
                // e.g. 1h 2m 3s left shows 01:02:03.
                restTimeText.text = string.Format("{0:00}:{1:00}:{2:00}", restTime.Hours, restTime.Minutes, restTime.Seconds);
            });

            yesButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                onYesButtonClicked();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }
    }
}
