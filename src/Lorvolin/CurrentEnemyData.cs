/*
 * Holds the stats of the enemy in the current encounter. Each int is stored as the result of
 * Define.GetXor on the value and returned through Define.GetXor again on read, so fields never
 * hold the raw number. Constructors build from master rows and choose boss or normal values by
 * IsBoss, or take a bare enemy ID and HP with no rewards. isReady starts false until SetReady is
 * called, and GetDamaged lowers HP but not below 0.
 */
using Lorvolin.Master;
using UnityEngine;
using CommonLibrary;

namespace Lorvolin
{
    /// <summary>
    /// 現在選ばれている敵情報
    /// </summary>
    public class CurrentEnemyData
    {
        /// <summary>
        /// Read these fields only through the properties; their raw contents are GetXor results,
        /// not the stats.
        /// </summary>
        private int id;         // エンカウントID
        private int enemyId;    // 敵ID
        private int mhp;        // 最大HP
        private int hp;         // HP
        private int exp;        // EXP
        private int gold;       // ゴールド

        /// <summary>
        /// Unlike the int fields, this bool is stored as is.
        /// </summary>
        private bool isReady;   // エンカウンターが確定しているか
        
        /// <summary>エンカウントID</summary>
        public int Id
        {
            get { return Define.GetXor(id); }
            private set { id = Define.GetXor(value); }
        }

        /// <summary>敵ID</summary>
        public int EnemyId
        {
            get { return Define.GetXor(enemyId); }
            set { enemyId = Define.GetXor(value); }
        }

        /// <summary>最大HP</summary>
        public int Mhp
        {
            get { return Define.GetXor(mhp); }
            private set { mhp = Define.GetXor(value); }
        }
        
        /// <summary>現在HP</summary>
        public int Hp
        {
            get { return Define.GetXor(hp); }
            private set { hp = Define.GetXor(value); }
        }

        /// <summary>配布経験値</summary>
        public int Exp
        {
            get { return Define.GetXor(exp); }
            private set { exp = Define.GetXor(value); }
        }
        
        /// <summary>配布ゴールド</summary>
        public int Gold
        {
            get { return Define.GetXor(gold); }
            private set { gold = Define.GetXor(value); }
        }

        /// <summary>エンカウントが確定しているか</summary>
        public bool IsReady => isReady;

        // 生存中か
        public bool IsAlive => Hp > 0;

        /// <summary>HPの割合</summary>
        public float HpRate => (float) Hp / Mhp;

        public CurrentEnemyData(EnemyEncountMaster.Param enemyEncountMaster, EnemyLvMaster.Param enemyLvMaster)
        {
            // HP starts full, equal to Mhp; all values come from the boss columns when IsBoss is
            // true.
            Id = enemyEncountMaster.Id;
            EnemyId = enemyEncountMaster.EnemyId;            
            Mhp = enemyEncountMaster.IsBoss ? enemyLvMaster.BossHp : enemyLvMaster.Hp;
            Hp = enemyEncountMaster.IsBoss ? enemyLvMaster.BossHp : enemyLvMaster.Hp;  
            Exp = enemyEncountMaster.IsBoss ? enemyLvMaster.BossExp : enemyLvMaster.Exp;
            Gold = enemyEncountMaster.IsBoss ? enemyLvMaster.BossGold : enemyLvMaster.Gold;
            isReady = false;
        }

        public CurrentEnemyData(EnemyEncountMaster.Param enemyEncountMaster, EnemyLvMaster.Param enemyLvMaster, int currentHp)
        {
            Id = enemyEncountMaster.Id;
            EnemyId = enemyEncountMaster.EnemyId;            
            Mhp = enemyEncountMaster.IsBoss ? enemyLvMaster.BossHp : enemyLvMaster.Hp;
            // Mhp must be set first, since Clamp reads it; e.g. with Mhp 500, currentHp 0 becomes
            // 1 and 900 becomes 500.
            Hp = Mathf.Clamp(currentHp, 1, Mhp); // 1以下にしようとするとバグるため
            Exp = enemyEncountMaster.IsBoss ? enemyLvMaster.BossExp : enemyLvMaster.Exp;
            Gold = enemyEncountMaster.IsBoss ? enemyLvMaster.BossGold : enemyLvMaster.Gold;
            isReady = false;
        }
        
        /// <summary>
        /// 特殊エンカウント用（クリティカルエンカなど）
        /// 経験値・ゴールドはもらえない
        /// </summary>
        public CurrentEnemyData(int enemyId, int hp)
        {
            // Id 0 marks an encounter with no master row.
            Id = 0;
            EnemyId = enemyId;            
            // With hp 0 the enemy is not alive from the start and HpRate is 0/0 in float, giving
            // NaN.
            Mhp = hp;
            Hp = hp;  
            Exp = 0;
            Gold = 0;
            isReady = false;
        }

        /// <summary>エンカウントを確定させる</summary>
        public void SetReady()
        {
            isReady = true;
        }

        public void GetDamaged(int damage)
        {
            // Example: Hp 30 and damage 50 store -20, then the check below sets 0; negative damage
            // raises Hp with no cap at Mhp.
            Hp = Hp - damage;
            if (Hp < 0)
            {
                Hp = 0;
            }
        }
    }
}
