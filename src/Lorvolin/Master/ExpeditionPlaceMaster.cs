/*
 * Keeps a Unity-serialized list of place rows, each with an Id, Name, ResourceName, an int
 * ExpeditionTime and an IsEnabled flag. Unity saves the private [SerializeField] fields. The
 * properties read and write them directly, and SetData copies a full row from another Param.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class ExpeditionPlaceMaster : ScriptableObject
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
            /// ExpeditionTime is stored as a bare int; this class does not set its unit.
            /// </summary>
            [SerializeField]
            private int expeditionTime;
            public int ExpeditionTime
            {
                set { expeditionTime = value; }
                get { return expeditionTime; }
            }
            [SerializeField]
            private bool isEnabled;
            public bool IsEnabled
            {
                set { isEnabled = value; }
                get { return isEnabled; }
            }

			/// <summary>
			/// Copies all five fields. The strings are shared by reference and the rest are value
			/// copies.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				name = param.name;
				resourceName = param.resourceName;
				expeditionTime = param.expeditionTime;
				isEnabled = param.isEnabled;
            }
        }
    }
}
