/*
 * Holds the player's saved progress, currencies, party, enemy progress, shop lists and backup
 * credentials as Unity-serializable fields. Most numeric fields are stored in their Define.GetXor
 * or GetXorL form and decoded by the matching property. The tutorial flag, BGM id, backup strings
 * and id lists are stored as given. Time values are local DateTime ticks that helper properties
 * turn back into DateTime for comparison with DateTime.Now. Initialize resets play state, Login
 * updates the login counters once per calendar day, and the suppression methods swap a temporary
 * party in and later restore the saved one.
 */
using System;
using System.Collections.Generic;
using Lorvolin;
using UnityEngine;

namespace CommonLibrary
{
    [Serializable]
    public class PlayerInfo
    {
        #region Serialize fields
        [SerializeField]
        private bool isTutorialEnd;
        
        /// <summary>
        /// Initialized to the encoded zero so the property reads 0 before anything is assigned. The
        /// other fields with a Define initializer below follow the same rule.
        /// </summary>
        [SerializeField]
        private long lastLoginTime = Define.GetXorL(0);
        [SerializeField]
        private int consecutiveLoginCount = Define.GetXor(0);
        [SerializeField]
        private int totalLoginCount = Define.GetXor(0);
        [SerializeField]
        private long backGroundTime = Define.GetXorL(0);

        [SerializeField]
        private int exp;
        [SerializeField]
        private int gold;
        [SerializeField]
        private int crystalCount;
        [SerializeField]
        private int battleCharaId1;
        [SerializeField]
        private int battleCharaId2;
        [SerializeField]
        private int chara1SkillCooltime;
        [SerializeField]
        private int chara1SpecialSkillCooltime;
        [SerializeField]
        private int chara2SkillCooltime;
        [SerializeField]
        private int chara2SpecialSkillCooltime;

        [SerializeField]
        private int enemyLv;
        [SerializeField]
        private int battlingEnemyEncountId;
        [SerializeField]
        private int enemyLapCount;
        [SerializeField]
        private int battlingEnemyHp;

        [SerializeField]
        private long nextShopRefreshTime = Define.GetXorL(0);
        /// <summary>
        /// These hold plain ints, without the encoding used for the scalar fields.
        /// </summary>
        [SerializeField]
        private List<int> purchasableProductIdList = new List<int>();
        [SerializeField]
        private List<int> purchasedProductIdList = new List<int>();
        [SerializeField]
        private List<int> purchasedIAPProductIdList = new List<int>();
        
        [SerializeField]
        private long expUpEndTime = Define.GetXorL(0);

        [SerializeField]
        private int playingBgmId;

        [SerializeField]
        private string backUpUserCode;
        [SerializeField]
        private string backUpPassword;
        [SerializeField]
        private long nextBackUpValidTime = Define.GetXorL(0);
        [SerializeField]
        private int backUpCount = Define.GetXor(0);
        #endregion
        
        /// <summary>
        /// Private and without [SerializeField], so Unity does not save them. They hold the regular
        /// party only between SetSallyBattleCharaForSuppression and RestoreNormalBattleChara.
        /// </summary>
        private int tempBattleCharaId1;
        private int tempBattleCharaId2;

        public bool IsTutorialEnd
        {
            get => isTutorialEnd;
            set => isTutorialEnd = value;
        }
        public long LastLoginTime
        {
            get => Define.GetXorL(lastLoginTime);
            set => lastLoginTime = Define.GetXorL(value);
        }
        public int ConsecutiveLoginCount
        {
            get => Define.GetXor(consecutiveLoginCount);
            set => consecutiveLoginCount = Define.GetXor(value);
        }
        public int TotalLoginCount
        {
            get => Define.GetXor(totalLoginCount);
            set => totalLoginCount = Define.GetXor(value);
        }
        public long BackGroundTime
        {
            get => Define.GetXorL(backGroundTime);
            set => backGroundTime = Define.GetXorL(value);
        }

        public int Exp
        {
            get => Define.GetXor(exp);
            set => exp = Define.GetXor(value);
        }
        
        public int Gold
        {
            get => Define.GetXor(gold);
            set => gold = Define.GetXor(value);
        }

        public int CrystalCount
        {
            get => Define.GetXor(crystalCount);
            set => crystalCount = Define.GetXor(value);
        }

        public int BattleCharaId1
        {
            get
            {
                return Define.GetXor(battleCharaId1);
            }
            set
            {
                battleCharaId1 = Define.GetXor(value);
            }
        }

        public int BattleCharaId2
        {
            get
            {
                return Define.GetXor(battleCharaId2);
            }
            set
            {
                battleCharaId2 = Define.GetXor(value);
            }
        }

        public int Chara1SkillCooltime
        {
            get
            {
                return Define.GetXor(chara1SkillCooltime);
            }
            set
            {
                chara1SkillCooltime = Define.GetXor(value);
            }
        }

        public int Chara1SpecialSkillCooltime
        {
            get
            {
                return Define.GetXor(chara1SpecialSkillCooltime);
            }
            set
            {
                chara1SpecialSkillCooltime = Define.GetXor(value);
            }
        }

        public int Chara2SkillCooltime
        {
            get
            {
                return Define.GetXor(chara2SkillCooltime);
            }
            set
            {
                chara2SkillCooltime = Define.GetXor(value);
            }
        }

        public int Chara2SpecialSkillCooltime
        {
            get
            {
                return Define.GetXor(chara2SpecialSkillCooltime);
            }
            set
            {
                chara2SpecialSkillCooltime = Define.GetXor(value);
            }
        }

        public int EnemyLv
        {
            get => Define.GetXor(enemyLv);
            set => enemyLv = Define.GetXor(value);
        }

        /// <summary>
        /// True on every EnemyLv that is a multiple of RANDOM_BGM_CHANGE_ENEMY_LV.
        /// </summary>
        public bool IsEnemyLvRandomBGMChangeValid => EnemyLv % Define.RANDOM_BGM_CHANGE_ENEMY_LV == 0;

        public int BattlingEnemyEncountId
        {
            get => Define.GetXor(battlingEnemyEncountId);
            set => battlingEnemyEncountId = Define.GetXor(value);
        }

        public int EnemyLapCount
        {
            get => Define.GetXor(enemyLapCount);
            set => enemyLapCount = Define.GetXor(value);
        }
        
        public int BattlingEnemyHp
        {
            get => Define.GetXor(battlingEnemyHp);
            set => battlingEnemyHp = Define.GetXor(value);
        }

        public long NextShopRefreshTime
        {
            get => Define.GetXorL(nextShopRefreshTime);
            private set => nextShopRefreshTime = Define.GetXorL(value);
        }
        /// <summary>
        /// Return the stored lists themselves, so changes made through them go straight into the
        /// saved data.
        /// </summary>
        public List<int> PurchasedProductIdList => purchasedProductIdList;
        public List<int> PurchasedIapProductIdList => purchasedIAPProductIdList;
        public List<int> PurchasableProductIdList => purchasableProductIdList;


        public long ExpUpEndTime
        {
            get => Define.GetXorL(expUpEndTime);
            set => expUpEndTime = Define.GetXorL(value);
        }
        
        /// <summary>
        /// SetSallyBattleChara uses 0 for an empty slot. This is true only when both slots hold a
        /// positive id.
        /// </summary>
        public bool IsBattleCharaOccupied => BattleCharaId1 > 0 && BattleCharaId2 > 0;
        
        /// <summary>
        /// A stored 0 converts to DateTime.MinValue, which is earlier than any current time. So a
        /// never-set ExpUpEndTime or NextBackUpValidTime counts as already passed.
        /// </summary>
        public DateTime LastLoginDateTime => new DateTime(LastLoginTime);
        public DateTime BackGroundDateTime => new DateTime(BackGroundTime);
        public DateTime NextShopRefreshDateTime => new DateTime(NextShopRefreshTime);
        public DateTime ExpUpEndDateTime => new DateTime(ExpUpEndTime);

        public int PlayingBgmId
        {
            get => playingBgmId;
            set => playingBgmId = value;
        }

        /// <summary>
        /// A BGM id of 0 is read as the random setting, which Initialize selects.
        /// </summary>
        public bool IsPlayingBgmRandom => PlayingBgmId == 0;

        public string BackUpUserCode
        {
            get => backUpUserCode;
            set => backUpUserCode = value;
        }

        public string BackUpPassword
        {
            get => backUpPassword;
            set => backUpPassword = value;
        }
        
        public long NextBackUpValidTime
        {
            get => Define.GetXorL(nextBackUpValidTime);
            set => nextBackUpValidTime = Define.GetXorL(value);
        }
        public int BackUpCount
        {
            get => Define.GetXor(backUpCount);
            set => backUpCount = Define.GetXor(value);
        }

        public DateTime NextBackUpValidDateTime => new DateTime(NextBackUpValidTime);
        /// <summary>
        /// True only after the wait has fully passed. IsWithInNextBackUpTime is its complement and
        /// includes the exact end instant.
        /// </summary>
        public bool IsBackUpValidTime => NextBackUpValidDateTime < DateTime.Now;

        /// <summary>
        /// プレイヤーデータ初期化（リセット時）
        /// </summary>
        public void Initialize()
        {
            // Starts the login counters at 1 for the current login, the party at ids 1 and 2, and
            // the enemy at level 1, encounter 1, lap 0. Shop, purchase, backup and suppression
            // fields are left unchanged.
            IsTutorialEnd = false;

            LastLoginTime = DateTime.Now.Ticks;
            ConsecutiveLoginCount = 1;
            TotalLoginCount = 1;
            BackGroundTime = 0;
            
            Exp = 0;
            Gold = 0;
            CrystalCount = 0;
            BattleCharaId1 = 1;
            BattleCharaId2 = 2;
            Chara1SkillCooltime = 0;
            Chara1SpecialSkillCooltime = 0;
            Chara2SkillCooltime = 0;
            Chara2SpecialSkillCooltime = 0;

            EnemyLv = 1;
            BattlingEnemyEncountId = 1;
            EnemyLapCount = 0;
            BattlingEnemyHp = 1;
            ExpUpEndTime = 0;

            PlayingBgmId = 0;
        }

        public bool Login()
        {
            // Compares calendar dates, not elapsed time. Example: last login at 23:50 and now
            // 00:10 the next day gives Days == 1, so both counters rise. A second login the same
            // day gives 0 and changes only LastLoginTime. Returns true for the first login on a
            // new date. If the clock has gone back, Days is negative and neither counter changes.
            var ts = DateTime.Now.Date - LastLoginDateTime.Date;
            
            bool result = ts.Days > 0;

            if (result)
            {
                TotalLoginCount++;
            }

            if (ts.Days == 1)
            {
                ConsecutiveLoginCount++;
            }
            else if (ts.Days >= 2)
            {
                // A gap of two or more days starts a new streak at 1, today's login, as Initialize
                // does.
                ConsecutiveLoginCount = 1;
            }

            LastLoginTime = DateTime.Now.Ticks;

            return result;
        }

        /// <summary>
        /// Caps at MAX_GOLD after adding, with no lower bound on the argument. IncreaseExp and
        /// IncreaseCrystal below work the same way against MAX_EXP and MAX_CRYSTAL.
        /// </summary>
        public void IncreaseGold(int gold)
        {
            Gold += gold;

            if (Gold > Define.MAX_GOLD)
            {
                Gold = Define.MAX_GOLD;
            }
        }

        public void IncreaseExp(int exp)
        {
            Exp += exp;

            if (Exp > Define.MAX_EXP)
            {
                Exp = Define.MAX_EXP;
            }
        }

        public void IncreaseCrystal(int quantity)
        {
            CrystalCount += quantity;

            if (CrystalCount > Define.MAX_CRYSTAL)
            {
                CrystalCount = Define.MAX_CRYSTAL;
            }
        }

        /// <summary>
        /// 結晶を消費する（正の数を渡す）
        /// </summary>
        public void UseCrystal(int quantity)
        {
            // No bound is applied here, unlike IncreaseCrystal, so the count drops by exactly
            // quantity even below zero. UseExp and UseGold behave the same way.
            CrystalCount -= quantity;
        }

        /// <summary>
        /// 経験値を消費する（正の数を渡す）
        /// </summary>
        public void UseExp(int exp)
        {
            Exp -= exp;
        }

        /// <summary>
        /// Subtracts its argument, the price to spend, from the gold.
        /// </summary>
        public void UseGold(int gold)
        {
            Gold -= gold;
        }
        
        /// <summary>
        /// Toggles one character. Example with slots (3, 5): passing 5 gives (3, 0), then 7 gives
        /// (3, 7), and 8 with both slots full changes nothing. Slot 1 is filled before slot 2.
        /// </summary>
        public void SetSallyBattleChara(int charaId)
        {
            // 既にどちらかのスロットにいた場合はそのスロットから外す
            if (BattleCharaId1 == charaId)
            {
                BattleCharaId1 = 0;
            }
            else if (BattleCharaId2 == charaId)
            {
                BattleCharaId2 = 0;
            }
            // いなかった場合は空いている方に入れる
            else if (BattleCharaId1 == 0)
            {
                BattleCharaId1 = charaId;
            }
            else if (BattleCharaId2 == 0)
            {
                BattleCharaId2 = charaId;
            }
        }

        public void SetSallyBattleCharas(int charaId1, int charaId2)
        {
            BattleCharaId1 = charaId1;
            BattleCharaId2 = charaId2;
        }

        /// <summary>
        /// Pair each call with RestoreNormalBattleChara. A second call before the restore
        /// overwrites the saved party with the suppression one.
        /// </summary>
        public void SetSallyBattleCharaForSuppression(int charaId1, int charaId2)
        {
            tempBattleCharaId1 = BattleCharaId1;
            tempBattleCharaId2 = BattleCharaId2;

            BattleCharaId1 = charaId1;
            BattleCharaId2 = charaId2;
        }

        /// <summary>
        /// The saved ids are cleared after each restore and start at 0. So restoring without a
        /// prior swap sets both slots to 0.
        /// </summary>
        public void RestoreNormalBattleChara()
        {
            BattleCharaId1 = tempBattleCharaId1;
            BattleCharaId2 = tempBattleCharaId2;

            tempBattleCharaId1 = 0;
            tempBattleCharaId2 = 0;
        }

        public bool IsSallying(int charaId)
        {
            return BattleCharaId1 == charaId || BattleCharaId2 == charaId;
        }

        /// <summary>
        /// EnemyLv keeps rising while the encounter id cycles through the EnemyEncountMaster
        /// entries. Example with 10 entries: id 10 becomes 11, exceeds 10, wraps to 1 and adds a
        /// lap.
        /// </summary>
        public void GoOnToNextEnemy()
        {
            EnemyLv++;
            BattlingEnemyEncountId++;

            if (BattlingEnemyEncountId > MasterDataManager.Instance.EnemyEncountMaster.param.Count)
            {
                BattlingEnemyEncountId = 1;
                EnemyLapCount++;
            }
        }

        /// <summary>
        /// SHOP_REFRESH_DURATION is applied as minutes from now.
        /// </summary>
        public void SetShopRefreshTime()
        {
            NextShopRefreshTime = DateTime.Now
                .AddMinutes(Define.SHOP_REFRESH_DURATION)
                .Ticks;
        }

        /// <summary>
        /// Copies into the existing list so the serialized instance is kept. Clear runs before
        /// AddRange, so passing the list returned by PurchasableProductIdList would leave it empty.
        /// </summary>
        public void SetPurchasableProductIdList(List<int> purchasableProductIdList)
        {
            this.purchasableProductIdList.Clear();
            this.purchasableProductIdList.AddRange(purchasableProductIdList);
        }

        public void ClearPurchasedProductIdList()
        {
            purchasedProductIdList.Clear();
        }
        
        /// <summary>
        /// Duplicates are ignored, so each product id appears at most once.
        /// AddIAPPurchasedProductId works the same way on its own list.
        /// </summary>
        public void AddPurchasedProductId(int productId)
        {
            if (!purchasedProductIdList.Contains(productId))
            {
                purchasedProductIdList.Add(productId);
            }
        }

        public bool IsPurchased(int productId)
        {
            return purchasedProductIdList.Contains(productId);
        }

        public void AddIAPPurchasedProductId(int productId)
        {
            if (!purchasedIAPProductIdList.Contains(productId))
            {
                purchasedIAPProductIdList.Add(productId);
            }
        }
        
        public bool IsIAPPurchased(int productId)
        {
            return purchasedIAPProductIdList.Contains(productId);
        }
        
        /// <summary>
        /// The window includes its end instant, because IsWithInExpUpTime compares with &lt;=.
        /// </summary>
        public void SetExpUpTime(int minutes)
        {
            ExpUpEndTime = DateTime.Now.AddMinutes(minutes).Ticks;
        }

        public bool IsWithInExpUpTime()
        {
            return DateTime.Now <= ExpUpEndDateTime;
        }

        /// <summary>
        /// Both strings are drawn from BACKUP_USERCODE_PASSWORD_CHARS, each with its own length.
        /// Calling again replaces both.
        /// </summary>
        public void GenerateBackUpUserCodeAndPassword()
        {
            BackUpUserCode = RandomUtils.GenerateRandomPassword(Define.BACKUP_USERCODE_LENGTH, Define.BACKUP_USERCODE_PASSWORD_CHARS);
            BackUpPassword = RandomUtils.GenerateRandomPassword(Define.BACKUP_PASSWORD_LENGTH, Define.BACKUP_USERCODE_PASSWORD_CHARS);
        }

        /// <summary>
        /// Counts as fixed only once UpdateBackUpInfo has run, since that is what raises
        /// BackUpCount above 0. Non-empty strings alone are not enough.
        /// </summary>
        public bool IsBackUpUserCodeAndPasswordFixed()
        {
            return !string.IsNullOrEmpty(BackUpUserCode) && !string.IsNullOrEmpty(BackUpPassword) && BackUpCount > 0;
        }
        
        /// <summary>
        /// Sets the earliest next backup to BACKUP_MIN_DURATION hours from now and counts this
        /// backup.
        /// </summary>
        public void UpdateBackUpInfo()
        {
            NextBackUpValidTime = DateTime.Now.AddHours(Define.BACKUP_MIN_DURATION).Ticks;
            BackUpCount++;
        }

        public bool IsWithInNextBackUpTime()
        {
            return DateTime.Now <= NextBackUpValidDateTime;
        }
    }
}
