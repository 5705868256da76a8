/*
 * Holds one list of rows that Unity saves as part of an asset. Each row is a Param with five
 * private int fields marked [SerializeField] so Unity stores them, and public properties read and
 * write those same fields with no checks. SetData copies a whole row from another Param into this
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class CharaExpMaster : ScriptableObject
    {
        /// <summary>
        /// This list is public, so Unity serializes it with the asset. The initializer gives a
        /// newly created asset an empty list rather than null.
        /// </summary>
        public List<Param> param = new();

		[System.Serializable]
        public class Param
        {
            [SerializeField]
            private int maxLv;
            public int MaxLv
            {
                set { maxLv = value; }
                get { return maxLv; }
            }
            [SerializeField]
            private int battleCharaAddExp;
            public int BattleCharaAddExp
            {
                set { battleCharaAddExp = value; }
                get { return battleCharaAddExp; }
            }
            [SerializeField]
            private int battleCharaRate;
            public int BattleCharaRate
            {
                set { battleCharaRate = value; }
                get { return battleCharaRate; }
            }
            [SerializeField]
            private int supportCharaAddExp;
            public int SupportCharaAddExp
            {
                set { supportCharaAddExp = value; }
                get { return supportCharaAddExp; }
            }
            [SerializeField]
            private int supportCharaRate;
            public int SupportCharaRate
            {
                set { supportCharaRate = value; }
                get { return supportCharaRate; }
            }

			/// <summary>
			/// Overwrites all five fields from the given row. They are ints, so later edits to
			/// either row do not reach the other.
			/// </summary>
			public virtual void SetData(Param param)
            {
				maxLv = param.maxLv;
				battleCharaAddExp = param.battleCharaAddExp;
				battleCharaRate = param.battleCharaRate;
				supportCharaAddExp = param.supportCharaAddExp;
				supportCharaRate = param.supportCharaRate;
            }
        }
    }
}
