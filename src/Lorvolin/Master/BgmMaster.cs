/*
 * Stores BGM rows in a ScriptableObject asset as a list of Param records. Each row holds an id,
 * name and resource strings, a description, an arrange string, a type int, two flags and an order
 * number. The fields are private and serialized so Unity saves them with the asset, and properties
 * read and write them without checks. SetData overwrites every field of a row with another row's
 * values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class BgmMaster : ScriptableObject
    {
        /// <summary>
        /// Empty on creation, so a new asset has zero rows rather than null. Nothing here sorts by
        /// OrderNo or looks rows up by Id.
        /// </summary>
        public List<Param> param = new List<Param>();



        /// <summary>
        /// Needs [System.Serializable] so that Unity saves the rows inside the list.
        /// </summary>
        [System.Serializable]
        public class Param
        {
            [SerializeField]
            int id;
            [SerializeField]
            string name;
            [SerializeField]
            string resourceName;
            [SerializeField]
            string description;
            /// <summary>
            /// arrange is a string and isArrange is a separate bool. Nothing keeps the two
            /// consistent, so a row can hold text in arrange while isArrange is false.
            /// </summary>
            [SerializeField]
            string arrange;
            [SerializeField]
            int bgmType;
            [SerializeField]
            bool isArrange;
            /// <summary>
            /// locked is a plain stored bool, and no logic is attached to it in this class.
            /// </summary>
            [SerializeField]
            bool locked;
            [SerializeField]
            int orderNo;

            #region property
            /// <summary>
            /// Each property maps straight to its field, with no range check on ints such as
            /// BgmType or OrderNo.
            /// </summary>
            public int Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    id = value;
                }
            }
            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    name = value;
                }
            }
            public string ResourceName
            {
                get
                {
                    return this.resourceName;
                }
                set
                {
                    resourceName = value;
                }
            }
            public string Description
            {
                get
                {
                    return this.description;
                }
                set
                {
                    description = value;
                }
            }
            public string Arrange
            {
                get
                {
                    return this.arrange;
                }
                set
                {
                    arrange = value;
                }
            }
            public int BgmType
            {
                get
                {
                    return this.bgmType;
                }
                set
                {
                    bgmType = value;
                }
            }
            public bool IsArrange
            {
                get
                {
                    return this.isArrange;
                }
                set
                {
                    isArrange = value;
                }
            }
            public bool Locked
            {
                get
                {
                    return this.locked;
                }
                set
                {
                    locked = value;
                }
            }
            public int OrderNo
            {
                get
                {
                    return this.orderNo;
                }
                set
                {
                    orderNo = value;
                }
            }
            #endregion

            /// <summary>
            /// SetData
            /// </summary>
            /// <param name="param"></param>
            public virtual void SetData(Param param)
            {
                // Copies all nine fields from param. The four strings share references, which is
                // harmless because strings are immutable. A null param throws here before any
                // field changes.
                this.id = param.id;
                this.name = param.name;
                this.resourceName = param.resourceName;
                this.description = param.description;
                this.arrange = param.arrange;
                this.bgmType = param.bgmType;
                this.isArrange = param.isArrange;
                this.locked = param.locked;
                this.orderNo = param.orderNo;

            }
        }
    }
}
