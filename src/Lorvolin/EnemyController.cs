/*
 * Drives an enemy model's idle and death visuals. Start plays the idle clip when a legacy
 * Animation component exists. Die waits for the death clip or Animator state, or a fixed delay
 * when skipping is set, then calls the caller's callback before fading the model out. FadeOut
 * swaps every skinned mesh's materials for copies of SemiTransparentMaterial and drives their
 * _Alpha from 1 toward 0, so SemiTransparentMaterial must be assigned before Die completes.
 */
using System;
using System.Linq;
using UnityEngine;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    /// <summary>
    /// 敵の制御
    /// </summary>
    public class EnemyController : MonoBehaviour
    {
        [SerializeField] string idleAnimationName;
        [SerializeField] string dieAnimationName;
        /// <summary>
        /// When true, Die ignores both animation components and only waits.
        /// </summary>
        [SerializeField] private bool isSkipDieAnimation;
        
        /// <summary>
        /// Assigned from outside; FadeOut instantiates one copy per material slot.
        /// </summary>
        public Material SemiTransparentMaterial { get; set; }

        Animation animation;
        Animator animator;

        void Start()
        {
            animation = GetComponent<Animation>();
            // Die prefers Animation and uses this Animator only when no Animation component
            // exists.
            animator = GetComponent<Animator>();
            if (animation != null)
            {
                animation.Play(idleAnimationName);
            }
        }

        /// <summary>死亡演出</summary>
        public void Die(Action onCompleted)
        {
            if (isSkipDieAnimation)
            {
                // In every branch onCompleted runs before the fade starts.
                this.DelayTime(0.5f).Subscribe(_ =>
                {
                    onCompleted();
                    FadeOut();
                });
            }
            else
            {
                if (animation != null)
                {
                    animation.Play(dieAnimationName);
                    // Polls isPlaying each frame; Take(1) fires once on the first false after the
                    // clip starts.
                    this.ObserveEveryValueChanged(x => animation.isPlaying)
                        .Where(x => !x).Take(1).Subscribe(_ =>
                    {
                        onCompleted();
                        FadeOut();
                    });
                }
                else
                {
                    animator.PlayAsObservable("Die").Subscribe(_ =>
                    {
                        onCompleted();
                        FadeOut();
                    });
                }
            }
        }

        private void FadeOut()
        {
            // Covers every SkinnedMeshRenderer on this object and its descendants.
            foreach (var meshRenderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
            {
                // Only the first material's main texture is kept and applied to all replacements.
                var mainTexture = meshRenderer.material.mainTexture;
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                Material[] materials = new Material[meshRenderer.materials.Length];
                for (var i = 0; i < materials.Length; i++)
                {
                    // One fresh copy per existing slot, so the fade changes no shared asset.
                    materials[i] = GameObject.Instantiate(SemiTransparentMaterial);
                    materials[i].mainTexture = mainTexture;
                }
                meshRenderer.materials = materials;
                
                // フェードアウト
                meshRenderer.NumberCountAsObservable(1, 0, 0.5f)
                    .Subscribe(f =>
                    {
                        foreach (var material in meshRenderer.materials)
                        {
                            // Each value from the counter is written to every replacement
                            // material.
                            material.SetFloat("_Alpha", f);
                        }
                    }, () =>
                    {
						foreach (var material in meshRenderer.materials)
						{
                            // On completion alpha is forced to exactly 0, whatever value was last
                            // emitted.
                            material.SetFloat("_Alpha", 0);
						}
                    });
            }

        }
    }
}
