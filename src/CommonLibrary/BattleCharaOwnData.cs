/*
 * Keeps one owned battle character's progress as Unity-serializable fields. Every int and long
 * field holds its value run through Define.GetXor or GetXorL, and each property runs it through
 * that call again on read and write. The setters are private, so outside code changes state
 * through LvUp and the Increase methods, which raise a value only while it is below a Define
 * limit. Skill levels come from cumulative use counts with triangular thresholds. Attendant slots
 * pair an open flag with an id. Expedition state is a place id, an end time in ticks and a
 * finished flag, moved between states by SetExpedition, SetExpeditionFinished and ClearExpedition.
 */
using System;
using UnityEngine;

namespace CommonLibrary
{
    [Serializable]
    public class BattleCharaOwnData
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private int lv;
        [SerializeField]
        private int limitBreakCount;
        [SerializeField]
        private int attack2UsedCount;
        [SerializeField]
        private int attack2Lv;
        [SerializeField]
        private int attack3UsedCount;
        [SerializeField]
        private int attack3Lv;
        [SerializeField]
        private bool isAttendant1Open;
        [SerializeField]
        private int attendant1Id;
        [SerializeField]
        private bool isAttendant2Open;
        [SerializeField]
        private int attendant2Id;
        [SerializeField]
        private int sealReleasedCount;
        [SerializeField]
        private int belongingsLv;
        [SerializeField]
        private int belongingsCount;
        [SerializeField]
        private int expeditingId;
        [SerializeField]
        private long expeditionEndTime;
        [SerializeField]
        private bool isExpeditionFinished;

        [SerializeField]
        private int reviveCount;

        [SerializeField]
        private int protectionLv;

        /// <summary>
        /// Gives the id a starting state: levels at 1 and protection at 0, counts and ids at 0,
        /// both attendant slots closed and no expedition. Writing through the setters stores each
        /// zero in its encoded form rather than as a raw 0.
        /// </summary>
        public BattleCharaOwnData(int id)
        {
            Id = id;
            Lv = 1;
            LimitBreakCount = 0;
            Attack2UsedCount = 0;
            Attack2Lv = 1;
            Attack3UsedCount = 0;
            Attack3Lv = 1;
            isAttendant1Open = false;
            Attendant1Id = 0;
            isAttendant2Open = false;
            Attendant2Id = 0;
            SealReleasedCount = 0;
            BelongingsLv = 1;
            BelongingsCount = 0;
            ExpeditingId = 0;
            ExpeditionEndTime = 0;
            isExpeditionFinished = false;
            ReviveCount = 0;
            ProtectionLv = 0;
        }

        /// <summary>
        /// Runs the id-only constructor first. BelongingsCount and the expedition fields have no
        /// parameter here, so they keep its zero values. Everything else is overwritten with the
        /// given values, with no range check.
        /// </summary>
        public BattleCharaOwnData(int id, int lv, int limitBreakCount, int attack2Lv, int attack2UsedCount, int attack3Lv, int attack3UsedCount, bool isAttendant1Open, int attendant1Id,
            bool isAttendant2Open, int attendant2Id, int sealReleasedCount, int belongingsLv, int reviveCount, int protectionLv) : this(id)
        {
            Lv = lv;
            LimitBreakCount = limitBreakCount;

            Attack2UsedCount = attack2UsedCount;
            Attack2Lv = attack2Lv;

            Attack3UsedCount = attack3UsedCount;
            Attack3Lv = attack3Lv;

            this.isAttendant1Open = isAttendant1Open;
            Attendant1Id = attendant1Id;
            this.isAttendant2Open = isAttendant2Open;
            Attendant2Id = attendant2Id;

            SealReleasedCount = sealReleasedCount;
            BelongingsLv = belongingsLv;

            ReviveCount = reviveCount;

            ProtectionLv = protectionLv;

            isExpeditionFinished = false;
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

        public int Attack2UsedCount
        {
            get => Define.GetXor(attack2UsedCount);
            private set => attack2UsedCount = Define.GetXor(value);
        }

        public int Attack2Lv
        {
            get => Define.GetXor(attack2Lv);
            private set => attack2Lv = Define.GetXor(value);
        }

        public int Attack3UsedCount
        {
            get => Define.GetXor(attack3UsedCount);
            private set => attack3UsedCount = Define.GetXor(value);
        }

        public int Attack3Lv
        {
            get => Define.GetXor(attack3Lv);
            private set => attack3Lv = Define.GetXor(value);
        }

        public bool IsAttendant1Open => isAttendant1Open;

        public int Attendant1Id
        {
            get => Define.GetXor(attendant1Id);
            private set => attendant1Id = Define.GetXor(value);
        }

        public bool IsAttendant2Open => isAttendant2Open;

        public int Attendant2Id
        {
            get => Define.GetXor(attendant2Id);
            private set => attendant2Id = Define.GetXor(value);
        }

        public int SealReleasedCount
        {
            get => Define.GetXor(sealReleasedCount);
            private set => sealReleasedCount = Define.GetXor(value);
        }

        public int BelongingsLv
        {
            get => Define.GetXor(belongingsLv);
            private set => belongingsLv = Define.GetXor(value);
        }

        public int BelongingsCount
        {
            get => Define.GetXor(belongingsCount);
            private set => belongingsCount = Define.GetXor(value);
        }

        public int ExpeditingId
        {
            get => Define.GetXor(expeditingId);
            private set => expeditingId = Define.GetXor(value);
        }

        public long ExpeditionEndTime
        {
            get => Define.GetXorL(expeditionEndTime);
            private set => expeditionEndTime = Define.GetXorL(value);
        }

        public bool IsExpeditionFinished => isExpeditionFinished;

        /// <summary>
        /// An expedition counts as running while a positive place id is set, whether or not its end
        /// time has passed. ClearExpedition sets the id back to 0.
        /// </summary>
        public bool IsExpediting => ExpeditingId > 0;

        public int ReviveCount
        {
            get
            {
                // A raw zero is the int default, left when the field was never written through the
                // setter. It is replaced by the encoded 0 so the read below yields 0.
                if (reviveCount == 0)
                {
                    reviveCount = Define.GetXor(0);
                }
                
                int xorReviveCount = Define.GetXor(reviveCount);
                // Stored values above MAX_REVIVE_COUNT read as the maximum, so the check in
                // IncreaseReviveCount stops further increments at the cap.
                return xorReviveCount > Define.MAX_REVIVE_COUNT ? Define.MAX_REVIVE_COUNT : xorReviveCount;
            }
            private set => reviveCount = Define.GetXor(value);
        }

        public int ProtectionLv
        {
            get
            {
                // Same handling of a never-written field as in ReviveCount: the raw default is
                // swapped for the encoded 0 before decoding.
                if (protectionLv == 0)
                {
                    protectionLv = Define.GetXor(0);
                }
                var xoredProtectionLv = Define.GetXor(protectionLv);
                // Clamped at both ends, so a stored negative value reads as 0 and one above
                // MAX_PROTECTION_LV reads as the maximum, which IsProtectionLvMax relies on.
                return Mathf.Clamp(xoredProtectionLv, 0, Define.MAX_PROTECTION_LV);
            }
            private set => protectionLv = Define.GetXor(value);
        }

        public bool IsProtectionLvMax => ProtectionLv >= Define.MAX_PROTECTION_LV;

        /// <summary>
        /// The ticks come from local DateTime.Now in SetExpedition. After ClearExpedition the value
        /// is 0, which converts to DateTime.MinValue.
        /// </summary>
        public DateTime ExpeditionEndDateTime => new DateTime(ExpeditionEndTime);

        /// <summary>
        /// Reaching level L from 1 takes 1 + 2 + ... + (L - 1) = L(L-1)/2 uses, so subtracting that
        /// from the total leaves the uses made at the current level. Example: Lv 3 with 4 total
        /// uses gives 4 - 3 = 1. L(L-1) is always even, so the float division drops no fraction.
        /// </summary>
        public int Attack2UsedCountInNowLv => Attack2UsedCount - (int) (Attack2Lv * (Attack2Lv - 1) / 2f);

        public int Attack3UsedCountInNowLv => Attack3UsedCount - (int) (Attack3Lv * (Attack3Lv - 1) / 2f);

        /// <summary>
        /// Counts open slots only, whether or not an attendant id is set in them.
        /// </summary>
        public int AttendantSlotCount
        {
            get
            {
                if (IsAttendant1Open && IsAttendant2Open)
                {
                    return 2;
                }
                
                if (IsAttendant1Open || IsAttendant2Open)
                {
                    return 1;
                }

                return 0;
            }
        }

        public int MaxLv => Define.GetBattleCharaLimitBreakCountMaxLv(LimitBreakCount);

        /// <summary>
        /// Raises Lv by one per call and does nothing at MaxLv. MaxLv is derived from
        /// LimitBreakCount, so a limit break is what raises this cap.
        /// </summary>
        public void LvUp()
        {
            if (Lv < MaxLv)
            {
                Lv++;
            }
        }
        
        /// <summary>
        /// 技の使用回数を増やす
        /// </summary>
        public bool IncreaseSkillUsedCount(BattleAttackType attackType)
        {
            // Adds one use and promotes the level once the uses made at the current level equal
            // that level, so level L needs L uses. Example from Lv 1 with 0 uses: the first use
            // gives Lv 2, uses 2 and 3 give Lv 3, and uses 4 to 6 give Lv 4. Returns true only on
            // a promotion. At SKILL_MAX_LV the count stops growing, and attack types other than
            // Skill and SpecialSkill change nothing.
            switch (attackType)
            {
                case BattleAttackType.Skill:
                    if (Attack2Lv < Define.SKILL_MAX_LV)
                    {
                        Attack2UsedCount++;
                        
                        if (Attack2UsedCountInNowLv == Attack2Lv)
                        {
                            Attack2Lv++;

                            return true;
                        }
                    }
                    break;
                case BattleAttackType.SpecialSkill:
                    if (Attack3Lv < Define.SKILL_MAX_LV)
                    {
                        Attack3UsedCount++;

                        if (Attack3UsedCountInNowLv == Attack3Lv)
                        {
                            Attack3Lv++;

                            return true;
                        }
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Uses the same triangular offset as Attack2UsedCountInNowLv but for any given lv, so it
        /// can report the count against a level other than the current one. Other attack types
        /// return 0.
        /// </summary>
        public int GetSkillUsedCountInLv(int lv, BattleAttackType attackType)
        {
            switch (attackType)
            {
                case BattleAttackType.Skill:
                    return Attack2UsedCount - (int) (lv * (lv - 1) / 2f);
                case BattleAttackType.SpecialSkill:
                    return Attack3UsedCount - (int) (lv * (lv - 1) / 2f);
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Index 0 is the first slot and 1 the second, and any other index is ignored. Opening a
        /// slot assigns no one to it.
        /// </summary>
        public void OpenAttendantSlot(int slotIndex)
        {
            switch (slotIndex)
            {
                case 0:
                    isAttendant1Open = true;
                    break;
                case 1:
                    isAttendant2Open = true;
                    break;
            }
        }

        /// <summary>
        /// Writes the id whether or not the slot is open. Same index rule as OpenAttendantSlot. An
        /// id of 0 marks an empty slot, which is what DetachSpecificAttendant writes.
        /// </summary>
        public void SetAttendant(int slotIndex, int supportCharaId)
        {
            switch (slotIndex)
            {
                case 0:
                    Attendant1Id = supportCharaId;
                    break;
                case 1:
                    Attendant2Id = supportCharaId;
                    break;
            }
        }

        /// <summary>
        /// Both slots are checked independently, so an id set in both is cleared from both.
        /// </summary>
        public void DetachSpecificAttendant(int supportCharaId)
        {
            if (Attendant1Id == supportCharaId)
            {
                Attendant1Id = 0;
            }

            if (Attendant2Id == supportCharaId)
            {
                Attendant2Id = 0;
            }
        }

        /// <summary>
        /// Every call made at the cap grants one more bonus item, so repeated calls keep adding one
        /// each.
        /// </summary>
        public void IncreaseLimitBreakCount()
        {
            if (LimitBreakCount < Define.MAX_BATTLECHARA_LIMITBREAK_COUNT)
            {
                LimitBreakCount++;
            }
            else
            {
                // 上限を超えた分はアイテムに変換
                GameManager.Instance.AddItemOwnData(Define.MAX_LIMITBREAK_BONUS_ITEM_ID, 1);
            }
        }

        public void IncreaseReleaseSealCount()
        {
            if (SealReleasedCount < Define.MAX_RELEASE_SEAL_LV)
            {
                SealReleasedCount++;
            }
        }

        public void IncreaseBelongingsLv()
        {
            if (BelongingsLv < Define.MAX_BELONGINGS_LV)
            {
                BelongingsLv++;
            }
        }

        /// <summary>
        /// Reviving resets Lv to 1. Both the increment and the reset happen only while ReviveCount
        /// is below MAX_REVIVE_COUNT, so a call at the cap changes nothing.
        /// </summary>
        public void IncreaseReviveCount()
        {
            if (ReviveCount < Define.MAX_REVIVE_COUNT)
            {
                ReviveCount++;
                Lv = 1;
            }
        }

        public void IncreaseProtectionLv()
        {
            if (!IsProtectionLvMax)
            {
                ProtectionLv++;
            }
        }

        /// <summary>
        /// 遠征を設定
        /// </summary>
        public void SetExpedition(int expeditionPlaceId, int expeditionTime)
        {
            // expeditionTime is in seconds, and the end time is stored as local DateTime.Now
            // ticks. The finished flag is reset so a character can be sent out again after a
            // previous expedition.
            ExpeditingId = expeditionPlaceId;
            ExpeditionEndTime = DateTime.Now.AddSeconds(expeditionTime).Ticks;
            isExpeditionFinished = false;
        }

        /// <summary>
        /// 遠征が終了したフラグを立てる
        /// </summary>
        public void SetExpeditionFinished()
        {
            isExpeditionFinished = true;
        }

        /// <summary>
        /// 遠征の情報を解除（遠征場所、終了時間、終了フラグ等）
        /// </summary>
        public void ClearExpedition()
        {
            ExpeditingId = 0;
            ExpeditionEndTime = 0;
            isExpeditionFinished = false;
        }

        /// <summary>
        /// Skill entries print total use count and level as count/level. The open flags, seal,
        /// belongings, revive, protection and expedition data are left out.
        /// </summary>
        public override string ToString()
        {
            return $"ID:{Id},Lv:{Lv},LimitBreak:{LimitBreakCount},Attack2:{Attack2UsedCount}/{Attack2Lv},Attack3:{Attack3UsedCount}/{Attack3Lv},AttendantId:{Attendant1Id},{Attendant2Id},";
        }
    }
}
