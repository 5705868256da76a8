/*
 * Fills a battle character's panel: SetUp looks up the display name in master data by the
 * character's Id once, and UpdateInfo, which can also be called alone later, rewrites only the
 * level label as "Lv" followed by the number.
 */
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Lorvolin
{
    /// <summary>
    /// 戦闘中キャラのパネル（名前とレベル）
    /// </summary>
    public class BattleCharaUIController : MonoBehaviour
    {
        [SerializeField] Text nameText;
        [SerializeField] Text lvText;

        public void SetUp(BattleCharaOwnData charaData)
        {
            nameText.text = MasterDataManager.Instance.GetBattleCharaMasterById(charaData.Id).Name;
            UpdateInfo(charaData);
        }

        public void UpdateInfo(BattleCharaOwnData charaData)
        {
            lvText.text = string.Format("Lv{0}", charaData.Lv);
        }
    }
}
