/*
 * Keeps one owned support character's level, limit break count and two flags, with the ints stored
 * in Define.GetXor form and decoded by the properties. The setters are private. LvUp raises Lv up
 * to a cap that Define derives from LimitBreakCount. IncreaseLimitBreakCount raises that count up
 * to MAX_SUPPORTCHARA_LIMITBREAK_COUNT, and beyond it grants one MAX_LIMITBREAK_BONUS_ITEM_ID item
 * per call through GameManager.Instance.
 */
using System;
using UnityEngine;

namespace CommonLibrary
{
    [Serializable]
    public class SupportCharaOwnData
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private int lv;
        [SerializeField]
        private int limitBreakCount;
        [SerializeField]
        private bool isSecondEffectOpen;
        [SerializeField]
        private bool isEvolved;

        public SupportCharaOwnData(int id)
        {
            Id = id;
            Lv = 1;
            LimitBreakCount = 0;
            isSecondEffectOpen = false;
            isEvolved = false;
        }

        /// <summary>
        /// Runs the id-only constructor first, then overwrites level, count and flags with the
        /// given values, with no range check.
        /// </summary>
        public SupportCharaOwnData(int id, int lv, int limitBreakCount, bool isSecondEffectOpen, bool isEvolved) : this(id)
        {
            Lv = lv;
            LimitBreakCount = limitBreakCount;
            this.isSecondEffectOpen = isSecondEffectOpen;
            this.isEvolved = isEvolved;
        }

        public int Id
        {
            get => Define.GetXor(id);
            private set => id = Define.GetXor(value);
        }

        public int Lv
        {
            get => Define.GetXor(lv);
            private set => lv = Define.GetXor(value);
        }

        public int LimitBreakCount
        {
            get => Define.GetXor(limitBreakCount);
            private set => limitBreakCount = Define.GetXor(value);
        }

        public bool IsSecondEffectOpen => isSecondEffectOpen;

        public bool IsEvolved => isEvolved;

        public int MaxLv => Define.GetSupportCharaLimitBreakCountMaxLv(LimitBreakCount);

        public void LvUp()
        {
            if (Lv < MaxLv)
            {
                Lv++;
            }
        }

        /// <summary>
        /// ReleaseSecondEffect and SetEvolved only set their flags, and nothing here clears them.
        /// </summary>
        public void ReleaseSecondEffect()
        {
            isSecondEffectOpen = true;
        }

        public void SetEvolved()
        {
            isEvolved = true;
        }

        public void IncreaseLimitBreakCount()
        {
            if (LimitBreakCount < Define.MAX_SUPPORTCHARA_LIMITBREAK_COUNT)
            {
                LimitBreakCount++;
            }
            else
            {
                // 上限を超えた分はアイテムに変換
                GameManager.Instance.AddItemOwnData(Define.MAX_LIMITBREAK_BONUS_ITEM_ID, 1);
            }
        }
    }
}
