/*
 * Drives the header bar: it shows the player's exp, gold and crystal counts from GameManager,
 * chooses which info groups and menu buttons are visible, and wires each button to a popup or game
 * action. Initialize must run once before the other methods, because it caches the Animator that
 * ShowOrHideMenuUI uses and subscribes every button handler. Achievements queued by
 * AddAchievementAchievedUI are drained by an update stream set up in Initialize, at most one toast
 * per second. The share button renders the battle camera, the UI camera and a header-only group
 * into one RenderTexture and hands it to a share popup.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLibrary;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    /// <summary>
    /// ヘッダー部分のインフォ表示を管理するクラス.
    /// </summary>
    public class HeaderManager : MonoBehaviour
    {
        #region コード

        /// <summary>インスタンス.</summary>
        private static HeaderManager instance;
        /// <summary>インスタンス取得.</summary>
        /// <value>インスタンス.</value>
        public static HeaderManager Instance
        {
            get
            {
                // Unity's overloaded null check also returns true after the object is destroyed,
                // so a new copy is loaded in that case.
                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<HeaderManager>(@"HeaderManager"));
                    // Kept across scene loads so the cached reference stays usable in every scene.
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }

        /// <summary>背景.</summary>
        [SerializeField]
        private RectTransform bgImageTr = null;

        /// <summary>Exp情報グループ.</summary>
        [SerializeField]
        private RectTransform expGroupTr = null;
        /// <summary>Exp情報テキスト.</summary>
        [SerializeField]
        private Text expText = null;

        /// <summary>Gold情報グループ.</summary>
        [SerializeField]
        private RectTransform goldGroupTr = null;
        /// <summary>Gold情報テキスト.</summary>
        [SerializeField]
        private Text goldText = null;

        /// <summary>Crystal情報グループ.</summary>
        [SerializeField]
        private RectTransform crystalGroupTr = null;
        /// <summary>Crystal情報テキスト.</summary>
        [SerializeField]
        private Text crystalText = null;

        [SerializeField]
        private Button shareButton = null;

        [SerializeField]
        private Button helpButton = null;

        [SerializeField]
        private Button achievementButton = null;

        [SerializeField]
        private Button useItemButton = null;

        [SerializeField]
        private Button bgmButton = null;

        [SerializeField]
        private Button tutorialSkipButton = null;

        [SerializeField]
        private Button settingsButton = null;

        /// <summary>
        /// Instantiated under uiHolderTr once for each queued achievement.
        /// </summary>
        [SerializeField]
        private AchievedToastController achievedToastPrefab = null;

        [SerializeField]
        private RectTransform uiHolderTr = null;

        /// <summary>
        /// Set to "Achieved" when a toast appears and back to "Idle" when the achievement popup is
        /// opened.
        /// </summary>
        [SerializeField]
        private Animator achievementButtonAnimator = null;

        /// <summary>
        /// Exp-up timer group, hidden by Initialize until ShowOrHideExpUpGroup(true) is called.
        /// </summary>
        [SerializeField]
        private RectTransform expUpGroupTr = null;

        [SerializeField]
        private Text expUpRestTimeText = null;

        /// <summary>ヘッダーカメラ.</summary>
        [SerializeField]
        private Camera headerCamera = null;

        /// <summary>スクショ用ヘッダーグループ.</summary>
        [SerializeField]
        private RectTransform ssGroupTr = null;

        /// <summary>スクショ用テクスチャ.</summary>
        [SerializeField]
        private RenderTexture renderTexture = null;

        /// <summary>Animator.</summary>
        private Animator animator;

        /// <summary>達成情報の表示待ちリスト.</summary>
        private List<AchievementData> achievementUIWaitingList = new List<AchievementData>();

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize()
        {
            // ShowOrHideMenuUI relies on this cached Animator, so calling it before Initialize
            // fails.
            this.animator = GetComponent<Animator>();
            this.ShowOrHideExpUpGroup(false);
            this.ssGroupTr.gameObject.SetActive(false);

            // OnClickAsObservableWithTime(0.5f) passes a click and then ignores further clicks for
            // half a second, which stops repeated taps from opening the same popup twice.
            this.shareButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // スクリーンショット
                var mainCamera = SingletonMonoBehaviour<BattleCameraController>.Instance.MainCamera;
                // This handler reads the battle camera and battle UI singletons, so sharing
                // depends on both being present.
                var uiCamera = SingletonMonoBehaviour<BattleUIManager>.Instance.UiCamera;

                // Render draws one frame into the texture, and resetting targetTexture to null
                // sends the camera's output back to the screen.
                mainCamera.targetTexture = this.renderTexture;
                mainCamera.Render();
                mainCamera.targetTexture = null;

                // UIも
                uiCamera.targetTexture = this.renderTexture;
                uiCamera.Render();
                uiCamera.targetTexture = null;

                // スクショ用ステータスも合成する
                this.ssGroupTr.gameObject.SetActive(true);
                this.headerCamera.targetTexture = this.renderTexture;
                this.headerCamera.Render();
                this.headerCamera.targetTexture = null;
                this.ssGroupTr.gameObject.SetActive(false);

                // スクリーンショット共有ポップアップ表示
                PopupManager.Instance.ScreenShotSharePopupController.SetUp(this.renderTexture, () =>
                {
                    // The popup runs this callback, which reads the texture as it stands at that
                    // moment, saves it as a JPG and, on success, passes the saved path to the
                    // share chooser.
                    var texture2D = ImageCaptureManager.Instance.GetTexture2DFromRenderTexture(this.renderTexture);
                    ImageCaptureManager.Instance.SaveTexture2D("ScreenShot.jpg", texture2D,
                        path =>
                        {
                            // 保存したパスを指定して、シェア機能へ
                            string message = string.Format(Define.SHARE_MESSAGE, GameManager.Instance.PlayerInfo.EnemyLv);
                            SWorker.SocialWorker.CreateChooser(message, path,
                                result =>
                                {
                                    // Only NotAvailable and Error produce a popup; any other
                                    // result closes quietly.
                                    switch (result)
                                    {
                                        case SWorker.SocialWorkerResult.NotAvailable:
                                        PopupManager.Instance.OKPopupController.SetUp("エラー", "有効ではありません。");
                                            break;
                                        case SWorker.SocialWorkerResult.Error:
                                        PopupManager.Instance.OKPopupController.SetUp("エラー", "エラーが発生しました。");
                                            break;
                                    }
                                });
                        }, () =>
                        {
                            PopupManager.Instance.OKPopupController.SetUp("エラー", "スクリーンショットの保存に失敗しました。");
                        });
                });
            });

            this.helpButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // ヘルプ
                PopupManager.Instance.HelpPopupController.SetUp();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            this.achievementButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                PopupManager.Instance.AchievementPopupController.SetUp();
                // Clears the "Achieved" animation a toast started, because the achievements are
                // now being viewed.
                this.achievementButtonAnimator.Play("Idle");
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            this.useItemButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                PopupManager.Instance.BattleItemSelectPopupController.SetUp(id =>
                {
                    // One unit of the chosen item is used first; only the two recovery IDs below
                    // trigger an effect here.
                    GameManager.Instance.DecreaseItemQuantity(id, 1);
                    if (id == Define.SKILL_RECOVER_ITEM_ID)
                    {
                        BattleModel.Instance.SetAllCooltimeZero();
                    }
                    else if (id == Define.LOW_SKILL_RECOVER_ITEM_ID)
                    {
                        // The weaker item reduces every cooldown by a fixed amount, while the
                        // stronger one above sets them all to zero.
                        BattleModel.Instance.ReduceAllCooltime(Define.LOW_SKILL_RECOVER_REDUCE_COOLTIME);
                    }
                });
            });

            this.bgmButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                PopupManager.Instance.BgmSelectPopupController.SetUp();
            });

            this.tutorialSkipButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                PopupManager.Instance.OKCancelPopupController.SetUp("チュートリアルスキップ", "チュートリアルをスキップしますか？", () =>
                {
                    // The tutorial end state is applied while the screen is faded out, and the
                    // fade-in follows.
                    TransitionManager.FadeOut(() =>
                        {
                            // Brings back the menu buttons that ShowInfo hides during the tutorial
                            // and hides the skip button.
                            SetAsTutorialEnd();
                            TutorialManager.Instance.ForceFinish();
                            TransitionManager.FadeIn(null);
                        });
                }, true);
            });

            this.settingsButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                PopupManager.Instance.SettingsPopupController.SetUp();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            // 達成ポップアップの表示
            this.UpdateAsObservable().Where(x => this.achievementUIWaitingList.Count > 0).ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                // The stream fires only while the queue has entries, and ThrottleFirst limits it
                // to one toast per second, so a batch of three achievements appears over about
                // three seconds.
                this.ShowAchievementAchievedUI();
            });
        }

        /// <summary>
        /// リフレッシュ.
        /// </summary>
        public void Refresh()
        {
            // Exp and gold go through the big-number formatter; crystals are shown as a plain
            // integer.
            this.expText.text = Define.GetBigNumberString(GameManager.Instance.PlayerInfo.Exp);
            this.goldText.text = Define.GetBigNumberString(GameManager.Instance.PlayerInfo.Gold);
            this.crystalText.text = string.Format(@"{0}", GameManager.Instance.PlayerInfo.CrystalCount);
        }

        public void ShowOrHideMenuUI(bool isShow)
        {
            string mode = isShow ? "Show" : "Hide";
            // Normalized time 0 on layer 0 restarts the state from its first frame, even when it
            // is already playing.
            this.animator.Play(mode, 0, 0);
        }

        public void ShowInfo(bool showExp = true, bool showGold = true, bool showCrystal = true)
        {
            this.expGroupTr.gameObject.SetActive(showExp);
            this.goldGroupTr.gameObject.SetActive(showGold);
            this.crystalGroupTr.gameObject.SetActive(showCrystal);

            // Counts the visible groups, from 0 to 3, to pick the background height.
            int count = new bool[] { showExp, showGold, showCrystal }.ToList().Count(x => x);

            int height = 0;
            // For example, showing only exp and gold gives a count of 2 and a height of 90.
            switch (count)
            {
                case 0:
                    height = 0;
                    break;
                case 1:
                    height = 80;
                    break;
                case 2:
                    height = 90;
                    break;
                case 3:
                    height = 120;
                    break;
            }

            // sizeDelta is a struct, so it is copied, changed and written back.
            Vector2 tempSize = this.bgImageTr.sizeDelta;
            tempSize.y = height;
            this.bgImageTr.sizeDelta = tempSize;

            // The menu buttons appear only when all three info groups are visible.
            bool isUIShow = (showExp && showGold && showCrystal);

            this.shareButton.gameObject.SetActive(isUIShow);
            // While TutorialManager.IsValid is true, only share and tutorial skip show; otherwise
            // share, item, BGM and settings show.
            this.useItemButton.gameObject.SetActive(isUIShow && TutorialManager.IsValid == false);
            this.bgmButton.gameObject.SetActive(isUIShow && TutorialManager.IsValid == false);
            this.settingsButton.gameObject.SetActive(isUIShow && TutorialManager.IsValid == false);
            this.tutorialSkipButton.gameObject.SetActive(isUIShow && TutorialManager.IsValid);
        }

        public void AddAchievementAchievedUI(List<AchievementData> achievementList)
        {
            // Entries are appended with duplicates kept and are shown oldest first by the
            // throttled update stream.
            this.achievementUIWaitingList.AddRange(achievementList);
        }

        /// <summary>
        /// 達成ポップアップの表示.
        /// </summary>
        private void ShowAchievementAchievedUI()
        {
            if (this.achievementUIWaitingList.Count > 0)
            {
                // The oldest entry is shown and then removed with RemoveAt(0), so the list behaves
                // as a queue.
                var achievementData = this.achievementUIWaitingList.FirstOrDefault();

                // Passing false keeps the prefab's local layout under uiHolderTr instead of its
                // world position.
                var achievedToastController = Instantiate(this.achievedToastPrefab, this.uiHolderTr, false);
                achievedToastController.SetUp(achievementData);
                this.achievementUIWaitingList.RemoveAt(0);
                this.achievementButtonAnimator.Play("Achieved");
            }
        }

        /// <summary>
        /// 経験値アップ時間表示をオン/オフする関数.
        /// </summary>
        /// <param name="isShow">表示するか.</param>
        public void ShowOrHideExpUpGroup(bool isShow)
        {
            this.expUpGroupTr.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// 経験値アップの残り時間テキストの値を設定する.
        /// </summary>
        /// <param name="restTime">残り時間.</param>
        public void SetExpUpRestTimeText(System.TimeSpan restTime)
        {
            // Only the Minutes and Seconds components are used, so 1h05m09s appears as "05:09".
            this.expUpRestTimeText.text = string.Format(@"{0:00}:{1:00}", restTime.Minutes, restTime.Seconds);
        }

        public void SetAsTutorialEnd()
        {
            // These buttons are shown whatever info groups are visible, unlike in ShowInfo.
            this.useItemButton.gameObject.SetActive(true);
            this.bgmButton.gameObject.SetActive(true);
            this.settingsButton.gameObject.SetActive(true);
            this.tutorialSkipButton.gameObject.SetActive(false);
        }

        #endregion
    }
}
