/*
 * Computes the damage a battle character deals to the current enemy and subtracts it from that
 * enemy. ProcessEnemyDamage reads the attacker and the enemy from the BattleModel singleton and
 * scales attack by the skill rate. It then applies two percentage-based multipliers: one from the
 * attack effect against the enemy's species, element and flying flag, and one from the sum of
 * matching support buffs. The result is floored, clamped and possibly raised by a critical roll
 * from JudgeCritical. It is then applied through GetDamaged and returned with an advantage or
 * disadvantage tag. Both multiplier methods look up enemy master data by id, and a missing entry
 * makes that multiplier neutral.
 */
using System;
using UnityEngine;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
    /// <summary>
    /// 戦闘ロジック処理用クラス
    /// </summary>
    public class BattleLogicProcessor : SingletonClass<BattleLogicProcessor>
    {

        public BattleLogicProcessor()
        {
        }

        /// <summary>
        /// 敵に対してダメージを与える処理（通常攻撃,スキル1,スキル2）
        /// </summary>
        /// <param name="attackerNumber">攻撃者のキャラ番号</param>
        /// <param name="attackType">攻撃タイプ</param>
        /// <returns>ダメージ情報</returns>
        public BattleDamageData ProcessEnemyDamage(int attackerNumber, BattleAttackType attackType = BattleAttackType.Normal)
        {

            // 属性一致、不一致のダメージ属性を初期化
            var damageElementType = BattleDamageElementType.Normal;

            // コピー弾幕スペルカードを発動した場合、発動したスペルカードを決めるためにもう1人のキャラを用意しておく
            var currentChara = SingletonClass<BattleModel>.Instance.GetCurrentBattleCharaData(attackerNumber);
            BattleCharaData shotSpellCardChara;
            // コピー弾幕かつスキル(スペルカード)を発動した場合
            if (currentChara.IsCopyShotSpellcardChara)
            {
                // もう1人のキャラのデータを持っていれば発動したスペルカードの確定、持っていない場合はダメージなし
                shotSpellCardChara = SingletonClass<BattleModel>.Instance.GetTheOtherBattleCharaData(attackerNumber);
                // When the partner slot is empty the method returns zero damage before GetDamaged
                // is reached, so the enemy's HP is untouched. This check runs for every attack
                // type of a copy-shot character, including Normal, where the partner is otherwise
                // unused.
                if(shotSpellCardChara == null)
                {
                    return new BattleDamageData() { DamageElementType = BattleDamageElementType.Normal, Damage = 0, IsCritical = false };
                }
            }
            else
            {
                // コピー弾幕でないor通常攻撃の場合 発動したスペルカードは現在発動中のキャラのスペルカード
                shotSpellCardChara = currentChara;
            }

            // 現在の攻撃者のデータ
            var currentCharaData = currentChara;
            // 攻撃力を基本ダメージとする
            int damage = currentCharaData.Attack;
            // 現在の敵のIDを取得
            var enemyId = SingletonClass<BattleModel>.Instance.CurrentEnemyData.EnemyId;

            // スキルは攻撃倍率を掛け、各攻撃の属性補正値を設定
            var attackEffectDamageSupplementRate = 1f;
            // Only the two skill cases scale the base by the attacker's own rate. The effect type
            // then comes from shotSpellCardChara, which is the partner for a copy shot, while the
            // advantage rates stay the attacker's. An attack type outside these cases keeps the
            // raw attack and a multiplier of 1. Worked example: Attack 100 with SkillAttackRate
            // 1.5 gives 150.
            switch (attackType)
            {
                case BattleAttackType.Normal:
                    // Normal passes the attacker in both roles, so a normal attack always uses the
                    // attacker's own first effect.
                    attackEffectDamageSupplementRate = GetAttackEffectDamageSupplementRate(currentCharaData, currentCharaData, attackType, enemyId);
                    break;
                case BattleAttackType.Skill:
                    damage = Mathf.FloorToInt(damage * currentCharaData.SkillAttackRate);
                    attackEffectDamageSupplementRate = GetAttackEffectDamageSupplementRate(currentCharaData, shotSpellCardChara, attackType, enemyId);
                    break;
                case BattleAttackType.SpecialSkill:
                    damage = Mathf.FloorToInt(damage * currentCharaData.SpecialSkillAttackRate);
                    attackEffectDamageSupplementRate = GetAttackEffectDamageSupplementRate(currentCharaData, shotSpellCardChara, attackType, enemyId);
                    break;
            }
            // 敵に対するバフ補正値取得
            attackEffectDamageSupplementRate *= GetSupportCharaBuffDamageSupplementRate(currentCharaData, attackType, enemyId);

            // 補正値を掛けてダメージ再計算
            damage = Mathf.FloorToInt(damage * attackEffectDamageSupplementRate);
            // 上限でクランプ
            damage = Mathf.Clamp(damage, 0, Define.MAX_DAMAGE);

            // ダメージ属性を判定
            if (attackEffectDamageSupplementRate > 1f)
            {
                // The tag is judged from the combined multiplier, so a killer buff alone can mark
                // an otherwise neutral hit as Advantage. Continuing the example, an advantage rate
                // of 150 and a 20 killer buff give 1.5 × 1.2 = 1.8, damage 150 × 1.8 = 270, tagged
                // Advantage.
                damageElementType = BattleDamageElementType.Advantage;
            }
            if (attackEffectDamageSupplementRate < 1f)
            {
                // A combined multiplier of exactly 1 keeps the Normal tag.
                damageElementType = BattleDamageElementType.Disadvantage;
            }

            // クリティカル判定
            var isCritical = JudgeCritical(currentCharaData);

            // クリティカルだったら攻撃力アップ(個体値によるクリティカルアップ分も掛け算)
            if (isCritical)
            {
                // The critical multiplier is applied after the clamp, so it scales the clamped
                // value and the result is not clamped again. The int cast truncates, as the floors
                // above do for non-negative damage.
                damage = (int)(damage * (Define.CRITICAL_DAMAGE_RATE + currentCharaData.AdditionalCriticalDamageRate));
            }


            // 最終的なダメージをセット
            SingletonClass<BattleModel>.Instance.CurrentEnemyData.GetDamaged(damage);
            

            // ダメージ情報返却
            return new BattleDamageData() { Damage = damage, DamageElementType = damageElementType, IsCritical = isCritical };
        }

        /// <summary>
        /// 属性攻撃によるダメージ補正値
        /// </summary>
        /// <param name="attackerCharaData">攻撃者情報</param>
        /// <param name="shotSpellCardCharaData">スペルカードの発動者情報</param>
        /// <param name="attackType">攻撃タイプ</param>
        /// <param name="enemyId">敵ID</param>
        /// <returns></returns>
        public float GetAttackEffectDamageSupplementRate(BattleCharaData attackerCharaData, BattleCharaData shotSpellCardCharaData, BattleAttackType attackType, int enemyId)
        {

            // 敵マスタデータが取れない場合、1（補正なし）を返す
            var enemyMasterParam = MasterDataManager.Instance.GetEnemyMasterById(enemyId);
            if (enemyMasterParam == null)
            {
                // A multiplier, as the other paths return after their /100.
                return 1f;
            }

            // 補正値計算用の変数を用意
            float supplementRate = 100f;
            // All rates here are percentages where 100 means no change. The final division turns
            // them into a multiplier, so an unmatched effect or enemy yields 1.
            AttackEffectType attackEffectType = AttackEffectType.None;
            var advRate = 100f;
            var disAdvRate = 100f;
            // For skills the effect type is read from the spell-card owner's master. The advantage
            // rate, however, is an instance value on the attacker, and the disadvantage rate comes
            // from the attacker's master. A copy shot therefore uses the partner's effect with the
            // attacker's strengths.
            switch (attackType)
            {
                case BattleAttackType.Normal:
                    attackEffectType = (AttackEffectType)attackerCharaData.Master.Attack1Effect;
                    advRate = attackerCharaData.Attack1EffectAdvRate;
                    disAdvRate = attackerCharaData.Master.Attack1EffectDisAdvRate;
                    break;
                case BattleAttackType.Skill:
                    attackEffectType = (AttackEffectType)shotSpellCardCharaData.Master.Attack2Effect;
                    advRate = attackerCharaData.Attack2EffectAdvRate;
                    disAdvRate = attackerCharaData.Master.Attack2EffectDisAdvRate;
                    break;
                case BattleAttackType.SpecialSkill:
                    attackEffectType = (AttackEffectType)shotSpellCardCharaData.Master.Attack3Effect;
                    advRate = attackerCharaData.Attack3EffectAdvRate;
                    disAdvRate = attackerCharaData.Master.Attack3EffectDisAdvRate;
                    break;
            }

            // 攻撃の強さの補正をセット
            advRate += attackerCharaData.AdditionalAdvDamageRate;
            // Individual bonuses are added to both rates before matching, e.g. 130 + 10 = 140.
            // They only matter when a case below actually selects one of the two rates.
            disAdvRate += attackerCharaData.AdditionalDisAdvDamageRate;

            EnemySpeciesType speciesType = (EnemySpeciesType)enemyMasterParam.Species; 
            EnemyElementType elementType = (EnemyElementType)enemyMasterParam.Element;

            // 各攻撃属性ごとに有利不利補正をかける
            switch (attackEffectType)
            {
                // In each case the disadvantage check runs after the advantage check, so when both
                // match, the disadvantage rate wins. For example, a Fire attack on a Fire-element
                // Plant first takes advRate, then disAdvRate. Effects not listed, including None,
                // keep 100.
                case AttackEffectType.Exorcism:
                    if (speciesType == EnemySpeciesType.Spirit)
                    {
                        supplementRate = advRate;
                    }
                    break;
                case AttackEffectType.Light:
                    if (elementType == EnemyElementType.Dark)
                    {
                        supplementRate = advRate;
                    }
                    if (elementType == EnemyElementType.Light)
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                case AttackEffectType.Slash:
                    if (speciesType == EnemySpeciesType.Animal || speciesType == EnemySpeciesType.Plant)
                    {
                        supplementRate = advRate;
                    }
                    if (speciesType == EnemySpeciesType.Dragon || speciesType == EnemySpeciesType.Spirit)
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                case AttackEffectType.Earth:
                    if (enemyMasterParam.IsFlying)
                    {
                        supplementRate = advRate;
                    }
                    if (speciesType == EnemySpeciesType.Plant)
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                case AttackEffectType.Water:
                    if (elementType == EnemyElementType.Fire)
                    {
                        supplementRate = advRate;
                    }
                    if (elementType == EnemyElementType.Water)
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                case AttackEffectType.Fire:
                    if (elementType == EnemyElementType.Water || speciesType == EnemySpeciesType.Plant)
                    {
                        supplementRate = advRate;
                    }
                    if (elementType == EnemyElementType.Fire)
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                case AttackEffectType.Dark:
                    if (elementType == EnemyElementType.Light)
                    {
                        supplementRate = advRate;
                    }
                    if (elementType == EnemyElementType.Dark)
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                // Spirit is the only effect that always picks one of the two rates, never staying
                // at 100.
                case AttackEffectType.Spirit:
                    if (speciesType != EnemySpeciesType.Spirit)
                    {
                        supplementRate = advRate;
                    } else
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                // Boundary and Unknown have no disadvantage branch: they give advantage against
                // the listed species and stay neutral otherwise.
                case AttackEffectType.Boundary:
                    if (speciesType != EnemySpeciesType.Spirit)
                    {
                        supplementRate = advRate;
                    }
                    break;

                case AttackEffectType.Wind:
                    if (speciesType == EnemySpeciesType.Angel || enemyMasterParam.IsFlying)
                    {
                        supplementRate = advRate;
                    }
                    if (speciesType == EnemySpeciesType.Plant)
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                case AttackEffectType.MoonLight:
                    if (speciesType == EnemySpeciesType.Spirit || elementType == EnemyElementType.Dark)
                    {
                        supplementRate = advRate;
                    }
                    if (speciesType == EnemySpeciesType.Angel)
                    {
                        supplementRate = disAdvRate;
                    }
                    break;

                case AttackEffectType.Unknown:
                    if (speciesType != EnemySpeciesType.Spirit && speciesType != EnemySpeciesType.Dragon)
                    {
                        supplementRate = advRate;
                    }
                    break;

            }

            // 抑制バトルかつ有効属性が設定されている場合、
            // 有効属性以外で攻撃した場合はダメージをほぼ通さない
            if (SingletonClass<SuppressionBattleModel>.Instance.IsSuppressionBattle)
            {
                // In a suppression battle whose enemy has element restrictions, an effect rejected
                // by IsValidElement overrides any earlier result with 1. That becomes 0.01 after
                // the division, so a 150 base with no buffs ends at floor(1.5) = 1.
                if (SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.HasInvalidElement)
                {
                    if(!SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.IsValidElement(attackEffectType))
                    {
                        supplementRate = 1f;
                    }
                } 
            }
            return supplementRate / 100f;
        }

        /// <summary>
        /// サポートキャラによる敵に対するダメージ補正値
        /// </summary>
        /// <param name="attackerCharaData">攻撃者情報</param>
        /// <param name="attackType">攻撃タイプ(通常攻撃、スキル)</param>
        /// <param name="enemyId">敵id</param>
        /// <returns></returns>
        public float GetSupportCharaBuffDamageSupplementRate(BattleCharaData attackerCharaData, BattleAttackType attackType, int enemyId)
        {
            // Buff values are summed on top of 100 and divided once, so they stack additively. Two
            // matching killers of 20 and 30 give 150, a multiplier of 1.5 rather than 1.2 × 1.3.
            float supplementRate = 100f;
            // 敵マスタデータが取れない場合、1（補正なし）を返す
            var enemyMasterParam = MasterDataManager.Instance.GetEnemyMasterById(enemyId);
            // Without master data no buff applies; the base of 100 gives a multiplier of 1.
            if (enemyMasterParam == null)
            {
                return supplementRate / 100f;
            }


            EnemySpeciesType speciesType = (EnemySpeciesType)enemyMasterParam.Species;
            EnemyElementType elementType = (EnemyElementType)enemyMasterParam.Element;

            AttackEffectType attackEffectType = AttackEffectType.None;
            // Unlike the attack-effect method, skill effect types here come from the attacker's
            // own master. For a copy-shot skill, PowerUp buffs are therefore checked against the
            // attacker's effect, not the partner's.
            switch (attackType)
            {
                case BattleAttackType.Normal:
                    attackEffectType= (AttackEffectType)attackerCharaData.Master.Attack1Effect;
                    break;
                case BattleAttackType.Skill:
                    attackEffectType = (AttackEffectType)attackerCharaData.Master.Attack2Effect;
                    break;
                case BattleAttackType.SpecialSkill:
                    attackEffectType = (AttackEffectType)attackerCharaData.Master.Attack3Effect;
                    break;
            }

            // 現在のキャラに掛かっているバフデータリストをチェック
            foreach (var buffData in attackerCharaData.BuffList)
            {
                // 敵の属性のキラーバフ
                switch (buffData.EffectType)
                {
                    // Killer buffs match the enemy's element or species. Each buff in the list is
                    // checked on its own, so two buffs of the same type each add their value.
                    case SupportEffectType.LightKiller:
                        if (elementType == EnemyElementType.Light)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.FireKiller:
                        if (elementType == EnemyElementType.Fire)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.WaterKiller:
                        if (elementType == EnemyElementType.Water)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.DarkKiller:
                        if (elementType == EnemyElementType.Dark)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.DragonKiller:
                        if (speciesType == EnemySpeciesType.Dragon)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.AnimalKiller:
                        if (speciesType == EnemySpeciesType.Animal)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.PlantKiller:
                        if (speciesType == EnemySpeciesType.Plant)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.SpiritKiller:
                        if (speciesType == EnemySpeciesType.Spirit)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.AngelKiller:
                        if (speciesType == EnemySpeciesType.Angel)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;

                    // PowerUp buffs match the attack's effect type instead of the enemy, so they
                    // apply whatever the target is.
                    case SupportEffectType.DarkPowerUp:
                        if (attackEffectType == AttackEffectType.Dark)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.FirePowerUp:
                        if (attackEffectType == AttackEffectType.Fire)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    case SupportEffectType.ShadowKiller:
                        if (speciesType == EnemySpeciesType.Shadow)
                        {
                            supplementRate += buffData.EffectValue;
                        }
                        break;
                    // Any other buff type contributes nothing to damage here.
                    default:
                        break;
                }
            }
            return supplementRate / 100f;
        }

        /// <summary>
        /// クリティカル判定
        /// </summary>
        /// <param name="charaData"></param>
        /// <returns></returns>
        private bool JudgeCritical(BattleCharaData charaData)
        {
            // クリティカル確率はLuckから算出
            var criticalProbability = (int)(charaData.Luck * Define.LUCK_CRITICAL_PERCENT_RATE * 10f);
            // 特別キャラは確率に特別倍率を掛ける
            if (charaData.Id == Define.CRITICAL_PERCENT_SPECIAL_CHARA_ID)
            {
                // The special multiplier applies before the buff bonus is added, so buff
                // percentages are not scaled by it. For example, 50 × 1.5 gives 75 before buffs.
                criticalProbability = (int)(criticalProbability * Define.CRITICAL_PERCENT_SPECIAL_RATE);
            }

            // バフのクリティカル率UPがあれば適応
            criticalProbability += charaData.GetCriticalUpPercent();

            // 1000分の1の判定なのでそのまま渡す
            return  UnityEngine.Random.Range(0,1000) < criticalProbability;
        }
    }
}
