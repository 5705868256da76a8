/*
 * Drives the battle screen's overlay UI as a scene singleton. The five footer buttons open other
 * screens by loading their scenes additively and switching the battle camera to 2D. The
 * per-character skill buttons and status panels are set up and refreshed by character number.
 * Short-lived popups (damage numbers, skill names, cut-ins, drops, bonuses, boss and suppression
 * effects) are instantiated under holder transforms. Initialize must run first, because the popups
 * that follow the enemy project its world position through the main camera into the UI holder's
 * local space every frame. Skill button clicks are forwarded to the four public OnChara delegates,
 * which OnDestroy clears.
 */
using CommonLibrary;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// バトルUI管理クラス
    /// </summary>
    public class BattleUIManager : SingletonMonoBehaviour<BattleUIManager>
    {
        #region メンバ
        [SerializeField] private Canvas canvas;
        [SerializeField] private Camera uiCamera;
        /// <summary>
        /// Parent and coordinate space for every popup except cut-ins; screen points are converted
        /// into its local space through uiCamera.
        /// </summary>
        [SerializeField] private RectTransform uiHolderTr;
        /// <summary>
        /// Parent used only by ShowCutin.
        /// </summary>
        [SerializeField] private RectTransform cutinHolderTr;
        [SerializeField] private Animator menuUIAnimator;
        [SerializeField] private Button charaButton;
        [SerializeField] private Button expeditionButton;
        [SerializeField] private Button gachaButton;
        [SerializeField] private Button itemButton;
        [SerializeField] private Button suppressionButton;
        /// <summary>
        /// Fields ending in 1 serve character number 1. Fields ending in 2 serve every other
        /// number, as chosen in SetUpCharaUI, UpdateCharaSkillReservationText and
        /// UpdateCharaSkillUI.
        /// </summary>
        [SerializeField] private BattleCharaUIController charaUIController1;
        [SerializeField] private BattleCharaUIController charaUIController2;
        [SerializeField] private BattleSkillButtonController skillButtonController1;
        [SerializeField] private BattleSkillButtonController specialSkillButtonController1;
        [SerializeField] private BattleSkillButtonController skillButtonController2;
        [SerializeField] private BattleSkillButtonController specialSkillButtonController2;
        /// <summary>
        /// Prefabs are cloned anew on each Show or Create call; nothing here pools or reuses the
        /// clones.
        /// </summary>
        [SerializeField] private BattleEnemyInfoController enemyInfoControllerPrefab;
        [SerializeField] private DamageImageController damageImagePrefab;
        [SerializeField] private SkillNameController skillNamePrefab;
        [SerializeField] private CutInController cutinPrefab;
        [SerializeField] private EnemyDropUIController enemyDropUIPrefab;
        [SerializeField] private BossAppearController bossAppearUIPrefab;
        [SerializeField] private GetExtraBonusUIController getExtraBonusUIPrefab;
        [SerializeField] private RectTransform suppressionSuccessEffectPrefab;
        [SerializeField] private RectTransform suppressionFailureEffectPrefab;
        /// <summary>
        /// Enemy queue panel. Initialize hides it for suppression battles; otherwise it is shown or
        /// hidden together with the menu UI.
        /// </summary>
        [SerializeField] private BattleEnemyQueueController enemyQueueController;

        /// <summary>
        /// Handlers for skill button clicks. The SetUp lambdas read these fields at click time, so
        /// assigning them after SetUpCharaUI still works, but each must be non-null when its button
        /// fires.
        /// </summary>
        public System.Action OnChara1SkillInvoked;
        public System.Action OnChara1SpecialSkillInvoked;
        public System.Action OnChara2SkillInvoked;
        public System.Action OnChara2SpecialSkillInvoked;
        /// <summary>
        /// Set by Initialize. enemyTr and mainCamera are read by every enemy-following popup, so
        /// those methods need Initialize to have run first.
        /// </summary>
        private Transform battleChara1Tr;
        private Transform battleChara2Tr;
        private Transform enemyTr;
        private Camera mainCamera;
        /// <summary>
        /// Most recent panel created by CreateEnemyInfo; UpdateEnemyHp works on it.
        /// </summary>
        private BattleEnemyInfoController enemyInfoController;
        #endregion メンバ

        /// <summary>
        /// UIカメラ
        /// </summary>
        public Camera UiCamera
        {
            get
            {
                return uiCamera;
            }
        }

        #region UnityMethod
        /// <summary>
        /// Wires the five footer buttons once. Each click starts an additive scene load, which
        /// keeps the battle scene loaded underneath, and plays the OK sound right away. The battle
        /// camera's 3D mode is turned off only when the load completes.
        /// </summary>
        private void Start()
        {
            // キャラボタン
            charaButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // 次のシーンをロードする
                SceneManager.LoadSceneAsync(Define.SCENE_NAME_CHARALIST, LoadSceneMode.Additive)
                            .AsObservable()
                            .Subscribe(__ =>
                            {
                                // バトルカメラを2Dモードに
                                BattleCameraController.Instance.Set3DCameraEnabled(false);
                            });
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
            // 派遣ボタン
            expeditionButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // 次のシーンをロードする
                SceneManager.LoadSceneAsync(Define.SCENE_NAME_EXPEDITIONLIST, LoadSceneMode.Additive)
                            .AsObservable()
                            .Subscribe(__ =>
                            {
                                // バトルカメラを2Dモードに
                                BattleCameraController.Instance.Set3DCameraEnabled(false);
                            });
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
            // ガチャボタン
            gachaButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // 次のシーンをロードする
                SceneManager.LoadSceneAsync(Define.SCENE_NAME_GACHA, LoadSceneMode.Additive)
                            .AsObservable()
                            .Subscribe(__ =>
                            {
                                // バトルカメラを2Dモードに
                                BattleCameraController.Instance.Set3DCameraEnabled(false);
                            });
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
            // アイテムボタン
            itemButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // 次のシーンをロードする
                SceneManager.LoadSceneAsync(Define.SCENE_NAME_ITEMLIST, LoadSceneMode.Additive)
                            .AsObservable()
                            .Subscribe(__ =>
                            {
                                // バトルカメラを2Dモードに
                                BattleCameraController.Instance.Set3DCameraEnabled(false);
                            });
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
            // 討伐ボタン
            suppressionButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // 次のシーンをロードする
                SceneManager.LoadSceneAsync(Define.SCENE_NAME_SUPPRESSIONLIST, LoadSceneMode.Additive)
                            .AsObservable()
                            .Subscribe(__ =>
                            {
                                // バトルカメラを2Dモードに
                                BattleCameraController.Instance.Set3DCameraEnabled(false);
                            });
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }
        #endregion UnityMethod

        /// <summary>
        /// 初期化を行う
        /// </summary>
        /// <param name="battleChara1Tr"></param>
        /// <param name="battleChara2Tr"></param>
        /// <param name="enemyTr"></param>
        /// <param name="mainCamera"></param>
        public void Initialize(Transform battleChara1Tr, Transform battleChara2Tr, Transform enemyTr, Camera mainCamera)
        {
            this.battleChara1Tr = battleChara1Tr;
            this.battleChara2Tr = battleChara2Tr;
            this.enemyTr = enemyTr;
            this.mainCamera = mainCamera;
            // 討伐バトルの場合、フッターボタンをすべて無効化する
            if (SuppressionBattleModel.Instance.IsSuppressionBattle)
            {
                // In a suppression battle every footer button is made non-interactive and the
                // enemy queue panel is hidden. In other battles the buttons keep whatever state
                // they already have.
                EnableFooterButtons(false, false, false, false, false);
                enemyQueueController.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// キャラUIをセットアップする
        /// </summary>
        /// <param name="charaData"></param>
        /// <param name="number"></param>
        public void SetUpCharaUI(BattleCharaOwnData charaData, int number)
        {
            // Number 1 goes to the first slot; any other value, not only 2, goes to the second.
            // The lambdas wrap the delegates instead of passing them, so the current handler is
            // looked up each time the button fires.
            if (number == 1)
            {
                skillButtonController1.SetUp(number, charaData, () => { OnChara1SkillInvoked(); });
                specialSkillButtonController1.SetUp(number, charaData, () => { OnChara1SpecialSkillInvoked(); });
                charaUIController1.SetUp(charaData);
            }
            else
            {
                skillButtonController2.SetUp(number, charaData, () => { OnChara2SkillInvoked(); });
                specialSkillButtonController2.SetUp(number, charaData, () => { OnChara2SpecialSkillInvoked(); });
                charaUIController2.SetUp(charaData);
            }
        }

        /// <summary>
        /// SKILLボタンの表示/非表示を切り替える
        /// </summary>
        /// <param name="isActive"></param>
        public void SetSkillButton1Active(bool isActive)
        {
            // Shows or hides the whole character panel object of slot 1; SetSkillButton2Active
            // does the same for slot 2.
            charaUIController1.gameObject.SetActive(isActive);
        }

        public void SetSkillButton2Active(bool isActive)
        {
            charaUIController2.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// スキルボタンの予約テキストを更新する
        /// </summary>
        /// <param name="queueList"></param>
        public void UpdateCharaSkillReservationText(List<BattleCharaManager.SkillPlayQueueElement> queueList)
        {
            // All four counters are reset to 0 first, so buttons no longer in the queue lose their
            // old position.
            skillButtonController1.SetReservationText(0);
            specialSkillButtonController1.SetReservationText(0);
            skillButtonController2.SetReservationText(0);
            specialSkillButtonController2.SetReservationText(0);
            // A button's text becomes its 1-based queue position. For example, queue [(2, Skill),
            // (1, SpecialSkill)] gives slot 2's skill button 1 and slot 1's special button 2.
            // Elements of other attack types still take up a position. If one button appears
            // twice, the later position overwrites the earlier one.
            for (int i = 0; i < queueList.Count; i++)
            {
                var element = queueList[i];
                // Number 1 maps to slot 1; every other number maps to slot 2.
                if (element.Number == 1)
                {
                    switch (element.AttackType)
                    {
                        case BattleAttackType.Skill:
                            skillButtonController1.SetReservationText(i + 1);
                            break;
                        case BattleAttackType.SpecialSkill:
                            specialSkillButtonController1.SetReservationText(i + 1);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (element.AttackType)
                    {
                        case BattleAttackType.Skill:
                            skillButtonController2.SetReservationText(i + 1);
                            break;
                        case BattleAttackType.SpecialSkill:
                            specialSkillButtonController2.SetReservationText(i + 1);
                            break;
                        default:
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// キャラのスキルUIを更新する
        /// </summary>
        /// <param name="charaData"></param>
        /// <param name="number"></param>
        public void UpdateCharaSkillUI(BattleCharaOwnData charaData, int number, BattleAttackType attackType, bool isLevelUp)
        {
            // Only the button matching attackType is refreshed, with isLevelUp passed through. The
            // slot's character panel is refreshed for every attack type, including types with no
            // button.
            if (number == 1)
            {
                switch (attackType)
                {
                    case BattleAttackType.Skill:
                        skillButtonController1.UpdateInfo(charaData, isLevelUp);
                        break;
                    case BattleAttackType.SpecialSkill:
                        specialSkillButtonController1.UpdateInfo(charaData, isLevelUp);
                        break;
                    default:
                        break;
                }
                charaUIController1.UpdateInfo(charaData);
            }
            else
            {
                switch (attackType)
                {
                    case BattleAttackType.Skill:
                        skillButtonController2.UpdateInfo(charaData, isLevelUp);
                        break;
                    case BattleAttackType.SpecialSkill:
                        specialSkillButtonController2.UpdateInfo(charaData, isLevelUp);
                        break;
                    default:
                        break;
                }
                charaUIController2.UpdateInfo(charaData);
            }
        }

        /// <summary>
        /// ダメージ表示を行う
        /// </summary>
        /// <param name="damageData"></param>
        public void ShowDamage(BattleDamageData damageData)
        {
            // Projects the enemy from the main camera into screen space, then into uiHolderTr's
            // local space through uiCamera, and places the number 100 units above that point.
            Vector2 localPos = Vector2.zero;
            var screenPos = mainCamera.WorldToScreenPoint(enemyTr.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
            var controller = Instantiate(damageImagePrefab, uiHolderTr, false);
            controller.SetNumber(damageData);
            var damageImageTr = controller.GetComponent<RectTransform>();
            damageImageTr.localPosition = localPos + new Vector2(0, 100f);
            // Repeats the projection every frame, so the number follows the enemy while it
            // animates. The subscription hangs on the clone's own update trigger, so it ends when
            // the clone is destroyed.
            damageImageTr.UpdateAsObservable()
                           .Subscribe(_ =>
                           {
                               // ブロックする
                               localPos = Vector2.zero;
                               screenPos = mainCamera.WorldToScreenPoint(enemyTr.position);
                               // A negative z means the enemy is behind the main camera, where the
                               // screen projection would be mirrored. In that case the number is
                               // parked at the fixed far offset (5000, 5000) instead.
                               if (screenPos.z < 0)
                               {
                                   damageImageTr.localPosition = new Vector3(5000f, 5000f, 0f);
                               }
                               else
                               {
                                   RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
                                   damageImageTr.localPosition = localPos + new Vector2(0, 100f);
                               }
                           });
            // Removal of the clone is tied to the Show state of its Animator.
            var animator = damageImageTr.GetComponent<Animator>();
            animator.DestroyWhenFinished("Show");
        }

        /// <summary>
        /// スキル名を表示する
        /// </summary>
        /// <param name="skillName"></param>
        public void ShowSkillName(string skillName)
        {
            // Skill names follow no target. They sit at a fixed local position (0, 500) in
            // uiHolderTr and are removed with their Show state.
            var controller = Instantiate(skillNamePrefab, uiHolderTr, false);
            controller.Setup(skillName);
            var tr = controller.GetComponent<RectTransform>();
            tr.localPosition = new Vector2(0f, 500f);
            var animator = controller.GetComponent<Animator>();
            animator.DestroyWhenFinished("Show");
        }

        /// <summary>
        /// カットインを表示する
        /// </summary>
        /// <param name="player"></param>
        public void ShowCutin(BattleCharaController player)
        {
            // The cut-in is centred at cutinHolderTr's origin, with background colour and sprite
            // taken from the acting character's controller. The clone is destroyed once its Show
            // state on layer 0 ends.
            var controller = Instantiate(cutinPrefab, cutinHolderTr, false);
            controller.Setup(player.CutinBgColor, player.CutinSprite);
            var controllerTr = controller.GetComponent<RectTransform>();
            controllerTr.localPosition = Vector2.zero;
            var animator = controller.GetComponent<Animator>();
            animator.EndAsObservable("Show", 0).Subscribe(_ =>
            {
                Destroy(controllerTr.gameObject);
            });
        }

        /// <summary>
        /// 敵のドロップ表示を行う
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="gold"></param>
        public void ShowEnemyDropUI(int exp, int gold, int crystal, bool isWithinExpUpTime)
        {
            // Uses RectTransformUtility's Vector2 projection, which carries no depth, so this
            // panel is always placed 100 units above the projected enemy point. It keeps following
            // that point every frame until its Show state finishes.
            Vector2 localPos = Vector2.zero;
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, enemyTr.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
            var controller = Instantiate(enemyDropUIPrefab, uiHolderTr, false);
            controller.SetUp(exp, gold, crystal, isWithinExpUpTime);
            var controllerTr = controller.GetComponent<RectTransform>();
            controllerTr.localPosition = localPos + new Vector2(0, 100f);
            controllerTr.UpdateAsObservable()
                        .Subscribe(_ =>
                        {
                            localPos = Vector2.zero;
                            screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, enemyTr.position);
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
                            controllerTr.localPosition = localPos + new Vector2(0, 100f);
                        });

            var controllerAnimator = controllerTr.GetComponent<Animator>();
            controllerAnimator.DestroyWhenFinished("Show");
        }

        /// <summary>
        /// ボス出現UIを表示する
        /// </summary>
        /// <param name="onCompleted"></param>
        public void ShowBossAppearUI(Action onCompleted)
        {
            // The clone handles its own completion: onCompleted runs when its animation ends, and
            // then the clone destroys itself.
            var controller = Instantiate(bossAppearUIPrefab, uiHolderTr, false);
            controller.SetUp(onCompleted);
        }

        /// <summary>
        /// 特典取得UIを表示する
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="gold"></param>
        /// <param name="itemId"></param>
        public void ShowGetExtraBonusUI(int exp, int gold, int crystal, int itemId, int itemAmount, Transform targetTr)
        {
            // Follows targetTr rather than the enemy, 20 units above it, so the caller chooses
            // where the bonus appears.
            Vector2 localPos = Vector2.zero;
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, targetTr.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
            var controller = Instantiate(getExtraBonusUIPrefab, uiHolderTr, false);
            // Only one reward kind is shown, picked in the order gold, crystal, item. For example,
            // gold 0, crystal 5, itemId 3 calls SetUpAsGetCrystal(5) and ignores the item. exp is
            // not shown, and when all three amounts are 0 no SetUp call is made.
            if (gold > 0)
            {
                controller.SetUpAsGetGold(gold);
            }
            else if (crystal > 0)
            {
                controller.SetUpAsGetCrystal(crystal);
            }
            else if (itemId > 0)
            {
                controller.SetUpAsGetItem(itemId, itemAmount);
            }
            var controllerTr = controller.GetComponent<RectTransform>();
            controllerTr.localPosition = localPos + new Vector2(0, 20f);
            // The follow runs every frame for as long as the clone exists.
            controllerTr.UpdateAsObservable()
                        .Subscribe(_ =>
                        {
                            localPos = Vector2.zero;
                            screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, targetTr.position);
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
                            controllerTr.localPosition = localPos + new Vector2(0, 20f);
                        });
        }

        /// <summary>
        /// MenuUIボタンの表示/非表示を切り替える
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowOrHideMenuUI(bool isShow)
        {
            // Plays the menu Animator's Show or Hide state directly and shows or hides the enemy
            // queue panel along with it.
            string state = isShow ? "Show" : "Hide";
            menuUIAnimator.Play(state);
            enemyQueueController.ShowOrHide(isShow);
        }

        /// <summary>
        /// エネミー情報の生成を行う
        /// </summary>
        /// <param name="enemyData"></param>
        public void CreateEnemyInfo(CurrentEnemyData enemyData, int lv)
        {
            // Replaces the stored reference, so UpdateEnemyHp always targets the latest panel. The
            // panel sits 180 units above the projected enemy.
            enemyInfoController = Instantiate(enemyInfoControllerPrefab, uiHolderTr, false);
            enemyInfoController.SetUp(enemyData, lv);
            Vector2 localPos = Vector2.zero;
            var screenPos = mainCamera.WorldToScreenPoint(enemyTr.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
            var enemyInfoTr = enemyInfoController.GetComponent<RectTransform>();
            enemyInfoTr.localPosition = localPos + new Vector2(0, 180f);
            enemyInfoTr.UpdateAsObservable()
                          .Subscribe(_ =>
                          {
                              localPos = Vector2.zero;
                              screenPos = mainCamera.WorldToScreenPoint(enemyTr.position);

                              // ブロックする
                              if (screenPos.z < 0)
                              {
                                  // Same behind-camera parking as in ShowDamage.
                                  enemyInfoTr.localPosition = new Vector3(5000f, 5000f, 0f);
                              }
                              else
                              {
                                  RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
                                  enemyInfoTr.localPosition = localPos + new Vector2(0, 180f);
                              }
                          });
        }

        /// <summary>
        /// エネミー体力を更新する
        /// </summary>
        /// <param name="enemyData"></param>
        public void UpdateEnemyHp(CurrentEnemyData enemyData, bool isDead)
        {
            // Needs CreateEnemyInfo to have run; before that the field is null.
            enemyInfoController.UpdateHp(enemyData, isDead);
        }

        /// <summary>
        /// スキルボタンの有効/無効を切り替える
        /// </summary>
        /// <param name="isSkillButtonEnabled"></param>
        /// <param name="isSpecialSkillButtonEnabled"></param>
        public void EnableSkillButtons(bool isSkillButtonEnabled, bool isSpecialSkillButtonEnabled)
        {
            // One flag drives both characters' normal skill buttons and the other flag drives both
            // special buttons; there is no per-character switch.
            skillButtonController1.SetEnabled(isSkillButtonEnabled);
            skillButtonController2.SetEnabled(isSkillButtonEnabled);
            specialSkillButtonController1.SetEnabled(isSpecialSkillButtonEnabled);
            specialSkillButtonController2.SetEnabled(isSpecialSkillButtonEnabled);
        }

        /// <summary>
        /// フッターボタンの有効/無効を切り替える
        /// </summary>
        /// <param name="isCharaButtonEnabled"></param>
        /// <param name="isExpeditionButtonEnabled"></param>
        /// <param name="isSuppressionButtonEnabled"></param>
        /// <param name="isGachaButtonEnabled"></param>
        /// <param name="isItemButtonEnabled"></param>
        public void EnableFooterButtons(bool isCharaButtonEnabled, bool isExpeditionButtonEnabled, bool isSuppressionButtonEnabled, bool isGachaButtonEnabled, bool isItemButtonEnabled)
        {
            // Parameter order is chara, expedition, suppression, gacha, item, which differs from
            // the field order, so callers must pass the flags in that order.
            charaButton.interactable = isCharaButtonEnabled;
            expeditionButton.interactable = isExpeditionButtonEnabled;
            suppressionButton.interactable = isSuppressionButtonEnabled;
            gachaButton.interactable = isGachaButtonEnabled;
            itemButton.interactable = isItemButtonEnabled;
        }

        /// <summary>
        /// 討伐成功/失敗時演出を再生する
        /// </summary>
        /// <param name="isSuccess"></param>
        public void ShowSuppressionSuccessOrFailureEffect(bool isSuccess, Action onCompleted)
        {
            // Picks the success or failure prefab and plays its Show state on layer 0. When it
            // finishes, onCompleted is called before the clone is destroyed, so onCompleted must
            // be non-null.
            RectTransform prefab = isSuccess ? suppressionSuccessEffectPrefab : suppressionFailureEffectPrefab;
            RectTransform effectTr = Instantiate(prefab, uiHolderTr, false);
            Animator animator = effectTr.GetComponent<Animator>();
            animator.PlayAsObservable("Show", 0).Subscribe(_ =>
            {
                onCompleted();
                Destroy(effectTr.gameObject);
            });
        }
        #region UnityMethod
        protected override void OnDestroy()
        {
            // Drops the handler references held by this singleton before the base cleanup runs, so
            // subscribers are not kept reachable through a destroyed manager.
            OnChara1SkillInvoked = null;
            OnChara1SpecialSkillInvoked = null;
            OnChara2SkillInvoked = null;
            OnChara2SpecialSkillInvoked = null;
            base.OnDestroy();
        }
        #endregion UnityMethod
    }
}
