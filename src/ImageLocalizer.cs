/*
 * On Start, when the system language is not Japanese, the Image's sprite is swapped for
 * englishSprite and the Image is resized to that sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageLocalizer : MonoBehaviour
{
    [SerializeField]
    Sprite englishSprite;

    void Start()
    {
        if (Application.systemLanguage != SystemLanguage.Japanese)
        {
            var image = GetComponent<Image>();
            image.sprite = englishSprite;
            // memo: sprite設定した際にスプライトのサイズに更新されないので
            // 下記で更新する。
            image.SetNativeSize();
        }
    }
}
