/*
 * Runs the suppression enemy list screen. Once GameManager signals initialization, it rebuilds one
 * button per enabled suppression enemy and wires the close button. Each button opens an info popup
 * and then a member select popup. The member choice records HP and cool time, saves, sets the two
 * chosen characters and the target enemy, and fades to the ready scene. Closing unloads this
 * scene; the 3D camera comes back on and a memory clear is requested once the unload finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;
using Unity.Linq;
using Lorvolin.Master;
using System.Linq;
using CommonLibrary;

namespace Lorvolin
{
    public class SuppressionListManager : MenuManagerBase
    {
        [SerializeField]
        private RectTransform suppressionListHolderTr;
        [SerializeField]
        private SuppressionEnemyListButtonController enemyListButtonPrefab;
        [SerializeField]
        private Button closeButton;

        /// <summary>
        /// Initialize does not run here. It waits for GameManager's InitializedEvent, so nothing is
        /// built until that event fires.
        /// </summary>
        private void Start()
        {
            GameManager.Instance.InitializedEvent += Initialize;
        }


        private void Initialize()
        {
            CreateSuppressionEnemyList();
            HeaderManager.Instance.ShowInfo(false, false, true);

            closeButton.OnClickAsObservableWithTime().Subscribe((_) =>
            {
                // The header and cancel sound below run right after the unload starts, without
                // waiting for it. Only the camera switch and the memory-clear flag wait for the
                // unload to complete.
                SceneManager.UnloadSceneAsync(Define.SCENE_NAME_SUPPRESSIONLIST).AsObservable().Subscribe((__) =>
                {
                    // ３Ｄカメラをオンにして、ＵＩカメラをオフにする。
                    BattleCameraController.Instance.Set3DCameraEnabled(enabled: true);

                    // この画面で動画などを使用したため、メモリクリア処理を入れておく
                    GameManager.Instance.IsMemoryClearRequired = true;

                });

                // ヘッダーを表示する。
                HeaderManager.Instance.ShowInfo(true, true, true);

                // キャンセル音を鳴らす
                SoundEffectManager.Instance.PlayCancelButtonSound();
            });
        }

        private void CreateSuppressionEnemyList()
        {
            // ボス一覧のいれものの子要素を破棄する。
            suppressionListHolderTr.gameObject.Children().Destroy(false);
            
            // Rows with IsEnabled false are skipped, so they get no button.
            foreach(var suppressionEnemy in MasterDataManager.Instance.SuppressionEnemyMaster.param.Where(x => x.IsEnabled))
            {
                // Copied into a local so that the nested callbacks capture this row's id.
                var suppressionEnemyId = suppressionEnemy.Id;

                // ボス情報SOを読み込んで、ボス情報をもとにボタン作成する。
                ResourceLoader.LoadSuppressionEnemyInfo(suppressionEnemy.ResourceName, (SuppressionEnemyScriptableObject s) =>
                {
                    // The button is created inside the load callback, so it appears only once its
                    // enemy info asset has loaded. Passing false as worldPositionStays parents it
                    // under the holder using the holder's local space.
                    var button = Instantiate(enemyListButtonPrefab, suppressionListHolderTr, false);

                    button.SetUp(suppressionEnemy, s.ThumbnailSprite, () =>
                    {
                        PopupManager.Instance.SuppressionEnemyInfoPopupController.SetUp(suppressionEnemyId, () =>
                        {
                            PopupManager.Instance.SuppressionMemberSelectPopupController.SetUp(suppressionEnemyId, (charaId1, charaId2) =>
                            {
                                // 最後に戦った敵データがあるとき、プレイヤーのHPを更新しておく。
                                if (BattleModel.Instance.CurrentEnemyData != null)
                                {
                                    // Overwritten only when a last enemy exists; otherwise the
                                    // stored HP keeps its previous value. The steps that follow
                                    // record the cool time before SaveData, and the save runs
                                    // before the fade-out.
                                    GameManager.Instance.PlayerInfo.BattlingEnemyHp = BattleModel.Instance.CurrentEnemyData.Hp;
                                }

                                // 鎮圧クールタイムデータを追加。
                                GameManager.Instance.UpdateSuppressionCoolTime(suppressionEnemyId, suppressionEnemy.CoolTime);

                                // はしょるのはあれなので、セーブしておく。
                                GameManager.Instance.SaveData();

                                // 鎮圧用のキャラ選択を選んでおく
                                GameManager.Instance.PlayerInfo.SetSallyBattleCharaForSuppression(charaId1, charaId2);

                                // Sets the target enemy before the fade to the ready scene, whose
                                // manager reads EnemyName from SuppressionBattleModel when it
                                // initializes.
                                SuppressionBattleModel.Instance.SetSuppressionEnemyData(suppressionEnemyId);

                                // レイディー画面に移動
                                TransitionManager.FadeOut(Define.SCENE_NAME_SUPPRESSIONREADY);

                                // ポップアップを閉じる＋ヘッダーをしまう。
                                PopupManager.Instance.HideAll();
                                // Hides the menu UI because the screen is being left for the ready
                                // scene.
                                HeaderManager.Instance.ShowOrHideMenuUI(isShow: false);
                            });
                        });

                    });
                });
            }
        }
    }
}
