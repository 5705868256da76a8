/*
 * Spawns tappable bonus pickups that drift across the battle scene and grants their rewards.
 * Initialize starts five per-frame subscriptions: one raycasts single taps to open a pickup and
 * route it by tag, and four roll spawn chances on independent timers. CreatePresentBox
 * instantiates the chosen prefab under presentBoxHolderTr and slides that holder from startXPos to
 * endXPos, destroying the pickup at the end. The spawn rolls only run while the holder has no
 * children.
 */
using System;
using System.Linq;
using CommonLibrary;
using Unity.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    public class InBattleBonusManager : SingletonMonoBehaviour<InBattleBonusManager>
    {
        [SerializeField]
        Camera mainCamera;

        [SerializeField]
        Transform presentBoxHolderTr;

        [SerializeField]
        Transform presentBoxPrefabTr;

        [SerializeField]
        Transform crystalPrefabTr;

        [SerializeField]
        Transform coinPrefabTr;

        [SerializeField]
        Transform potionPrefabTr;

        [SerializeField]
        float startXPos = -25f;

        [SerializeField]
        float endXPos = 25f;

        /// <summary>
        /// Units per second, scaled by Time.deltaTime. With the defaults, the trip from -25 to 25
        /// takes 50 / 0.1 = 500 seconds.
        /// </summary>
        [SerializeField]
        float moveSpeed = 0.1f;

        /// <summary>
        /// Explicit values 1 to 4. The tap handler routes by tag, and CreatePresentBox routes by
        /// this type.
        /// </summary>
        public enum BonusType
        {
            PresentBox = 1,

            Crystal = 2,

            Coin = 3,

            SkillPotion = 4,
        }

        /// <summary>
        /// True while any pickup object is still a child of the holder. The spawn rolls check it so
        /// that spawns do not overlap.
        /// </summary>
        public bool HasPresentBox => presentBoxHolderTr.gameObject.Children().Any();

        /// <summary>
        /// バトル内ボーナスイベントを監視.
        /// </summary>
        public void Initialize()
        {
            // ボックスのタップを監視
            this.UpdateAsObservable()
                .Where(x => InputManager.IsBeganSingleTap && BattleCameraController.Instance.Is3DCameraEnabled && !PopupManager.Instance.HasActivePopup)
                .Subscribe(_ =>
                {
                    // Runs only on the frame a single tap begins, while the 3D camera is on and no
                    // popup is open. The ray from the tap point takes the nearest collider at any
                    // distance.
                    var hit = new RaycastHit();
                    var ray = mainCamera.ScreenPointToRay(InputManager.SinglePosition);

                    if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity))
                    {
                        var hitObj = hit.collider.gameObject;
                        if (hitObj.CompareTag("PresentBox") || 
                           hitObj.CompareTag("Crystal") ||
                           hitObj.CompareTag("Coin") ||
                           hitObj.CompareTag("SkillPotion"))
                        {
                            // Tagged objects without a PresentBoxController are ignored. Open
                            // disables the collider, so the same pickup cannot be tapped twice.
                            var controller = hitObj.GetComponent<PresentBoxController>();
                            if (controller != null)
                            {
                                controller.Open();
                                if (hitObj.CompareTag("PresentBox"))
                                {
                                    this.ShowPresentBoxPopup();
                                }
                                else if (hitObj.CompareTag("Crystal"))
                                {
                                    this.ShowCrystalPopup();
                                }
                                else if (hitObj.CompareTag("Coin"))
                                {
                                    this.GetCoin();
                                }
                                else if (hitObj.CompareTag("SkillPotion"))
                                {
                                    this.GetSkillPotion();
                                }
                            }
                        }
                    }
                });

            // 限定ボーナス（木箱）
            this.UpdateAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(30))
                .Where(x => GameManager.Instance.PlayerInfo.IsTutorialEnd && !GameManager.Instance.PlayerInfo.IsWithInExpUpTime() && !HasPresentBox && !SuppressionBattleModel.Instance.IsSuppressionBattle && !TutorialManager.IsValid)
                .Subscribe(_ =>
                {
                    // ThrottleFirst passes one frame and then drops frames for 30 seconds. The
                    // Where check runs only on that frame, so a failed condition or roll waits for
                    // the next window. Range(0, 10) yields 0 to 9, so random < 3 spawns a present
                    // box 3 times in 10. This box also requires that no exp-up time is active.
                    var random = UnityEngine.Random.Range(0, 10);

                    if (random < 3)
                    {
                        this.CreatePresentBox(BonusType.PresentBox);
                    }
                });

            // 限定ボーナス（結晶）
            this.UpdateAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(300))
                .Where(x => GameManager.Instance.PlayerInfo.IsTutorialEnd && !HasPresentBox && !SuppressionBattleModel.Instance.IsSuppressionBattle && !TutorialManager.IsValid)
                .Subscribe(_ =>
                {
                    // Checked every 300 seconds; a roll of 0 or 1 out of 0 to 9 gives a 2 in 10
                    // chance.
                    var random = UnityEngine.Random.Range(0, 10);

                    if (random < 2)
                    {
                        this.CreatePresentBox(BonusType.Crystal);
                    }
                });

            // コイン
            this.UpdateAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(180))
                .Where(x => GameManager.Instance.PlayerInfo.IsTutorialEnd && !HasPresentBox && !SuppressionBattleModel.Instance.IsSuppressionBattle && !TutorialManager.IsValid)
                .Subscribe(_ =>
                {
                    // Checked every 180 seconds, with the same 2 in 10 chance.
                    var random = UnityEngine.Random.Range(0, 10);

                    if (random < 2)
                    {
                        this.CreatePresentBox(BonusType.Coin);
                    }
                });

            // スキルポーション
            this.UpdateAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(600))
                .Where(x => GameManager.Instance.PlayerInfo.IsTutorialEnd && !HasPresentBox && !SuppressionBattleModel.Instance.IsSuppressionBattle && !TutorialManager.IsValid)
                .Subscribe(_ =>
                {
                    // Checked every 600 seconds; only a roll of 0 spawns, a 1 in 10 chance.
                    var random = UnityEngine.Random.Range(0, 10);

                    if (random < 1)
                    {
                        this.CreatePresentBox(BonusType.SkillPotion);
                    }
                });
        }

        public void CreatePresentBox(BonusType bonusType)
        {
            // An enum value outside the four cases leaves this null, so nothing spawns, but the
            // holder is still reset and moved.
            Transform presentBoxTr = null;
            switch(bonusType)
            {
                case BonusType.PresentBox:
                    presentBoxTr = Instantiate(presentBoxPrefabTr, presentBoxHolderTr, false);
                    break;
                case BonusType.Crystal:
                    presentBoxTr = Instantiate(crystalPrefabTr, presentBoxHolderTr, false);
                    break;
                case BonusType.Coin:
                    presentBoxTr = Instantiate(coinPrefabTr, presentBoxHolderTr, false);
                    break;
                case BonusType.SkillPotion:
                    presentBoxTr = Instantiate(potionPrefabTr, presentBoxHolderTr, false);
                    break;
            }

            // The holder moves, not the pickup, and it is snapped back to startXPos on each spawn.
            var holderPos = presentBoxHolderTr.position;
            holderPos.x = this.startXPos;
            presentBoxHolderTr.position = holderPos;

            IDisposable disposable = null;
            // The lambda captures holderPos, so each frame adds to the same copy and writes it
            // back. At a deltaTime of 0.02 and a speed of 0.1, x grows by 0.002 per frame.
            disposable = presentBoxHolderTr.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    holderPos.x += this.moveSpeed * Time.deltaTime;
                    presentBoxHolderTr.position = holderPos;

                    // Reaching endXPos ends the per-frame subscription first, then destroys the
                    // pickup if it has not already been destroyed.
                    if (holderPos.x >= this.endXPos)
                    {
                        disposable.Dispose();
                        // 通り過ぎたら消す
                        if (presentBoxTr != null)
                        {
                            Destroy(presentBoxTr.gameObject);
                        }
                    }
                });
        }

        void ShowPresentBoxPopup()
        {
            // Choosing OK leads to a movie ad, and the exp boost is granted only in the ad's
            // completion callback.
            AnalyticsManager.SendOpenPresentBoxEvent();
            var text = string.Format("動画を見て{0}分間、経験値{1}倍にしますか？", Define.PRESENTBOX_BONUS_MINUTE, Define.PRESENTBOX_BONUS_EFFECT_RATE);

            PopupManager.Instance.OKCancelPopupController.SetUp("限定ボーナス", text, 
                () =>
                {
                    AdManager.Instance.ShowMovieAd(() =>
                    {
                        GameManager.Instance.PlayerInfo.SetExpUpTime(Define.PRESENTBOX_BONUS_MINUTE);
                        AnalyticsManager.SendPresentBoxMovieCompletedEvent();
                    });
                }, true);
        }

        void ShowCrystalPopup()
        {
            AnalyticsManager.SendOpenPresentBoxEvent();
            // The crystals, the header refresh and the gain display all run in the ad callback;
            // the holder transform is passed to the display.
            var text = string.Format("動画を見て幻想結晶を{0}個取得しますか？", Define.PRESENTBOX_CRYSTAL_AMOUNT);

            PopupManager.Instance.OKCancelPopupController.SetUp("限定ボーナス", text, 
                () =>
                {
                    AdManager.Instance.ShowMovieAd(() =>
                    {
                        GameManager.Instance.PlayerInfo.IncreaseCrystal(Define.PRESENTBOX_CRYSTAL_AMOUNT);
                        HeaderManager.Instance.Refresh();
                        BattleUIManager.Instance.ShowGetExtraBonusUI(0, 0, Define.PRESENTBOX_CRYSTAL_AMOUNT, 0, 0, presentBoxHolderTr);
                        AnalyticsManager.SendPresentBoxMovieCompletedEvent();
                    });
                }, true);
        }

        void GetCoin()
        {
            // Coins are granted at once, with no ad or popup; an interstitial is requested two
            // seconds later.
            GameManager.Instance.PlayerInfo.IncreaseGold(Define.PRESENTBOX_COIN_AMOUNT);
            HeaderManager.Instance.Refresh();
            BattleUIManager.Instance.ShowGetExtraBonusUI(0, Define.PRESENTBOX_COIN_AMOUNT, 0, 0, 0, presentBoxHolderTr);

            this.DelayTime(2f).Subscribe(_ =>
            {
                AdManager.Instance.ShowInterstitial();
            });
        }

        void GetSkillPotion()
        {
            // Same ad-gated flow as crystals, adding the potion item by its id.
            var text = string.Format("動画を見てスキルポーションを{0}個取得しますか？", Define.PRESENTBOX_SKILLPOTION_AMOUNT);

            PopupManager.Instance.OKCancelPopupController.SetUp("限定ボーナス", text, 
                () =>
                {
                    AdManager.Instance.ShowMovieAd(() =>
                    {
                        GameManager.Instance.AddItemOwnData(Define.PRESENTBOX_SKILLPOTION_ID, Define.PRESENTBOX_SKILLPOTION_AMOUNT);
                        HeaderManager.Instance.Refresh();
                        BattleUIManager.Instance.ShowGetExtraBonusUI(0, 0, 0, Define.PRESENTBOX_SKILLPOTION_ID, Define.PRESENTBOX_SKILLPOTION_AMOUNT, presentBoxHolderTr);
                        AnalyticsManager.SendPresentBoxMovieCompletedEvent();
                    });
                }, true);
        }
    }
}
