/*
 * Gathers what is known about one suppression battle enemy from a single id: the player's
 * suppression record, the suppression enemy master row, the base enemy master row that row points
 * to, and the reward item list. All four lookups run once in the constructor. The properties then
 * derive typed species, element and gimmick values and the element restriction rule from those
 * rows.
 */
using System.Collections.Generic;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
    /// <summary>
    /// 討伐戦の敵データクラス
    /// </summary>
    public class SuppressionEnemyData
    {
        private SuppressionInfo suppressionInfo;

        private SuppressionEnemyMaster.Param suppressionEnemyMaster;

        private EnemyMaster.Param enemyMaster;

        private List<SuppressionItemMaster.Param> itemMasterList;

        public SuppressionEnemyData(int id)
        {
            /* 討伐戦の敵情報 */
            suppressionInfo = GameManager.Instance.GetSuppressionInfoById(id);

            /* 討伐戦の敵マスタデータ */
            suppressionEnemyMaster = MasterDataManager.Instance.GetSuppressionEnemyMasterById(id);

            /* 敵マスタデータ */
            enemyMaster = MasterDataManager.Instance.GetEnemyMasterById(suppressionEnemyMaster.EnemyId);

            /* 討伐戦の報酬アイテムマスタデータリスト */
            itemMasterList = MasterDataManager.Instance.GetSuppressionItemMasterListById(id);
        }

        public SuppressionInfo SuppressionInfo { get { return suppressionInfo; } }

        public SuppressionEnemyMaster.Param SuppressionEnemyMaster { get { return suppressionEnemyMaster; } }

        public EnemyMaster.Param EnemyMaster { get { return enemyMaster; } }

        public List<SuppressionItemMaster.Param> ItemMasterList { get { return itemMasterList; } }

        /// <summary>
        /// Raw master integers are cast to enums; a value with no named member still casts without
        /// error.
        /// </summary>
        public EnemySpeciesType Species { get { return (EnemySpeciesType)EnemyMaster.Species; } }

        public EnemyElementType Element { get { return (EnemyElementType)EnemyMaster.Element; } }

        public SuppressionEnemyGimmickType GimmickType1 { get { return (SuppressionEnemyGimmickType)SuppressionEnemyMaster.GimmickId1; } }

        public SuppressionEnemyGimmickType GimmickType2 { get { return (SuppressionEnemyGimmickType)SuppressionEnemyMaster.GimmickId2; } }

        /// <summary>
        /// True when either of the two gimmick slots holds CantUseItem.
        /// </summary>
        public bool HasCantUseItemGimmick { get { return GimmickType1 == SuppressionEnemyGimmickType.CantUseItem || GimmickType2 == SuppressionEnemyGimmickType.CantUseItem; } }

        /// <summary>
        /// A restriction applies only when the list is non-empty and its first entry is positive;
        /// an empty list or a first entry of 0 means no restriction.
        /// </summary>
        public bool HasInvalidElement { get { return SuppressionEnemyMaster.ValidElements.Length > 0 && SuppressionEnemyMaster.ValidElements[0] > 0; } }

        public bool IsValidElement(AttackEffectType attackEffectType)
        {
            int id = (int)attackEffectType;
            // With ValidElements {0} every attack effect is accepted; with {2, 5} only effects
            // whose integer value is 2 or 5 are.
            if (SuppressionEnemyMaster.ValidElements.Length == 0 || SuppressionEnemyMaster.ValidElements[0] == 0) { return true; }
            return SuppressionEnemyMaster.ValidElements.Contains(id);
        }
    }
}
