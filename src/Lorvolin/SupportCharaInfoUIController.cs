/*
 * Writes a support character's name, level and two effect lines into the info panel; SetUp and
 * UpdateInfo both do the same full redraw from the given SupportCharaData.
 */
using Lorvolin.Master;
using CommonLibrary;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    public class SupportCharaInfoUIController : MonoBehaviour {

        [SerializeField] Text charaNameText = null;
        [SerializeField] Text lvText = null;

        [SerializeField] Text effect1Text = null;
        [SerializeField] Text effect1ValueText = null;
        [SerializeField] Text effect2Text = null;
        [SerializeField] Text effect2ValueText = null;

        public void SetUp(SupportCharaData charaData){
            UpdateInfo(charaData);
        }

        /// <summary>
        /// Lv text reads, for example, "Lv.3/10" for level 3 with max level 10.
        /// </summary>
        public void UpdateInfo(SupportCharaData charaData){

            // キャラ名
            charaNameText.text = charaData.Master.ShortName;

            // Lv
            lvText.text = string.Format("Lv.{0}/{1}", charaData.OwnData.Lv, charaData.OwnData.MaxLv);

            // 補助効果1
            effect1Text.text = string.Format("{0}({1})",
                Define.GetSupportEffectName((SupportEffectType)charaData.Master.Effect1),
                Define.GetSupportEffectTargetName((SupportEffectTargetType)charaData.Master.Effect1Target));

            // 補助効果1の値
            effect1ValueText.text = string.Format("{0}{1}", 
                charaData.Buff1EffectValue,
                Define.GetSupportEffectValueUnit((SupportEffectType)charaData.Master.Effect1));

            // 補助効果2が開放されていれば表示
            if (charaData.OwnData.IsSecondEffectOpen) {
                // 補助効果2
                effect2Text.text = string.Format("{0}({1})",
                    Define.GetSupportEffectName((SupportEffectType)charaData.Master.Effect2),
                    Define.GetSupportEffectTargetName((SupportEffectTargetType)charaData.Master.Effect2Target));

                // 補助効果2
                effect2ValueText.text = string.Format("{0}{1}",
                charaData.Buff2EffectValue,
                Define.GetSupportEffectValueUnit((SupportEffectType)charaData.Master.Effect2));
            }
            // 見れない
            else {
                // 補助効果2
                effect2Text.text = "未開放";

                // 補助効果2
                effect2ValueText.text = "-";
            }

        }
    }
}
