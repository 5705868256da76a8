/*
 * Holds a Unity-serialized table of support-character rows. Each row has an Id, four strings
 * (Name, ShortName, ResourceName, Illust), a Species int, two effect groups, an AwakeningItemId
 * with its quantity, and an int EvolveToCharaId. The private [SerializeField] fields are what
 * Unity saves in the asset, the public properties expose them without checks, and SetData copies a
 * whole row from another Param.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class SupportCharaMaster : ScriptableObject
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
            private string name;
            public string Name
            {
                set { name = value; }
                get { return name; }
            }
            [SerializeField]
            private string shortName;
            public string ShortName
            {
                set { shortName = value; }
                get { return shortName; }
            }
            [SerializeField]
            private string resourceName;
            public string ResourceName
            {
                set { resourceName = value; }
                get { return resourceName; }
            }
            [SerializeField]
            private int species;
            public int Species
            {
                set { species = value; }
                get { return species; }
            }
            /// <summary>
            /// Effect group 1 is Effect1, Effect1Target, an int InitEffect1 and a float
            /// Effect1UpRate; group 2 below repeats the same four columns.
            /// </summary>
            [SerializeField]
            private int effect1;
            public int Effect1
            {
                set { effect1 = value; }
                get { return effect1; }
            }
            [SerializeField]
            private int effect1Target;
            public int Effect1Target
            {
                set { effect1Target = value; }
                get { return effect1Target; }
            }
            [SerializeField]
            private int initEffect1;
            public int InitEffect1
            {
                set { initEffect1 = value; }
                get { return initEffect1; }
            }
            /// <summary>
            /// The UpRate columns are the only floats in the row. This class stores them and does
            /// not combine them with the InitEffect values.
            /// </summary>
            [SerializeField]
            private float effect1UpRate;
            public float Effect1UpRate
            {
                set { effect1UpRate = value; }
                get { return effect1UpRate; }
            }
            [SerializeField]
            private int effect2;
            public int Effect2
            {
                set { effect2 = value; }
                get { return effect2; }
            }
            [SerializeField]
            private int effect2Target;
            public int Effect2Target
            {
                set { effect2Target = value; }
                get { return effect2Target; }
            }
            [SerializeField]
            private int initEffect2;
            public int InitEffect2
            {
                set { initEffect2 = value; }
                get { return initEffect2; }
            }
            [SerializeField]
            private float effect2UpRate;
            public float Effect2UpRate
            {
                set { effect2UpRate = value; }
                get { return effect2UpRate; }
            }
            /// <summary>
            /// AwakeningItemId and AwakeningItemQuantity form a pair. This class does not check
            /// that a zero id comes with a zero quantity.
            /// </summary>
            [SerializeField]
            private int awakeningItemId;
            public int AwakeningItemId
            {
                set { awakeningItemId = value; }
                get { return awakeningItemId; }
            }
            [SerializeField]
            private int awakeningItemQuantity;
            public int AwakeningItemQuantity
            {
                set { awakeningItemQuantity = value; }
                get { return awakeningItemQuantity; }
            }
            /// <summary>
            /// This is an id held as an int. Nothing here checks that a row with that id exists or
            /// that rows do not form a loop.
            /// </summary>
            [SerializeField]
            private int evolveToCharaId;
            public int EvolveToCharaId
            {
                set { evolveToCharaId = value; }
                get { return evolveToCharaId; }
            }
            [SerializeField]
            private string illust;
            public string Illust
            {
                set { illust = value; }
                get { return illust; }
            }

			/// <summary>
			/// Copies all seventeen fields by hand; a field left off this list keeps its old value in
			/// the target row. A null argument throws.
			/// </summary>
			public virtual void SetData(Param param)
            {
				// Fields are copied in declaration order, so comparing this list with the
				// declarations above shows quickly whether one was missed.
				id = param.id;
				// The four strings are shared by reference with the source. Strings are immutable,
				// so the rows still cannot affect each other.
				name = param.name;
				shortName = param.shortName;
				resourceName = param.resourceName;
				species = param.species;
				// Both effect groups are copied in full, including the float UpRate values, so the
				// target matches the source in all eight effect columns.
				effect1 = param.effect1;
				effect1Target = param.effect1Target;
				initEffect1 = param.initEffect1;
				effect1UpRate = param.effect1UpRate;
				effect2 = param.effect2;
				effect2Target = param.effect2Target;
				initEffect2 = param.initEffect2;
				effect2UpRate = param.effect2UpRate;
				// The awakening pair and EvolveToCharaId are copied as plain ints.
				awakeningItemId = param.awakeningItemId;
				awakeningItemQuantity = param.awakeningItemQuantity;
				evolveToCharaId = param.evolveToCharaId;
				illust = param.illust;
            }
        }
    }
}
