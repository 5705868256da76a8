/*
 * Joins one achievement's saved player record with its master definition for a single id, caching
 * both when constructed. Refresh later re-reads only the saved record after it changes.
 */
namespace Lorvolin
{
    public class AchievementData
    {
        private CommonLibrary.AchievedInfo achievedInfo;
        private Master.AchievementMaster.Param master;

        public AchievementData(int id)
        {
            achievedInfo = CommonLibrary.GameManager.Instance.GetAchievedInfoById(id);
            master = MasterDataManager.Instance.GetAchievementMasterById(id);
        }

        public int Id
        {
            get { return master.Id; }
        }

        public bool IsAchieved
        {
            // The existence of a record means achieved. Obtained is a separate flag on that
            // record.
            get { return achievedInfo != null; }
        }
        
        public bool IsObtained
        {
            get { return achievedInfo != null && achievedInfo.IsObtained; }
        }

        public bool IsAchievedButNotObtained
        {
            get { return IsAchieved && !IsObtained; }
        }

        public bool IsValid
        {
            get
            {
                // A TriggerId of 0 means there is no prerequisite. Otherwise the entry counts as
                // valid only once the achievement with that id is in the achieved list.
                var triggerId = master.TriggerId;
                return triggerId == 0 || CommonLibrary.GameManager.Instance.AchievedAchievementIdList.Contains(triggerId);
            }
        }

        public CommonLibrary.AchievedInfo AchievedInfo
        {
            get { return achievedInfo; }
        }

        public Master.AchievementMaster.Param Master
        {
            get { return master; }
        }

        public void Refresh()
        {
            // The master definition is fixed after construction, so only the saved record is
            // fetched again.
            achievedInfo = CommonLibrary.GameManager.Instance.GetAchievedInfoById(Master.Id);
        }
    }
}
