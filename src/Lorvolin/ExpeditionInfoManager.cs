/*
 * Shows one expedition place: its name and background, a countdown, and either a list of
 * characters that can be sent or the character already out there. The work waits until GameManager
 * raises InitializedEvent. Initialize then loads the place, binds the model's ExpeditionRestTime
 * to the time text and wires the buttons. UpdateInfo runs after every state change (start, finish,
 * result confirmed), picks the branch from whether a character is assigned to placeId, and sets
 * which buttons can be pressed. The countdown and result flows call FinishExpedition or
 * ConfirmResult, which change the own data and then call UpdateInfo again.
 */
using System;
using System.Collections.Generic;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Lorvolin
{
    public class ExpeditionInfoManager : MenuManagerBase
    {
        /// <summary>
        /// 名前テキスト
        /// </summary>
        [SerializeField] Text nameText;

        /// <summary>
        /// 場所背景画像
        /// </summary>
        [SerializeField] RawImage placeBGImage;

        /// <summary>
        /// 探索中グループ トランスフォーム
        /// </summary>
        [SerializeField] RectTransform onExpeditionGroupTr;

        /// <summary>
        /// 探索中アイコン画像
        /// </summary>
        [SerializeField] Image onExpeditionCharaImage;

        /// <summary>
        /// 探索時間表示テキスト
        /// </summary>
        [SerializeField] Text expeditionTimeLabel;

        /// <summary>
        /// 探索時間表示テキスト
        /// </summary>
        [SerializeField] Text expeditionTimeText;

        /// <summary>
        /// キャラボタン保持 トランスフォーム
        /// </summary>
        [SerializeField] RectTransform charaHolderTr;

        /// <summary>
        /// キャラボタンプレハブ
        /// </summary>
        [SerializeField] ExpeditableCharaButtonController charaButtonPrefab;

        /// <summary>
        /// 探索中アイテム確認ボタン
        /// </summary>
        [SerializeField] Button itemListButton;

        /// <summary>
        /// 即時帰還ボタン
        /// </summary>
        [SerializeField] Button returnButton;

        /// <summary>
        /// リザルトボタン
        /// </summary>
        [SerializeField] Button resultButton;

        /// <summary>
        /// 戻るボタン
        /// </summary>
        [SerializeField] Button backButton;

        /// <summary>
        /// ExpeditionPlaceMaster -> id
        /// </summary>
        int placeId;

        /// <summary>
        /// 探索残り時間変更時に発行されるイベント
        /// </summary>
        IDisposable expeditionRestTimeRPDisposable;

        /// <summary>
        /// 探索残り時間カウント
        /// </summary>
        IDisposable expeditionRestTimeCountDisposable;

        protected void Start()
        {
            // The model is created here when no instance exists yet, with place 1 selected, so the
            // scene can run even if nothing opened it from the list first.
            if (ExpeditionMenuModel.Instance == null)
            {
                ExpeditionMenuModel.CreateInstance();
                ExpeditionMenuModel.Instance.SelectingPlaceId = 1; //テスト用
            }

            // Everything that reads master data or own data runs in Initialize, so it has to wait
            // until GameManager reports that it is initialized.
            GameManager.Instance.InitializedEvent += Initialize;

            // The name is blanked and the background made fully transparent, so nothing stale
            // shows before the place info has loaded.
            nameText.text = string.Empty;
            placeBGImage.color = new Color(1f, 1f, 1f, 0f);
        }

        void Initialize()
        {
            // 更新
            placeId = ExpeditionMenuModel.Instance.SelectingPlaceId;

            // The master row is fetched once and captured by the load callback below, which fills
            // in the name and texture when the resource arrives.
            ExpeditionPlaceMaster.Param master = MasterDataManager.Instance.GetExpeditionPlaceMasterById(placeId);
            ResourceLoader.LoadExpeditionPlaceInfo(master.ResourceName, ep =>
            {
                nameText.text = master.Name;
                placeBGImage.texture = ep.BgSprite.texture;
                placeBGImage.SetNativeSize();

                // bgColor is a struct copy captured by both lambdas: alpha is reset to 0, counted
                // to 1 over 0.4 seconds, and set to exactly 1 on completion so the image ends
                // fully opaque.
                Color bgColor = placeBGImage.color;
                bgColor.a = 0f;
                placeBGImage.color = bgColor;
                float duration = 0.4f;
                this.NumberCountAsObservable(0f, 1f, duration).Subscribe(f =>
                {
                    bgColor.a = f;
                    placeBGImage.color = bgColor;
                }, () =>
                {
                    bgColor.a = 1f;
                    placeBGImage.color = bgColor;
                });
            });

            // 探索残り時間の変更を監視
            expeditionRestTimeRPDisposable = ExpeditionMenuModel.Instance.ExpeditionRestTime.Subscribe(t =>
            {
                // These are TimeSpan components, and Hours holds only the part below one day: a
                // span of 90 minutes shows as 01:30:00.
                expeditionTimeText.text = string.Format("{0:00}:{1:00}:{2:00}"
                    , t.Hours, t.Minutes, t.Seconds);
            });

            // This runs after the subscription above, so the rest time UpdateInfo writes reaches
            // the text at once.
            UpdateInfo();

            // キャラアイテム確認ボタン
            itemListButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                PopupManager.Instance.GettableItemListPopupController.SetUp(placeId);
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            // 即時帰還ボタン
            returnButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // The display event is sent as soon as the popup opens; the completion event is
                // sent only from the ad callback, together with the finish.
                AnalyticsManager.SendDisplayExpeditionImmediateReturnEvent();
                PopupManager.Instance.OKCancelPopupController.SetUp(
                    "即時帰還",
                    "動画を見て探索を即時帰還させますか？",
                    () =>
                    {
                        // The expedition is finished only inside the ad's completion callback, not
                        // when OK is pressed.
                        AdManager.Instance.ShowMovieAd(() =>
                        {
                            FinishExpedition();
                            AnalyticsManager.SendExpeditionImmediateReturnCompletedEvent();
                        });
                    });
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            // リザルトボタン
            resultButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // オーナーデータから対象キャラの情報を取得
                BattleCharaOwnData battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataByExpeditionPlaceId(placeId);
                // The lookup by place must happen before ConfirmResult, which clears the
                // expedition so the same lookup would no longer find this character.
                int charaId = battleCharaOwnData.Id;
                BattleCharaData battleCharaData = new BattleCharaData(charaId);

                // 探索結果取得
                ExpeditionResultData expeditionResultData = ExpeditionProcessor.GetExpeditionResult(placeId, battleCharaData);

                // The popup gets the rolled list before the items are added to own data, and the
                // same list is used for both.
                PopupManager.Instance.ExpeditionResultItemListPopupController.SetUp(expeditionResultData.GottenItemList);

                // アイテムを獲得
                foreach (GottenItemData data in expeditionResultData.GottenItemList)
                {
                    // Each entry is added on its own, so an item rolled twice adds its quantity
                    // twice.
                    GameManager.Instance.AddItemOwnData(data.ItemData.Master.Id, data.Quantity);
                }

                // 探索データリセット
                ConfirmResult();

                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            // 戻るボタン
            backButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                //  シーンアンロード
                SceneManager.UnloadScene(Define.SCENE_NAME_EXPEDITIONINFO);
                // The list scene assigns CreateExpeditionPlaceList to this action, so closing here
                // rebuilds the place list to show any expedition that was started or cleared.
                ExpeditionMenuModel.Instance.OnExpeditionInfoClosed.Invoke();
                SoundEffectManager.Instance.PlayCancelButtonSound();
            });
        }

        /// <summary>
        /// 探索情報 更新
        /// </summary>
        void UpdateInfo()
        {
            // The previous countdown is disposed before anything else, so repeated calls (after
            // start, finish or confirm) never leave two counters writing the rest time.
            expeditionRestTimeCountDisposable?.Dispose();
            expeditionRestTimeCountDisposable = null;

            ExpeditionPlaceMaster.Param expeditionPlaceMaster = MasterDataManager.Instance.GetExpeditionPlaceMasterById(placeId);
            // A null result means no character is on an expedition at this place, which selects
            // the branch below.
            BattleCharaOwnData expeditingBattleCharaOwndata = GameManager.Instance.GetBattleCharaOwnDataByExpeditionPlaceId(placeId);

            // 探索中でない場合
            if (expeditingBattleCharaOwndata == null)
            {
                onExpeditionGroupTr.gameObject.SetActive(false);
                expeditionTimeLabel.text = "探索時間";
                // ExpeditionTime is read as seconds: a value of 3600 shows the full duration
                // 01:00:00 before any character is sent.
                ExpeditionMenuModel.Instance.ExpeditionRestTime.Value = TimeSpan.FromSeconds(expeditionPlaceMaster.ExpeditionTime);
                List<BattleCharaOwnData> battleCharaOwnDatas = GameManager.Instance.BattleCharaOwnList;

                foreach (BattleCharaOwnData battleChara in battleCharaOwnDatas)
                {
                    BattleCharaData battleCharaData = new BattleCharaData(battleChara.Id);
                    // One button is created under charaHolderTr for each owned character. The
                    // on-expedition branch destroys these buttons again.
                    ExpeditableCharaButtonController charaButton = Instantiate(charaButtonPrefab, charaHolderTr, false);

                    // 探索開始確認
                    charaButton.SetUp(battleCharaData, () =>
                    {
                        // Any popup already open is cleared before the confirmation popup is
                        // shown.
                        PopupManager.Instance.ClearAll();
                        string title = "探索確認";
                        string message = "探索中はバトルに参加することができません。\n探索しますか？";
                        string okButtonName = "探索";
                        string cancelButtonName = "やめる";
                        PopupManager.Instance.OKCancelPopupController.SetUp(title, message, okButtonName, cancelButtonName, () =>
                        {
                            // The own data is fetched again by id when OK is pressed, and that
                            // fresh object gets the expedition.
                            BattleCharaOwnData confirmedData = GameManager.Instance.GetBattleCharaOwnDataById(battleChara.Id);
                            confirmedData.SetExpedition(placeId, expeditionPlaceMaster.ExpeditionTime);
                            // UpdateInfo now takes the on-expedition branch, starting the
                            // countdown and removing the character buttons.
                            UpdateInfo();
                            AchievementManager.Instance.CheckGoToExpedition();
                        });
                    });
                }
                EnableButtons(false, false);
            }
            // 探索中の場合
            else
            {
                onExpeditionGroupTr.gameObject.SetActive(true);
                // The master row supplies the resource name for the icon of the character already
                // assigned to this place.
                BattleCharaMaster.Param findMaster = MasterDataManager.Instance.GetBattleCharaMasterById(expeditingBattleCharaOwndata.Id);
                ResourceLoader.LoadBattleCharaImageInfo(findMaster.ResourceName, c =>
                {
                    onExpeditionCharaImage.sprite = c.IconSprite;
                });
                expeditionTimeLabel.text = "残り時間";

                // 終了してたら時間を0:00:00表示にする
                if (expeditingBattleCharaOwndata.IsExpeditionFinished)
                {
                    // A finished expedition gets no counter; the time stays at zero until the
                    // result is confirmed.
                    ExpeditionMenuModel.Instance.ExpeditionRestTime.Value = TimeSpan.FromSeconds(0);
                }
                else
                {
                    // 探索時間 計測開始
                    expeditionRestTimeCountDisposable = this.UpdateAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_ =>
                    {
                        // ThrottleFirst on the per-frame stream lets one frame through and then
                        // drops frames for a second, so this runs about once a second. Example:
                        // end 12:00:30 and local now 12:00:00 gives 00:00:30.
                        TimeSpan t = expeditingBattleCharaOwndata.ExpeditionEndDateTime - DateTime.Now;
                        ExpeditionMenuModel.Instance.ExpeditionRestTime.Value = t;
                        // The whole span is tested, so the finish fires once the end time has
                        // passed.
                        if (t.TotalMilliseconds<0)
                        {
                            // FinishExpedition calls UpdateInfo, which disposes this very
                            // subscription from inside its own callback and sets the time to zero.
                            FinishExpedition();
                        }
                    });
                }

                // キャラ一覧を消す
                charaHolderTr.gameObject.Children().Destroy();
                // Passing IsExpeditionFinished lets the same branch serve both the counting state
                // and the waiting-for-result state.
                EnableButtons(true, expeditingBattleCharaOwndata.IsExpeditionFinished);
            }
        }

        void EnableButtons(bool isOnExpedition, bool isExpeditionFinished)
        {
            // With no character out, neither the return button nor the result button can be
            // pressed.
            if (!isOnExpedition)
            {
                returnButton.interactable = false;
                resultButton.interactable = false;
                return;
            }

            // While the expedition is still running, only the immediate return button can be
            // pressed.
            if (isOnExpedition && !isExpeditionFinished)
            {
                returnButton.interactable = true;
                resultButton.interactable = false;
                return;
            }

            // Only a finished expedition reaches this point, so only the result button is enabled.
            returnButton.interactable = false;
            resultButton.interactable = true;
        }

        void FinishExpedition()
        {
            // This assumes a character is still assigned to placeId; both callers call it only
            // from the on-expedition state.
            BattleCharaOwnData battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataByExpeditionPlaceId(placeId);
            battleCharaOwnData.SetExpeditionFinished();

            UpdateInfo();
        }

        void ConfirmResult()
        {
            BattleCharaOwnData battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataByExpeditionPlaceId(placeId);
            // After clearing, UpdateInfo takes the not-on-expedition branch and rebuilds the
            // character buttons.
            battleCharaOwnData.ClearExpedition();

            UpdateInfo();
        }

        protected void OnDestroy()
        {
            // The rest-time property belongs to the model rather than to this object, so its
            // subscription is disposed here to stop writes to this scene's text.
            expeditionRestTimeRPDisposable?.Dispose();
            expeditionRestTimeRPDisposable = null;
        }
    }
}
