/*
 * Asks the player to confirm finishing an expedition for a crystal cost, showing owned against
 * required crystals and blocking the yes button when the player cannot pay.
 */
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class ExpeditionFinishConfirmPopupController : PopupControllerBase
    {
        [SerializeField]
        Text crystalQuantityText;
        [SerializeField]
        Button yesButton;

        public void SetUp(int ownedCrystalQuantity, int requiredCrystalQuantity, System.Action onYesButtonClicked)
        {
            var ownedCrystalText = ownedCrystalQuantity.ToString();
            // Rich text marks a shortfall in red: owning 3 with 5 required shows
            // "<color=red>3</color>/5" and disables the button.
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
                // The caller's action runs before this popup hides, then the OK sound plays.
                onYesButtonClicked();
                Hide();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }
    }
}
