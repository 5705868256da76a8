/*
 * Sets up a button for choosing a sortie battle character. The level is shown at once, while the
 * icon, the exploring state and the click handler are set only after the character's image
 * resource has loaded.
 */
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {
    public class SallyBattleCharaButtonController : MonoBehaviour {

        [SerializeField] Image charaImage = null;
        [SerializeField] Text lvText = null;
        [SerializeField] Text situationText = null;
        [SerializeField] Button button = null;

        public void SetUp(BattleCharaData battleChara, System.Action onButtonClicked) {
            // Cleared first so values from an earlier SetUp don't show while the image loads.
            charaImage.sprite = null;
            situationText.text = string.Empty;

            lvText.text = string.Format("Lv{0}", battleChara.OwnData.Lv);

            ResourceLoader.LoadBattleCharaImageInfo(battleChara.Master.ResourceName, (bc) => {
                charaImage.sprite = bc.IconSprite;

                bool isExpediting = battleChara.OwnData.IsExpediting;

                if (isExpediting) {
                    situationText.text = "探索中";
                }

                // A character on an expedition is shown at half alpha and made non-interactable,
                // so its click handler cannot fire.
                if (isExpediting) {
                    button.interactable = false;
                    charaImage.color = new Color(1f, 1f, 1f, 0.5f);
                }

                // ボタン
                button.OnClickAsObservableWithTime().Subscribe(_ => {
                    onButtonClicked();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
            });
        }
    }
}
