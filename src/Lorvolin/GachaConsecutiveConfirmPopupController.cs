/*
 * Confirms a consecutive gacha draw for a crystal cost, showing owned against required crystals
 * and disabling the yes button when crystals are short.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class GachaConsecutiveConfirmPopupController : PopupControllerBase
    {
        [SerializeField]
        Text crystalQuantityText;
        [SerializeField]
        Button yesButton;

        public void SetUp(int ownedCrystalQuantity, int requiredCrystalQuantity, System.Action onYesButtonClicked)
        {
            var ownedCrystalText = ownedCrystalQuantity.ToString();
            // The owned count is shown in red only when it is below the requirement; equal amounts
            // count as enough.
            if (ownedCrystalQuantity < requiredCrystalQuantity)
            {
                ownedCrystalText = string.Format("<color=red>{0}</color>", ownedCrystalQuantity);
            }
            crystalQuantityText.text = string.Format("{0}/{1}", ownedCrystalText, requiredCrystalQuantity);
            if (ownedCrystalQuantity < requiredCrystalQuantity)
            {
                yesButton.interactable = false;
            }

            //はいボタン
            yesButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // The caller's action runs before this popup hides and the OK sound plays.
                onYesButtonClicked();
                Hide();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }
    }
}
