/*
 * Stores a Unity-serialized list of rows, each a Command string with two string parameters. The
 * list keeps the order in which its rows were saved in the asset, and SetData copies all three
 * strings from another row by reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class TutorialMaster : ScriptableObject
    {
        public List<Param> param = new();

		[System.Serializable]
        public class Param
        {
            [SerializeField]
            private string command;
            public string Command
            {
                set { command = value; }
                get { return command; }
            }
            /// <summary>
            /// The parameters stay as raw strings; this class does no parsing of them.
            /// </summary>
            [SerializeField]
            private string parameter1;
            public string Parameter1
            {
                set { parameter1 = value; }
                get { return parameter1; }
            }
            [SerializeField]
            private string parameter2;
            public string Parameter2
            {
                set { parameter2 = value; }
                get { return parameter2; }
            }

			public virtual void SetData(Param param)
            {
				command = param.command;
				parameter1 = param.parameter1;
				parameter2 = param.parameter2;
            }
        }
    }
}
