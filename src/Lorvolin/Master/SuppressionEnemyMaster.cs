/*
 * Keeps a Unity-serialized table of rows. Each wraps an EnemyId with a float Scale, text
 * (Description, ResourceName), numeric settings (RecommendLv, Hp, TimeLimit, CoolTime), two
 * gimmick ids, an int array ValidElements, a ValidSpecies int and an IsEnabled flag. Unity saves
 * the private [SerializeField] fields, the array included, and the properties expose them
 * directly. SetData copies one row over another and duplicates the array, so the copy can be
 * edited on its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class SuppressionEnemyMaster : ScriptableObject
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
            private string description;
            public string Description
            {
                set { description = value; }
                get { return description; }
            }
            [SerializeField]
            private string resourceName;
            public string ResourceName
            {
                set { resourceName = value; }
                get { return resourceName; }
            }
            [SerializeField]
            private int recommendLv;
            public int RecommendLv
            {
                set { recommendLv = value; }
                get { return recommendLv; }
            }
            [SerializeField]
            private int hp;
            public int Hp
            {
                set { hp = value; }
                get { return hp; }
            }
            /// <summary>
            /// TimeLimit and CoolTime are bare ints; this class does not set their unit.
            /// </summary>
            [SerializeField]
            private int timeLimit;
            public int TimeLimit
            {
                set { timeLimit = value; }
                get { return timeLimit; }
            }
            [SerializeField]
            private int coolTime;
            public int CoolTime
            {
                set { coolTime = value; }
                get { return coolTime; }
            }
            /// <summary>
            /// The two gimmick slots are fixed, separate fields, unlike ValidElements below, whose
            /// length can vary.
            /// </summary>
            [SerializeField]
            private int gimmickId1;
            public int GimmickId1
            {
                set { gimmickId1 = value; }
                get { return gimmickId1; }
            }
            [SerializeField]
            private int gimmickId2;
            public int GimmickId2
            {
                set { gimmickId2 = value; }
                get { return gimmickId2; }
            }
            /// <summary>
            /// The table's only array column, and the only one SetData copies deeply.
            /// </summary>
            [SerializeField]
            private int[] validElements;
            /// <summary>
            /// The getter hands out the stored array itself, so changing its elements through this
            /// property changes the row. The setter stores the caller's array without copying it.
            /// </summary>
            public int[] ValidElements
            {
                set { validElements = value; }
                get { return validElements; }
            }
            /// <summary>
            /// ValidSpecies is a single int while ValidElements is an array, and this class does
            /// not relate the two.
            /// </summary>
            [SerializeField]
            private int validSpecies;
            public int ValidSpecies
            {
                set { validSpecies = value; }
                get { return validSpecies; }
            }
            [SerializeField]
            private bool isEnabled;
            public bool IsEnabled
            {
                set { isEnabled = value; }
                get { return isEnabled; }
            }

			public virtual void SetData(Param param)
            {
				// The scalar and string fields before and after the array are straight
				// assignments.
				id = param.id;
				enemyId = param.enemyId;
				scale = param.scale;
				description = param.description;
				resourceName = param.resourceName;
				recommendLv = param.recommendLv;
				hp = param.hp;
				timeLimit = param.timeLimit;
				coolTime = param.coolTime;
				gimmickId1 = param.gimmickId1;
				gimmickId2 = param.gimmickId2;
                // Allocates a new array, so the two rows never share element storage. For a source
                // of 3 elements the target gets its own 3-slot array. A null source array is copied
                // as null.
                validElements = param.validElements == null ? null : new int[param.validElements.Length];
                // This call must follow the allocation. The null-conditional skips CopyTo when the
                // source is null and otherwise fills the freshly sized target, so the lengths
                // match. For a source of {2, 5}, the target gets a new array holding 2 and 5.
                param.validElements?.CopyTo(validElements, 0);
				validSpecies = param.validSpecies;
				isEnabled = param.isEnabled;
            }
        }
    }
}
