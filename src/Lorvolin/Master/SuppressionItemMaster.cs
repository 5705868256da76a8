/*
 * Holds a Unity-serialized list of rows linking an Id to an ItemId with a Quantity and an int
 * Percent. The private fields are the saved data, the properties pass them through unchecked, and
 * SetData copies all four ints from another row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class SuppressionItemMaster : ScriptableObject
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
            [SerializeField]
            private int itemId;
            public int ItemId
            {
                set { itemId = value; }
                get { return itemId; }
            }
            [SerializeField]
            private int quantity;
            public int Quantity
            {
                set { quantity = value; }
                get { return quantity; }
            }
            /// <summary>
            /// Percent is a raw int; no clamp to any range is applied here.
            /// </summary>
            [SerializeField]
            private int percent;
            public int Percent
            {
                set { percent = value; }
                get { return percent; }
            }

			public virtual void SetData(Param param)
            {
				id = param.id;
				itemId = param.itemId;
				quantity = param.quantity;
				percent = param.percent;
            }
        }
    }
}
