/*
 * Stores a Unity-serialized table of rows keyed by a TypeId and an Lv. Each row has an EffectId, a
 * float EffectValue, and up to six item costs held as numbered ItemId/ItemQuantity pairs. The
 * pairs are separate fields rather than an array, so code reading the costs has to address each
 * numbered property in turn. Unity saves the private [SerializeField] fields; the properties pass
 * values through, and SetData copies a whole row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class ProtectionJewelMaster : ScriptableObject
    {
        public List<Param> param = new();

		[System.Serializable]
        public class Param
        {
            /// <summary>
            /// No uniqueness is enforced on TypeId or Lv, and the list accepts duplicate rows.
            /// </summary>
            [SerializeField]
            private int typeId;
            public int TypeId
            {
                set { typeId = value; }
                get { return typeId; }
            }
            [SerializeField]
            private int lv;
            public int Lv
            {
                set { lv = value; }
                get { return lv; }
            }
            [SerializeField]
            private int effectId;
            public int EffectId
            {
                set { effectId = value; }
                get { return effectId; }
            }
            /// <summary>
            /// EffectValue is the only float column; every other numeric field in this row is an
            /// int.
            /// </summary>
            [SerializeField]
            private float effectValue;
            public float EffectValue
            {
                set { effectValue = value; }
                get { return effectValue; }
            }
            /// <summary>
            /// This is the first of six ItemId/ItemQuantity pairs. An id and the quantity with the
            /// same number belong together, and this class does not check that an unused slot has a
            /// zero quantity.
            /// </summary>
            [SerializeField]
            private int itemId1;
            public int ItemId1
            {
                set { itemId1 = value; }
                get { return itemId1; }
            }
            [SerializeField]
            private int itemQuantity1;
            public int ItemQuantity1
            {
                set { itemQuantity1 = value; }
                get { return itemQuantity1; }
            }
            [SerializeField]
            private int itemId2;
            public int ItemId2
            {
                set { itemId2 = value; }
                get { return itemId2; }
            }
            [SerializeField]
            private int itemQuantity2;
            public int ItemQuantity2
            {
                set { itemQuantity2 = value; }
                get { return itemQuantity2; }
            }
            [SerializeField]
            private int itemId3;
            public int ItemId3
            {
                set { itemId3 = value; }
                get { return itemId3; }
            }
            [SerializeField]
            private int itemQuantity3;
            public int ItemQuantity3
            {
                set { itemQuantity3 = value; }
                get { return itemQuantity3; }
            }
            [SerializeField]
            private int itemId4;
            public int ItemId4
            {
                set { itemId4 = value; }
                get { return itemId4; }
            }
            [SerializeField]
            private int itemQuantity4;
            public int ItemQuantity4
            {
                set { itemQuantity4 = value; }
                get { return itemQuantity4; }
            }
            [SerializeField]
            private int itemId5;
            public int ItemId5
            {
                set { itemId5 = value; }
                get { return itemId5; }
            }
            [SerializeField]
            private int itemQuantity5;
            public int ItemQuantity5
            {
                set { itemQuantity5 = value; }
                get { return itemQuantity5; }
            }
            [SerializeField]
            private int itemId6;
            public int ItemId6
            {
                set { itemId6 = value; }
                get { return itemId6; }
            }
            [SerializeField]
            private int itemQuantity6;
            public int ItemQuantity6
            {
                set { itemQuantity6 = value; }
                get { return itemQuantity6; }
            }

			/// <summary>
			/// Copies all sixteen fields. Adding a seventh pair means adding its fields, its
			/// properties and two lines here; otherwise SetData leaves the new slot unchanged in
			/// the target.
			/// </summary>
			public virtual void SetData(Param param)
            {
				typeId = param.typeId;
				lv = param.lv;
				effectId = param.effectId;
				effectValue = param.effectValue;
				// Copies the item pairs id then quantity for slots 1 through 6. Each value is a
				// plain copy, so the rows share no state.
				itemId1 = param.itemId1;
				itemQuantity1 = param.itemQuantity1;
				itemId2 = param.itemId2;
				itemQuantity2 = param.itemQuantity2;
				itemId3 = param.itemId3;
				itemQuantity3 = param.itemQuantity3;
				itemId4 = param.itemId4;
				itemQuantity4 = param.itemQuantity4;
				itemId5 = param.itemId5;
				itemQuantity5 = param.itemQuantity5;
				itemId6 = param.itemId6;
				itemQuantity6 = param.itemQuantity6;
            }
        }
    }
}
