/*
 * Defines a Unity-serialized item table. Each row carries an Id, three strings (Name,
 * ResourceName, Description), an int Rarity and three flags: IsCommon, IsBattleItem and IsEnabled.
 * Unity saves the private [SerializeField] fields rather than the properties, so a renamed field
 * no longer matches the data stored in existing assets. SetData copies a whole row from another
 * Param.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class ItemMaster : ScriptableObject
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
            [SerializeField]
            private string description;
            public string Description
            {
                set { description = value; }
                get { return description; }
            }
            [SerializeField]
            private int rarity;
            public int Rarity
            {
                set { rarity = value; }
                get { return rarity; }
            }
            /// <summary>
            /// The three bool flags are independent. Nothing here stops a row from being both
            /// IsCommon and IsBattleItem, or from being disabled while other flags are set.
            /// </summary>
            [SerializeField]
            private bool isCommon;
            public bool IsCommon
            {
                set { isCommon = value; }
                get { return isCommon; }
            }
            [SerializeField]
            private bool isBattleItem;
            public bool IsBattleItem
            {
                set { isBattleItem = value; }
                get { return isBattleItem; }
            }
            [SerializeField]
            private bool isEnabled;
            public bool IsEnabled
            {
                set { isEnabled = value; }
                get { return isEnabled; }
            }

			/// <summary>
			/// Copies all eight fields. The three strings share references with the source, which
			/// is harmless because strings cannot change.
			/// </summary>
			public virtual void SetData(Param param)
            {
				id = param.id;
				name = param.name;
				resourceName = param.resourceName;
				description = param.description;
				rarity = param.rarity;
				isCommon = param.isCommon;
				isBattleItem = param.isBattleItem;
				isEnabled = param.isEnabled;
            }
        }
    }
}
