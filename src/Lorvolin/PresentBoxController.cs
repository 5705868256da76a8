/*
 * Plays a pickup's opening effect. Start hides the impact effect. Open disables the collider and
 * the mesh so the pickup can't be hit or seen again, lets the star particles finish without
 * looping, and shows the impact.
 */
using UniRx;
using UnityEngine;
using DG.Tweening;

namespace Lorvolin
{
    public class PresentBoxController : MonoBehaviour
    {
        [SerializeField]
        MeshRenderer renderer;

        [SerializeField]
        Collider collider;

        [SerializeField]
        ParticleSystem starEffectParticle;

        [SerializeField]
        Transform impactEffectTr;

        void Start()
        {
            impactEffectTr.gameObject.SetActive(false);
        }

        public void Open()
        {
            collider.enabled = false;
            renderer.enabled = false;
            var main = starEffectParticle.main;
            main.loop = false;
            impactEffectTr.gameObject.SetActive(true);
        }
    }
}
