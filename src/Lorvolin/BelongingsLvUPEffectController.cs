/*
 * Sets the given item icon, then passes the "Show" state of this object's Animator to
 * DestroyWhenFinished.
 */
using UnityEngine;

using UniRx.Triggers;

namespace Lorvolin
{
    public class BelongingsLvUPEffectController : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Image iconImage;

        public void SetUp(Sprite itemIconSprite)
        {
            iconImage.sprite = itemIconSprite;
            Animator anim = GetComponent<Animator>();
            anim.DestroyWhenFinished("Show");
        }
    }
}
