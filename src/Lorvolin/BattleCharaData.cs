/*
 * Combines a character's owned progress, fetched by id from GameManager, with its master row from
 * MasterDataManager, and derives battle, growth-cost and expedition values from the two. Each stat
 * getter recomputes on every read. It mixes level formulas with seal, revive and belongings
 * counts, the summed values of the buffs in buffList, and the protection jewels unlocked by the
 * owned protection level. buffList is the object's only mutable state: AddOwnBuff and
 * AddPartnersBuff append support-character buffs and ClearBuff empties it, so buff-sensitive
 * values reflect only what was appended before they are read. The cost methods build fresh
 * RequiredItemData lists from master and owned fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using CommonLibrary;

using Lorvolin.Master;

namespace Lorvolin
{
    /// <summary>
    /// 所属キャラクターの情報を扱うデータクラス
    /// </summary>
    public class BattleCharaData
    {
        #region インスタンス作成時に決まらない部分のフィールド

        /// <summary>所持キャラ情報</summary>
        private BattleCharaOwnData ownData = null;
        /// <summary>キャラのマスター</summary>
        private BattleCharaMaster.Param master = null;
        #endregion

        /// <summary>バトルキャラのBuff効果のリスト</summary>
        private List<BuffData> buffList = new List<BuffData>();

        /// <summary>コンストラクタ</summary>
        public BattleCharaData(int id)
        {
            // IsOwned treats a null ownData as "not owned", so construction still succeeds for a
            // character the player lacks.
            this.ownData = GameManager.Instance.GetBattleCharaOwnDataById(id);
            // IsDataValid requires both lookups to be non-null; Attack, Speed, Dex and Luck test
            // it and return 0 when either is missing.
            this.master = MasterDataManager.Instance.GetBattleCharaMasterById(id);
        }

        #region プロパティ

        /// <summary>キャラID</summary>
        public int Id { get { return this.master.Id; } }
        /// <summary>キャラIDとして有効か</summary>
        public bool IsDataValid { get { return this.ownData != null && this.master != null; } }
        /// <summary>キャラを所持しているか</summary>
        public bool IsOwned { get { return this.ownData != null; } }

        /// <summary>スペルカード発動チャレンジ用キャラクター？</summary>
        public bool IsCopyShotSpellcardChara { get { return this.Id == Define.COPY_SHOT_SPELLCARD_CHARA_ID; } }

        /// <summary>バトルキャラが得ているBuff一覧</summary>
        public List<BuffData> BuffList { get { return this.buffList; } }

        /// <summary>所持情報</summary>
        public BattleCharaOwnData OwnData { get { return this.ownData; } }
        /// <summary>マスター</summary>
        public BattleCharaMaster.Param Master { get { return this.master; } }

        /// <summary>攻撃力</summary>
        public int Attack
        {
            get
            {
                if (!IsDataValid)
                {
                    return 0;
                }

                // The level curve value is scaled by three multipliers (released seals, buff rate,
                // revives), and then the flat AttackUp jewel bonus is added before flooring, so
                // buffs never scale the jewel bonus. For example, a curve value of 200 with buffs
                // summing 25, no seals or revives and a jewel bonus of 5 gives floor(200 × 1.25 +
                // 5) = 255.
                return UnityEngine.Mathf.FloorToInt(Define.GetCurveAndLvBonusParameter(this.master.InitAttack, this.master.AttackUpRate, this.ownData.Lv) *
                                                    (1f + ownData.SealReleasedCount * Define.RELEASE_SEAL_ATTACK_UP_RATE) *
                                                    GetParameterBuffUpRate(ParameterType.Attack) *
                                                    (1f + OwnData.ReviveCount * Define.REVIVE_ATTACK_UP_RATE)
                                                    + GetAffectedProtectionValue(ProtectionJewelEffectType.AttackUp));
            }
        }
        /// <summary>素早さ</summary>
        public int Speed
        {
            get
            {
                if (!IsDataValid)
                {
                    return 0;
                }

                // The linear level value times the buff rate plus the SpeedUp jewel bonus is
                // floored, and then one point per released seal is added outside the floor. For
                // example, 40 × 1.25 + 2 = 52 with 3 seals gives 55.
                return UnityEngine.Mathf.FloorToInt(Define.GetLinearParameter(this.master.InitSpeed, this.master.SpeedUpRate, this.ownData.Lv) 
                    * GetParameterBuffUpRate(ParameterType.Speed) + GetAffectedProtectionValue(ProtectionJewelEffectType.SpeedUp)) + ownData.SealReleasedCount;
            }
        }
        /// <summary>技術</summary>
        public int Dex
        {
            get
            {
                if (!IsDataValid)
                {
                    return 0;
                }

                // Unlike Speed, Dex has no jewel term: floor(linear value × buff rate) plus one
                // point per released seal. For example, 40 × 1.25 = 50, and with 2 seals the
                // result is 52.
                return UnityEngine.Mathf.FloorToInt(Define.GetLinearParameter(this.master.InitDex, this.master.DexUpRate, this.ownData.Lv) * GetParameterBuffUpRate(ParameterType.Dex)) + ownData.SealReleasedCount;
            }
        }
        /// <summary>運</summary>
        public int Luck
        {
            get
            {
                if (!IsDataValid)
                {
                    return 0;
                }

                // GetParameterBuffUpRate has no Luck case, so the multiplier here is 1.0. The
                // per-revive bonus and the LuckUp jewel bonus are added inside the floor, and
                // released seals add nothing to Luck.
                return UnityEngine.Mathf.FloorToInt(Define.GetLinearParameter(this.master.InitLuck, this.master.LuckUpRate, this.ownData.Lv) * GetParameterBuffUpRate(ParameterType.Luck) + OwnData.ReviveCount * Define.REVIVE_LUCKUP + GetAffectedProtectionValue(ProtectionJewelEffectType.LuckUp));
            }
        }

        /// <summary>拠点レベルが最大であるか</summary>
        public bool IsMaxLv { get { return this.OwnData.Lv >= this.OwnData.MaxLv; } }
        /// <summary>解放封印レベルが最大であるか</summary>
        public bool IsMaxReleaseSealLv { get { return this.OwnData.SealReleasedCount >= Define.MAX_RELEASE_SEAL_LV; } }
        /// <summary>遺留品レベルが最大であるか</summary>
        public bool IsMaxBelongingsLv { get { return this.OwnData.BelongingsLv >= Define.MAX_BELONGINGS_LV; } }

        //--ここから　リバイブ復帰のためのプロパティ--

        /// <summary>リバイブ回数が最大であるか</summary>
        public bool IsMaxReviveCount { get { return this.OwnData.ReviveCount >= Define.MAX_REVIVE_COUNT; } }
        /// <summary>リバイブ可能なレベルであるか</summary>
        public bool IsRevivableLv { get { return this.OwnData.Lv >= Define.REVIVE_REQUIRED_LV; } }
        /// <summary>リバイブ復帰済みであるか</summary>
        public bool IsRevived { get { return this.OwnData.ReviveCount > 0; } }

        //--リバイブ復帰のためのプロパティここまで--



        #region 「普通の攻撃力」を増やすならここを触る

        /// <summary>素早い攻撃の掛かる速さの時間</summary>
        public float FastAttackDuration
        {
            get
            {
                // Derived from the current Speed, so appending or clearing speed buffs changes
                // this duration on the next read.
                return Define.GetFastAttackDuration(Speed);
            }
        }
        /// <summary>遅い攻撃の掛かる速さの時間</summary>
        public float LateAttackDuration
        {
            get
            {
                return Define.GetLateAttackDuration(Speed);
            }
        }
        
        /// <summary>攻撃の掛かる速さの時間</summary>
        public float AttackDuration
        {
            get
            {
                // Each read draws a new random value between the fast and late durations. A caller
                // that needs the same duration twice must keep the first result.
                return UnityEngine.Random.Range(FastAttackDuration, LateAttackDuration);
            }
        }

        /// <summary>スキル2のクールタイム</summary>
        public float Skill2CoolTime
        {
            // Takes the master base time, the buffed Dex and the summed shot cooltime reduction
            // from both buffs and jewels, and hands them to Define.GetSkillCoolTime.
            get { return Define.GetSkillCoolTime(Master.Attack2BasicTime, Dex, GetReduceShotCooltime()); }
        }
        /// <summary>スキル3のクールタイム</summary>
        public float Skill3CoolTime
        {
            // Same as Skill2CoolTime but uses the spell card reduction from
            // GetReduceSpellCardCooltime.
            get { return Define.GetSkillCoolTime(Master.Attack3BasicTime, Dex, GetReduceSpellCardCooltime()); }
        }

        /// <summary>技比率</summary>
        public float SkillAttackRate { get { return this.master.Attack2InitRate + this.master.Attack2UpRate * this.ownData.Attack2Lv + this.AffectedProtectionList.Where(x => x.EffectId == (int)ProtectionJewelEffectType.ShotAttackUp).Select(x => x.EffectValue).Sum(); } }
        /// <summary>召喚(スペカ)比率</summary>
        public float SpecialSkillAttackRate { get { return this.master.Attack3InitRate + this.master.Attack3UpRate * this.ownData.Attack3Lv + this.AffectedProtectionList.Where(x => x.EffectId == (int)ProtectionJewelEffectType.SpellAttackUp).Select(x => x.EffectValue).Sum(); } }

        /// <summary>シュートの有利倍率</summary>
        public float Attack1EffectAdvRate
        {
            // Belongings level 1 leaves the master rate unchanged, and each level above it adds
            // BelongingsEffectUpRate. For example, level 4 with an up rate of 0.1 gives the base
            // plus 0.3. The skill and special rates below use the same scaling.
            get { return this.master.Attack1EffectAdvRate + (ownData.BelongingsLv - 1) * this.master.BelongingsEffectUpRate; }
        }

        /// <summary>技の有利倍率</summary>
        public float Attack2EffectAdvRate
        {
            get { return this.master.Attack2EffectAdvRate + (ownData.BelongingsLv - 1) * this.master.BelongingsEffectUpRate; }
        }

        /// <summary>召喚の有利倍率</summary>
        public float Attack3EffectAdvRate
        {
            get { return this.master.Attack3EffectAdvRate + (ownData.BelongingsLv - 1) * this.master.BelongingsEffectUpRate; }
        }

        /// <summary>追加の有利ダメージ倍率</summary>
        public float AdditionalAdvDamageRate
        {
            // Sums the AdvAttackUp values of unlocked jewels and returns 0 when none carry that
            // effect.
            get { return this.AffectedProtectionList.Where(x => x.EffectId == (int)ProtectionJewelEffectType.AdvAttackUp).Select(x => x.EffectValue).Sum(); }
        }
        /// <summary>追加の不利ダメージ倍率</summary>
        public float AdditionalDisAdvDamageRate
        {
            // Sums the DisAdvDamageReduce values of unlocked jewels and returns 0 when none apply.
            get { return this.AffectedProtectionList.Where(x => x.EffectId == (int)ProtectionJewelEffectType.DisAdvDamageReduce).Select(x => x.EffectValue).Sum(); }
        }

        /// <summary>追加のクリティカルダメージ倍率</summary>
        public float AdditionalCriticalDamageRate
        {
            get
            {
                //ハントレット専用機能
                float ret = 0f;
                // Only the character whose id equals CRITICAL_PERCENT_SPECIAL_CHARA_ID gets a
                // belongings-based bonus; every other character starts from 0.
                if (this.Id == Define.CRITICAL_PERCENT_SPECIAL_CHARA_ID)
                {
                    // For example, belongings level 5 with an up rate of 10 gives 4 × 10 × 0.01 =
                    // 0.4, and level 1 gives 0.
                    ret = (ownData.BelongingsLv - 1) * Master.BelongingsEffectUpRate * 0.01f;
                }

                //プロテクションジュエルの効果
                ret += this.AffectedProtectionList.Where(x => x.EffectId == (int)ProtectionJewelEffectType.CriticalDamageUp).Select(x => x.EffectValue).Sum();
                // The jewel sum above is added for every character, the special one included.
                return ret;
            }
        }
        #endregion

        /// <summary>サポートキャラクターデータ1のプロパティ</summary>
        public SupportCharaData SupportChara1 { get { return new SupportCharaData(this.ownData.Attendant1Id); } }
        /// <summary>サポートキャラクターデータ2のプロパティ</summary>
        public SupportCharaData SupportChara2 { get { return new SupportCharaData(this.ownData.Attendant2Id); } }

        /// <summary>このキャラクターに影響のあるプロテクションジュエルのリスト</summary>
        public List<ProtectionJewelMaster.Param> AffectedProtectionList { get { return MasterDataManager.Instance.GetProtectionJewelMasterListByType(Master.ProtectionType).Where(x => x.Lv <= OwnData.ProtectionLv).ToList(); } }

        #endregion





        /// <summary>シュート、技、召喚の属性をStringで取得する</summary>
        /// <returns>名前</returns>
        public string GetAttackEffectString()
        {
            // Joins the effect names of the three attacks with "/" and skips a name only when it
            // equals the one just before it. Effects A, A, B give "A/B", and A, B, A give "A/B/A",
            // because the first and third are never compared.
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(Define.GetAttackEffectName((AttackEffectType)Master.Attack1Effect));
            if (Master.Attack1Effect != Master.Attack2Effect)
            {
                stringBuilder.Append("/").Append(Define.GetAttackEffectName((AttackEffectType)Master.Attack2Effect));
            }
            if (Master.Attack2Effect != Master.Attack3Effect)
            {
                stringBuilder.Append("/").Append(Define.GetAttackEffectName((AttackEffectType)Master.Attack3Effect));
            }

            return stringBuilder.ToString();
        }

        /// <summary>次のレベルに必要なコストよ</summary>
        public int GetNextLvupExpCost()
        {
            // Base cost for the current level, before any revive surcharge.
            int baseExp = Define.GetBattleCharaNextLvUpCost(OwnData.Lv);
            // Each revive adds (REVIVE_REQUIRED_EXP_RATE − 1) of the base cost, and the int cast
            // truncates the result. With a base of 100, 2 revives and a rate of 1.5, the cost is
            // 100 + (int)(100 × 2 × 0.5) = 200. With no revives it is the base alone.
            return baseExp + (int)(baseExp * OwnData.ReviveCount * (Define.REVIVE_REQUIRED_EXP_RATE - 1f));
        }
        /// <summary>次の封印解除に必要なアイテム個数よ</summary>
        public int GetNextReleaseSealItemQuantity()
        {
            // The cost is the initial quantity plus the rate times the square of the seals already
            // released, floored. For example, an initial quantity of 5, 3 seals and a rate of 0.5
            // give 5 + floor(4.5) = 9. At 0 seals the cost is just the initial quantity.
            return Master.InitReleaseSealItemQuantity + 
                UnityEngine.Mathf.FloorToInt(
                    UnityEngine.Mathf.Pow((float)OwnData.SealReleasedCount, 2f) * 
                    Master.ReleaseSealItemQuantityUpRate
                );
        }
        /// <summary>次の遺留品Lvupに必要なアイテム個数よ</summary>
        public int GetNextBelongingsLvUpQuantity()
        {
            // The cost equals the current belongings level, so level 3 needs 3 items.
            return OwnData.BelongingsLv;
        }

        /// <summary>所持者のバフを加える</summary>
        public void AddOwnBuff()
        {
            // SupportChara1 builds a new SupportCharaData on every read, so it is read once into a
            // local and reused for the validity check and the buff list.
            var ownSupportChara1 = SupportChara1;
            if (ownSupportChara1.IsDataValid)
            {
                // Passing true lets Oneself-targeted buffs through. Entries are appended without
                // removing duplicates, so calling this twice without ClearBuff counts every buff
                // twice in each summed value.
                BuffList.AddRange(ownSupportChara1.UsableBuffList.Where(x => IsAppropriateSupportEffectTarget(x, true)));
            }

            var ownSupportChara2 = SupportChara2;
            if (ownSupportChara2.IsDataValid)
            {
                BuffList.AddRange(ownSupportChara2.UsableBuffList.Where(x => IsAppropriateSupportEffectTarget(x, true)));
            }
        }

        /// <summary>味方のバフを加える</summary>
        public void AddPartnersBuff(BattleCharaData partnerBattleChara)
        {
            // The buffs come from the partner's support characters, but the target filter still
            // checks this character's species.
            var ownSupportChara1 = partnerBattleChara.SupportChara1;
            if (ownSupportChara1.IsDataValid)
            {
                // Passing false drops Oneself-targeted buffs, because
                // IsAppropriateSupportEffectTarget returns isOwn for that type.
                BuffList.AddRange(ownSupportChara1.UsableBuffList.Where(x => IsAppropriateSupportEffectTarget(x, false)));
            }

            var ownSupportChara2 = partnerBattleChara.SupportChara2;
            if (ownSupportChara2.IsDataValid)
            {
                BuffList.AddRange(ownSupportChara2.UsableBuffList.Where(x => IsAppropriateSupportEffectTarget(x, false)));
            }
        }

        /// <summary>バフを全て削除する</summary>
        public void ClearBuff()
        {
            // Clearing is the only way to drop appended buffs, so it must run before buffs are
            // added again for a new setup.
            BuffList.Clear();
        }

        /// <summary>キャラ解放に必要なアイテムリストを取得</summary>
        public List<RequiredItemData> GetReleaseSupportRequiredItemList(int slotIndex)
        {
            var ret = new List<RequiredItemData>();
            // Slot 0 selects attendant 1's items, and any other index, negative ones included,
            // selects attendant 2. Either branch always adds three entries whose quantities come
            // straight from the master.
            if (slotIndex == 0)
            {
                ret.Add(new RequiredItemData { ItemData = new ItemData(Master.Attendant1ReleaseItemId1), RequiredQuantity = Master.Attendant1ReleaseItem1Quantity });
                ret.Add(new RequiredItemData { ItemData = new ItemData(Master.Attendant1ReleaseItemId2), RequiredQuantity = Master.Attendant1ReleaseItem2Quantity });
                ret.Add(new RequiredItemData { ItemData = new ItemData(Master.Attendant1ReleaseItemId3), RequiredQuantity = Master.Attendant1ReleaseItem3Quantity });
            }
            else
            {
                ret.Add(new RequiredItemData { ItemData = new ItemData(Master.Attendant2ReleaseItemId1), RequiredQuantity = Master.Attendant2ReleaseItem1Quantity });
                ret.Add(new RequiredItemData { ItemData = new ItemData(Master.Attendant2ReleaseItemId2), RequiredQuantity = Master.Attendant2ReleaseItem2Quantity });
                ret.Add(new RequiredItemData { ItemData = new ItemData(Master.Attendant2ReleaseItemId3), RequiredQuantity = Master.Attendant2ReleaseItem3Quantity });
            }

            return ret;
        }

        /// <summary>プロテクションジュエルの次のレベルに必要なアイテムリストを取得</summary>
        public List<RequiredItemData> GetNextLvProtectionJewelItemList()
        {
            var ret = new List<RequiredItemData>();

            //最大値の場合は空を返す
            if (OwnData.IsProtectionLvMax)
            {
                // At maximum protection level the list comes back empty, so the lookup below is
                // never reached.
                return ret;
            }

            // The list is indexed by the owned ProtectionLv, so it must be ordered with the next
            // level's entry at that position. For example, ProtectionLv 2 reads the third entry,
            // which matches AffectedProtectionList counting entries with Lv up to 2 as already
            // unlocked.
            var jewelList = MasterDataManager.Instance.GetProtectionJewelMasterListByType(Master.ProtectionType);
            var master = jewelList[OwnData.ProtectionLv];
            // All six item slots are added whatever ids or quantities the master entry holds.
            ret.Add(new RequiredItemData { ItemData = new ItemData(master.ItemId1), RequiredQuantity = master.ItemQuantity1 });
            ret.Add(new RequiredItemData { ItemData = new ItemData(master.ItemId2), RequiredQuantity = master.ItemQuantity2 });
            ret.Add(new RequiredItemData { ItemData = new ItemData(master.ItemId3), RequiredQuantity = master.ItemQuantity3 });
            ret.Add(new RequiredItemData { ItemData = new ItemData(master.ItemId4), RequiredQuantity = master.ItemQuantity4 });
            ret.Add(new RequiredItemData { ItemData = new ItemData(master.ItemId5), RequiredQuantity = master.ItemQuantity5 });
            ret.Add(new RequiredItemData { ItemData = new ItemData(master.ItemId6), RequiredQuantity = master.ItemQuantity6 });

            return ret;
        }

        /// <summary>サポート効果の対象になれるかを取得</summary>
        private bool IsAppropriateSupportEffectTarget(BuffData buffData, bool isOwn)
        {
            // The species cases compare this character's own master Species, whichever support
            // character the buff came from. A partner's OnlyGhost buff therefore lands here only
            // when this character is a ghost.
            switch (buffData.TargetType)
            {
                case SupportEffectTargetType.Oneself:
                    {
                        return isOwn;//対象が「自分」なら、所持キャラならtrueで、味方キャラならfalseを返す
                    }
                case SupportEffectTargetType.OnlyHuman:
                    {
                        return Master.Species == (int)SpeciesType.Human;//対象が「人間」なら、種族が「人間」ならtrueで、そうでなければfalseを返す
                    }
                case SupportEffectTargetType.OnlyGhost:
                    {
                        return Master.Species == (int)SpeciesType.Ghost;//対象が「幽霊」なら、種族が「幽霊」ならtrueで、そうでなければfalseを返す
                    }
                case SupportEffectTargetType.OnlyMagician:
                    {
                        return Master.Species == (int)SpeciesType.Magician;//対象が「術師」なら、種族が「術師」ならtrueで、そうでなければfalseを返す
                    }
                case SupportEffectTargetType.OnlyMonster:
                    {
                        return Master.Species == (int)SpeciesType.Monster;//対象が「怪物」なら、種族が「怪物」ならtrueで、そうでなければfalseを返す
                    }
                case SupportEffectTargetType.All:
                    {
                        return true;//全体なら、無条件でtrueを返す
                    }
                default://それ以外ならfalseを返す
                    {
                        return false;
                    }
            }
        }

        /// <summary>各パラメータにかかるBuff倍率を取得</summary>
        private float GetParameterBuffUpRate(ParameterType parameterType)
        {
            // Buff values are percentages summed per effect type. Luck and any other unhandled
            // type fall to the default case with a sum of 0.
            float buffValue = 0f;
            switch (parameterType)
            {
                case ParameterType.Attack:
                    {
                        buffValue = this.buffList.Where(x => x.EffectType == SupportEffectType.PowerUp).Select(x => x.EffectValue).Sum();
                        break;
                    }
                case ParameterType.Speed:
                    {
                        buffValue = this.buffList.Where(x => x.EffectType == SupportEffectType.SpeedUp).Select(x => x.EffectValue).Sum();
                        break;
                    }
                case ParameterType.Dex:
                    {
                        buffValue = this.buffList.Where(x => x.EffectType == SupportEffectType.DexUp).Select(x => x.EffectValue).Sum();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // A sum of 25 gives 1.25, and no matching buffs give 1.0, which leaves the base stat
            // unchanged when multiplied.
            return 1.0f + buffValue / 100f;
        }

        /// <summary>各パラメーターに当たるプロテクションジュエル効果値を加算して返す</summary>
        private float GetAffectedProtectionValue(ProtectionJewelEffectType effectType)
        {
            // Flat additive bonus that re-queries the unlocked jewels on each call; it is 0 when
            // no unlocked jewel has this effect.
            return this.AffectedProtectionList.Where(x => x.EffectId == (int)effectType).Select(x => x.EffectValue).Sum();
        }

        /// <summary>探索地が自身の有利属性に当たっているか否か</summary>
        public bool IsExpeditionPlaceAdvantage(int expeditionPlaceId)
        {
            // Linear scan of the master's advantage ids. It returns true on the first match and
            // false when the list is empty.
            foreach (int x in Master.ExpeditionAdvIds)
            {
                if (x == expeditionPlaceId)
                    return true;
            }
            return false;
        }

        /// <summary>探索成功上昇値を返す</summary>
        public int GetExpeditionSuccessPercent()
        {
            // Integer sum of matching buff values with no scaling or cap applied here; it is 0
            // when no such buff was appended.
            return this.buffList.Where(x => x.EffectType == SupportEffectType.ExpeditionSuccessRateUp).Select(x => x.EffectValue).Sum();
        }

        /// <summary>探索得られるアイテム上昇値を返す</summary>
        public int GetExpeditionItemUp()
        {
            // Same integer sum for the item quantity effect; jewels do not contribute to it.
            return this.buffList.Where(x => x.EffectType == SupportEffectType.ExpeditionItemQuantityUp).Select(x => x.EffectValue).Sum();
        }

        /// <summary>入手できるキャラホープ量（キャラ経験値量）の増加倍率を返す</summary>
        public int GetCharaExpUpBuff()
        {
            // Summed buff values only; jewels do not contribute.
            return this.buffList.Where(x => x.EffectType == SupportEffectType.GetCharaExpUp).Select(x => x.EffectValue).Sum();
        }

        /// <summary>ショットのクールタイムを返す</summary>
        public float GetReduceShotCooltime()
        {
            // Buff and jewel reductions are added together, and the total feeds Skill2CoolTime.
            return this.buffList.Where(x => x.EffectType == SupportEffectType.ReduceShotCooltime).Select(x => x.EffectValue).Sum() +
                   this.AffectedProtectionList.Where(x => x.EffectId == (int)ProtectionJewelEffectType.ReduceShotCooltime).Select(x => x.EffectValue).Sum();
        }

        /// <summary>スペルカードのクールタイムを返す</summary>
        public float GetReduceSpellCardCooltime()
        {
            // Spell card reduction built the same way as the shot reduction; the total feeds
            // Skill3CoolTime.
            return this.buffList.Where(x => x.EffectType == SupportEffectType.ReduceSpellCardCooltime).Select(x => x.EffectValue).Sum() +
                   this.AffectedProtectionList.Where(x => x.EffectId == (int)ProtectionJewelEffectType.ReduceSpellCardCooltime).Select(x => x.EffectValue).Sum();
        }

        /// <summary>クリティカル確率アップ上昇値を返す</summary>
        public int GetCriticalUpPercent()
        {
            // The jewel sum is floored to a whole number before it is added to the buff sum, and
            // then the total is multiplied by 10. For example, buffs of 3 and jewels of 1.5 give
            // (3 + 1) × 10 = 40.
            return (this.buffList.Where(x => x.EffectType == SupportEffectType.CriticalRateUp).Select(x => x.EffectValue).Sum() +
                   UnityEngine.Mathf.FloorToInt(this.AffectedProtectionList.Where(x => x.EffectId == (int)ProtectionJewelEffectType.CriticalRateUp).Select(x => x.EffectValue).Sum())) * 10;
        }

        /// <summary>探索レア確率アップ上昇値を返す</summary>
        public int GetExpeditionRareRateUpPercent()
        {
            // Returned unscaled, unlike GetCriticalUpPercent, which multiplies its total by 10.
            return this.buffList.Where(x => x.EffectType == SupportEffectType.ExpeditionRareRatePlus).Select(x => x.EffectValue).Sum();
        }
    }
}
