/*
 * Tracks one id's cooldown end, held as local DateTime ticks, and a beat counter, both stored in
 * Define.GetXor or GetXorL form. UpdateCooltimeEndTime replaces the end time as a whole, while the
 * counter only rises by one per IncrementBeatCount.
 */
using System;
using UnityEngine;

namespace CommonLibrary
{
    [Serializable]
    public class SuppressionInfo
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private long cooltimeEndTime;
        [SerializeField]
        private int beatCount;

        public SuppressionInfo(int id, long cooltimeEndTime, int beatCount)
        {
            Id = id;
            CooltimeEndTime = cooltimeEndTime;
            BeatCount = beatCount;
        }

        public int Id
        {
            get => Define.GetXor(id);
            private set => id = Define.GetXor(value);
        }

        public long CooltimeEndTime
        {
            get => Define.GetXorL(cooltimeEndTime);
            private set => cooltimeEndTime = Define.GetXorL(value);
        }

        public int BeatCount
        {
            get => Define.GetXor(beatCount);
            private set => beatCount = Define.GetXor(value);
        }
        
        public DateTime CooltimeEndDateTime => new DateTime(CooltimeEndTime);

        /// <summary>
        /// Includes the end instant. RestTime turns negative once the end has passed, so reading it
        /// after the cooldown gives a negative span.
        /// </summary>
        public bool IsWithInCooltime => DateTime.Now <= CooltimeEndDateTime;

        public TimeSpan RestTime => CooltimeEndDateTime - DateTime.Now;

        public void UpdateCooltimeEndTime(long cooltimeEndTime)
        {
            CooltimeEndTime = cooltimeEndTime;
        }

        public void IncrementBeatCount()
        {
            BeatCount++;
        }
    }
}
