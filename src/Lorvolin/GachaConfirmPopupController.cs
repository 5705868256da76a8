/*
 * Confirms a single gacha draw for a crystal cost, shows owned against required crystals, and
 * disables the yes button when crystals are short.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class GachaConfirmPopupController : PopupControllerBase
    {
        [SerializeField]
        Text crystalQuantityText;
        [SerializeField]
        Button yesButton;

        public void SetUp(int ownedCrystalQuantity, int requiredCrystalQuantity, System.Action onYesButtonClicked)
        {
            var ownedCrystalText = ownedCrystalQuantity.ToString();
            // When short, the owned count is wrapped in a red color tag; 2 owned with 5 required
            // shows "<color=red>2</color>/5".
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
                // Runs the caller's action first, then hides this popup and plays the OK sound.
                onYesButtonClicked();
                Hide();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }
    }
}
