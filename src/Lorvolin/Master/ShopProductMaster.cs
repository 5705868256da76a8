/*
 * Keeps a Unity-serialized list of shop rows. Each Param has an Id, a ShopType, a product
 * described by ProductType, ProductId and Quantity, an int Price and a string StoreProductId.
 * Unity saves the private [SerializeField] fields; the properties give unchecked access, and
 * SetData copies a whole row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class ShopProductMaster : ScriptableObject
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
            private int shopType;
            public int ShopType
            {
                set { shopType = value; }
                get { return shopType; }
            }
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
            /// Price is an int with no lower bound here, so zero or negative values are stored
            /// unchanged.
            /// </summary>
            [SerializeField]
            private int price;
            public int Price
            {
                set { price = value; }
                get { return price; }
            }
            /// <summary>
            /// This is the only string column. A row may leave it null or empty, since nothing here
            /// requires a value.
            /// </summary>
            [SerializeField]
            private string storeProductId;
            public string StoreProductId
            {
                set { storeProductId = value; }
                get { return storeProductId; }
            }

			/// <summary>
			/// Copies all seven fields; the string is shared by reference.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				shopType = param.shopType;
				productType = param.productType;
				productId = param.productId;
				quantity = param.quantity;
				price = param.price;
				storeProductId = param.storeProductId;
            }
        }
    }
}
