/*
 * Controls one battle character model and its attack. Start caches the first child as the model
 * and takes its Animator. It finds a descendant named "face" and gives it a private material copy,
 * so texture swaps change only this character. Each LateUpdate, while layer 0 is in Idle, it pulls
 * the model back toward its local origin. AttackNormal sets the attack face, fires the trigger,
 * waits for the asset's delay, spawns a projectile, plays the voice, and calls onHit on the
 * projectile's Show result.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using CommonLibrary;
using CameraWork;

namespace Lorvolin
{
    public class BattleCharaController : MonoBehaviour
    {
        [SerializeField] BattleCharaInfoScriptableObject battleCharaInfo;        

        /// <summary>
        /// メインアニメーター
        /// </summary>
        Animator animator;

        Transform tr;

        Transform childTr;

        SkinnedMeshRenderer faceMeshRenderer;

        public BattleCharaInfoScriptableObject BattleCharaInfo { get => battleCharaInfo; set => battleCharaInfo = value; }

        /// <summary>
        /// スキルカメラのカメラワーク
        /// </summary>
        public CameraWorkObject SkillCameraWork { get { return battleCharaInfo.SkillCameraWork; } }
        
        /// <summary>
        /// 必殺技カメラのカメラワーク
        /// </summary>
        public CameraWorkObject SpecialSkillCameraWork { get { return battleCharaInfo.SpecialSkillCameraWork; } }

        /// <summary>
        /// カットインの背景色
        /// </summary>
        public Color CutinBgColor {get{ return battleCharaInfo.BattleCharaImageInfo.CutinBgColor;}}

        /// <summary>
        /// カットインのスプライト(立ち絵)
        /// </summary>
        public Sprite CutinSprite { get { return battleCharaInfo.BattleCharaImageInfo.CutinSprite; } }        

        // Start is called before the first frame update
        private void Start()
        {
            tr = transform;
            // The model must be the first child and must carry the Animator.
            childTr = transform.GetChild(0);
            animator = childTr.GetComponent<Animator>();

            // Searches the whole subtree by exact name. If nothing matches, faceMeshRenderer stays
            // null.
            var faceMesh = childTr.gameObject.Descendants().FirstOrDefault(x => x.name.Equals("face"));
            if (faceMesh != null)
            {
                faceMeshRenderer = faceMesh.GetComponent<SkinnedMeshRenderer>();

                //faceMeshRendererをInstantiateしないと各キャラが同じテクスチャを使用してしまう
                var faceMaterial = Instantiate(faceMeshRenderer.material);

                faceMeshRenderer.material = faceMaterial;
            }

            this.LateUpdateAsObservable().Subscribe(_ =>
            {
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    //Idle状態の場合は、キャラの位置を初期値に戻す
                    var currentPos = childTr.localPosition;

                    if (currentPos != Vector3.zero)
                    {
                        // Keeps 75% of the offset per frame, so 1.0 becomes 0.75, then 0.5625. The
                        // != check stops once Unity's approximate vector equality treats it as
                        // zero. Rotation snaps back at once.
                        childTr.localPosition = Vector3.Lerp(Vector3.zero, currentPos, 0.75f);
                        childTr.localRotation = Quaternion.identity;
                    }
                }
            });
        }

        public void ChangeFaceToNormal()
        {
            // A character with no face mesh ignores every face change.
            if (faceMeshRenderer != null)
                faceMeshRenderer.material.mainTexture = battleCharaInfo.NormalFaceTexture;
        }

        public void ChangeFaceToSkill()
        {
            if (faceMeshRenderer != null)
                faceMeshRenderer.material.mainTexture = battleCharaInfo.AttackFaceTexture;
        }

        /// <summary>
        /// 名前によって切り替え
        /// </summary>
        public void ChangeFace(string textureName)
        {
            if (faceMeshRenderer != null)
                faceMeshRenderer.material.mainTexture = battleCharaInfo.GetFaceTextureByName(textureName);
        }

        public void AttackNormal(System.Action onHit)
        {
            ChangeFaceToSkill();
            animator.SetTrigger("Atk1");
            this.DelayTime(battleCharaInfo.NormalAttackDelayBeforeShoot).Subscribe((_) =>
            {
                // Parented with worldPositionStays false, so the prefab's local placement is
                // relative to this character.
                var obj = Instantiate(battleCharaInfo.NormalAttackProjectilePrefab, this.transform, false);
                var anim = obj.GetComponent<Animator>();
                // onHit and the face reset wait for this observable to emit. The voice below plays
                // right after the spawn.
                anim.PlayAsObservable("Show").Subscribe(__ =>{
                    onHit.Invoke();
                    ChangeFaceToNormal();
                });

                SingletonMonoBehaviour<CharaVoiceManager>.Instance.PlayCharaVoice(battleCharaInfo.VoiceData, VoiceType.NormalAttackVoice);
            });
        }
    }
}
