/*
 * Drives a sample scene for trying out battle characters, camera work and touch camera control.
 * Initialize runs from the game manager's event. It loads the battle UI scene additively, finds
 * the current character, and wires the attack, skill, character swap, enemy swap, pause, slow
 * motion and scene buttons. The local player variable is shared by these handlers: a character
 * swap sets it to null until the new prefab loads, and the attack buttons ignore presses in the
 * meantime. Pointer down on this object starts a drag that pans the camera, and a two-finger touch
 * starts a pinch that moves it along its third axis.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Lorvolin;
using CommonLibrary;
using CameraWork;

namespace Sample
{
    public class Scene1Manager : MonoBehaviour
    {
        #region 変数
        // ===================
        // SerializeField
        // ===================
        [SerializeField] Camera mainCamera;
        [SerializeField] Camera uiCamera;
        [SerializeField] SampleCameraController sampleCameraController;
        [SerializeField] CameraWorkExecutor cameraWorkExecutor;
        [SerializeField] CameraWorkObject cameraWorkObject;
        [SerializeField] Transform charaHolderTr;
        [SerializeField] Transform enemyHolderTr;
        [SerializeField] Transform enemyTr;
        [SerializeField] Image touchAreaImage;
        [SerializeField] Button button1, button2, button3;
        [SerializeField] Button charaChangeButtonPrefab;
        [SerializeField] RectTransform charaChangeButtonHolderTr;
        [SerializeField] RectTransform enemyChangeButtonHolderTr;
        [SerializeField] Button pauseButton;
        [SerializeField] Button gotoBattleButton;
        [SerializeField] Button gotoUIButton;
        [SerializeField] Button timeScaleButton;
        // ===================
        //    変数
        // ===================
        Transform charaTr;
        /// <summary>
        /// Replaced on every character swap, so the attack buttons use whichever animator was set
        /// last.
        /// </summary>
        Animator charaAnimator;
        float timer;
        //
        ObservableEventTrigger trigger;
        #endregion
        #region プロパティ
        // ===================
        //    プロパティ
        // ===================
        ObservableEventTrigger Trigger { get { return this.trigger ?? (this.trigger = gameObject.AddComponent<ObservableEventTrigger>()); } }
        #endregion

        #region Unityコールバック
        // ==================================
        //    Unityコールバック メソッド
        // ==================================
        void Start()
        {
            GameManager.Instance.InitializedEvent += Initialize;
        }
        #endregion

        #region 本メソッド
        // ===================
        //     メソッド
        // ===================
        void Initialize()
        {
            SceneManager.LoadSceneAsync("BattleUISampleScene", LoadSceneMode.Additive).AsObservable().Subscribe(_ =>
            {
                // The UI manager is initialized only after the additive load completes, and it
                // receives both cameras and the enemy transform.
                SampleBattleUIManager.Instance.Initialize(mainCamera, uiCamera, enemyTr);
            });



            // キャラ初期化
            charaTr = charaHolderTr.GetChild(0).GetChild(0);
            charaAnimator = charaTr.GetComponent<Animator>();
            sampleCameraController.ChangeStatusToPlayer1Focus();

            // プレイヤーキャラ初期化
            var player = charaHolderTr.GetComponentInChildren<BattleCharaController>();

            // ボタン機能登録123
            // player is null while a swap load is pending, when the old character is gone and the
            // presses are ignored.
            button1.OnClickAsObservable().Where(_ => player != null).Subscribe(_ =>
            {
                charaAnimator.SetTrigger("Atk1");
            });
            button2.OnClickAsObservable().Where(_ => player != null).Subscribe(_ =>
            {
                charaAnimator.SetTrigger("Atk2");
            });
            button3.OnClickAsObservable().Where(_ => player != null).Subscribe(_ =>
            {
                // The executor callbacks are reassigned on every press, so they capture the player
                // of the latest swap.
                sampleCameraController.ChangeStatusToSkill();

                cameraWorkExecutor.ShowSkillNameUI = () =>
                {
                    SampleBattleUIManager.Instance.ShowSkillName("ここにスキル名がでるよ！");
                };

                cameraWorkExecutor.ShowSkillCutInUI = () =>
                {
                    SampleBattleUIManager.Instance.ShowCutin(player);
                };

                cameraWorkExecutor.ShowDamageUI = () =>
                {
                    // Damage is a random int from 100 to 199, because the int overload excludes
                    // the upper bound.
                    int damage = UnityEngine.Random.Range(100, 200);
                    SampleBattleUIManager.Instance.ShowDamage(enemyTr, damage);
                };

                cameraWorkExecutor.ChangeCharaFaceAction = (textureName) =>
                {
                    player.ChangeFace(textureName);
                };

                // The camera work runs on the holder's first child, and its completion callback
                // returns the camera to player focus.
                cameraWorkExecutor.Execute(charaHolderTr.GetChild(0), cameraWorkObject, () =>
                {
                    sampleCameraController.ChangeStatusToPlayer1Focus();
                });
            });

            // キャラ切替ボタン生成
            foreach (var param in MasterDataManager.Instance.BattleCharaMaster.param)
            {
                var button = Instantiate<Button>(charaChangeButtonPrefab, charaChangeButtonHolderTr, false);
                button.GetComponentInChildren<Text>().text = param.ShortName;

                int battleCharaId = param.Id;
                // ThrottleFirst passes the first click and drops any further clicks for one
                // second, which limits overlapping loads.
                button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1.0f)).Subscribe(_ =>
                {
                    // The old character is destroyed and player is cleared before the load starts,
                    // so attack presses are ignored until the callback runs.
                    charaHolderTr.gameObject.Children().Destroy();
                    player = null;
                    var battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(battleCharaId);
                    ResourceLoader.LoadBattleCharaController(battleCharaMaster.ResourceName, (prefab) =>
                    {
                        var inst = Instantiate(prefab, charaHolderTr, false);
                        inst.transform.localPosition = Vector3.zero;
                        inst.transform.localRotation = Quaternion.identity;

                        // The new instance's first child becomes the animated model, matching the
                        // layout read at start.
                        charaTr = inst.transform.GetChild(0);
                        charaAnimator = charaTr.GetComponent<Animator>();
                        player = inst;
                    });

                });
            }

            // 敵キャラ切替ボタン生成
            foreach (var param in MasterDataManager.Instance.EnemyMaster.param.Take(5))
            {
                var button = Instantiate<Button>(charaChangeButtonPrefab, enemyChangeButtonHolderTr, false);
                button.GetComponentInChildren<Text>().text = param.Name;

                string resourceName = param.ResourceName;
                button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1.0f)).Subscribe(_ =>
                {
                    ResourceLoader.LoadEnemyController(resourceName, (prefab) =>
                    {
                        // Unlike the character swap, the old enemy is removed inside the load
                        // callback, so it stays visible until the new one is ready.
                        enemyHolderTr.gameObject.Children().Destroy();
                        var inst = Instantiate(prefab, enemyHolderTr, false);
                        inst.transform.localRotation = Quaternion.identity;
                    });

                });
            }

            // 一時停止ボタン
            bool isPause = false;
            // Pause and slow motion keep separate flags. Each press toggles its own flag, setting
            // the time scale to 0 or 0.1, or back to 1.
            pauseButton.OnClickAsObservable().Subscribe(_ =>
            {
                if (!isPause)
                {
                    Time.timeScale = 0;
                    isPause = true;
                }
                else
                {
                    Time.timeScale = 1;
                    isPause = false;
                }
            });

            // スロー速度調整ボタン
            bool isTimeScaleLate = false;
            timeScaleButton.OnClickAsObservable().Subscribe(_ =>
            {
                if (!isTimeScaleLate)
                {
                    Time.timeScale = 0.1f;
                    isTimeScaleLate = true;
                }
                else
                {
                    Time.timeScale = 1;
                    isTimeScaleLate = false;
                }
            });

            // シーン遷移ボタン
            gotoBattleButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Time.timeScale is global and survives scene loads, so it is reset to 1 before
                // leaving.
                Time.timeScale = 1;
                UnityEngine.SceneManagement.SceneManager.LoadScene("BattleSampleScene");
            });
            gotoUIButton.OnClickAsObservable().Subscribe(_ =>
            {
                Time.timeScale = 1;
                UnityEngine.SceneManagement.SceneManager.LoadScene("CharaList");
            });

            // Each pointer down on this object starts a new drag stream in OnPressed.
            Trigger.OnPointerDownAsObservable().Subscribe(pointerEventData =>
            {
                OnPressed();
            });

            // 2本指判定
            touchAreaImage.UpdateAsObservable()
            .Select(_ => InputManager.IsDoubleTap)
            .DistinctUntilChanged()
            .Where(isDoubleTap => isDoubleTap)
            .Subscribe(_ =>
            {
                // DistinctUntilChanged plus the filter call Pinch once per change into a
                // two-finger touch, not on every frame of it.
                Pinch();
            });
        }

        void OnPressed()
        {
            // The start position is taken at press time and updated every frame, so each step uses
            // only that frame's movement.
            Vector2 previousTouchPos = Input.mousePosition;

            this.UpdateAsObservable()
            // シングルタップがtrueの間
            .TakeWhile(_ => InputManager.IsSingleTap)
            .Select(_ => new Vector2(Input.mousePosition.x - previousTouchPos.x, Input.mousePosition.y - previousTouchPos.y))
            .Subscribe(diff =>
            {
                // The offset is negated and scaled by 0.02, so dragging 50 pixels right in one
                // frame moves x by -1.0, with z left at 0. The stream ends when the single tap
                // ends.
                sampleCameraController.MoveCameraWhenFocusMode(-diff.x * 0.02f, -diff.y * 0.02f, 0f);
                previousTouchPos = Input.mousePosition;
            }, () =>
            {
            });
        }

        void Pinch()
        {
            // Yields the current two-finger distance on each frame.
            var pinchObservable = this.UpdateAsObservable()
            .Select(_ => InputManager.DoubleDistance);

            var doubleTapObservable = this.UpdateAsObservable()
            .Where(_ => !InputManager.IsDoubleTap);

            // Buffer(2) groups frames into non-overlapping pairs, and each pair's last distance
            // minus its first drives the zoom. TakeUntil stops the stream on the first frame
            // without a two-finger touch.
            pinchObservable.Buffer(2)
            .TakeUntil(doubleTapObservable)
            .Select(dist => dist.Last() - dist.First())
            .Subscribe(diffDist =>
            {
                // Example: distances of 300 and then 320 give 20, moving the camera by 2.0 on the
                // third axis. Spreading the fingers gives a positive value.
                sampleCameraController.MoveCameraWhenFocusMode(0.0f, 0.0f, diffDist * 0.1f);
            });
        }
        #endregion
    }
}
