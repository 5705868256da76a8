/*
 * Sets up one entry in the list of enemies to explore. It shows the thumbnail, enemy name and
 * recommended level, and it keeps the cooldown overlay and its countdown text in sync with the
 * player's suppression info for that enemy. A tap runs the caller's callback and then plays the OK
 * sound.
 */
using System;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// 探索対象の敵リストに配置するコントローラ
    /// </summary>
    public class SuppressionEnemyListButtonController : MonoBehaviour
    {
        [SerializeField]
        private Image thumbnailBGImage;
        [SerializeField]
        private Button button;        
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text recommendLvText;
        [SerializeField]
        private RectTransform cooltimeGroupTr;
        [SerializeField]
        private Text restTimeText;

        public void SetUp(SuppressionEnemyMaster.Param master, 
                            Sprite thumbnailSprite, 
                            Action onButtonClicked)
        {
            //エネミーマスター取得
            var enemyMaster = MasterDataManager.Instance.GetEnemyMasterById(master.EnemyId);
            //探索情報を取得
            var suppressionInfo = GameManager.Instance.GetSuppressionInfoById(master.Id);
            
            thumbnailBGImage.sprite = thumbnailSprite;
            nameText.text = enemyMaster.Name;
            recommendLvText.text = $"Lv{master.RecommendLv}〜";
            
            //クールタイムのオブジェクトを表示するかしないか監視
            this.ObserveEveryValueChanged(x => suppressionInfo.IsWithInCooltime)
                .Subscribe(b =>
            {
                cooltimeGroupTr.gameObject.SetActive(b);
            });

            //クールタイム
            this.UpdateAsObservable()
                .ThrottleFirstFrame(5)
                .Where(x => suppressionInfo.IsWithInCooltime)
                .Subscribe(_ =>
            {
                //残り時間を更新
                var restSpan = suppressionInfo.CooltimeEndDateTime - DateTime.Now;
                // Example: 1 h 5 m 9 s left shows "01:05:09"; only the Hours component is used, so
                // whole days are not shown.
                restTimeText.text = $"{restSpan.Hours:00}:{restSpan.Minutes:00}:{restSpan.Seconds:00}";               

            });
            
            button.OnClickAsObservableWithTime(.5f)
                .Subscribe(_ =>
                {
                    onButtonClicked.Invoke();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
        }
    }
}
