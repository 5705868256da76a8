/*
 * Keeps a Unity-serialized list of rows keyed by a MinLv value. Each row holds Hp, Exp and Gold,
 * plus separate Boss variants of the same three numbers. Unity saves only the private
 * [SerializeField] fields. The properties are plain pass-throughs that accept any int, and SetData
 * copies one row over another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin.Master
{
    public class EnemyLvMaster : ScriptableObject
    {
        public List<Param> param = new();

		[System.Serializable]
        public class Param
        {
            [SerializeField]
            private int minLv;
            public int MinLv
            {
                set { minLv = value; }
                get { return minLv; }
            }
            [SerializeField]
            private int hp;
            public int Hp
            {
                set { hp = value; }
                get { return hp; }
            }
            [SerializeField]
            private int exp;
            public int Exp
            {
                set { exp = value; }
                get { return exp; }
            }
            [SerializeField]
            private int gold;
            public int Gold
            {
                set { gold = value; }
                get { return gold; }
            }
            /// <summary>
            /// The Boss columns are fields separate from Hp, Exp and Gold above. Nothing in this
            /// class derives one set from the other.
            /// </summary>
            [SerializeField]
            private int bossHp;
            public int BossHp
            {
                set { bossHp = value; }
                get { return bossHp; }
            }
            [SerializeField]
            private int bossExp;
            public int BossExp
            {
                set { bossExp = value; }
                get { return bossExp; }
            }
            [SerializeField]
            private int bossGold;
            public int BossGold
            {
                set { bossGold = value; }
                get { return bossGold; }
            }

			/// <summary>
			/// Copies all seven ints in declaration order. A null argument throws on the first
			/// read.
			/// </summary>
			public virtual void SetData(Param param)
            {
				minLv = param.minLv;
				hp = param.hp;
				exp = param.exp;
				gold = param.gold;
				bossHp = param.bossHp;
				bossExp = param.bossExp;
				bossGold = param.bossGold;
            }
        }
    }
}
