/*
 * Defines a Unity-serialized table of rows. Each Param holds an Id, two strings (Name and
 * ResourceName), Species and Element as plain ints, and an IsFlying flag. Unity saves the private
 * [SerializeField] fields, the public properties give unchecked access to them, and SetData copies
 * a whole row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class EnemyMaster : ScriptableObject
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
            private string resourceName;
            public string ResourceName
            {
                set { resourceName = value; }
                get { return resourceName; }
            }
            /// <summary>
            /// Species and Element are raw ints with no enum or range check, so any value given to
            /// the setter is stored.
            /// </summary>
            [SerializeField]
            private int species;
            public int Species
            {
                set { species = value; }
                get { return species; }
            }
            [SerializeField]
            private int element;
            public int Element
            {
                set { element = value; }
                get { return element; }
            }
            [SerializeField]
            private bool isFlying;
            public bool IsFlying
            {
                set { isFlying = value; }
                get { return isFlying; }
            }

			/// <summary>
			/// Copies all six fields. The strings are copied by reference, which is harmless
			/// because .NET strings are immutable; the int and bool fields are value copies.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				name = param.name;
				resourceName = param.resourceName;
				species = param.species;
				element = param.element;
				isFlying = param.isFlying;
            }
        }
    }
}
