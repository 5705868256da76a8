/*
 * Copies the given text into both the main label and its fade label, then passes the "Show" state
 * of the Animator on this same object to DestroyWhenFinished.
 */
using UnityEngine;
using UniRx.Triggers;

namespace Lorvolin
{
    /// <summary>
    /// 覚醒しているキャラのエフェクトを制御するやつ
    /// </summary>
    public class AwakeningEffectController : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text awakeningText;

        [SerializeField]
        private UnityEngine.UI.Text awakeningFadeText;

        public void SetUp(string secondBuffEffect)
        {
            //テキストの更新
            awakeningText.text = secondBuffEffect;
            awakeningFadeText.text = secondBuffEffect;

            Animator anim = GetComponent<Animator>();

            anim.DestroyWhenFinished("Show");
        }
    }
}
