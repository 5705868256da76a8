/*
 * Plays a CameraWorkObject as a timed sequence around a focus transform. Execute caches the focus
 * Animator, the camera and the filter material, and resets FOV, roll and time scale. It then
 * starts one timer for the whole length and one timer per active CameraWork, and each per-work
 * timer's completion runs the action chosen by ActionType. Move, roll, shake, FOV and filter
 * actions step through a 0→1 tween whose completion handler writes the exact final value. The
 * other actions apply at once or call hooks set by the owner. Offsets in a CameraWork are read in
 * the focus's facing frame.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace CameraWork
{
    using CommonLibrary;

    /// <summary>
    /// カメラワーク再生クラス
    /// </summary>
    public class CameraWorkExecutor : MonoBehaviour
    {
        /// <summary>
        /// 位置用Transform
        /// </summary>
        [SerializeField]
        private Transform cameraPosTr;

        /// <summary>
        /// 注視Transform用
        /// </summary>
        [SerializeField]
        private Transform cameraAimTr;

        /// <summary>
        /// Transform
        /// </summary>
        [SerializeField]
        private Transform cameraTr;

        /// <summary>
        /// カメラフィルター
        /// </summary>
        [SerializeField]
        private Transform cameraFilterTr;

        /// <summary>
        /// カメラワーク終了時に実行されるアクション
        /// </summary>
        private Action onCompleted;

        /// <summary>
        /// 注視点となるTransform
        /// </summary>
        Transform focusTr;

        /// <summary>
        /// 注視点Animator
        /// </summary>
        Animator focusAnimator;

        /// <summary>
        /// 注視点ステートマシントリガー
        /// </summary>
        ObservableStateMachineTrigger focusStateMachineTrigger;

        /// <summary>
        /// メインカメラ
        /// </summary>
        Camera mainCamera;

        /// <summary>
        /// メインのカメラ用マテリアル
        /// </summary>
        Material cameraFilterMaterial;

        /// <summary>
        /// アタッチされているカメラの初期FOV
        /// </summary>
        float initialFov = default;

        /// <summary>
        /// トランスフォーム初期状態(画面中央)
        /// </summary>
        float initialCameraZAngle = default;

        /// <summary>
        /// 初期時間スケール
        /// </summary>
        float initialTimeScale = default;

        /// <summary>
        /// Hooks set by the owner; each is called with a null check, so a hook left unset makes its
        /// matching action do nothing.
        /// </summary>
        public Action ShowSkillNameUI { get; set; }
        public Action ShowSkillCutInUI { get; set; }
        public Action ShowDamageUI { get; set; }
        public Action<VoiceType> PlayCharaVoice { get; set; }
        /// <summary>
        /// Receives ActionValue, Duration and IsRealTime, in that order, from SetCharaTransparent.
        /// </summary>
        public Action<float, float, bool> SetCharaTransparentAction { get; set; }
        public Action<string> ChangeCharaFaceAction { get; set; }

        public void Execute(Transform focusTr, CameraWorkObject cameraWorkObject, Action onCompleted)
        {
            this.focusTr = focusTr;

            // The Animator is taken from the first child of focusTr, so the focus needs at least
            // one child carrying an Animator before Execute is called.
            focusAnimator = this.focusTr.GetChild(0).GetComponent<Animator>();
            focusStateMachineTrigger = focusAnimator.GetBehaviour<ObservableStateMachineTrigger>();

            // cameraTr must carry the Camera whose FOV is animated.
            mainCamera = cameraTr.GetComponent<Camera>();

            var cameraFilterRenderer = cameraFilterTr.GetComponent<MeshRenderer>();
            // Works on the renderer's own copy of the filter material (made once, on the first
            // access) so colour changes do not leak into the shared asset. The filter starts fully
            // transparent and hidden.
            cameraFilterMaterial = cameraFilterRenderer.material;
            cameraFilterMaterial.SetColor("_Color", new Color(0f, 0f, 0f, 0f));
            cameraFilterRenderer.material = cameraFilterMaterial;
            cameraFilterTr.gameObject.SetActive(false);

            initialFov = mainCamera.fieldOfView;
            initialCameraZAngle = cameraTr.localEulerAngles.z;
            initialTimeScale = Time.timeScale;
            // Resets FOV, roll and time scale before any action is scheduled, so every work starts
            // from the same defaults.
            InitializeValue();

            // カメラワーク全体の尺が終了したらコールバックを呼んで処理終了
            this.TimerAsObservable(cameraWorkObject.CameraWorkLength).Subscribe(
                t => { },
                () =>
                {
                    // Defaults are restored before the caller's callback runs, so the callback
                    // already sees FOV 60, no roll and time scale 1.
                    InitializeValue();
                    onCompleted.Invoke();
                });

            // 各カメラワークアクションを設定
            foreach (var cameraWork in cameraWorkObject.CameraWorkList.Where(x => x.IsActive))
            {
                // カメラワーク開始直前で開始時間が0以上なら待機
                this.TimerAsObservable(cameraWork.DelayBeforeStart).Subscribe(
                    t =>
                    {
                    },
                    () =>
                    {
                        // アクションタイプごとの処理を実行
                        switch (cameraWork.ActionType)
                        {
                            // Both move types share MoveCamera, which looks at ActionType again to
                            // choose between the position and aim transforms.
                            case CameraWorkActionType.CameraMove:
                            case CameraWorkActionType.CameraAimMove:
                                MoveCamera(cameraWork);
                                break;
                            case CameraWorkActionType.CameraZRotate:
                                RotateCameraZ(cameraWork);
                                break;
                            case CameraWorkActionType.CameraShake:
                                ShakeCamera(cameraWork);
                                break;
                            case CameraWorkActionType.CameraFov:
                                ChangeCameraFov(cameraWork);
                                break;
                            case CameraWorkActionType.SetCameraPosAndAim:
                                SetCameraPosAndAim(cameraWork);
                                break;
                            case CameraWorkActionType.Animation:
                                PlayAnimation(cameraWork);
                                break;
                            case CameraWorkActionType.AnimationSpeed:
                                ChangeAnimationSpeed(cameraWork);
                                break;
                            case CameraWorkActionType.TimeScale:
                                ChangeTimeScale(cameraWork);
                                break;
                            case CameraWorkActionType.CameraFilterColor:
                                ChangeCameraFilterColor(cameraWork);
                                break;
                            // The three UI types share ShowUI, which picks the hook by ActionType.
                            // An ActionType not listed in this switch does nothing.
                            case CameraWorkActionType.SkillNameUI:
                            case CameraWorkActionType.SkillCutInUI:
                            case CameraWorkActionType.DamageUI:
                                ShowUI(cameraWork);
                                break;
                            case CameraWorkActionType.Voice:
                                PlayVoice(cameraWork);
                                break;
                            case CameraWorkActionType.Sound:
                                PlaySound(cameraWork);
                                break;
                            case CameraWorkActionType.Instantiate:
                                InstantiateGameObject(cameraWork);
                                break;
                            case CameraWorkActionType.CharaTransparent:
                                SetCharaTransparent(cameraWork);
                                break;
                            case CameraWorkActionType.ChangeCharaFace:
                                ChangeCharaFace(cameraWork);
                                break;
                        }
                    });
            }
        }

        /// <summary>
        /// Uses fixed values (FOV 60, identity local rotation, time scale 1). Animator speed,
        /// filter colour and the pos/aim transforms are left as they are.
        /// </summary>
        private void InitializeValue()
        {
            mainCamera.fieldOfView = 60f;
            cameraTr.localRotation = Quaternion.identity;
            Time.timeScale = 1f;
        }

        /// <summary>
        /// The start and end points are fixed once, when the delayed action begins. Later movement
        /// of the focus does not shift an arc or line already in progress.
        /// </summary>
        private void MoveCamera(CameraWork cameraWork)
        {
            var cameraFromPos = GetWorldCameraFromPos(cameraWork);
            var cameraToPos = GetWorldPosByFocusTr(cameraWork.CameraToPos);

            // 即時適用する場合
            if (cameraWork.HasNoDuration)
            {
                // With zero duration or IsImmediate, the move jumps straight to the target and no
                // tween is started.
                ApplyCameraPos(cameraWork.ActionType, cameraToPos);
                return;
            }

            // 移動先まで直線移動
            if (cameraWork.CameraMoveType == CameraMoveType.Linear)
            {
                // Each emitted f blends linearly between the two world points. The ease curve is
                // handled inside the tween, not here.
                this.TweenAsObservable(0f, 1f, cameraWork.Duration, cameraWork.EaseType, cameraWork.IsRealTime).Subscribe(f =>
                {
                    var pos = Vector3.Lerp(cameraFromPos, cameraToPos, f);
                    ApplyCameraPos(cameraWork.ActionType, pos);
                },
                () =>
                {
                    // The completion handler writes the exact target, so the end point does not
                    // depend on the last emitted f.
                    ApplyCameraPos(cameraWork.ActionType, cameraToPos);
                });
            }
            // 移動先まで円周移動
            else if (cameraWork.CameraMoveType == CameraMoveType.Circle)
            {
                // 円弧を描くためのデータを取得
                var rotationValue = TransformUtilsEx.GetRotationValue(focusTr, cameraFromPos, cameraToPos, cameraWork.IsClockwise);

                // Angles are in radians and unwrapped by GetRotationValue, so lerping from 300° to
                // 390° goes the short way through 0°.
                this.TweenAsObservable(0f, 1f, cameraWork.Duration, cameraWork.EaseType, cameraWork.IsRealTime).Subscribe(f =>
                {
                    // Height, radius and angle are blended separately, so a change in height or
                    // radius gives a spiral. For example, radius 2→4 at f = 0.5 gives 3.
                    var y = Mathf.Lerp(rotationValue.fromY, rotationValue.toY, f);
                    var radius = Mathf.Lerp(rotationValue.fromR, rotationValue.toR, f);
                    var angle = Mathf.Lerp(rotationValue.fromAngle, rotationValue.toAngle, f);

                    // 円弧座標
                    var pos = focusTr.position + Quaternion.LookRotation(focusTr.forward) * new Vector3(
                        Mathf.Cos(angle) * radius,
                        y,
                        Mathf.Sin(angle) * radius);
                    ApplyCameraPos(cameraWork.ActionType, pos);
                },
                () =>
                {
                    // The end of the arc snaps to the same world point that the Linear branch
                    // uses.
                    ApplyCameraPos(cameraWork.ActionType, cameraToPos);
                });
            }
        }

        /// <summary>
        /// Any ActionType other than the two move types is ignored.
        /// </summary>
        private void ApplyCameraPos(CameraWorkActionType actionType, Vector3 pos)
        {
            switch (actionType)
            {
                case CameraWorkActionType.CameraMove:
                    cameraPosTr.position = pos;
                    break;
                case CameraWorkActionType.CameraAimMove:
                    cameraAimTr.position = pos;
                    break;
            }
        }

        private void RotateCameraZ(CameraWork cameraWork)
        {
            // The start angle is the current roll when the action begins, as reported in 0–360 by
            // localEulerAngles.
            var orgZAngle = cameraTr.localEulerAngles.z;
            var finalZAngle = cameraWork.CameraZAngle;

            // 即時適用する場合
            if (cameraWork.HasNoDuration)
            {
                // The immediate path also zeroes local pitch and yaw.
                cameraTr.localEulerAngles = new Vector3(0f, 0f, finalZAngle);
                return;
            }

            // Lerps the z angle the short way, so going from 350 to 10 turns through 20°. Pitch and
            // yaw are forced to 0.
            this.TweenAsObservable(0f, 1f, cameraWork.Duration, cameraWork.EaseType, cameraWork.IsRealTime).Subscribe(f =>
            {
                var zAngle = Mathf.LerpAngle(orgZAngle, finalZAngle, f);
                cameraTr.localEulerAngles = new Vector3(0f, 0f, zAngle);
            },
            () =>
            {
                cameraTr.localEulerAngles = new Vector3(0f, 0f, finalZAngle);
            });
        }

        /// <summary>
        /// Shakes around the local position captured at the start, with each axis offset drawn from
        /// [-strength, strength]. The tween is always linear, so EaseType plays no part here.
        /// </summary>
        private void ShakeCamera(CameraWork cameraWork)
        {
            var orgLocalPosition = cameraTr.localPosition;

            var shakeStrength = cameraWork.CameraShakeStrength;
            var counter = 0;
            var countInterval = cameraWork.CameraShakeCountInterval;

            this.TweenAsObservable(0f, 1f, cameraWork.Duration, TweenEaseType.Linear, cameraWork.IsRealTime).Subscribe(f =>
            {
                // Counts tween emissions. For example, interval 3 moves the camera on emissions 0,
                // 3 and 6 and holds it in between.
                if (counter % countInterval == 0)
                {
                    var shakedX = UnityEngine.Random.Range(-shakeStrength, shakeStrength);
                    var shakedY = UnityEngine.Random.Range(-shakeStrength, shakeStrength);
                    var shakedZ = UnityEngine.Random.Range(-shakeStrength, shakeStrength);
                    cameraTr.localPosition = orgLocalPosition + new Vector3(shakedX, shakedY, shakedZ);
                }
                counter++;
            },
            () =>
            {
                // Restores the captured position, so overlapping shakes end wherever the latest
                // one began.
                cameraTr.localPosition = orgLocalPosition;
            });
        }

        private void ChangeCameraFov(CameraWork cameraWork)
        {
            // Starts from the FOV in place when the action begins, so FOV changes can be chained.
            var orgFov = this.mainCamera.fieldOfView;
            var finalFov = cameraWork.FieldOfView;

            // 即時適用する場合
            if (cameraWork.HasNoDuration)
            {
                this.mainCamera.fieldOfView = finalFov;
                return;
            }

            this.TweenAsObservable(0f, 1f, cameraWork.Duration, cameraWork.EaseType, cameraWork.IsRealTime).Subscribe(f =>
            {
                mainCamera.fieldOfView = Mathf.Lerp(orgFov, finalFov, f);
            },
            () =>
            {
                this.mainCamera.fieldOfView = finalFov;
            });
        }

        /// <summary>
        /// カメラ位置、ターゲット位置設定(アニメーション無し)
        /// </summary>
        private void SetCameraPosAndAim(CameraWork cameraWork)
        {
            // 位置、ターゲット位置設定
            var cameraPos = GetWorldPosByFocusTr(cameraWork.CameraPos);
            var cameraAimPos = GetWorldPosByFocusTr(cameraWork.CameraAimPos);

            // Both transforms are set at once with no tween, from offsets in the focus frame.
            cameraPosTr.position = cameraPos;
            cameraAimTr.position = cameraAimPos;
        }

        private void PlayAnimation(CameraWork cameraWork)
        {
            if (cameraWork.AnimationCallType == AnimationCallType.Play)
            {
                // Restarts the named state on layer 0 from normalized time 0. Any other call type
                // fires a trigger of the same name.
                focusAnimator.Play(cameraWork.AnimationName, 0, 0f);
            }
            else
            {
                focusAnimator.SetTrigger(cameraWork.AnimationName);
            }
        }

        private void ChangeAnimationSpeed(CameraWork cameraWork)
        {
            // The speed persists until another AnimationSpeed action changes it.
            focusAnimator.speed = cameraWork.AnimationSpeed;
        }

        private void ChangeTimeScale(CameraWork cameraWork)
        {
            // Time.timeScale is global. InitializeValue puts it back to 1 at the start and end of
            // the sequence.
            Time.timeScale = cameraWork.TimeScale;
        }

        private void ChangeCameraFilterColor(CameraWork cameraWork)
        {
            // The start colour is read from the material when the action begins, so a fade
            // continues from wherever the last one left off.
            var orgColor = cameraFilterMaterial.GetColor("_Color");
            var finalColor = cameraWork.FilterToColor;

            // 透過度が少しでもあればカメラフィルター表示
            if (finalColor.a > 0f)
            {
                // The filter is turned on before the tween, so a fade-in is visible from its first
                // step. A fade to alpha 0 stays visible until the completion handler hides it.
                cameraFilterTr.gameObject.SetActive(true);
            }

            // 即時適用する場合
            if (cameraWork.HasNoDuration)
            {
                cameraFilterMaterial.SetColor("_Color", finalColor);
                // 透過度が0であればカメラフィルター非表示
                if (finalColor.a == 0f)
                {
                    cameraFilterTr.gameObject.SetActive(false);
                }
                return;
            }

            this.TweenAsObservable(0f, 1f, cameraWork.Duration, cameraWork.EaseType, cameraWork.IsRealTime).Subscribe(f =>
            {
                var color = Color.Lerp(orgColor, finalColor, f);
                cameraFilterMaterial.SetColor("_Color", color);
            },
            () =>
            {
                cameraFilterMaterial.SetColor("_Color", finalColor);
                // 透過度が0であればカメラフィルター非表示
                if (finalColor.a == 0f)
                {
                    cameraFilterTr.gameObject.SetActive(false);
                }
            });
        }

        private void ShowUI(CameraWork cameraWork)
        {
            switch (cameraWork.ActionType)
            {
                case CameraWorkActionType.SkillNameUI:
                    ShowSkillNameUI?.Invoke();
                    break;
                case CameraWorkActionType.SkillCutInUI:
                    ShowSkillCutInUI?.Invoke();
                    break;
                case CameraWorkActionType.DamageUI:
                    ShowDamageUI?.Invoke();
                    break;
            }
        }

        private void PlayVoice(CameraWork cameraWork)
        {
            PlayCharaVoice?.Invoke(cameraWork.VoiceType);
        }

        private void PlaySound(CameraWork cameraWork)
        {
            SoundManager.Instance.PlaySe(cameraWork.SoundData);
        }

        private void InstantiateGameObject(CameraWork cameraWork)
        {
            // Parented to focusTr with worldPositionStays false, so the position and angle below
            // are local to the focus. The instance is not removed here.
            var prefabTr = Instantiate(cameraWork.Prefab, focusTr, false);
            prefabTr.localPosition = cameraWork.InstantiatePos;
            prefabTr.localEulerAngles = cameraWork.InstantiateAngle;
        }

        private void SetCharaTransparent(CameraWork cameraWork)
        {
            SetCharaTransparentAction?.Invoke(cameraWork.ActionValue, cameraWork.Duration, cameraWork.IsRealTime);
        }

        private void ChangeCharaFace(CameraWork cameraWork)
        {
            // The texture name goes to the hook unchanged.
            ChangeCharaFaceAction?.Invoke(cameraWork.TextureName);
        }

        /// <summary>
        /// Transformから見て、正面にいるかどうかを判定する
        /// </summary>
        private bool IsPosInFrontOfFocusTr(Vector3 pos)
        {
            // True only when the point has a positive z in the focus's local space. A point
            // exactly on the focus's side plane counts as not in front.
            var localForwardPos = focusTr.InverseTransformPoint(pos);
            return localForwardPos.z > 0f;
        }

        /// <summary>
        /// カメラの開始位置の座標を取得する
        /// </summary>
        private Vector3 GetWorldCameraFromPos(CameraWork cameraWork)
        {
            // A null work gives the world origin.
            if (cameraWork == null)
            {
                return Vector3.zero;
            }

            // A zero offset means "start from where the transform is now": CameraMove reads
            // cameraPosTr and any other type reads cameraAimTr.
            if (cameraWork.CameraFromPos == Vector3.zero)
            {
                // 位置の場合は、位置、それ以外は注視点を返す
                return cameraWork.ActionType == CameraWorkActionType.CameraMove
                    ? cameraPosTr.position
                    : cameraAimTr.position;
            }
            else
            {
                return GetWorldPosByFocusTr(cameraWork.CameraFromPos);
            }
        }

        /// <summary>
        /// 注視点Transformを基に、ゲーム世界の座標を取得する
        /// </summary>
        /// <param name="localPosition">注視点Transformから見た座標</param>
        private Vector3 GetWorldPosByFocusTr(Vector3 localPosition)
        {
            // LookRotation uses world up, so the frame follows the focus's facing but ignores its
            // roll. For example, a focus at the origin facing +x maps (0, 1, -3) to (-3, 1, 0).
            return focusTr.position + Quaternion.LookRotation(focusTr.forward) * localPosition;
        }
    }
}
