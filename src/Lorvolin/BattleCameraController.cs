/*
 * Moves the battle camera around the players in a slow ellipse by repositioning two marker
 * transforms, one for camera position and one for aim point, each frame while in the auto-moving
 * state. Each LateUpdate, in every state, it copies the position marker to this object, turns it
 * toward the aim marker and applies a roll. The skill state stops only the marker updates, so the
 * camera keeps tracking the markers wherever they are. Set3DCameraEnabled switches the main camera
 * between drawing the Default layer over a skybox and drawing nothing over a solid color.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    public class BattleCameraController : CommonLibrary.SingletonMonoBehaviour<BattleCameraController>
    {
        /// <summary>
        /// カメラの状態
        /// </summary>
        enum CameraStatus
        {
            AutoMoving = 1, //地上、空中で使用する自動移動中のカメラ
            SkillCamera = 2, //スキル演出時のカメラ
        }

        [SerializeField] Transform cameraPositionTr;

        [SerializeField] Transform cameraAimTr;

        [SerializeField] UnityEngine.Camera mainCamera;

        //地上、空中で使用する自動移動中のカメラのパラメーター

        [SerializeField] Transform playersTr;

        [SerializeField] Transform player1Tr;

        [SerializeField] Transform player2Tr;

        [SerializeField] Transform enemiesTr;

        [Header("自動動作モード時のパラメーター")]
        [SerializeField] float autoMovingAimHeight = 1f;

        [SerializeField] float autoMovingAimPosRateStart = 0.4f;

        [SerializeField] float autoMovingAimPosWidth = 0.2f;

        [SerializeField] float autoMovingCenterBack = 2.5f;

        [SerializeField] float autoMovingCenterHeight = 1.3f;

        [SerializeField] float autoMovingWidth = 3f;

        [SerializeField] float autoMovingHeight = 1f;

        [SerializeField] float autoMovingZAngle=3f; //カメラの傾き度

        [SerializeField] float autoMovingSpeed = 2f;

        float currentZAngle;

        CameraStatus cameraStatus = CameraStatus.AutoMoving;

        bool is3DCameraEnabled=true;
        public UnityEngine.Camera MainCamera { get { return mainCamera; } }

        public Transform CameraPositionTr { get { return cameraPositionTr; } }

        public Transform CameraAimTr { get { return cameraAimTr; } }

        public bool IsCameraNormalMode { get { return cameraStatus == CameraStatus.AutoMoving; } }

        public bool Is3DCameraEnabled { get { return is3DCameraEnabled; } }

        void Start()
        {
            // The players-to-enemies direction is taken once, so later movement of either group
            // shifts the orbit but never turns its axis.
            Vector3 playerToEnemyVec = (enemiesTr.position - playersTr.position).normalized;
            // Angle in degrees, kept by the closure, and it advances only while the status is
            // AutoMoving. With speed 2 it gains 2 degrees per second, so one full ellipse takes
            // 180 seconds.
            float angle = 0f;

            this.UpdateAsObservable().Where(x => cameraStatus == CameraStatus.AutoMoving)
                .Subscribe(_ =>
            {
                angle += Time.deltaTime * autoMovingSpeed;

                // Goes back from the players along the axis, rises, then adds an ellipse offset;
                // LookRotation turns the local x/y into the plane across the axis. At angle 0 the
                // offset is 3 units sideways.
                Vector3 autoMovedCameraPos = playersTr.position - playerToEnemyVec * autoMovingCenterBack +
                    Vector3.up * autoMovingCenterHeight +
                Quaternion.LookRotation(playerToEnemyVec) * new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * autoMovingWidth, Mathf.Sin(angle * Mathf.Deg2Rad) * autoMovingHeight, 0);

                // The rate runs from start minus width up to start: at angle 0 it is 0.4 - 0.2 =
                // 0.2 (aim near the players), and at 90 degrees it is 0.4.
                float aimPosRate = autoMovingAimPosRateStart - (Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad)) * autoMovingAimPosWidth);
                Vector3 autoMovedAimPos = Vector3.Lerp(playersTr.position, enemiesTr.position,
                    aimPosRate) + Vector3.up * autoMovingAimHeight;//自動移動時のカメラ焦点位置

                // Roll is ±3 degrees when the camera is at either side of the ellipse and 0 at its
                // top and bottom.
                currentZAngle = (Mathf.Cos(angle * Mathf.Deg2Rad)) * autoMovingZAngle;

                cameraPositionTr.position = autoMovedCameraPos;
                cameraAimTr.position = autoMovedAimPos;
            });

            this.LateUpdateAsObservable().Subscribe(_ =>
            {
                transform.position = cameraPositionTr.position;
                transform.LookAt(cameraAimTr.position);

                // LookAt leaves the roll at zero, so z is written afterwards. In the skill state
                // the last auto-moving roll stays.
                var rot = transform.localEulerAngles;
                rot.z = currentZAngle;
                transform.localEulerAngles = rot;
            });
        }

        public void ChangeStatusToNormal()
        {
            cameraStatus = CameraStatus.AutoMoving;
            mainCamera.fieldOfView = 60f;
        }

        /// <summary>
        /// スキルアタック開始時はこの関数を読んでカメラを変更する
        /// </summary>
        public void ChangeStatusToSkill()
        {
            cameraStatus = CameraStatus.SkillCamera;
            
            this.mainCamera.fieldOfView = 60;
        }

        public void Set3DCameraEnabled(bool enabled)
        {
            is3DCameraEnabled = enabled;

            // When disabled, a zero mask culls every layer and only the solid clear color shows.
            mainCamera.cullingMask = enabled ? (1 << LayerMask.NameToLayer("Default")) : 0;
            mainCamera.clearFlags = enabled ? CameraClearFlags.Skybox : CameraClearFlags.SolidColor;
        }
    }
}
