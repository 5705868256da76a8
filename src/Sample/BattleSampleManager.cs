/*
 * Drives a battle demo scene: once the game manager raises its initialized event, it additively
 * loads the battle UI scene, spawns two player characters from master data and wires UI buttons to
 * camera modes, attacks, character and enemy swaps, shadows, skyboxes, effects and screenshots.
 * Each player slot is a holder transform whose child is the character, mirrored by chara1/chara2
 * and charaData1/charaData2. enemyTr follows whichever enemy is current, so damage popups and hit
 * effects target swapped enemies. Skill attacks go through PlaySkillAnimation, which installs
 * per-character callbacks on the shared camera work executor before running it and restores the
 * normal camera when it finishes. Drag and pinch input move the camera through per-frame
 * observables that end when the touch stops.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Lorvolin;
using UniRx.Triggers;
using UniRx;
using Unity.Linq;
using System.Linq;
using System;
using DG.Tweening;
using Effekseer;
using CameraWork;

namespace Sample
{
    public class BattleSampleManager : MonoBehaviour
    {
        [SerializeField]
        private Camera mainCamera;
        [SerializeField]
        private Camera uiCamera;

        [SerializeField]
        private Light directionalLight;

        [SerializeField]
        private SampleCameraController sampleCameraController;

        [SerializeField]
        private CameraWorkExecutor cameraWorkExecutor;

        [SerializeField]
        private Button normalCameraButton;
        [SerializeField]
        private Button reimuCameraButton;
        [SerializeField]
        private Button marisaCameraButton;

        [SerializeField]
        private Button reimuAttackButton1;
        [SerializeField]
        private Button reimuAttackButton2;
        [SerializeField]
        private Button reimuAttackButton3;

        [SerializeField]
        private Button marisaAttackButton1;
        [SerializeField]
        private Button marisaAttackButton2;
        [SerializeField]
        private Button marisaAttackButton3;

        [SerializeField]
        private Button charaChangeButton;
        /// <summary>
        /// Used as the template for both the character picker buttons and the enemy picker buttons,
        /// so it needs a child Text for the label.
        /// </summary>
        [SerializeField]
        private Button charaChangeButtonPrefab;

        [SerializeField]
        private Button shadowOnOffButton;

        [SerializeField]
        private Button effectTestButton;

        [SerializeField]
        private Button skyboxNoonButton;
        [SerializeField]
        private Button skyboxEveningButton;
        [SerializeField]
        private Button skyboxNightButton;
        /// <summary>
        /// Parent for the character picker buttons; its active state is what the chara change
        /// button toggles and what adding a character hides.
        /// </summary>
        [SerializeField]
        private RectTransform charaChangeButtonHolderTr;
        [SerializeField]
        private RectTransform enemyChangeButtonHolderTr;

        [SerializeField]
        private Button gotoModelCheckerButton;

        [SerializeField]
        private Image touchAreaImage;

        [SerializeField]
        private DamageImageController damageImagePrefab;
        [SerializeField]
        private SkillNameController skillNamePrefab;
        [SerializeField]
        private CutInController cutinPrefab;
        [SerializeField]
        private RectTransform cutinHolderTr;

        [SerializeField]
        private RectTransform uiHolderTr;

        [SerializeField]
        private Transform playerHolderTr1;
        [SerializeField]
        private Transform playerHolderTr2;
        [SerializeField]
        private Transform enemyHolderTr;

        /// <summary>
        /// The enemy placed in the scene from the start; it supplies the first enemyTr, and enemy
        /// swaps destroy and replace children of enemyHolderTr.
        /// </summary>
        [SerializeField]
        private EnemyController enemyController;
        /// <summary>
        /// Current damage and effect target, reassigned whenever a new enemy is spawned.
        /// </summary>
        private Transform enemyTr;

        /// <summary>
        /// Passed to every ModelShaderChanger at setup and again on each fade request during skill
        /// camera work.
        /// </summary>
        [SerializeField]
        private Material semiTransparentMaterial;

        [SerializeField]
        private CommonLibrary.BgmDataScriptableObject bossBattleBgm;

        [SerializeField]
        private Button screenshotButton;
        [SerializeField]
        private RectTransform debugUIGroupTr;
        [SerializeField]
        private RawImage ssRawImage;
        [SerializeField]
        private Material uiMergeMaterial;
        /// <summary>
        /// Shared by every screenshot: both cameras render into it in turn, and the share popup and
        /// save step read it back.
        /// </summary>
        [SerializeField]
        private RenderTexture screenShotRenderTexture;

        [SerializeField]
        private EffekseerEffectAsset hitEffect;

        /// <summary>
        /// Master data of the character in slot 1 or 2; PutOrRemoveChara compares its Id with a
        /// clicked id to decide whether to remove that slot.
        /// </summary>
        Lorvolin.Master.BattleCharaMaster.Param charaData1;
        Lorvolin.Master.BattleCharaMaster.Param charaData2;
        /// <summary>
        /// Null while the slot is empty or its load has not finished; attack buttons check this
        /// before acting.
        /// </summary>
        BattleCharaController chara1;
        BattleCharaController chara2;

        ObservableEventTrigger trigger;

        /// <summary>
        /// Adds the event trigger component lazily on first access and reuses it afterwards, so
        /// pointer events on this object can be observed.
        /// </summary>
        ObservableEventTrigger Trigger
        {
            get { return trigger ?? (trigger = gameObject.AddComponent<ObservableEventTrigger>()); }
        }


        // Use this for initialization
        void Awake()
        {
            // Caps rendering at 30 frames per second for the whole application.
            Application.targetFrameRate = 30;
        }

        // Use this for initialization
        void Start()
        {
            // Setup waits for the game manager's initialized event instead of running directly in
            // Start.
            CommonLibrary.GameManager.Instance.InitializedEvent += Initialize;
        }

        #region Initialize
        void Initialize()
        {
            // The subscription body runs only after the UI scene finishes loading, so
            // SampleBattleUIManager is used after that scene is in; the button wiring below it
            // runs right away without waiting.
            SceneManager.LoadSceneAsync("BattleUISampleScene", LoadSceneMode.Additive)
                .AsObservable()
                .Subscribe(_ =>
                {
                    enemyTr = enemyController.transform;
                    SampleBattleUIManager.Instance.Initialize(mainCamera, uiCamera, enemyTr);

                    charaData1 = MasterDataManager.Instance.GetBattleCharaMasterById(1);
                    // Loads are asynchronous, so chara1 is assigned and given its shader changer
                    // only when the callback runs.
                    ResourceLoader.LoadBattleCharaController(charaData1.ResourceName, (pc) =>
                    {
                        // Character loads are asynchronous, so chara1 and chara2 stay null until
                        // these callbacks run; attack buttons pressed before then are ignored.
                        chara1 = Instantiate(pc, playerHolderTr1);

                        ModelShaderChanger semiTChanger = chara1.gameObject.AddComponent<ModelShaderChanger>();
                        semiTChanger.Setup(mainCamera.transform, semiTransparentMaterial);
                    });

                    charaData2 = MasterDataManager.Instance.GetBattleCharaMasterById(2);
                    ResourceLoader.LoadBattleCharaController(charaData2.ResourceName, (pc) =>
                    {
                        chara2 = Instantiate(pc, playerHolderTr2);

                        ModelShaderChanger semiTChanger = chara2.gameObject.AddComponent<ModelShaderChanger>();
                        semiTChanger.Setup(mainCamera.transform, semiTransparentMaterial);
                    });

                    // Turns both player holders toward the starting enemy once; later enemy swaps
                    // do not re-aim them.
                    playerHolderTr1.LookAt(enemyTr);
                    playerHolderTr2.LookAt(enemyTr);

                });


            // One picker button per character master entry; each click is routed to
            // PutOrRemoveChara with that entry's Id.
            foreach (Lorvolin.Master.BattleCharaMaster.Param battleCharaData in MasterDataManager.Instance.BattleCharaMaster.param)
            {
                Button button = Instantiate(charaChangeButtonPrefab, charaChangeButtonHolderTr);
                button.GetComponentInChildren<Text>().text = battleCharaData.ShortName;

                // ThrottleFirst passes the first click and drops further clicks within one second,
                // which keeps rapid taps from starting several loads.
                button.OnClickAsObservable()
                    .ThrottleFirst(TimeSpan.FromSeconds(1))
                    .Subscribe(_ =>
                    {
                        PutOrRemoveChara(battleCharaData.Id);
                    });
            }

            // Only the first five enemy master entries get a button.
            foreach (Lorvolin.Master.EnemyMaster.Param enemyData in MasterDataManager.Instance.EnemyMaster.param.Take(5))
            {
                Button button = Instantiate(charaChangeButtonPrefab, enemyChangeButtonHolderTr);
                button.GetComponentInChildren<Text>().text = enemyData.Name;

                // Copied into a local so each button's closure keeps its own resource name.
                string enemyResourceName = enemyData.ResourceName;
                button.OnClickAsObservable()
                    .ThrottleFirst(TimeSpan.FromSeconds(1))
                    .Subscribe(_ =>
                    {
                        ResourceLoader.LoadEnemyController(enemyResourceName, (e) =>
                        {
                            // すでにいる相手を破棄
                            enemyHolderTr.gameObject.Children().Destroy();

                            // 新しい相手をセッティング
                            EnemyController enemyController = Instantiate(e, enemyHolderTr);
                            // Resets the spawned enemy to the holder's orientation.
                            enemyController.transform.localRotation = Quaternion.identity;
                            // Later damage popups and hit effects now go to the new enemy.
                            enemyTr = enemyController.transform;
                        });
                    });
            }

            // The character picker starts hidden until the chara change button is pressed.
            charaChangeButtonHolderTr.gameObject.SetActive(false);
            #endregion

            #region CameraOperationEvents
            normalCameraButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    sampleCameraController.ChangeStatusToNormal();
                });

            reimuCameraButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    sampleCameraController.ChangeStatusToPlayer1Focus();
                    sampleCameraController.MoveCameraWhenFocusMode(0, 0, 0);
                });

            marisaCameraButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    sampleCameraController.ChangeStatusToPlayer2Focus();
                    sampleCameraController.MoveCameraWhenFocusMode(0, 0, 0);
                });
            #endregion

            // Attacks run only in normal camera mode, so a skill camera sequence cannot be started
            // on top of another one, and only while the character is on stage.
            reimuAttackButton1.OnClickAsObservable()
                .Where(x => sampleCameraController.IsCameraNormalMode && chara1 != null)
                .Subscribe(_ =>
                {
                    // The damage callback shows a value from 50 to 99, since the int overload of
                    // Random.Range excludes its maximum.
                    chara1.AttackNormal(() =>
                    {
                        int damage = UnityEngine.Random.Range(50, 100);
                        SampleBattleUIManager.Instance.ShowDamage(enemyTr, damage);
                    });
                });

            reimuAttackButton2.OnClickAsObservable()
                .Where(x => sampleCameraController.IsCameraNormalMode && chara1 != null)
                .Subscribe(_ =>
                {
                    // Normal skill with base damage 250, which uses Attack2Name and the
                    // character's SkillCameraWork.
                    PlaySkillAnimation(charaData1, chara1, 250, true);
                });

            reimuAttackButton3.OnClickAsObservable()
                .Where(x => sampleCameraController.IsCameraNormalMode && chara1 != null)
                .Subscribe(_ =>
                {
                    // Special skill with base damage 1400, which uses Attack3Name and
                    // SpecialSkillCameraWork.
                    PlaySkillAnimation(charaData1, chara1, 1400, false);
                });

            marisaAttackButton1.OnClickAsObservable()
                .Where(x => sampleCameraController.IsCameraNormalMode && chara2 != null)
                .Subscribe(_ =>
                {
                    chara2.AttackNormal(() =>
                    {
                        int damage = UnityEngine.Random.Range(80, 150);
                        SampleBattleUIManager.Instance.ShowDamage(enemyTr, damage);
                    });
                });

            marisaAttackButton2.OnClickAsObservable()
                .Where(x => sampleCameraController.IsCameraNormalMode && chara2 != null)
                .Subscribe(_ =>
                {
                    PlaySkillAnimation(charaData2, chara2, 400, true);
                });

            marisaAttackButton3.OnClickAsObservable()
                .Where(x => sampleCameraController.IsCameraNormalMode && chara2 != null)
                .Subscribe(_ =>
                {
                    PlaySkillAnimation(charaData2, chara2, 2000, false);
                });

            gotoModelCheckerButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    // A non-additive load replaces every open scene, including the additively
                    // loaded UI scene.
                    SceneManager.LoadScene("ModelChecker");
                });

            charaChangeButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    // Flips the picker's own active flag, so each press shows or hides it.
                    charaChangeButtonHolderTr.gameObject.SetActive(!charaChangeButtonHolderTr.gameObject.activeSelf);
                });

            screenshotButton.OnClickAsObservableWithTime(0.5f)
                .Subscribe(_ =>
                {
                    SaveScreenShot();
                });


            shadowOnOffButton.OnClickAsObservableWithTime(0.5f)
                .Subscribe(_ =>
                {
                    // Toggles between hard shadows and none; any other starting mode, such as
                    // soft, becomes hard on the first press.
                    if (directionalLight.shadows == LightShadows.Hard)
                    {
                        directionalLight.shadows = LightShadows.None;
                    }
                    else
                    {
                        directionalLight.shadows = LightShadows.Hard;
                    }
                });

            // These checks let the effect and skybox buttons be left unassigned in the inspector
            // without failing setup.
            if (effectTestButton != null)
            {
                effectTestButton.OnClickAsObservableWithTime(0.5f)
                    .Subscribe(_ =>
                    {
                        // Uses the current enemyTr, so the effect follows enemy swaps.
                        EffekseerSystem.PlayEffect(hitEffect, enemyTr.position);
                    });
            }

            if (skyboxNoonButton != null)
            {
                skyboxNoonButton.OnClickAsObservableWithTime(0.5f)
                    .Subscribe(_ =>
                        {
                            BattleSkyboxManager.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Noon, true);
                        });
            }

            if (skyboxEveningButton != null)
            {
                skyboxEveningButton.OnClickAsObservableWithTime(0.5f)
                    .Subscribe(_ =>
                        {
                            BattleSkyboxManager.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Evening, true);
                        });
            }

            if (skyboxNightButton != null)
            {
                skyboxNightButton.OnClickAsObservableWithTime(0.5f)
                    .Subscribe(_ =>
                        {
                            BattleSkyboxManager.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Night, true);
                        });
            }

            // GetKeyUp is true only on the frame the key is released, so holding space takes one
            // screenshot.
            this.UpdateAsObservable()
                .Where(x => Input.GetKeyUp(KeyCode.Space))
                .Subscribe(_ =>
                {
                    SaveScreenShot();
                });

            #region TouchPanel
            // タッチパネル押下イベント（ドラッグ）
            Trigger.OnPointerDownAsObservable()
                .Subscribe(pointerEventData =>
                {
                    // Each press starts a new drag tracking subscription in OnPressed.
                    OnPressed();
                });

            // ピンチ（拡大縮小）
            touchAreaImage.UpdateAsObservable()
                .Select(_ => CommonLibrary.InputManager.IsDoubleTap)
                .DistinctUntilChanged()
                .Where(isDoubleTap => isDoubleTap)
                .Subscribe(_ =>
                  {
                      Pinch();
                  });
            #endregion

            CommonLibrary.SoundManager.Instance.PlayBgm(bossBattleBgm, 1f, 0.5f);

        }

        #region Skill_Event

        /// <summary>
        /// Picks the skill name and camera work from isNormalSkill, switches the camera and face to
        /// skill mode, then installs callbacks on the shared executor and runs it. The callbacks
        /// must be assigned before Execute, and each call overwrites the previous call's callbacks
        /// so they point at this character. The completion action returns the camera and face to
        /// normal, which is also what re-enables the attack buttons through IsCameraNormalMode.
        /// </summary>
        void PlaySkillAnimation(Lorvolin.Master.BattleCharaMaster.Param battleCharaMaster, BattleCharaController charaController, int damageBase, bool isNormalSkill)
        {
            string skillName = isNormalSkill ? battleCharaMaster.Attack2Name : battleCharaMaster.Attack3Name;
            CameraWorkObject cameraWork = isNormalSkill ? charaController.SkillCameraWork : charaController.SpecialSkillCameraWork;

            sampleCameraController.ChangeStatusToSkill();
            charaController.ChangeFaceToSkill();


            cameraWorkExecutor.ShowSkillNameUI = () =>
            {
                SampleBattleUIManager.Instance.ShowSkillName(skillName);
            };

            cameraWorkExecutor.ShowSkillCutInUI = () =>
            {
                SampleBattleUIManager.Instance.ShowCutin(charaController);
            };

            cameraWorkExecutor.ShowDamageUI = () =>
            {
                // Spreads damage by ten percent either way with the float Random.Range and
                // truncates: a base of 250 gives a range of 225 to 275, so 400 gives 360 to 440.
                int damage = (int)UnityEngine.Random.Range(damageBase - damageBase * 0.1f, damageBase + damageBase * 0.1f);
                SampleBattleUIManager.Instance.ShowDamage(enemyTr, damage);
            };

            cameraWorkExecutor.PlayCharaVoice = (VoiceType voiceType) =>
            {
                CharaVoiceManager.Instance.PlayCharaVoice(charaController.BattleCharaInfo.VoiceData, voiceType);
            };

            cameraWorkExecutor.SetCharaTransparentAction = (float alpha, float duration, bool isRealtime) =>
            {
                // Relies on the ModelShaderChanger added when the character was loaded.
                ModelShaderChanger modelShaderChanger = charaController.GetComponent<ModelShaderChanger>();
                modelShaderChanger.Fade(alpha, duration, isRealtime, semiTransparentMaterial);
            };

            cameraWorkExecutor.ChangeCharaFaceAction = (string textureName) =>
            {
                charaController.ChangeFace(textureName);
            };

            cameraWorkExecutor.Execute(charaController.transform, cameraWork, () =>
            {
                sampleCameraController.ChangeStatusToNormal();
                charaController.ChangeFaceToNormal();
            });

        }

        #endregion


        /// <summary>
        /// Tracks a drag: each frame while a single tap holds, it takes the mouse movement since
        /// the previous frame and moves the camera opposite to it. The subscription ends as soon as
        /// IsSingleTap turns false, so each press owns its own short-lived stream.
        /// </summary>
        void OnPressed()
        {
            Vector3 previousTouchPos = Input.mousePosition;

            this.UpdateAsObservable()
                .TakeWhile(_ => CommonLibrary.InputManager.IsSingleTap)
                .Select(_ => new Vector2(Input.mousePosition.x - previousTouchPos.x, Input.mousePosition.y - previousTouchPos.y))
                .Subscribe(diff =>
                {
                    // Scaled by 0.02 and negated: dragging 50 pixels right gives an x offset of
                    // -1.0.
                    sampleCameraController.MoveCameraWhenFocusMode(-diff.x * 0.02f, -diff.y * 0.02f, 0);
                    // Updating the reference point makes each step a per-frame delta rather than
                    // the total distance from the press.
                    previousTouchPos = Input.mousePosition;

                }, () => { });
        }

        /// <summary>
        /// Zooms while a double touch is held: per-frame touch distances are grouped into
        /// non-overlapping pairs, and each pair's last minus first drives the camera's z offset.
        /// The stream stops on the first frame IsDoubleTap is false.
        /// </summary>
        void Pinch()
        {
            IObservable<float> distanceObservable = this.UpdateAsObservable()
                .Select(_ => CommonLibrary.InputManager.DoubleDistance);

            IObservable<Unit> whenFingerOff = this.UpdateAsObservable()
                .Where(_ => !CommonLibrary.InputManager.IsDoubleTap);

            distanceObservable
                .Buffer(2)
                .TakeUntil(whenFingerOff)
                .Select(dist => dist.Last() - dist.First())
                .Subscribe(diffDist =>
                {
                    // Distances of 100 then 104 in one pair give a z offset of 4 * 0.1 = 0.4.
                    sampleCameraController.MoveCameraWhenFocusMode(0, 0, diffDist * 0.1f);
                });

        }


        /// <summary>
        /// Toggles a character: if a slot holds a character whose master Id matches, that slot is
        /// cleared; otherwise the id is loaded into the first empty slot, slot 1 before slot 2.
        /// With both slots full and neither Id matching, such as ids 1 and 2 on stage and id 3
        /// clicked, nothing happens. Occupancy is read from the holders' children, not from chara1
        /// and chara2.
        /// </summary>
        void PutOrRemoveChara(int id)
        {
            GameObject Reimu = playerHolderTr1.gameObject.Children().FirstOrDefault();
            GameObject Marisa = playerHolderTr2.gameObject.Children().FirstOrDefault();

            if (Reimu != null && charaData1.Id == id)
            {
                playerHolderTr1.gameObject.Children().Destroy();

                // Clearing the reference makes the attack filters drop further presses for this
                // slot.
                chara1 = null;
            }
            else if (Marisa != null && charaData2.Id == id)
            {
                playerHolderTr2.gameObject.Children().Destroy();

                chara2 = null;
            }
            else if (Reimu == null)
            {
                // charaData1 is replaced before the load starts, so skill names and the next
                // removal check use the new character.
                charaData1 = MasterDataManager.Instance.GetBattleCharaMasterById(id);
                ResourceLoader.LoadBattleCharaController(charaData1.ResourceName, (pc) =>
                {
                    chara1 = Instantiate(pc, playerHolderTr1);

                    ModelShaderChanger semiTChanger = chara1.gameObject.AddComponent<ModelShaderChanger>();
                    semiTChanger.Setup(mainCamera.transform, semiTransparentMaterial);
                });

                // The picker hides only when a character is added, not when one is removed.
                charaChangeButtonHolderTr.gameObject.SetActive(false);
            }
            else if (Marisa == null)
            {
                charaData2 = MasterDataManager.Instance.GetBattleCharaMasterById(id);
                ResourceLoader.LoadBattleCharaController(charaData2.ResourceName, (pc) =>
                {
                    chara2 = Instantiate(pc, playerHolderTr2);

                    ModelShaderChanger semiTChanger = chara2.gameObject.AddComponent<ModelShaderChanger>();
                    semiTChanger.Setup(mainCamera.transform, semiTransparentMaterial);
                });

                charaChangeButtonHolderTr.gameObject.SetActive(false);
            }
        }


        void SaveScreenShot()
        {
            // Hides the debug UI so it is left out of the capture.
            debugUIGroupTr.gameObject.SetActive(false);
            mainCamera.targetTexture = screenShotRenderTexture;
            // The 3D camera renders first and the UI camera second into the same texture, so the
            // UI is drawn over the scene.
            mainCamera.Render();
            // Clearing targetTexture sends each camera back to the screen; otherwise it keeps
            // rendering only into the texture.
            mainCamera.targetTexture = null;

            uiCamera.targetTexture = screenShotRenderTexture;
            uiCamera.Render();
            uiCamera.targetTexture = null;

            debugUIGroupTr.gameObject.SetActive(true);

            // The popup previews the captured texture; the save runs only in the callback given
            // here, reading the texture back and writing it as a JPEG, with an error popup if
            // saving fails.
            PopupManager.Instance.ScreenShotSharePopupController
                .SetUp(screenShotRenderTexture, () =>
                {
                    Texture2D texture = ImageCaptureManager.Instance.GetTexture2DFromRenderTexture(screenShotRenderTexture);
                    ImageCaptureManager.Instance.SaveTexture2D("DebugScreenShot.jpg", texture,
                                                               path =>
                        {
                        }, () =>
                        {
                            PopupManager.Instance.OKPopupController.SetUp("エラー", "スクリーンショットの保存に失敗しました。");
                        });
                });
        }

    }

}
