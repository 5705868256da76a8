/*
 * Runs the character list scene. It waits for GameManager's InitializedEvent, then builds the
 * battle character tab and wires the tab, formation and close buttons. CreateCharaList destroys
 * every child of the list holder and creates one button per eligible master entry. Each button
 * gets callbacks that select a character for the detail scene (loaded additively), change the
 * sortie members, or spend exp to level up. The Update helpers refresh existing buttons in place
 * and only act when the matching tab is active. The current tab is kept in charaType, which also
 * decides whether the formation button is shown and which list UpdateList rebuilds.
 */
using System;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lorvolin {
    public class CharaListManager : MenuManagerBase {

        [SerializeField] RectTransform charaListHolderTr = null;
        [SerializeField] BattleCharaListButtonController battleCharaListButtonPrefab = null;
        [SerializeField] SupportCharaListButtonController supportCharaListButtonPrefab = null;

        [SerializeField] Button battleCharaButton = null;
        [SerializeField] Button supportCharaButton = null;
        [SerializeField] Button organizeButton = null;
        [SerializeField] Button closeButton = null;

        /// <summary>
        /// Current tab; set only by CreateCharaList and read to choose what to rebuild or refresh.
        /// </summary>
        CharaType charaType = CharaType.BattleChara;

        void Start() {
            // Initialize runs only when GameManager raises InitializedEvent, not during Start
            // itself.
            GameManager.Instance.InitializedEvent += Initialize;
        }

        void Initialize() {
            // The battle character tab is the default view.
            CreateCharaList(CharaType.BattleChara);
            // ヘッダー情報を表示
            HeaderManager.Instance.ShowInfo(true, false, false);

            // バトルキャラボタン
            battleCharaButton.OnClickAsObservableWithTime().Subscribe(_ => {
                CreateCharaList(CharaType.BattleChara);
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            // 援助キャラボタン
            supportCharaButton.OnClickAsObservableWithTime().Subscribe(_ => {
                CreateCharaList(CharaType.SupportChara);
                
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            // 隊列を編成するボタン
            organizeButton.OnClickAsObservableWithTime().Subscribe(_ => {

                // The current pair is passed in so the popup starts from it; the callback stores
                // the new pair and refreshes the existing battle buttons without rebuilding the
                // list.
                int currentCharaId1 = GameManager.Instance.PlayerInfo.BattleCharaId1;
                int currentCharaId2 = GameManager.Instance.PlayerInfo.BattleCharaId2;

                PopupManager.Instance.BattleMemberSelectPopupController.SetUp(currentCharaId1, currentCharaId2, (setCharaId1, setCharaId2) => {
                    // 出撃ｷｬﾗが変更された
                    GameManager.Instance.PlayerInfo.SetSallyBattleCharas(setCharaId1, setCharaId2);
                    // ボタンの表示を更新
                    UpdateBattleCharaButtonList();
                });

                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            // 閉じるボタン
            closeButton.OnClickAsObservableWithTime().Subscribe(_ => {

                // キャラメニューモデルをリセット
                BattleModel.Instance.ResetBothCharaBuffList();

                // ヘッダー情報を表示
                HeaderManager.Instance.ShowInfo(true, true, true);

                // The camera and the memory-clear flag are set only after the unload completes,
                // while the cancel sound below plays immediately.
                SceneManager.UnloadSceneAsync(Define.SCENE_NAME_CHARALIST).AsObservable().Subscribe(__ => {
                    // バトルカメラを有効
                    BattleCameraController.Instance.Set3DCameraEnabled(true);
                    // メモリクリア
                    GameManager.Instance.IsMemoryClearRequired = true;
                });

                SoundEffectManager.Instance.PlayCancelButtonSound();
            });

            // When the detail scene closes, the list for the current tab is rebuilt from scratch
            // so it shows any changes made there.
            CharaMenuModel.Instance.OnCharaInfoClosed = UpdateList;

            // 出撃キャラ編成ボタンは戦闘キャラをタブ選択中のみ表示
            this.ObserveEveryValueChanged(x => charaType)
                .Subscribe(t => {
                    organizeButton.gameObject.SetActive(t == CharaType.BattleChara);
                });

            // 援助キャラがアタッチされたメッセージを購読し、ボタンの表示を更新
            MessageBroker.Default.Receive<AttendedSupportCharaChangedMessage>()
                .Subscribe(data => {
                    UpdateBattleCharaAttendedSupportCharaButton();
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// キャラリストを生成
        /// </summary>
        void CreateCharaList(CharaType charaType) {
            
            // タブを更新
            this.charaType = charaType;
            
            // 削除
            charaListHolderTr.gameObject.Children().Destroy();

            switch (charaType) {
                case CharaType.BattleChara: {
                    // Only master entries with IsEnabled set are listed.
                    var battleCharaMasterList = MasterDataManager.Instance.BattleCharaMaster.param.Where(x => x.IsEnabled == true);
                    foreach (var param in battleCharaMasterList) {
                        // charaId is a new local in each iteration, so each button's callbacks
                        // capture their own id.
                        int charaId = param.Id;

                        BattleCharaData battleChara = new BattleCharaData(charaId);

                        // 進化フォームは図鑑に表示しない
                        if (MasterDataManager.Instance.IsEvolveBattleChara(charaId) && !battleChara.IsOwned) {
                            continue;
                        }

                        // Passing false keeps the prefab's local transform under the holder
                        // instead of preserving its world position.
                        var battleCharaListButton = Instantiate(battleCharaListButtonPrefab, charaListHolderTr, false);
                        battleCharaListButton.SetUp(
                            battleChara,
                            () => {
                                // 選択中のキャラをセット
                                CharaMenuModel.Instance.SetSelectingCharaTypeAndId(CharaType.BattleChara, charaId);
                                // 詳細画面へ遷移
                                SceneManager.LoadScene(Define.SCENE_NAME_CHARAINFO, LoadSceneMode.Additive);
                            },
                            () => {
                                // 出撃ｷｬﾗにセット
                                GameManager.Instance.PlayerInfo.SetSallyBattleChara(charaId);
                                // ボタンの表示を更新
                                UpdateBattleCharaButtonList();
                            },
                            () => {
                                // Built again from charaId at click time, so the cost and level
                                // are the current ones, not those from when the list was built.
                                BattleCharaData data = new BattleCharaData(charaId);
        
                                // expを減らす
                                int lvupExpCost = data.GetNextLvupExpCost();
                                GameManager.Instance.PlayerInfo.UseExp(lvupExpCost);
        
                                // キャラにLvが１あがったデータを書き込む
                                data.OwnData.LvUp();

                                // 実績解除判定
                                AchievementManager.Instance.CheckBattleCharaLv(data.Id, data.OwnData.Lv, data.OwnData.ReviveCount);
        
                                // ボタンの表示を更新
                                UpdateBattleCharaButtonList();
                                //ヘッダー更新
                                HeaderManager.Instance.Refresh();
                                
                                // チュートリアルからきていたらイベントを発行
                                if (TutorialManager.IsValid) {
                                    // Only sends the event while a tutorial is running; outside a
                                    // tutorial the level-up ends with the header refresh.
                                    TutorialManager.Instance.ApplyEvent("LvUpDone");
                                }
                            });
                    }

                    break;

                }

                case CharaType.SupportChara: {
                    // Unlike the battle tab, no IsEnabled filter is applied here.
                    foreach (var param in MasterDataManager.Instance.SupportCharaMaster.param) {
                        int charaId = param.Id;

                        // 進化前フォームは図鑑に表示しない
                        SupportCharaData data = new SupportCharaData(charaId);
                        // Entries with IsEvolved set are skipped whether owned or not.
                        if (data.IsEvolved) {
                            continue;
                        }

                        var supportCharaListButton = Instantiate(supportCharaListButtonPrefab, charaListHolderTr, false);
                        supportCharaListButton.SetUp(
                            data,
                            () => {
                                // 選択中のキャラをセット
                                CharaMenuModel.Instance.SetSelectingCharaTypeAndId(CharaType.SupportChara, charaId);
                                // 詳細画面へ遷移
                                SceneManager.LoadScene(Define.SCENE_NAME_CHARAINFO, LoadSceneMode.Additive);
                            },
                            () => {
                                // キャラにLvが１あがったデータを書き込む
                                SupportCharaOwnData ownData = GameManager.Instance.GetSupportCharaOwnDataById(charaId);

                                // 経験値を消費する
                                int lvupCost = Define.GetSupportCharaNextLvUpCost(ownData.Lv);
                                // No exp check happens here; DoLevelUp in
                                // SupportCharaListButtonController checks exp and max level before
                                // it invokes this callback.
                                GameManager.Instance.PlayerInfo.UseExp(lvupCost);
                                                                
                                // レベルアップ
                                ownData.LvUp();
                                                                
                                // 実績解除判定
                                AchievementManager.Instance.CheckSupportCharaLv(ownData.Id, ownData.Lv);
                                                                
                                // ボタンの表示を更新
                                UpdateSupportCharaButtonList();
                                //ヘッダー更新
                                HeaderManager.Instance.Refresh();
                            });
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Assigned to CharaMenuModel.OnCharaInfoClosed; rebuilds whichever tab was last shown.
        /// </summary>
        void UpdateList() {
            CreateCharaList(charaType);
        }

        /// <summary>
        /// キャラボタンの持つステータスを更新
        /// </summary>
        void UpdateBattleCharaButtonList() {
            // The tab check skips the scan when the holder contains the other kind of button.
            if (charaType == CharaType.BattleChara) {
                // ボタンの表示を更新
                var buttonList = charaListHolderTr.gameObject.Children().OfComponent<BattleCharaListButtonController>();
                foreach (var button in buttonList) {
                    button.UpdateInfo();
                }
            }
        }

        /// <summary>
        /// 援助キャラがアタッチされたメッセージが飛んできたときにボタンの表示を更新
        /// </summary>
        void UpdateBattleCharaAttendedSupportCharaButton() {
            // Called from the AttendedSupportCharaChangedMessage subscription; only the attendant
            // slots are refreshed, not the level or cost display.
            if (charaType == CharaType.BattleChara) {
                // ボタンの表示を更新
                var buttonList = charaListHolderTr.gameObject.Children().OfComponent<BattleCharaListButtonController>();
                foreach (var button in buttonList) {
                    button.UpdateAttendedSupportSlot();
                }
            }
        }

        /// <summary>
        /// 援助キャラボタンの持つステータスを更新
        /// </summary>
        void UpdateSupportCharaButtonList() {
            // On the battle tab the holder has no support buttons, so nothing is scanned.
            if (charaType == CharaType.SupportChara) {
                // ボタンの表示を更新
                var buttonList = charaListHolderTr.gameObject.Children().OfComponent<SupportCharaListButtonController>();
                foreach (var button in buttonList) {
                    button.UpdateInfo();
                }
            }
        }
    }
}
