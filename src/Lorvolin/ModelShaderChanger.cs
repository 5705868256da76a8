/*
 * Makes a model's skinned meshes see-through, either as the camera comes close or through a timed
 * fade. Setup must run first. It saves each SkinnedMeshRenderer's materials by renderer name and
 * starts a per-frame check. While enabled, that check swaps in a copy of the semi-transparent
 * material and drives its _Alpha from the camera's horizontal distance. Restores read the saved
 * dictionary, so renderer names must be unique.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    public class ModelShaderChanger : MonoBehaviour
    {
        [SerializeField] bool isEnabled = false;
        /// <summary>
        /// Records whether the distance check has swapped materials in, so the swap happens once on
        /// entry and the restore once on exit.
        /// </summary>
        bool isIn = false;

        /// <summary>
        /// Fading starts below threshold, and alpha reaches zero at minDistance.
        /// </summary>
        [SerializeField] float threshold = 0.7f;
        [SerializeField] float minDistance = 0.4f;

        /// <summary>
        /// The alpha the last Fade ended at, which is where the next Fade starts.
        /// </summary>
        float currentAlpha = 1.0f;

        Dictionary<string, Material[]> orgMaterialsDic = new Dictionary<string, Material[]>();

        public bool IsEnabled {
            get
            {
                return this.isEnabled;
            }
            set
            {
                this.isEnabled = value;
            }
        }

        public void Setup(Transform cameraTr, Material semiTransparentMaterial)
        {
            foreach(var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
            {
                // Add throws ArgumentException on a repeated key, so a duplicate renderer name or
                // a second Setup call fails here.
                orgMaterialsDic.Add(renderer.name, renderer.materials);
            }

            this.UpdateAsObservable().Where(x => this.isEnabled).Subscribe(_ =>
            {
                var targetPos = this.transform.position;
                // Raising the target to the camera's height means only horizontal distance counts.
                targetPos.y = cameraTr.position.y;
                var distance = Vector3.Distance(cameraTr.position, targetPos);

                if(distance < threshold)
                {
                    if(isIn == false)
                    {
                        isIn = true;

                        foreach (var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
                        {
                            // Carries over the main texture so the semi-transparent copy still
                            // shows this model's texture.
                            var tex = renderer.material.mainTexture;
                            renderer.material = Instantiate(semiTransparentMaterial);
                            renderer.material.mainTexture = tex;
                        }
                    }

                    // Maps distances from threshold down to minDistance onto alpha 1 down to 0.
                    // With 0.7 and 0.4, a distance of 0.55 gives 1 - 0.15/0.3 = 0.5. Anything
                    // under 0.4 goes negative and is clamped to 0.
                    var current = 1.0f - (threshold - distance) / (threshold - minDistance);

                    if(current <= 0.0f)
                    {
                        current = 0.0f;
                    }

                    foreach (var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
                    {
                        renderer.material.SetFloat("_Alpha", current);
                    }
                }
                else
                {
                    if (isIn)
                    {
                        isIn = false;

                        foreach (var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
                        {
                            // Putting the saved arrays back replaces the semi-transparent copies.
                            renderer.materials = orgMaterialsDic[renderer.name];
                        }
                    }
                }
            });
        }

        public void Fade(float alpha, float duration, bool isRealtime, Material semiTransparentMaterial)
        {
            foreach (var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
            {
                var tex = renderer.material.mainTexture;
                renderer.material = Instantiate(semiTransparentMaterial);
                renderer.material.mainTexture = tex;
            }

            // Each emitted value is applied as _Alpha, counting from where the previous Fade
            // ended.
            this.NumberCountAsObservable(currentAlpha, alpha, duration, isRealtime).Subscribe(a =>
            {
                foreach (var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
                {
                    renderer.material.SetFloat("_Alpha", a);
                }
            }, () =>
            {
                // A fade that ends fully opaque restores the original materials. Any other end
                // value is pinned as the final alpha, so the model stays semi-transparent.
                if(alpha >= 1.0f)
                {
                    foreach (var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
                    {
                        renderer.materials = orgMaterialsDic[renderer.name];
                    }
                }
                else
                {
                    foreach (var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
                    {
                        renderer.material.SetFloat("_Alpha", alpha);
                    }
                }

                this.currentAlpha = alpha;
            });
        }

        public void ResetToOrgMaterial()
        {
            foreach (var renderer in this.gameObject.DescendantsAndSelf().OfComponent<SkinnedMeshRenderer>())
            {
                // Skips renderers that Setup did not record, so before Setup this does nothing.
                if (orgMaterialsDic.ContainsKey(renderer.name))
                {
                    renderer.materials = orgMaterialsDic[renderer.name];
                }
            }
        }
    }
}
