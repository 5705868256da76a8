/*
 * Controls one playable character: it plays attacks through the child model's Animator, swaps face
 * textures, and pulls the model back into place while it is idle. Start has to run before the
 * other methods, because it finds the first child, that child's Animator and an optional "face"
 * mesh. The face methods do nothing when no face was found. Textures, the projectile prefab, the
 * shot delay, the voice and the cut-in look all come from the assigned info asset.
 */
using CommonLibrary;
using Lorvolin;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;

namespace Sample
{
    public class SamplePlayerController : MonoBehaviour
    {
        [SerializeField] private BattleCharaInfoScriptableObject battleCharaInfo;
        
        public BattleCharaInfoScriptableObject BattleCharaInfo
        {
            get => battleCharaInfo;
            set => battleCharaInfo = value;
        }

        /// <summary>
        /// These properties read battleCharaInfo on each access rather than caching its values.
        /// </summary>
        public CameraWork.CameraWorkObject SkillCameraWork => battleCharaInfo.SkillCameraWork;
        public CameraWork.CameraWorkObject SpecialSkillCameraWork => battleCharaInfo.SpecialSkillCameraWork;
        public Color CutinBgColor => battleCharaInfo.BattleCharaImageInfo.CutinBgColor;
        public Sprite CutinSprite => battleCharaInfo.BattleCharaImageInfo.CutinSprite;
        
        private Animator animator;
        private Transform tr;
        private Transform childTr;
        
        private SkinnedMeshRenderer faceMeshRenderer;
        private Material faceMaterial;

        private void Start()
        {
            // The Animator lives on the first child, not on this object.
            childTr = this.transform.GetChild(0);
            animator = childTr.GetComponent<Animator>();

            // Searches all descendants for an object named exactly "face", and the first match
            // wins. A character without one keeps faceMeshRenderer null.
            var faceObj = childTr.gameObject.Descendants().FirstOrDefault(x => x.name.Equals("face"));
            if (faceObj != null)
            {
                faceMeshRenderer = faceObj.GetComponent<SkinnedMeshRenderer>();
                // Giving the renderer its own copy of the shared material means texture swaps
                // change only this character.
                faceMaterial = Instantiate(faceMeshRenderer.sharedMaterial);
                faceMeshRenderer.material = faceMaterial;
            }
            
            // The controller needs an ObservableStateMachineTrigger behaviour. Every entry into
            // Idle restores the normal face, so attacks do not reset it themselves.
            var observableStateMachineTrigger = animator.GetBehaviour<ObservableStateMachineTrigger>();
            observableStateMachineTrigger.OnStateEnterAsObservable()
                .Subscribe(x =>
                {
                    if (x.StateInfo.IsName("Idle"))
                    {
                        ChangeFaceToNormal();
                    }
                });

            tr = this.transform;
            this.LateUpdateAsObservable()
                .Subscribe(_ =>
                {
                    // While layer 0 is in Idle, any offset left on the model is pulled 25% of the
                    // way back each frame (0.4, then 0.3, then 0.225), and its rotation snaps back
                    // at once. Unity's approximate Vector3 comparison ends this once the offset is
                    // tiny.
                    if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                    {
                        var pos = childTr.localPosition;
                        if (pos != Vector3.zero)
                        {
                            childTr.localPosition = Vector3.Lerp(Vector3.zero, pos, 0.75f);
                            childTr.localRotation = Quaternion.identity;
                        }
                    }
                });
        }

        private void OnDestroy()
        {
            // The face copy belongs to this character only, so it goes with it.
            if (faceMaterial != null)
                Destroy(faceMaterial);
        }

        public void SetNeutral()
        {
            // Jumping straight to Idle also triggers the face reset on state entry.
            animator.Play("Idle");
        }
        
        public void ChangeFaceToNormal()
        {
            if(faceMeshRenderer != null)
                faceMeshRenderer.material.mainTexture = battleCharaInfo.NormalFaceTexture;
        }

        public void ChangeFaceToSkill()
        {
            if (faceMeshRenderer != null)
                faceMeshRenderer.material.mainTexture = battleCharaInfo.AttackFaceTexture;
        }
        
        /// <summary>
        /// Switches to the attack face and fires "Atk1" at once. onHit must be non-null, because it
        /// is invoked without a check when the projectile's "Show" observable emits.
        /// </summary>
        public void AttackNormal(System.Action onHit)
        {
            ChangeFaceToSkill();
            animator.SetTrigger("Atk1");
            // After NormalAttackDelayBeforeShoot seconds, the projectile spawns as a child of this
            // character and the voice plays. AddTo ties the timer to this component, so destroying
            // the character before the delay cancels the shot.
            Observable.Timer(TimeSpan.FromSeconds(battleCharaInfo.NormalAttackDelayBeforeShoot))
                .Subscribe(_ =>
                {
                    var projectileTr = Instantiate(battleCharaInfo.NormalAttackProjectilePrefab, this.transform, false);
                    var projectileAnimator = projectileTr.GetComponent<Animator>();
                    projectileAnimator.PlayAsObservable("Show")
                        .Subscribe(__ =>
                        {
                            onHit.Invoke();
                        });
                        
                        
                    SingletonMonoBehaviour<CharaVoiceManager>.Instance.PlayCharaVoice(battleCharaInfo.VoiceData, CameraWork.VoiceType.NormalAttackVoice);
                })
                .AddTo(this);
        }
    }
}
