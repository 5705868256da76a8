/*
 * Holds the live state of a battle: two character slots, the current enemy and four reactive
 * cooldown values, one per skill per slot. A number of 1 selects slot 1, and any other number
 * selects slot 2 throughout. Cooldowns count down toward zero from a start value taken from the
 * slot's character data. The ratio and reset helpers pair the live property with that start value,
 * and only Skill and SpecialSkill map to a property. Buff lists on both characters are rebuilt
 * together because each character also receives its partner's buffs.
 */
using CommonLibrary;
using UnityEngine;
using UniRx;
using Lorvolin.Master;


namespace Lorvolin
{
    /// <summary>
    /// バトル情報を保持するクラス
    /// </summary>
    public class BattleModel : SingletonClass<BattleModel>
    {
        /// <summary>
        /// 現在のキャラ1情報
        /// </summary>
        BattleCharaData currentBattleCharaData1;
        /// <summary>
        /// 現在のキャラ2情報
        /// </summary>
        BattleCharaData currentBattleCharaData2;
        /// <summary>
        /// 現在の敵情報
        /// </summary>
        CurrentEnemyData currentEnemyData;
        /// <summary>
        /// キャラ1のスキル1のスキルのクールタイム
        /// </summary>
        FloatReactiveProperty chara1Attack2CoolTime = new FloatReactiveProperty(1f);
        /// <summary>
        /// キャラ1のスキル2のスキルのクールタイム
        /// </summary>
        FloatReactiveProperty chara1Attack3CoolTime = new FloatReactiveProperty(1f);
        /// <summary>
        /// キャラ2のスキル1のスキルのクールタイム
        /// </summary>
        FloatReactiveProperty chara2Attack2CoolTime = new FloatReactiveProperty(1f);
        /// <summary>
        /// キャラ2のスキル2のスキルのクールタイム
        /// </summary>
        FloatReactiveProperty chara2Attack3CoolTime = new FloatReactiveProperty(1f);

        /// <summary>
        /// The first cooldown set for each slot restores the values saved in PlayerInfo, and later
        /// sets use the character's full cooldowns. These flags never go back to true, so only the
        /// first call per slot on this instance restores.
        /// </summary>
        bool isChara1FirstSet = true;
        bool isChara2FirstSet = true;

        public BattleCharaData CurrentBattleCharaData1
        {
            get { return currentBattleCharaData1; }
           
        }
        public BattleCharaData CurrentBattleCharaData2
        {
            get { return currentBattleCharaData2; }

        }
        public CurrentEnemyData CurrentEnemyData
        {
            get { return currentEnemyData; }
        }

        /// <summary>
        /// Any number other than 1 writes slot 2, and the new object replaces the previous one for
        /// that slot.
        /// </summary>
        public void SetCurrentBattleCharaData(int number ,int battleCharaId)
        {
            if (number == 1)
            {
                currentBattleCharaData1 = new BattleCharaData(battleCharaId);
            }else
            {
                currentBattleCharaData2 = new BattleCharaData(battleCharaId);
            }
        }

        public void SetCharaInitialCooltime(int number, PlayerInfo playerInfo)
        {
            if (number == 1)
            {
                if (isChara1FirstSet)
                {
                    chara1Attack2CoolTime.Value = playerInfo.Chara1SkillCooltime;
                    chara1Attack3CoolTime.Value = playerInfo.Chara1SpecialSkillCooltime;
                    isChara1FirstSet = false;
                }
                else
                {
                    // Non-first calls read the slot's character data, so that slot must already
                    // have been set through SetCurrentBattleCharaData.
                    chara1Attack2CoolTime.Value = currentBattleCharaData1.Skill2CoolTime;
                    chara1Attack3CoolTime.Value = currentBattleCharaData1.Skill3CoolTime;
                }
            } else
            {
                if (isChara2FirstSet)
                {
                    chara2Attack2CoolTime.Value = playerInfo.Chara2SkillCooltime;
                    chara2Attack3CoolTime.Value = playerInfo.Chara2SpecialSkillCooltime;
                    isChara2FirstSet = false;
                }
                else
                {
                    chara2Attack2CoolTime.Value = currentBattleCharaData2.Skill2CoolTime;
                    chara2Attack3CoolTime.Value = currentBattleCharaData2.Skill3CoolTime;
                }
            }
                
        }

        /// <summary>
        /// 現在のキャラのデータを取得
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public BattleCharaData GetCurrentBattleCharaData(int number)
        {
            return number == 1 ? currentBattleCharaData1 : currentBattleCharaData2;
        }

        /// <summary>
        /// 現在のキャラでないキャラのデータを取得
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public BattleCharaData GetTheOtherBattleCharaData(int number)
        {
            // Returns the opposite slot, which is null if that slot was never set. The damage code
            // treats null as having no partner and deals no damage.
            return number == 1 ? currentBattleCharaData2 : currentBattleCharaData1;
        }

        /// <summary>
        /// 現在の敵のデータを作成してセット
        /// </summary>
        /// <param name="enemyEncountMaster"></param>
        /// <param name="enemyLvMaster"></param>
        public void SetCurrentEnemyData(EnemyEncountMaster.Param enemyEncountMaster, EnemyLvMaster.Param enemyLvMaster)
        {
            currentEnemyData = new CurrentEnemyData(enemyEncountMaster, enemyLvMaster);
        }

        /// <summary>
        /// 現在の敵のデータを作成してセット(途中経過あり)
        /// </summary>
        /// <param name="enemyEncountMaster"></param>
        /// <param name="enemyLvMaster"></param>
        /// <param name="currentHp"></param>
        public void SetCurrentEnemyData(EnemyEncountMaster.Param enemyEncountMaster, EnemyLvMaster.Param enemyLvMaster, int currentHp)
        {
            currentEnemyData = new CurrentEnemyData(enemyEncountMaster, enemyLvMaster, currentHp);
        }

        /// <summary>
        /// 抑制モードの現在の敵のデータを作成してセット
        /// </summary>
        /// <param name="enemyId"></param>
        /// <param name="hp"></param>
        public void SetSuppressionCurrentEnemyData(int enemyId,int hp)
        {
            // Suppression enemies are built from only an id and HP, without encounter or level
            // master rows.
            currentEnemyData = new CurrentEnemyData(enemyId, hp);
        }
        /// <summary>
        /// バフをリセット(再度バフを付与し直す)
        /// </summary>
        public void ResetBothCharaBuffList()
        {
            // Both slots must be present and report valid data, or neither list is touched. Both
            // lists are cleared before anything is added, and own buffs go in before partner
            // buffs, so each call rebuilds the lists from scratch.
            if (currentBattleCharaData1 != null && currentBattleCharaData2 != null &&
                currentBattleCharaData1.IsDataValid && currentBattleCharaData2.IsDataValid)
            {
                currentBattleCharaData1.ClearBuff();
                currentBattleCharaData2.ClearBuff();
                currentBattleCharaData1.AddOwnBuff();
                currentBattleCharaData2.AddOwnBuff();
                currentBattleCharaData1.AddPartnersBuff(currentBattleCharaData2);
                currentBattleCharaData2.AddPartnersBuff(currentBattleCharaData1);
            }
        }

        /// <summary>
        /// 現在のクールタイムを取得
        /// </summary>
        /// <param name="number"></param>
        /// <param name="attackType"></param>
        /// <returns></returns>
        public FloatReactiveProperty GetCurrentCoolTime(int number, BattleAttackType attackType)
        {
            // Returns the shared property instance, so subscribers see every later change. Normal
            // or any other type falls through to null, and the methods below use the result
            // directly, so they expect Skill or SpecialSkill.
            if (number == 1)
            {
                switch (attackType)
                {
                    case BattleAttackType.Skill:
                        return chara1Attack2CoolTime;
                    case BattleAttackType.SpecialSkill:
                        return chara1Attack3CoolTime;
                }
            }
            else
            {
                switch (attackType)
                {
                    case BattleAttackType.Skill:
                        return chara2Attack2CoolTime;
                    case BattleAttackType.SpecialSkill:
                        return chara2Attack3CoolTime;
                }
            }
            return null;
        }

        /// <summary>
        /// 開始時のクールタイムを取得
        /// </summary>
        /// <param name="number"></param>
        /// <param name="attackType"></param>
        /// <returns></returns>
        public float GetStartCoolTime(int number, BattleAttackType attackType)
        {
            if (number == 1)
            {
                switch (attackType)
                {
                    case BattleAttackType.Skill:
                        return currentBattleCharaData1.Skill2CoolTime;
                    case BattleAttackType.SpecialSkill:
                        return currentBattleCharaData1.Skill3CoolTime;
                }
            }
            else
            {
                switch (attackType)
                {
                    case BattleAttackType.Skill:
                        return currentBattleCharaData2.Skill2CoolTime;
                    case BattleAttackType.SpecialSkill:
                        return currentBattleCharaData2.Skill3CoolTime;
                }
            }
            // Types with no cooldown property get 99 as their start value.
            return 99f;
        }

        /// <summary>
        /// クールタイムを経過時間分減らす
        /// </summary>
        /// <param name="number"></param>
        /// <param name="attackType"></param>
        public void CountDownSkillCoolTime(int number, BattleAttackType attackType)
        {
            var currentCoolTime = GetCurrentCoolTime(number, attackType);
            // Only a positive value is decreased, by one frame's deltaTime, so it can end slightly
            // below zero. For example, 0.01 minus a 0.016 frame leaves -0.006, after which it no
            // longer changes.
            if(currentCoolTime.Value > 0)
            {
                currentCoolTime.Value -= Time.deltaTime;
            }
        }


        /// <summary>
        /// クールタイム割合を取得
        /// </summary>
        /// <param name="number"></param>
        /// <param name="attackType"></param>
        /// <returns></returns>
        public float GetCoolTimeRate(int number, BattleAttackType attackType)
        {
            // Remaining time over full cooldown: 1 right after a reset, 0 or less when ready. For
            // example, 3 s left of 10 gives 0.3.
            return GetCurrentCoolTime(number, attackType).Value / GetStartCoolTime(number, attackType);
        }

        /// <summary>
        /// クールタイムを全回復
        /// </summary>
        /// <param name="number"></param>
        /// <param name="attackType"></param>
        public void ResetCoolTime(int number, BattleAttackType attackType)
        {
            // Writing the start value restarts the countdown and notifies subscribers if the value
            // changed.
            GetCurrentCoolTime(number, attackType).Value = GetStartCoolTime(number, attackType);
        }

        /// <summary>
        /// 全てのスキルのクールタイムを0にする
        /// </summary>
        public void SetAllCooltimeZero()
        {
            // Readies every skill of both slots at once.
            chara1Attack2CoolTime.Value = 0f;
            chara1Attack3CoolTime.Value = 0f;
            chara2Attack2CoolTime.Value = 0f;
            chara2Attack3CoolTime.Value = 0f;
        }

        /// <summary>
        /// 全てのスキルのクールタイムを軽減
        /// </summary>
        public void ReduceAllCooltime(float reduceCooltime)
        {
            // The upper bound is the current value, so the result never rises. For example, 5
            // minus 2 gives 3, 1 minus 2 clamps to 0, and a negative reduction leaves the value
            // unchanged.
            chara1Attack2CoolTime.Value = Mathf.Clamp(chara1Attack2CoolTime.Value - reduceCooltime ,0, chara1Attack2CoolTime.Value);
            chara1Attack3CoolTime.Value = Mathf.Clamp(chara1Attack3CoolTime.Value - reduceCooltime, 0, chara1Attack3CoolTime.Value);
            chara2Attack2CoolTime.Value = Mathf.Clamp(chara2Attack2CoolTime.Value - reduceCooltime, 0, chara2Attack2CoolTime.Value);
            chara2Attack3CoolTime.Value = Mathf.Clamp(chara2Attack3CoolTime.Value - reduceCooltime, 0, chara2Attack3CoolTime.Value);
        }
    }
}
