/*
 * Drives a battle camera through two helper transforms, a position target and an aim target;
 * LateUpdate places this object at the first and makes it look at the second. A private status
 * decides what moves the helpers. In auto mode an Update loop sweeps them along an ellipse behind
 * the party, in the focus modes MoveCameraWhenFocusMode orbits them around one player from input,
 * and the skill methods tween them with DOTween sequences. The skill methods set the status
 * themselves but do not restore it, so a ChangeStatusTo method has to be called afterwards to
 * leave a skill mode.
 */
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Sample
{
    public class SampleCameraController : MonoBehaviour
    {
        /// <summary>
        /// Only the two focus states make LateUpdate ease toward the position target. Every other
        /// state snaps to it and forces the roll angle.
        /// </summary>
        private enum CameraStatus
        {
            AutoMoving = 1,
            Player1Focus = 2,
            Player2Focus = 3,
            SkillCamera = 4,
            SpecialSkillCamera = 5,      
        }

        [SerializeField] private Camera mainCamera;
        [SerializeField] private Transform cameraPositionTr;
        [SerializeField] private Transform cameraAimTr;

        [SerializeField] private Transform playersTr;
        [SerializeField] private Transform player1Tr;
        [SerializeField] private Transform player2Tr;
        [SerializeField] private Transform enemiesTr;

        /// <summary>
        /// Roll in degrees that LateUpdate applies outside the focus modes. Only the auto-mode loop
        /// writes it, so skill modes keep whatever roll auto mode produced last.
        /// </summary>
        private float currentZAngle;
        /// <summary>
        /// Orbit angle in degrees around the focused player. MoveCameraWhenFocusMode accumulates
        /// it, and it is kept when switching between the two players.
        /// </summary>
        private float currentAngle;
        
        [Header("自動動作モード時のパラメーター")]
        [SerializeField] private float autoMovingAimHeight = 1;
        [SerializeField] private float autoMovingAimPosRateStart = 0.4f;
        [SerializeField] private float autoMovingAimPosWidth = 0.2f;
        [SerializeField] private float autoMovingCenterBack = 2.5f;
        [SerializeField] private float autoMovingCenterHeight = 1.3f;
        [SerializeField] private float autoMovingWidth = 3;
        [SerializeField] private float autoMovingHeight = 1;
        [SerializeField] private float autoMovingZAngle = 3;
        [SerializeField] private float autoMovingSpeed = 2;
        
        
        [Header("フォーカスモード時のパラメーター")]
        [SerializeField] private float focusModeAimHeight = 1.2f;
        [SerializeField] private float focusModeCameraRadius = 1.5f;
        [SerializeField] private float focusModeCameraHeightMin = 0.5f;
        [SerializeField] private float focusModeCameraHeightMax = 2;
        [SerializeField] private float focusModeZoomMin = 1;
        [SerializeField] private float focusModeZoomMax = 5;
        [SerializeField] private float focusModeFovMin = 30;
        [SerializeField] private float focusModeFovMax = 70;
        [SerializeField] private float focusModeLerpRate = 0.2f;

        [Header("スキルカメラワーク時のパラメーター")]
        [SerializeField] private float skillModeEnterDuration = 1;
        [SerializeField] private float skillModeEnterWidth = 1.5f;
        [SerializeField] private float skillModeEnterHeight = 0.75f;
        [SerializeField] private float skillModeEnterBack = 0.5f;
        
        [Header("超必殺技カメラワーク時のパラメーター")]
        [SerializeField] private float specialSkillModeEnterDuration = 1;
        [SerializeField] private float specialSkillModeEnterWidth = 0.25f;
        [SerializeField] private float specialSkillModeEnterHeight = 1;
        [SerializeField] private float specialSkillModeFront = 1.5f;
        

        public bool IsCameraFocusMode => cameraStatus is CameraStatus.Player1Focus or CameraStatus.Player2Focus;
        public bool IsCameraNormalMode => cameraStatus is CameraStatus.AutoMoving;
        
        private CameraStatus cameraStatus = CameraStatus.AutoMoving;
        
        private float currentZoom = 1;
        private float currentFov = 60;
        private float currentHeightRate = 1;
        
        private void Start()
        {
            // The party-to-enemies direction is sampled once here, so later movement of either
            // group does not turn the ellipse. The captured angle also survives mode switches, so
            // auto mode resumes its sweep where it stopped.
            var playerToEnemyVec = (enemiesTr.position - playersTr.position).normalized;
            float angle = 0;
            this.UpdateAsObservable()
                .Where(x => cameraStatus is CameraStatus.AutoMoving)
                .Subscribe(_ =>
                {
                    // angle is in degrees, so with autoMovingSpeed 2 a full sweep takes 180
                    // seconds.
                    angle += Time.deltaTime * autoMovingSpeed;
                    var rad = angle * Mathf.Deg2Rad;
                    // With the defaults the ellipse centre is 2.5 back from the party and 1.3 up,
                    // in the plane facing the enemies, 3 wide and 1 tall. At angle 0 the camera is
                    // 3 to the side at centre height; at 90 it is 1 above the centre.
                    var pos = 
                        playersTr.position
                        - playerToEnemyVec * autoMovingCenterBack 
                        + Vector3.up * autoMovingCenterHeight 
                        + Quaternion.LookRotation(playerToEnemyVec) * new Vector3(Mathf.Cos(rad) * autoMovingWidth, Mathf.Sin(rad) * autoMovingHeight, 0);
                    // The aim slides between party and enemies. At angle 0 (|cos| = 1) the rate is
                    // 0.4 - 0.2 = 0.2, near the party; at 90 it is 0.4, further toward the
                    // enemies. Roll follows cos as well, going from +3 through 0 to -3 degrees.
                    var aimPosRate = autoMovingAimPosRateStart - Mathf.Abs(Mathf.Cos(rad)) * autoMovingAimPosWidth;
                    var aimPos = Vector3.Lerp(playersTr.position, enemiesTr.position, aimPosRate) + Vector3.up * autoMovingAimHeight;
                    currentZAngle = Mathf.Cos(rad) * autoMovingZAngle;
                    
                    cameraPositionTr.position = pos;
                    cameraAimTr.position = aimPos;
                });
            
            this.LateUpdateAsObservable()
                .Subscribe(_ =>
                {
                    // In the focus modes the camera covers 20% of the remaining distance each
                    // frame, so orbit input moves it smoothly; roll is left as LookAt sets it.
                    if (IsCameraFocusMode)
                    {
                        this.transform.position = Vector3.Lerp(this.transform.position, cameraPositionTr.position, focusModeLerpRate);
                        this.transform.LookAt(cameraAimTr.position);
                    }
                    else
                    {
                        this.transform.position = cameraPositionTr.position;
                        this.transform.LookAt(cameraAimTr.position);

                        // 特殊カメラとかで、zが変になっているとき直す
                        var cameraAngle = this.transform.localEulerAngles;
                        // LookAt resets the roll, so the stored z angle has to be written back
                        // after it.
                        cameraAngle.z = currentZAngle;
                        this.transform.localEulerAngles = cameraAngle;
                    }
                });
        }

        /// <summary>
        /// Does nothing outside the focus modes. x turns the orbit by 20 degrees per unit, z zooms
        /// by shrinking the radius within focusModeZoomMin..focusModeZoomMax, and y raises the
        /// height rate within 0..1.
        /// </summary>
        public void MoveCameraWhenFocusMode(float x, float y, float z)
        {
            if (!IsCameraFocusMode)
            {
                return;
            }
            
            var pos = Vector3.zero;
            
            switch (cameraStatus)
            {
                case CameraStatus.Player1Focus:
                    pos = player1Tr.position;
                    break;
                case CameraStatus.Player2Focus:
                    pos = player2Tr.position;
                    break;
            }
            
            // The aim is held above the focused player, so every call also re-centres it on that
            // player's current position.
            cameraAimTr.position = pos + Vector3.up * focusModeAimHeight;

            currentAngle += x * 20f;
            // The radius is written back into the serialized field itself, so the zoom level
            // persists across calls and across focus switches.
            focusModeCameraRadius = Mathf.Clamp(focusModeCameraRadius - z, focusModeZoomMin, focusModeZoomMax);
            currentFov = Mathf.Clamp(currentFov - z, focusModeFovMin, focusModeFovMax);
            currentHeightRate = Mathf.Clamp(currentHeightRate + y, 0, 1f);
            // A height rate of 0.5 gives 0.5 + 0.5 * 1.5 = 1.25 above the player.
            var currentHeight = Mathf.Lerp(focusModeCameraHeightMin, focusModeCameraHeightMax, currentHeightRate);

            // The orbit lies in the world XZ plane around the player, independent of the player's
            // facing. At angle 0 with radius 1.5 the camera is 1.5 along world +x.
            var newCameraPos = pos + new Vector3(
                Mathf.Cos(currentAngle *  Mathf.Deg2Rad) * focusModeCameraRadius,
                currentHeight,
                Mathf.Sin(currentAngle *  Mathf.Deg2Rad) * focusModeCameraRadius
            );

            // Only the position target is set here; the LateUpdate easing moves the camera itself.
            cameraPositionTr.position = newCameraPos;
        }

        public void PlaySkillCameraWork(Transform playerTr, Transform targetTr, System.Action onCameraEntered)
        {
            cameraStatus = CameraStatus.SkillCamera;
            
            var playerToEnemyVec = (targetTr.position - playerTr.position).normalized;
            
            // Whether the player is right of the camera's view centre decides which side of the
            // player, in the player's own facing frame, the camera enters on.
            var isRightSide = this.transform.InverseTransformPoint(playerTr.position).x > 0;
            
            Vector3 enterPosition;

            if (isRightSide)
            {
                // With the defaults, this is 1.5 to the player's left, 0.75 up and 0.5 behind; the
                // other branch mirrors it to the right.
                enterPosition = playerTr.position + Quaternion.LookRotation(playerTr.forward)
                    * new Vector3(-skillModeEnterWidth, skillModeEnterHeight, -skillModeEnterBack);
            }
            else
            {
                enterPosition = playerTr.position + Quaternion.LookRotation(playerTr.forward) * new Vector3(skillModeEnterWidth, skillModeEnterHeight, -skillModeEnterBack);
            }

            var aimPos = Vector3.Lerp(playerTr.position, targetTr.position, 0.3f);
            var aimPos2 = Vector3.Lerp(playerTr.position, targetTr.position, 0.7f);
            // Timeline: position and aim move together for 0.5 s, then onCameraEntered runs, then
            // a 1.5 s hold, then the aim pans over 0.5 s from 30% to 70% of the way to the target,
            // for 2.5 s in all.
            var seq = DOTween.Sequence();
            seq.Append(cameraPositionTr.DOMove(enterPosition, 0.5f));
            seq.Join(cameraAimTr.DOMove(aimPos, 0.5f));
            seq.AppendCallback(() =>
            {
                onCameraEntered();
            });
            seq.AppendInterval(1.5f);
            seq.Append(cameraAimTr.DOMove(aimPos2, 0.5f));
            seq.Play();
        }
        
        public void PlaySpecialSkillCameraWork(Transform playerTr, Transform targetTr, System.Action onCameraEntered)
        {
            // Setting this status makes LateUpdate snap straight to the tweened helpers and
            // reapply the last auto-mode roll.
            cameraStatus = CameraStatus.SpecialSkillCamera;
         
            var playerToEnemyVec = (targetTr.position - playerTr.position).normalized;
            
            var isRightSide = this.transform.InverseTransformPoint(playerTr.position).x > 0;
            
            Vector3 enterPosition;
            Vector3 exitPosition;

            if (isRightSide)
            {
                // A positive z puts the camera in front of the player, looking back at them.
                enterPosition = playerTr.position + Quaternion.LookRotation(playerTr.forward)
                    * new Vector3(-specialSkillModeEnterWidth, specialSkillModeEnterHeight, specialSkillModeFront);
                // The exit backs off 3.5 units against the player-to-target direction and shifts
                // 0.5 along world x, toward the entry side.
                exitPosition = enterPosition - playerToEnemyVec * 3.5f + Vector3.right * 0.5f;
            }
            else
            {
                enterPosition = playerTr.position + Quaternion.LookRotation(playerTr.forward)
                                                  * new Vector3(specialSkillModeEnterWidth, specialSkillModeEnterHeight, specialSkillModeFront);
                exitPosition = enterPosition - playerToEnemyVec * 3.5f + Vector3.right * -0.5f;
            }
            
            var aimPos = playerTr.position + Vector3.up * specialSkillModeEnterHeight;
            var aimPos2 = Vector3.Lerp(playerTr.position, targetTr.position, 0.8f);
            // Timeline: a 1.2 s entry with the aim at the player's raised point, a 0.5 s hold, the
            // callback at 1.7 s, a 2 s hold, then a 1 s pull-back while the aim moves 80% toward
            // the target, ending at 4.7 s.
            var seq = DOTween.Sequence();
            seq.Append(cameraPositionTr.DOMove(enterPosition, 1.2f));
            seq.Join(cameraAimTr.DOMove(aimPos, 1.2f));
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                onCameraEntered();
            });
            seq.AppendInterval(2f);
            seq.Append(cameraPositionTr.DOMove(exitPosition, 1f));
            seq.Join(cameraAimTr.DOMove(aimPos2, 1f));
            seq.Play();
        }
        
        /// <summary>
        /// Each status change also resets the field of view to 60. Returning to auto mode resumes
        /// the sweep from its previous angle.
        /// </summary>
        public void ChangeStatusToNormal()
        {
            cameraStatus = CameraStatus.AutoMoving;
            mainCamera.fieldOfView = 60;
        }
        
        public void ChangeStatusToPlayer1Focus()
        {
            cameraStatus = CameraStatus.Player1Focus;
            mainCamera.fieldOfView = 60;
        }
        
        public void ChangeStatusToPlayer2Focus()
        {
            cameraStatus = CameraStatus.Player2Focus;
            mainCamera.fieldOfView = 60;
        }
        
        /// <summary>
        /// Sets the skill status without any tween, so the camera snaps to wherever the helpers
        /// currently are.
        /// </summary>
        public void ChangeStatusToSkill()
        {
            cameraStatus = CameraStatus.SkillCamera;
            mainCamera.fieldOfView = 60;
        }
    }
}
