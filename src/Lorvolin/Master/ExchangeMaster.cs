/*
 * Holds a Unity-serialized list of exchange rows under their own Ids. Each row pairs a cost
 * (RequiredItemId and RequiredQuantity) with a result described by ProductType, ProductId and
 * Quantity. Unity saves the private fields; the properties pass values through without validation,
 * and SetData copies one row onto another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class ExchangeMaster : ScriptableObject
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
            private int requiredItemId;
            public int RequiredItemId
            {
                set { requiredItemId = value; }
                get { return requiredItemId; }
            }
            [SerializeField]
            private int requiredQuantity;
            public int RequiredQuantity
            {
                set { requiredQuantity = value; }
                get { return requiredQuantity; }
            }
            /// <summary>
            /// ProductType and ProductId are separate ints. This class does not check that the pair
            /// names anything, and it stores a zero or negative quantity as given.
            /// </summary>
            [SerializeField]
            private int productType;
            public int ProductType
            {
                set { productType = value; }
                get { return productType; }
            }
            [SerializeField]
            private int productId;
            public int ProductId
            {
                set { productId = value; }
                get { return productId; }
            }
            [SerializeField]
            private int quantity;
            public int Quantity
            {
                set { quantity = value; }
                get { return quantity; }
            }

			/// <summary>
			/// Copies all six ints, so the target becomes an independent duplicate of the source.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				requiredItemId = param.requiredItemId;
				requiredQuantity = param.requiredQuantity;
				productType = param.productType;
				productId = param.productId;
				quantity = param.quantity;
            }
        }
    }
}
