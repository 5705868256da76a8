/*
 * Keeps a Unity-serialized list of gacha rows under their own Ids. Each row names a character by
 * CharaType and CharaId, with an AppearanceType and an int Weight. Unity saves the private fields;
 * the properties are unchecked pass-throughs, and SetData copies a whole row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class GachaMaster : ScriptableObject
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
            private int charaType;
            public int CharaType
            {
                set { charaType = value; }
                get { return charaType; }
            }
            [SerializeField]
            private int charaId;
            public int CharaId
            {
                set { charaId = value; }
                get { return charaId; }
            }
            [SerializeField]
            private int appearanceType;
            public int AppearanceType
            {
                set { appearanceType = value; }
                get { return appearanceType; }
            }
            /// <summary>
            /// Weight is a raw int. This class neither normalizes it nor rejects zero or negative
            /// values.
            /// </summary>
            [SerializeField]
            private int weight;
            public int Weight
            {
                set { weight = value; }
                get { return weight; }
            }

			/// <summary>
			/// Copies all five ints by value.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				charaType = param.charaType;
				charaId = param.charaId;
				appearanceType = param.appearanceType;
				weight = param.weight;
            }
        }
    }
}
