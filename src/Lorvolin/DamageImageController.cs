/*
 * Builds a damage number out of per-digit images. Elemental advantage or disadvantage changes
 * digit size and tint and plays an info animation. Each decimal digit of the damage selects a
 * sprite. A critical hit triggers a flash after a short delay, and the object destroys itself when
 * its number animation ends.
 */
using CommonLibrary;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// ダメージ用画像コントローラー
    /// </summary>
    public class DamageImageController : MonoBehaviour
    {
        [SerializeField] private Image[] numberImageArray;
        [SerializeField] private Sprite[] numberSpriteArray;
        [SerializeField] private Animator numberAnimator;
        [SerializeField] private Animator infoAnimator;
        [SerializeField] private Animator criticalAnimator;

        /// <summary>
        /// 数値表示
        /// </summary>
        /// <param name="damageData"></param>
        public void SetNumber(BattleDamageData damageData)
        {
            // Advantage enlarges digits to 1.25 and tints them yellow with the Weak info state.
            // Disadvantage shrinks them to 0.8 and greys them with the Resist state. Any other
            // type keeps the prefab's look.
            switch (damageData.DamageElementType)
            {
                // 属性有利
                case BattleDamageElementType.Advantage:
                    foreach (var image in numberImageArray)
                    {
                        image.transform.localScale = Vector3.one * 1.25f;
                        image.color = Color.yellow;
                        infoAnimator.Play("Weak");
                    }
                    break;
                // 属性不利
                case BattleDamageElementType.Disadvantage:
                    foreach (var image in numberImageArray)
                    {
                        image.transform.localScale = Vector3.one * 0.8f;
                        image.color = new Color(0.8f, 0.8f, 0.8f);
                        infoAnimator.Play("Resist");
                    }
                    break;
            }
            // Every digit image's parent is hidden first, and then only the first num.Length
            // parents are shown again. For example, damage 305 uses slots 0 to 2 with sprites 3, 0
            // and 5, so numberImageArray needs at least as many slots as the damage has digits.
            foreach (var image in numberImageArray)
            {
                image.transform.parent.gameObject.SetActive(false);
            }
            string num = damageData.Damage.ToString();
            for (int i = 0; i < num.Length; i++)
            {
                numberImageArray[i].transform.parent.gameObject.SetActive(true);
                char c = num[i];
                Sprite sprite = numberSpriteArray[int.Parse(c.ToString())];
                numberImageArray[i].sprite = sprite;
                numberImageArray[i].SetNativeSize();
            }
            if (damageData.IsCritical)
            {
                // The critical Show state restarts from time 0 after a 0.1 second delay.
                this.DelayTime(0.1f).Subscribe(_ => 
                {
                    criticalAnimator.Play("Show", 0, 0);
                });
            }
            numberAnimator.EndAsObservable().Subscribe(_ =>
            {
                Destroy(gameObject);
            });
        }
    }
}
