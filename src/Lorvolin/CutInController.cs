/*
 * Fills a cut-in panel by tinting its background with the given colour and giving both character
 * images, the normal one and the white one, the same sprite. It sets no position or lifetime.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// カットインコントローラクラス
    /// </summary>
    public class CutInController : MonoBehaviour
    {
        [SerializeField] private Image bgImage;
        [SerializeField] private Image charaImage;
        [SerializeField] private Image charaWhiteImage;

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="bgColor"></param>
        /// <param name="charaSprite"></param>
        public void Setup(Color bgColor, Sprite charaSprite)
        {
            bgImage.color = bgColor;
            charaImage.sprite = charaSprite;
            charaWhiteImage.sprite = charaSprite;
        }
    }
}
