/*
 * Stores achievement rows in a ScriptableObject asset as a list of Param records, each with an id,
 * a trigger id, text, condition values, reward fields and an order number. The fields are private
 * but marked [SerializeField], so Unity saves them with the asset while code reads and writes them
 * through plain properties that check nothing. SetData overwrites every field of one row with the
 * values of another row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class AchievementMaster : ScriptableObject
    {
        /// <summary>
        /// Starts as an empty list, so a new asset reports zero rows rather than null. Nothing here
        /// sorts the rows or deduplicates them by Id or OrderNo.
        /// </summary>
        public List<Param> param = new List<Param>();



        /// <summary>
        /// Marked [System.Serializable] so that Unity can store instances inside the param list;
        /// without it the rows would not be saved with the asset.
        /// </summary>
        [System.Serializable]
        public class Param
        {
            [SerializeField]
            int id;
            [SerializeField]
            int triggerId;
            [SerializeField]
            string name;
            [SerializeField]
            string description;
            [SerializeField]
            int conditionId;
            /// <summary>
            /// conditionValue and subConditionValue are two independent ints stored beside
            /// conditionId; this class only stores them and gives them no meaning.
            /// </summary>
            [SerializeField]
            int conditionValue;
            [SerializeField]
            int subConditionValue;
            /// <summary>
            /// The reward is held as three ints, a type, an id and a quantity, and SetData copies
            /// all three unchanged.
            /// </summary>
            [SerializeField]
            int rewardType;
            [SerializeField]
            int rewardId;
            [SerializeField]
            int rewardQuantity;
            [SerializeField]
            int orderNo;

            #region property
            /// <summary>
            /// Each property in this region is a direct get and set over its field with no range
            /// check, so a negative id or quantity is stored as given.
            /// </summary>
            public int Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    id = value;
                }
            }
            public int TriggerId
            {
                get
                {
                    return this.triggerId;
                }
                set
                {
                    triggerId = value;
                }
            }
            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    name = value;
                }
            }
            public string Description
            {
                get
                {
                    return this.description;
                }
                set
                {
                    description = value;
                }
            }
            public int ConditionId
            {
                get
                {
                    return this.conditionId;
                }
                set
                {
                    conditionId = value;
                }
            }
            public int ConditionValue
            {
                get
                {
                    return this.conditionValue;
                }
                set
                {
                    conditionValue = value;
                }
            }
            public int SubConditionValue
            {
                get
                {
                    return this.subConditionValue;
                }
                set
                {
                    subConditionValue = value;
                }
            }
            public int RewardType
            {
                get
                {
                    return this.rewardType;
                }
                set
                {
                    rewardType = value;
                }
            }
            public int RewardId
            {
                get
                {
                    return this.rewardId;
                }
                set
                {
                    rewardId = value;
                }
            }
            public int RewardQuantity
            {
                get
                {
                    return this.rewardQuantity;
                }
                set
                {
                    rewardQuantity = value;
                }
            }
            public int OrderNo
            {
                get
                {
                    return this.orderNo;
                }
                set
                {
                    orderNo = value;
                }
            }
            #endregion

            /// <summary>
            /// SetData
            /// </summary>
            /// <param name="param"></param>
            public virtual void SetData(Param param)
            {
                // Copies each of the eleven fields straight across. The ints are copied as values,
                // and the two strings share their reference, which is harmless because strings are
                // immutable. Reading param's private fields works because both objects are Param.
                // A null param throws a NullReferenceException on this first line, before anything
                // is changed.
                this.id = param.id;
                this.triggerId = param.triggerId;
                this.name = param.name;
                this.description = param.description;
                this.conditionId = param.conditionId;
                this.conditionValue = param.conditionValue;
                this.subConditionValue = param.subConditionValue;
                this.rewardType = param.rewardType;
                this.rewardId = param.rewardId;
                this.rewardQuantity = param.rewardQuantity;
                this.orderNo = param.orderNo;

            }
        }
    }
}
