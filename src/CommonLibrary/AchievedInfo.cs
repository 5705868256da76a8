/*
 * Pairs an id with an obtained flag, and Unity serializes both fields. The id field holds the
 * value run through Define.GetXor, and the getter runs it through the same call again to read it.
 * SetObtained turns the flag on, and nothing here turns it off.
 */
using System;
using UnityEngine;

namespace CommonLibrary
{
    [Serializable]
    public class AchievedInfo
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private bool isObtained;

        public AchievedInfo(int id, bool isObtained)
        {
            Id = id;
            this.isObtained = isObtained;
        }

        public int Id
        {
            get => Define.GetXor(id);
            private set => id = Define.GetXor(value);
        }

        public bool IsObtained => isObtained;

        public void SetObtained()
        {
            isObtained = true;
        }
    }
}
