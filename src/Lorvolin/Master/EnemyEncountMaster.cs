/*
 * Stores a Unity-serialized list of rows, each linking an Id to an EnemyId with a float Scale and
 * an IsBoss flag. The private fields carry [SerializeField] so the asset saves them, the
 * properties expose them unchecked, and SetData copies one row over another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class EnemyEncountMaster : ScriptableObject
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
            private int enemyId;
            public int EnemyId
            {
                set { enemyId = value; }
                get { return enemyId; }
            }
            [SerializeField]
            private float scale;
            public float Scale
            {
                set { scale = value; }
                get { return scale; }
            }
            [SerializeField]
            private bool isBoss;
            public bool IsBoss
            {
                set { isBoss = value; }
                get { return isBoss; }
            }

			/// <summary>
			/// Copies all four fields. Each one is a value type, so the two rows stay independent
			/// afterwards.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				enemyId = param.enemyId;
				scale = param.scale;
				isBoss = param.isBoss;
            }
        }
    }
}
