/*
 * Holds a Unity-serialized list of rows with only an Id, a Name and a ResourceName. Unity saves
 * the private fields, the properties pass them through, and SetData copies all three from another
 * row, sharing the strings by reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class FieldMaster : ScriptableObject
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
			/// A null argument throws a NullReferenceException on the first field read.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				name = param.name;
				resourceName = param.resourceName;
            }
        }
    }
}
