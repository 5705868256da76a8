/*
 * Fills the shared item info popup with a title, icon, owned quantity and a description that goes
 * through the Japanese hyphenation component.
 */
using CommonLibrary;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class ItemInfoPopupController : PopupControllerBase
    {
        [SerializeField]
        Text itemNameText;
        [SerializeField]
        Image itemIconImage;
        [SerializeField]
        Text itemQuantityText;
        [SerializeField]
        HyphenationJpn descriptionText;

        public void SetUp(string title, Sprite icon, int quantity, string description)
        {
            itemNameText.text = title;
            itemIconImage.sprite = icon;
            // The quantity is prefixed with "x", so 5 shows as "x5".
            itemQuantityText.text = string.Format("x{0}", quantity);
            descriptionText.SetText(description);
        }
    }
}
