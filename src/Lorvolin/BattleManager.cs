/*
 * Drives the battle scene's start-up and its ongoing per-frame housekeeping. Start defers
 * everything to GameManager's InitializedEvent. Initialize then sets the skybox and loads the
 * battle UI scene additively, and only after that load completes does it set up characters, enemy,
 * in-battle bonuses and UI, in that order. Normal battles then register Update-driven observers
 * for the login bonus, offline reward, exp-up display, camera and shadow changes and hourly
 * analytics, plus a delayed achievement sweep. Suppression battles swap in their own header and
 * register none of these.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CommonLibrary;
using UnityEngine.Analytics;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    /// <summary>
    /// バトルシーンを管理するクラス
    /// </summary>
    public class BattleManager : MonoBehaviour
    {

        /// <summary>
        /// カメラ
        /// </summary>
        [SerializeField]
        private Camera mainCamera;

        /// <summary>
        /// キャラマネージャ
        /// </summary>
        [SerializeField]
        private BattleCharaManager battleCharaManager;

        /// <summary>
        /// 敵マネージャー
        /// </summary>
        [SerializeField]
        private EnemyManager enemyManager;

        /// <summary>
        /// 戦闘中ボーナスマネージャ
        /// </summary>
        [SerializeField]
        private InBattleBonusManager inBattleBonusManager;

        /// <summary>
        /// ライト(3D表示にするとき用)
        /// </summary>
        [SerializeField]
        private Light[] directionalLights;

        /// <summary>
        /// ログインボーナスフラグ
        /// </summary>
        private bool isLoginBonusPopupOpen;

        /// <summary>
        /// Initialize runs when GameManager raises InitializedEvent, not during Start itself.
        /// </summary>
        void Start()
        {
            GameManager.Instance.InitializedEvent += Initialize;
        }


        private void Initialize()
        {
            // スカイボックスのセット
            SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetSkyBox(GameManager.Instance.SettingInfo.SkyboxType);

            // 戦闘画面のUI表示シーンをロード
            SceneManager.LoadSceneAsync(Define.SCENE_NAME_BATTLEUI, LoadSceneMode.Additive)
                .AsObservable().Subscribe(_ =>
                {
                    // BGMの変更
                    SingletonClass<BgmManager>.Instance.PlayBgm(GameManager.Instance.PlayerInfo.PlayingBgmId);

                    // キャラクターをロード
                    battleCharaManager.Initialize();
                    // 敵キャラを生成
                    enemyManager.Initialize();
                    // These run before the UI step, which receives the character and enemy holder
                    // transforms from these managers.
                    inBattleBonusManager.Initialize();

                    // UIの初期化
                    SingletonMonoBehaviour<BattleUIManager>.Instance.Initialize(battleCharaManager.CharaHolder1Tr, battleCharaManager.CharaHolder2Tr, enemyManager.EnemyHolderTr, mainCamera);

                    // 通常のバトルか抑制バトルによって表示データが変わる
                    if (!SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle)
                    {
                        // ヘッダーの表示更新
                        HeaderManager.Instance.ShowOrHideMenuUI(true);
                        HeaderManager.Instance.Refresh();
                        HeaderManager.Instance.ShowInfo(true, true, true);
                    }
                    else
                    {
                        // ヘッダーを抑制バトル用に変更
                        SuppressionHeaderManager.Instance.Initialize();
                    }



                    // 達成UI追加メソッドをセット
                    AchievementManager.Instance.OnAchieved = HeaderManager.Instance.AddAchievementAchievedUI;

                    // BGMフェードイン後に画面フェードイン
                    TransitionManager.FadeIn();

                    // 抑制バトル時以外
                    if (!SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle)
                    {
                        // ログインボーナス処理
                        this.UpdateAsObservable()
                            .Where(x => GameManager.Instance.IsLoginBonusProcessRequired)
                            .Subscribe(__ =>
                            {
                                // ログインポートの表示・更新
                                PopupManager.Instance.LoginBonusPopupController.SetUp(
                                    () =>
                                    {
                                        // 閉じたボタンのコールバックを設定
                                        isLoginBonusPopupOpen = false;
                                    }
                                    );
                                // ポップアップをオープン状態に
                                isLoginBonusPopupOpen = true;
                                // これで処理が複数回走らないように(最後に割り切った時間を更新してHPMPが回復すると再度処理を回してしまうバグを防ぐ)
                                GameManager.Instance.IsLoginBonusProcessRequired = false;
                            });

                        // 放置報酬があれば獲得報酬画面を表示(バトルシーンではプレイヤー表示中に放置報酬があれば獲得報酬画面表示した後(こうしないと獲得報酬画面中にログインポップアップが出たりしてしまう))
                        this.UpdateAsObservable()
                            .Where(x=>GameManager.Instance.ResumeBonusMinutes > 0 && !isLoginBonusPopupOpen)
                            .Subscribe(__ =>
                            {
                                // 掛け算するために敵経験値とゴールドを取得
                                var currentEnemyData = SingletonClass<BattleModel>.Instance.CurrentEnemyData;
                                // This observer is gated on isLoginBonusPopupOpen, which the
                                // login-bonus observer sets when it opens its popup and the
                                // popup's close callback clears. The reward screen therefore waits
                                // until that popup is dismissed. The reward multiplies the current
                                // enemy's exp and gold by the minutes away and a shared rate,
                                // floored: exp 10 × 30 minutes × 0.5 gives 150.
                                var exp = Mathf.FloorToInt(currentEnemyData.Exp * GameManager.Instance.ResumeBonusMinutes * Define.RESUME_REWARD_EXP_GOLD_RATE);
                                var gold = Mathf.FloorToInt(currentEnemyData.Gold * GameManager.Instance.ResumeBonusMinutes * Define.RESUME_REWARD_EXP_GOLD_RATE);
                                // 経験値とゴールドを加算
                                GameManager.Instance.PlayerInfo.IncreaseExp(exp);
                                GameManager.Instance.PlayerInfo.IncreaseGold(gold);
                                HeaderManager.Instance.Refresh();
                                AnalyticsManager.SendDisplayResumeBonusEvent();
                                // 獲得報酬画面表示
                                PopupManager.Instance.GetResumeRewardPopupController.SetUp(exp, gold,
                                    // 動画視聴経験値2倍報酬ボタンのコールバックを設定
                                    () =>
                                    {
                                        // The ad's completion callback grants the same exp and
                                        // gold again, captured when this popup was built, so
                                        // watching doubles the reward. Clearing ResumeBonusMinutes
                                        // after the popup is set up stops this observer from
                                        // firing on the next frame.
                                        AdManager.Instance.ShowMovieAd(
                                            () =>
                                            {
                                                // ポップアップ表示
                                                var message = string.Format("経験値とお金をさらに獲得！");
                                                PopupManager.Instance.OKPopupController.SetUp("ボーナス", message);
                                                // アナリティクスイベント送信
                                                AnalyticsManager.SendResumeBonusMovieCompletedEvent();
                                                // 経験値とゴールドを加算
                                                GameManager.Instance.PlayerInfo.IncreaseExp(exp);
                                                GameManager.Instance.PlayerInfo.IncreaseGold(gold);
                                                HeaderManager.Instance.Refresh();
                                            });
                                        
                                    });
                                // 報酬経過分をリセット
                                GameManager.Instance.ResumeBonusMinutes = 0;
                            });
                            
                        // 獲得アチーブメントチェック(バトルシーン初期化して1.5秒後に始める)
                        if (!TutorialManager.IsValid)
                        {
                            // The sweep is skipped entirely while a tutorial is running. The
                            // coroutine is started on this component, so it stops if the
                            // component's object is destroyed or deactivated.
                            this.DelayTime(1.5f).Subscribe(__ =>
                            {
                                StartCoroutine(CheckAchievement());
                            });
                        }

                        // 2Dの非表示、3Dのみ表示する用カメラが2Dになったときはスキルの動きを初期化
                        this.ObserveEveryValueChanged(x => BattleCameraController.Instance.Is3DCameraEnabled).Subscribe(b =>
                        {
                            // Leaving 3D clears any queued skill playback. Every directional light
                            // follows the same flag, so lights are on only while the 3D camera is.
                            if (!b)
                            {
                                battleCharaManager.ClearSkillPlayQueue();
                            }
                            foreach (var directionalLight in directionalLights)
                            {
                                directionalLight.gameObject.SetActive(b);
                            }
                        });
                        // 経験値アップのアイコン、表示処理
                        this.ObserveEveryValueChanged(x => GameManager.Instance.PlayerInfo.IsWithInExpUpTime() && BattleCameraController.Instance.Is3DCameraEnabled).Subscribe(b =>
                        {
                            // The combined boolean is what is watched, so the exp-up group updates
                            // when either the exp-up window or the 3D camera state changes. It
                            // shows only while both are true.
                            HeaderManager.Instance.ShowOrHideExpUpGroup(b);
                        });
                        // 経験値アップ時間テキスト更新
                        this.UpdateAsObservable()
                            .Where(_ => GameManager.Instance.PlayerInfo.IsWithInExpUpTime())
                            .Subscribe(__ =>
                            {
                                // Remaining time is recomputed from local DateTime.Now each frame.
                                // Once IsWithInExpUpTime turns false the updates stop, and the
                                // display is hidden by the observer above.
                                var restTime = GameManager.Instance.PlayerInfo.ExpUpEndDateTime - System.DateTime.Now;
                                HeaderManager.Instance.SetExpUpRestTimeText(restTime);
                            });
                        // 1時間ごとにプレイヤーデータをアナリティクスに送信
                        this.UpdateAsObservable().ThrottleFirst(System.TimeSpan.FromMinutes(60f)).Subscribe(__ =>
                        {
                            // ThrottleFirst lets the first frame's tick through, then ignores
                            // ticks for 60 minutes. User data is therefore sent at scene start and
                            // then at most once per hour.
                            var userDataDict = GameManager.Instance.GetAnalyticsDict();
                            Analytics.CustomEvent("UserData", userDataDict);
                        });
                        // シャドウON/OFFが切り替わったとき
                        this.ObserveEveryValueChanged(x => GameManager.Instance.SettingInfo.IsShadowInvalid).Subscribe(b =>
                        {
                            foreach (var directionalLight in directionalLights)
                            {
                                // A true IsShadowInvalid turns shadows off; otherwise every
                                // directional light uses hard shadows.
                                directionalLight.shadows = b ? LightShadows.None : LightShadows.Hard;
                            }
                        });
                        // チュートリアル中の場合
                        if (TutorialManager.IsValid)
                        {
                            // The tutorial branch sits inside the normal-battle block, so it never
                            // runs in a suppression battle. During it, all skill and footer
                            // buttons start disabled.
                            TutorialManager.Instance.ApplyEvent("FirstBattle");
                            // チュートリアル中はスキルボタンとフッターを全てOFF
                            SingletonMonoBehaviour<BattleUIManager>.Instance.EnableSkillButtons(false, false);
                            SingletonMonoBehaviour<BattleUIManager>.Instance.EnableFooterButtons(false, false, false, false, false);
                        }
                    }
                });
        }

        // アチーブメントをチェックする
        private IEnumerator CheckAchievement()
        {
            // 所持バトルキャラ全て
            foreach (var ownedBattleChara in GameManager.Instance.BattleCharaOwnList)
            {
                // Each owned character is checked for level with revive count, skill level and
                // special skill level, then the coroutine waits 0.1 s. Twenty characters take
                // about 2 s, spreading the checks over many frames.
                AchievementManager.Instance.CheckBattleCharaLv(ownedBattleChara.Id, ownedBattleChara.Lv, ownedBattleChara.ReviveCount);
                AchievementManager.Instance.CheckBattleCharaSkillLv(ownedBattleChara.Id, ownedBattleChara.Attack2Lv);
                AchievementManager.Instance.CheckBattleCharaSpecialSkillLv(ownedBattleChara.Id, ownedBattleChara.Attack3Lv);
                yield return new WaitForSeconds(0.1f);
            }
            // バックアップ回数
            AchievementManager.Instance.CheckBackUp(GameManager.Instance.PlayerInfo.BackUpCount);
            // 討伐状態
            yield return null;
            // Suppression beat counts are checked the same way, one entry per 0.1 s, after a
            // single-frame pause that follows the backup check.
            foreach (var suppressionInfo in GameManager.Instance.SuppressionInfoList)
            {
                AchievementManager.Instance.CheckBeatSuppressionEnemy(suppressionInfo.Id, suppressionInfo.BeatCount);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
