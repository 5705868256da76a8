/*
 * Puts a gacha character sprite on two stacked images (a normal one and an additive one) and keeps
 * both upright and fixed in place while the background rotates. The onCompleted callback is
 * invoked when the animator's "Show" end stream emits.
 */
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class GachaCharaImageController : MonoBehaviour
    {
        [SerializeField] RectTransform bgImageTr;
        [SerializeField] RectTransform charaImageTr;
        [SerializeField] RectTransform charaImageAdditiveTr;

        RawImage charaImage;
        RawImage charaImageAdditive;

        public void Setup(Sprite charaSprite, Vector2 charaImageOffset, System.Action onCompleted)
        {
            charaImage = charaImageTr.GetComponent<RawImage>();
            charaImage.texture = charaSprite.texture;
            charaImageTr.anchoredPosition = charaImageOffset;

            charaImageAdditive = charaImageAdditiveTr.GetComponent<RawImage>();
            charaImageAdditive.texture = charaSprite.texture;
            charaImageAdditiveTr.anchoredPosition = charaImageOffset;

            // The world position is captured after the offset is applied, and each LateUpdate pins
            // both images to it.
            var pos = charaImageTr.position;

            this.LateUpdateAsObservable().Subscribe(_ =>
            {
                // Setting the images' local z angle to the negative of the background's z angle
                // counters that angle: when the background is at 30 degrees, the images are set to
                // -30.
                var bgRot = bgImageTr.localEulerAngles.z;
                var localEulerAngle = charaImageTr.localEulerAngles;
                localEulerAngle.z = -bgRot;
                charaImageTr.localEulerAngles = localEulerAngle;
                charaImageTr.position = pos;

                charaImageAdditiveTr.localEulerAngles = localEulerAngle;
                charaImageAdditiveTr.position = pos;
            });

            var animator = GetComponent<Animator>();
            animator.EndAsObservable("Show").Subscribe(__ =>
            {
                onCompleted.Invoke();
            });
        }
    }
}
