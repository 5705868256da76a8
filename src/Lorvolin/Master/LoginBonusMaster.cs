/*
 * Holds a Unity-serialized list of login-bonus rows under their own Ids. Each row gives a
 * TotalLoginDays value and a reward described by BonusType, BonusId and Quantity. The private
 * fields are the saved data; the properties expose them unchecked, and SetData copies one row onto
 * another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class LoginBonusMaster : ScriptableObject
    {
        public List<Param> param = new();

		[System.Serializable]
        public class Param
        {
            [SerializeField]
            private int id;
            public int Id
            {
                set { id = value; }
                get { return id; }
            }
            /// <summary>
            /// Rows are not sorted or de-duplicated here, so two rows may carry the same
            /// TotalLoginDays.
            /// </summary>
            [SerializeField]
            private int totalLoginDays;
            public int TotalLoginDays
            {
                set { totalLoginDays = value; }
                get { return totalLoginDays; }
            }
            [SerializeField]
            private int bonusType;
            public int BonusType
            {
                set { bonusType = value; }
                get { return bonusType; }
            }
            [SerializeField]
            private int bonusId;
            public int BonusId
            {
                set { bonusId = value; }
                get { return bonusId; }
            }
            [SerializeField]
            private int quantity;
            public int Quantity
            {
                set { quantity = value; }
                get { return quantity; }
            }

			/// <summary>
			/// Copies all five ints by value.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				totalLoginDays = param.totalLoginDays;
				bonusType = param.bonusType;
				bonusId = param.bonusId;
				quantity = param.quantity;
            }
        }
    }
}
