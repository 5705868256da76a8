/*
 * Keeps one AchievementData per master entry in a singleton created lazily, and evaluates those
 * entries against game events. Each Check method selects entries that are not yet achieved, are
 * valid, and carry that method's ConditionId. It tests the event's values against ConditionValue
 * and, where used, SubConditionValue. It then marks each match through GameManager.SetAchieved and
 * refreshes it. All matches from one call are handed together to OnAchieved, so a subscriber must
 * be assigned before any Check call can find a match. AchievementList provides the sorted, valid
 * view.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorvolin
{
    public class AchievementManager
    {
        private static AchievementManager instance;
        /// <summary>
        /// Holds every master entry, including ones that fail IsValid. Filtering happens only when
        /// the list is read.
        /// </summary>
        private List<AchievementData> achievementList = new List<AchievementData>();

        /// <summary>
        /// Receives only the entries newly achieved by a single Check call, and is never given an
        /// empty list.
        /// </summary>
        public System.Action<List<AchievementData>> OnAchieved;

        public static AchievementManager Instance
        {
            get
            {
                // The instance is built and filled on first access, so MasterDataManager must
                // already have its achievement master loaded by then.
                if (instance == null)
                {
                    instance = new AchievementManager();
                    instance.Initialize();
                }
                return instance;
            }
        }

        public List<AchievementData> AchievementList
        {
            get
            {
                // A new list is built on every read. Because false sorts before true, unobtained
                // entries come first, then achieved before unachieved among them, then ascending
                // OrderNo. For example, a claimable entry with OrderNo 9 precedes an unachieved
                // entry with OrderNo 1, and obtained entries always come last.
                return achievementList
                    .Where(x => x.IsValid)
                    .OrderBy(x => x.IsObtained)
                    .ThenByDescending(x => x.IsAchieved)
                    .ThenBy(x => x.Master.OrderNo)
                    .ToList();
            }
        }

        public bool HasUnObtainedAchievement
        {
            // Scans the full list, so entries that fail IsValid still count here.
            get { return achievementList.Any(x => x.IsAchievedButNotObtained); }
        }

        private void Initialize()
        {
            // Clearing first makes a repeated call rebuild the list instead of appending
            // duplicates.
            achievementList.Clear();
            foreach (var achievementMaster in MasterDataManager.Instance.AchievementMaster.param)
            {
                achievementList.Add(new AchievementData(achievementMaster.Id));
            }
        }

        public void CheckEnemyDefeatCount(int enemyDefeatCount)
        {
            var achievedAchievementList = new List<AchievementData>();
            
            // Where is evaluated lazily, so IsAchieved and IsValid are read for each entry as the
            // loop reaches it, after any SetAchieved calls on earlier entries. For condition 1, a
            // ConditionValue of 100 matches at 100 or more defeats and stays pending at 99.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 1))
            {
                if(data.Master.ConditionValue <= enemyDefeatCount)
                {
                    CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                    // Re-reading the saved record makes IsAchieved turn true. Without it, the
                    // entry keeps its cached null record and later calls would match it again.
                    data.Refresh();
                    achievedAchievementList.Add(data);
                }
            }
            
            // Fires once per call with the whole batch, not once per achievement.
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckBattleCharaLv(int charaId, int lv, int reviveCount)
        {
            var achievedAchievementList = new List<AchievementData>();

            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 2))
            {
                // Any positive reviveCount passes the level test whatever lv is. For example,
                // ConditionValue 50 with lv 10 matches when reviveCount is 1 but not when it is 0.
                if(data.Master.ConditionValue <= lv || reviveCount > 0)
                {
                    // A SubConditionValue of 0 accepts any character. Otherwise it must equal
                    // charaId exactly.
                    if(data.Master.SubConditionValue == 0 || data.Master.SubConditionValue == charaId)
                    {
                        CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                        data.Refresh();
                        achievedAchievementList.Add(data);
                    }
                }
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckBattleCharaSkillLv(int charaId, int skillLv)
        {
            var achievedAchievementList = new List<AchievementData>();

            // Condition 13 compares skill level, using the same optional character filter as the
            // level check.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 13))
            {
                if(data.Master.ConditionValue <= skillLv)
                {
                    if(data.Master.SubConditionValue == 0 || data.Master.SubConditionValue == charaId)
                    {
                        CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                        data.Refresh();
                        achievedAchievementList.Add(data);
                    }
                }
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckBattleCharaSpecialSkillLv(int charaId, int specialSkillLv)
        {
            var achievedAchievementList = new List<AchievementData>();

            // Condition 14 compares the special skill level against ConditionValue, with the same
            // character filter.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 14))
            {
                if(data.Master.ConditionValue <= specialSkillLv)
                {
                    if(data.Master.SubConditionValue == 0 || data.Master.SubConditionValue == charaId)
                    {
                        CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                        data.Refresh();
                        achievedAchievementList.Add(data);
                    }
                }
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckSupportCharaLv(int charaId, int lv)
        {
            var achievedAchievementList = new List<AchievementData>();

            // Condition 3 checks the support character's level. Unlike the battle level check, it
            // has no revive shortcut.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 3))
            {
                if(data.Master.ConditionValue <= lv)
                {
                    if(data.Master.SubConditionValue == 0 || data.Master.SubConditionValue == charaId)
                    {
                        CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                        data.Refresh();
                        achievedAchievementList.Add(data);
                    }
                }
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckTakeGacha()
        {
            var achievedAchievementList = new List<AchievementData>();

            // Event-only condition: the single call achieves every pending valid entry with
            // condition 6, whatever its ConditionValue.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 6))
            {
                CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                data.Refresh();
                achievedAchievementList.Add(data);
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckGoToExpedition()
        {
            var achievedAchievementList = new List<AchievementData>();

            // Condition 7 completes on the first expedition event reported.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 7))
            {
                CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                data.Refresh();
                achievedAchievementList.Add(data);
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckPurchaseItem()
        {
            var achievedAchievementList = new List<AchievementData>();

            // Several entries sharing condition 8 all complete in the same call.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 8))
            {
                CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                data.Refresh();
                achievedAchievementList.Add(data);
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckSetSupportChara()
        {
            var achievedAchievementList = new List<AchievementData>();

            // Condition 9 completes as soon as any support character is set.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 9))
            {
                CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                data.Refresh();
                achievedAchievementList.Add(data);
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckReleaseSeal()
        {
            var achievedAchievementList = new List<AchievementData>();

            // Condition 10 completes on any seal release.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 10))
            {
                CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                data.Refresh();
                achievedAchievementList.Add(data);
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckBelongingsLvUp()
        {
            var achievedAchievementList = new List<AchievementData>();

            // Condition 11 completes on any belongings level up.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 11))
            {
                CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                data.Refresh();
                achievedAchievementList.Add(data);
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckAwakening()
        {
            var achievedAchievementList = new List<AchievementData>();

            // Condition 12 completes on any awakening.
            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 12))
            {
                CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                data.Refresh();
                achievedAchievementList.Add(data);
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckBackUp(int backUpCount)
        {
            var achievedAchievementList = new List<AchievementData>();

            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 15))
            {
                // Condition 15 compares the backup count. For example, ConditionValue 3 with a
                // backUpCount of 2 stays pending.
                if(data.Master.ConditionValue <= backUpCount)
                {
                    CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                    data.Refresh();
                    achievedAchievementList.Add(data);
                }
            }

            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }

        public void CheckBeatSuppressionEnemy(int suppressionEnemyId, int beatCount)
        {
            var achievedAchievementList = new List<AchievementData>();

            foreach(var data in achievementList.Where(x => !x.IsAchieved && x.IsValid && x.Master.ConditionId == 16))
            {
                if(data.Master.ConditionValue <= beatCount)
                {
                    // Here SubConditionValue selects a suppression enemy id, with 0 meaning any
                    // enemy. The count must also reach ConditionValue.
                    if(data.Master.SubConditionValue == 0 || data.Master.SubConditionValue == suppressionEnemyId)
                    {
                        CommonLibrary.GameManager.Instance.SetAchieved(data.Id);
                        data.Refresh();
                        achievedAchievementList.Add(data);
                    }
                }
            }
            
            if(achievedAchievementList.Count > 0)
            {
                OnAchieved(achievedAchievementList);
            }
        }
    }
}
