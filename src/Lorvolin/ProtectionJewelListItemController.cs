/*
 * Fills one protection jewel list row from a master entry: a level label, an effect text built
 * from the effect id and value, and a released mark.
 */
using CommonLibrary;
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    public class ProtectionJewelListItemController : MonoBehaviour {

        [SerializeField] Text lvText = null;
        [SerializeField] Text effectText = null;
        [SerializeField] Image releasedImage = null;

        public void SetUp(ProtectionJewelMaster.Param master, int currentLevel) {

            lvText.text = string.Format("Lv{0}", master.Lv);

            effectText.text = Define.GetProtectionJewelEffectTypeName((ProtectionJewelEffectType)master.EffectId, master.EffectValue);

            // The mark is shown once the current level reaches the row's level; currentLevel 3
            // marks rows Lv1 to Lv3 and hides Lv4.
            releasedImage.enabled = currentLevel >= master.Lv;
        }
    }
}
