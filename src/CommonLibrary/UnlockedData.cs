/*
 * Records an id, stored in Define.GetXor form, together with an UnlockDataType kept as given. Both
 * are fixed at construction, and IsBgm tests whether the type is Bgm.
 */
using System;
using UnityEngine;

namespace CommonLibrary
{
    [Serializable]
    public class UnlockedData
    {
        [SerializeField]
        private UnlockDataType unlockDataType;
        [SerializeField]
        private int id;

        public UnlockedData(int id, UnlockDataType unlockDataType)
        {
            Id = id;
            this.unlockDataType = unlockDataType;
        }

        public int Id
        {
            get => Define.GetXor(id);
            private set => id = Define.GetXor(value);
        }

        public UnlockDataType UnlockDataType => unlockDataType;
        public bool IsBgm => unlockDataType == CommonLibrary.UnlockDataType.Bgm;
    }
}
