/*
 * Wraps BGM master rows for the UI, and selects and plays background music. BgmData looks up one
 * master row by id and derives unlock, now-playing and type-label state from GameManager.
 * BgmManager builds the list of unlocked type-2 tracks, chooses a specific, random or title track,
 * and hands the resource name to ResourceLoader, whose callback passes the loaded clip to
 * SoundManager.
 */
using System.Collections.Generic;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
    public class BgmData
    {

        BgmMaster.Param master;

        public BgmData(int id)
        {
            master = MasterDataManager.Instance.GetBgmMasterById(id);
        }

        /// <summary>
        /// わかりきった名前をつけました、申し訳ありません
        /// </summary>
        public bool IsPlayable
        {
            get
            {
                // Unlocked rows are always playable. Locked rows become playable only when their
                // Id is in the player's unlocked id list.
                if (!master.Locked) return true;
                var unlockedBgmIdList = CommonLibrary.GameManager.Instance.UnLockedBgmIdList;
                return unlockedBgmIdList.Contains(master.Id);
            }
        }

        public BgmMaster.Param Master { get { return master; } }
        public int Id { get { return master.Id; } }
        public bool IsPlaying { get { return Id == CommonLibrary.GameManager.Instance.PlayerInfo.PlayingBgmId; } }

        public bool IsTitleBgm { get { return (this.Master.BgmType == Define.BGM_TYPE.TITLE); } }

        /// <summary>
        /// Any type other than TITLE is labelled battle, so a new BGM type would also show as
        /// battle.
        /// </summary>
        public string BgmTypeString { get { return IsTitleBgm ? "タイトル" : "バトル"; } }
    }
}

namespace Lorvolin
{
    public class BgmManager : SingletonClass<BgmManager>
    {
        public List<BgmMaster.Param> PlayableBattleBgmMasterList
        {
            get
            {
                var unlockedBgmIdList = CommonLibrary.GameManager.Instance.UnLockedBgmIdList;
                // Rebuilt from master data on every access, so newly unlocked ids show up at once.
                // The second filter reduces to "not locked, or id unlocked".
                return MasterDataManager.Instance.BgmMaster.param
                        .Where(x => x.BgmType == 2)
                        .Where(x => !x.Locked || x.Locked && unlockedBgmIdList.Contains(x.Id))
                        .ToList();
            }
        }

        public void PlayBgm(int id)
        {
            // An id of 0 asks for a random playable track. Any other id is looked up directly and
            // does not go through the lock check.
            if (id == 0)
            {
                PlayRandomBgm();
            }
            else
            {
                PlaySpecificBgm(id);
            }
        }

        public void PlayTitleBgm()
        {
            var bgmMaster = MasterDataManager.Instance.GetTitleBgmMaster();
            PlayBgmByMaster(bgmMaster);
        }

        private void PlaySpecificBgm(int id)
        {
            var bgmMaster = MasterDataManager.Instance.GetBgmMasterById(id);
            PlayBgmByMaster(bgmMaster);
        }

        private void PlayRandomBgm()
        {
            var bgmMaster = GetRandomBgm();
            PlayBgmByMaster(bgmMaster);
        }

        /// <summary>
        /// ランダムで
        /// </summary>
        private BgmMaster.Param GetRandomBgm()
        {
            var playableBgmList = PlayableBattleBgmMasterList;
            // The int overload of Random.Range excludes its upper bound. With 3 playable tracks
            // the index is 0, 1 or 2.
            var randomIndex = UnityEngine.Random.Range(0, playableBgmList.Count());
            return playableBgmList[randomIndex];
        }

        private void PlayBgmByMaster(BgmMaster.Param bgmMaster)
        {
            // A missing master row plays nothing and keeps the current BGM. Playback starts only
            // when the load callback fires.
            if (bgmMaster != null)
            {
                ResourceLoader.LoadBgm(bgmMaster.ResourceName, bgm =>
                {
                    SoundManager.Instance.PlayBgm(bgm);
                });
            }
        }

    }   
}
