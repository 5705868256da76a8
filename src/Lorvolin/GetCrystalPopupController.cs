/*
 * Shows how many crystals the player received, as a plain number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class GetCrystalPopupController : PopupControllerBase
    {
        [SerializeField]
        Text crystalQuantityText;

        public void SetUp(int crystalQuantity)
        {
            crystalQuantityText.text = string.Format("{0}", crystalQuantity);
        }
    }
}
