/*
 * Fills one place button in the expedition list with a name, a thumbnail and, if a character is
 * out at that place, that character's icon. It also fades the thumbnail in and forwards clicks to
 * the caller's action.
 */
using System;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class ExpeditionPlaceListButtonController : MonoBehaviour
    {
        /// <summary>
        /// 背景画像
        /// </summary>
        [SerializeField] Image bgImage;

        /// <summary>
        /// ボタン
        /// </summary>
        [SerializeField] Button button;

        /// <summary>
        /// 名前テキスト
        /// </summary>
        [SerializeField] Text nameText;

        /// <summary>
        /// 探索中アイコン群 トランスフォーム 表示非表示
        /// </summary>
        [SerializeField] RectTransform onExpeditionTr;

        /// <summary>
        /// 探索中アイコン画像
        /// </summary>
        [SerializeField] Image onExpeditionCharaImage;

        public void SetUp(int placeId, string placeName, Sprite bgSprite, Action onButtonClicked)
        {
            nameText.text = placeName;
            bgImage.sprite = bgSprite;

            // アイコン表示
            onExpeditionTr.gameObject.SetActive(false);
            // The icon group starts hidden with no sprite; it becomes visible only when a
            // character is found for this place and its icon has loaded.
            onExpeditionCharaImage.sprite = null;
            BattleCharaOwnData battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataByExpeditionPlaceId(placeId);
            if (battleCharaOwnData != null)
            {
                BattleCharaMaster.Param findMaster = MasterDataManager.Instance.GetBattleCharaMasterById(battleCharaOwnData.Id);
                ResourceLoader.LoadBattleCharaImageInfo(findMaster.ResourceName, bc =>
                {
                    onExpeditionTr.gameObject.SetActive(true);
                    onExpeditionCharaImage.sprite = bc.IconSprite;
                });
            }

            // The alpha is set to 0 and counted up to 1 over 0.4 seconds. The completion handler
            // sets exactly 1 so the fade always ends opaque. bgColor is a captured struct copy
            // reused by both lambdas.
            Color bgColor = bgImage.color;
            bgColor.a = 0f;
            bgImage.color = bgColor;
            float duration = 0.4f;
            this.NumberCountAsObservable(0f, 1f, duration).Subscribe(f =>
            {
                bgColor.a = f;
                bgImage.color = bgColor;
            }, () =>
            {
                bgColor.a = 1f;
                bgImage.color = bgColor;
            });

            // ボタンクリック処理
            button.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // The caller's action runs before the OK sound; the list manager uses it to store
                // the place id and load the detail scene.
                onButtonClicked();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }
    }
}
