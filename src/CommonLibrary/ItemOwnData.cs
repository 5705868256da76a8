/*
 * Holds an item id and a quantity, both stored in Define.GetXor form, with quantity changes kept
 * within 0 to MAX_OWN_ITEM_COUNT.
 */
using System;
using UnityEngine;

namespace CommonLibrary
{
    [Serializable]
    public class ItemOwnData
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private int quantity;

        public ItemOwnData(int id, int quantity)
        {
            this.Id = id;
            this.Quantity = quantity;
        }

        public int Id
        {
            get => Define.GetXor(id);
            private set => id = Define.GetXor(value);
        }

        public int Quantity
        {
            get => Define.GetXor(quantity);
            private set => quantity = Define.GetXor(value);
        }

        /// <summary>
        /// Adds first and clamps after. Example: if MAX_OWN_ITEM_COUNT were 99, holding 95 and
        /// adding 10 gives 105, then 99.
        /// </summary>
        public void IncreaseQuantity(int amount)
        {
            Quantity += amount;

            if (Quantity > Define.MAX_OWN_ITEM_COUNT)
            {
                Quantity = Define.MAX_OWN_ITEM_COUNT;
            }
        }

        /// <summary>
        /// Subtracting more than is held leaves 0. Example: 5 minus 8 gives -3, then 0.
        /// </summary>
        public void DecreaseQuantity(int amount)
        {
            Quantity -= amount;
            
            if (Quantity < 0)
            {
                Quantity = 0;
            }
        }
    }
}
