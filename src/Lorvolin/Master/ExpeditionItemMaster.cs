/*
 * Stores a Unity-serialized list of rows that tie a PlaceId to an ItemId with a Percent and a
 * MaxQuantity. Several rows can share one PlaceId, since nothing here enforces uniqueness. The
 * private fields hold the saved data, and SetData copies a row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class ExpeditionItemMaster : ScriptableObject
    {
        public List<Param> param = new();

		[System.Serializable]
        public class Param
        {
            [SerializeField]
            private int placeId;
            public int PlaceId
            {
                set { placeId = value; }
                get { return placeId; }
            }
            [SerializeField]
            private int itemId;
            public int ItemId
            {
                set { itemId = value; }
                get { return itemId; }
            }
            /// <summary>
            /// Percent is a plain int with no clamp, so a value outside any expected range is kept
            /// as entered.
            /// </summary>
            [SerializeField]
            private int percent;
            public int Percent
            {
                set { percent = value; }
                get { return percent; }
            }
            [SerializeField]
            private int maxQuantity;
            public int MaxQuantity
            {
                set { maxQuantity = value; }
                get { return maxQuantity; }
            }

			public virtual void SetData(Param param)
            {
				placeId = param.placeId;
				itemId = param.itemId;
				percent = param.percent;
				maxQuantity = param.maxQuantity;
            }
        }
    }
}
