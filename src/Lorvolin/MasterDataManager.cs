/*
 * Holds every master data table as a serialized asset on one prefab, which is loaded from
 * Resources on first use and kept across scene loads, and answers lookups against those tables.
 * Each lookup scans its table's param list with LINQ on every call, with no caching or index.
 * Single-row lookups return the first match, or the type's default when no row matches, so callers
 * must handle that case. List lookups build a new list, which is empty when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorvolin.Master;
using System.Linq;

namespace Lorvolin
{
    public class MasterDataManager : MonoBehaviour
    {
        private static MasterDataManager instance;
        public static MasterDataManager Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed instance as null, so a
                // fresh one is then created from the prefab.
                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<MasterDataManager>("MasterDataManager"));
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }

        /// <summary>
        /// These table assets are assigned in the prefab's Inspector and exposed read-only through
        /// the properties below.
        /// </summary>
        [SerializeField] BattleCharaMaster battleCharaMaster = default;
        [SerializeField] SupportCharaMaster supportCharaMaster = default;
        [SerializeField] EnemyMaster enemyMaster = default;
        [SerializeField] EnemyEncountMaster enemyEncountMaster = default;
        [SerializeField] EnemyLvMaster enemyLvMaster = default;
        [SerializeField] CharaExpMaster charaExpMaster = default;
        [SerializeField] ItemMaster itemMaster = default;
        [SerializeField] AchievementMaster achievementMaster = default;
        [SerializeField] ExpeditionPlaceMaster expeditionPlaceMaster = default;
        [SerializeField] ExpeditionItemMaster expeditionItemMaster = default;
        [SerializeField] GachaMaster gachaMaster = default;
        [SerializeField] ShopProductMaster shopProductMaster = default;
        [SerializeField] LoginBonusMaster loginBonusMaster = default;
        [SerializeField] ExchangeMaster exchangeMaster = default;
        [SerializeField] BgmMaster bgmMaster = default;
        [SerializeField] ProtectionJewelMaster protectionJewelMaster = default;
        [SerializeField] SuppressionEnemyMaster suppressionEnemyMaster = default;
        [SerializeField] SuppressionItemMaster suppressionItemMaster = default;
        [SerializeField] FieldMaster fieldMaster = default;

        public BattleCharaMaster BattleCharaMaster { get { return this.battleCharaMaster; } }
        public SupportCharaMaster SupportCharaMaster { get { return this.supportCharaMaster; } }
        public EnemyMaster EnemyMaster { get { return this.enemyMaster; } }
        public EnemyEncountMaster EnemyEncountMaster { get { return this.enemyEncountMaster; } }
        public EnemyLvMaster EnemyLvMaster { get { return this.enemyLvMaster; } }
        public CharaExpMaster CharaExpMaster { get { return this.charaExpMaster; } }
        public ItemMaster ItemMaster { get { return this.itemMaster; } }
        public AchievementMaster AchievementMaster { get { return this.achievementMaster; } }
        public ExpeditionPlaceMaster ExpeditionPlaceMaster { get { return this.expeditionPlaceMaster; } }
        public ExpeditionItemMaster ExpeditionItemMaster { get { return this.expeditionItemMaster; } }
        public GachaMaster GachaMaster { get { return this.gachaMaster; } }
        public ShopProductMaster ShopProductMaster { get { return this.shopProductMaster; } }
        public LoginBonusMaster LoginBonusMaster { get { return this.loginBonusMaster; } }
        public ExchangeMaster ExchangeMaster { get { return this.exchangeMaster; } }
        public BgmMaster BgmMaster { get { return this.bgmMaster; } }
        public ProtectionJewelMaster ProtectionJewelMaster { get { return this.protectionJewelMaster; } }
        public SuppressionEnemyMaster SuppressionEnemyMaster { get { return this.suppressionEnemyMaster; } }
        public SuppressionItemMaster SuppressionItemMaster { get { return this.suppressionItemMaster; } }
        public FieldMaster FieldMaster { get { return this.fieldMaster; } }

        /// <summary>
        /// Returns the first row with a matching Id, so any later row that repeats the id is never
        /// reached.
        /// </summary>
        public BattleCharaMaster.Param GetBattleCharaMasterById(int id)
        {
            return battleCharaMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public bool IsEvolveBattleChara(int battleCharaId)
        {
            // True when at least one support character row lists this battle character as its
            // EvolveToCharaId. An empty table gives false.
            return supportCharaMaster.param.Any(x => x.EvolveToCharaId == battleCharaId);
        }

        public EnemyMaster.Param GetEnemyMasterById(int id)
        {
            return enemyMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public EnemyEncountMaster.Param GetEnemyEncountMasterById(int id)
        {
            // An empty table makes the count zero, and the remainder below then throws
            // DivideByZeroException.
            var count = enemyEncountMaster.param.Count;
            // Ids wrap around the table size from 1 to the count. With 10 rows, id 10 stays 10,
            // id 13 becomes 3, and id 20 becomes 10. This assumes ids run from 1 to the count.
            var searchId = (id - 1) % count + 1;

            return enemyEncountMaster.param.FirstOrDefault(x => x.Id == searchId);
        }

        public EnemyLvMaster.Param GetEnemyLvMasterByEnemyLv(int lv)
        {
            // Takes the last row whose MinLv is at most lv. This is the right band only if rows
            // are sorted by ascending MinLv. With MinLv 1, 10 and 20, lv 15 matches the first two
            // rows and returns the 10 row. Lv 0 matches nothing and returns default.
            return enemyLvMaster.param.LastOrDefault(x => x.MinLv <= lv);
        }

        public CharaExpMaster.Param GetCharaExpMasterByCharaLv(int lv)
        {
            // Takes the first row whose MaxLv reaches lv, which relies on rows being sorted by
            // ascending MaxLv. With MaxLv 10, 20 and 30, lv 15 returns the 20 row, lv 10 returns
            // the 10 row, and lv 31 returns default.
            return charaExpMaster.param.FirstOrDefault(x => x.MaxLv >= lv);
        }

        public SupportCharaMaster.Param GetSupportCharaMasterById(int id)
        {
            return supportCharaMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public ExpeditionPlaceMaster.Param GetExpeditionPlaceMasterById(int id)
        {
            return expeditionPlaceMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public ItemMaster.Param GetItemMasterById(int id)
        {
            return itemMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public ShopProductMaster.Param GetShopProductMasterById(int id)
        {
            return shopProductMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public AchievementMaster.Param GetAchievementMasterById(int id)
        {
            return achievementMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public LoginBonusMaster.Param GetLoginBonusMasterById(int id)
        {
            return loginBonusMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public ExchangeMaster.Param GetExchangeMasterById(int id)
        {
            return exchangeMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public BgmMaster.Param GetBgmMasterById(int id)
        {
            // Reads through the BgmMaster property, which returns the same field that the other
            // lookups use directly.
            return BgmMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public BgmMaster.Param GetTitleBgmMaster()
        {
            // Returns the first TITLE row, so when there are several title tracks, table order
            // decides which one plays.
            return  BgmMaster.param.FirstOrDefault(x => x.BgmType == CommonLibrary.Define.BGM_TYPE.TITLE);
        }

        public List<ProtectionJewelMaster.Param> GetProtectionJewelMasterListByType(int typeId)
        {
            // Keeps only the rows of this type and sorts them by ascending Lv. OrderBy is stable,
            // so rows with equal Lv keep their table order.
            return protectionJewelMaster.param.Where(x => x.TypeId == typeId).OrderBy(x => x.Lv).ToList();
        }

        public SuppressionEnemyMaster.Param GetSuppressionEnemyMasterById(int id)
        {
            return suppressionEnemyMaster.param.FirstOrDefault(x => x.Id == id);
        }

        public List<SuppressionItemMaster.Param> GetSuppressionItemMasterListById(int id)
        {
            // Collects every row with this Id. All results share the same Id, so the stable sort
            // leaves them in table order.
            return suppressionItemMaster.param.Where(x => x.Id == id).OrderBy(x => x.Id).ToList();
        }

        public FieldMaster.Param GetFieldMasterById(int id)
        {
            return fieldMaster.param.FirstOrDefault(x => x.Id == id);
        }
    }
}
