/*
 * Joins a support character's owned state with its master record, both looked up by one id, and
 * derives display text and buff values from them. Values are read when the object is built, so it
 * must be rebuilt after the character changes, as the class comment says. Most members dereference
 * master or ownData without checking, so callers should check IsDataValid, or IsOwned for
 * owned-only members, before reading them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
    /// サポートキャラのデータを保持するクラス
    /// フィールド・バトル画面で生成することで、いつでも参照できる状態にしておく
    /// サポートキャラに変化があった場合はそのたびに作り直す
    public class SupportCharaData
    {
        #region フィールド
        /// <summary>
        /// Player-side state for this id; null when the character is not owned, which IsOwned
        /// reports.
        /// </summary>
        SupportCharaOwnData ownData;

        /// <summary>
        /// Static definition for this id; null when no master row exists, in which case Id and
        /// every Master-based member throw.
        /// </summary>
        SupportCharaMaster.Param master;
        #endregion

        #region コンストラクタ
        public SupportCharaData(int id)
        {
            // Both lookups use the same id and either one may return null; the constructor does
            // not check, so an invalid id only fails later, when a member is read.
            ownData = GameManager.Instance.GetSupportCharaOwnDataById(id);
            master = MasterDataManager.Instance.GetSupportCharaMasterById(id);
        }
        #endregion

        #region プロパティ

        public int Id => master.Id;

        /// 所持データとマスターデータの両方があるかどうか
        public bool IsDataValid => (ownData != null) && (master != null);

        /// 所持しているかどうか
        public bool IsOwned => ownData != null;

        /// 進化できるサポートキャラかどうか(EvolveToCharaIdが設定されているか)
        public bool IsEvolvable => Master.EvolveToCharaId > 0;

        /// 進化済みかどうか
        public bool IsEvolved => IsEvolvable && IsOwned && ownData.IsEvolved;

        /// ロードしたデータベースからのサポートキャラデータ
        public SupportCharaOwnData OwnData => ownData;

        /// マスターデータ
        public SupportCharaMaster.Param Master => master;

        /// 表示用の文字列(一つ目バフ)
        public string FirstBuff
        {
            // Builds "name(target)" from the first effect's type and target; for example, names
            // "A" and "B" give "A(B)".
            get
            {
                var effectName = Define.GetSupportEffectName((SupportEffectType)Master.Effect1);
                var effectTargetName = Define.GetSupportEffectTargetName((SupportEffectTargetType)Master.Effect1Target);

                return String.Format("{0}({1})", effectName, effectTargetName);
            }
        }

        /// 表示用の文字列(二つ目バフ)
        public string SecondBuff
        {
            // Formats the second effect even when it is not unlocked; UsableSupportEffectArray is
            // the member that respects the unlock flag.
            get
            {
                var effectName = Define.GetSupportEffectName((SupportEffectType)Master.Effect2);
                var effectTargetName = Define.GetSupportEffectTargetName((SupportEffectTargetType)Master.Effect2Target);

                return String.Format("{0}({1})", effectName, effectTargetName);
            }
        }

        /// 最大レベル
        public bool IsMaxLv => OwnData.Lv >= OwnData.MaxLv;

        /// 進化可能なレベル
        public bool IsEvolvableLv => OwnData.Lv >= Define.EVOLUTION_REQUIRED_LV;

        /// 使用可能なサポート効果の"名前(効果対象)"配列
        public string[] UsableSupportEffectArray
        {
            get
            {
                // The first effect is always listed and the second only once IsSecondEffectOpen is
                // true, so the array has one or two entries and needs ownData to be present.
                List<string> usableSupportEffectList = new List<string>();
                string firstEffect = String.Format("{0}({1})",
                                                    Define.GetSupportEffectName((SupportEffectType)master.Effect1),
                                                    Define.GetSupportEffectTargetName((SupportEffectTargetType)master.Effect1Target));
                usableSupportEffectList.Add(firstEffect);

                if (ownData.IsSecondEffectOpen)
                {
                    var secondEffect = String.Format("{0}({1})",
                                                    Define.GetSupportEffectName((SupportEffectType)master.Effect2),
                                                    Define.GetSupportEffectTargetName((SupportEffectTargetType)master.Effect2Target));

                    usableSupportEffectList.Add(secondEffect);
                }

                return usableSupportEffectList.ToArray();
            }
        }

        /// <summary>
        /// 使用するバフデータのリストを返す
        /// </summary>
        /// <value>使用バフリスト</value>
        public List<BuffData> UsableBuffList
        {
            get
            {
                // A new list is built, and both values are recomputed from the current level, on
                // every read, so callers that read it often should keep the result.
                var buffList = new List<BuffData>();

                // The effect value is worked out from the master's initial value and growth rate
                // at the owned level, so a level change shows up on the next read.
                var firstValue = Define.GetLinearParameter(master.InitEffect1, master.Effect1UpRate, ownData.Lv);
                var firstBuff = new BuffData((SupportEffectType)master.Effect1, (SupportEffectTargetType)master.Effect1Target, firstValue);

                buffList.Add(firstBuff);

                if (ownData.IsSecondEffectOpen)
                {
                    var secondValue = Define.GetLinearParameter(master.InitEffect2, master.Effect2UpRate, ownData.Lv);
                    var secondBuff = new BuffData((SupportEffectType)master.Effect2, (SupportEffectTargetType)master.Effect2Target, secondValue);
                    buffList.Add(secondBuff);
                }

                return buffList;
            }
        }

        /// 一つ目のサポート効果量を返す
        public float Buff1EffectValue => UsableBuffList[0].EffectValue;

        /// 二つ目のサポート効果量を返す(未開放なら0)
        public float Buff2EffectValue
        {
            get
            {
                // Read once into a local so that the count check and the index use the same list
                // instead of building it twice.
                var list = UsableBuffList;
                // With the second effect still locked the list has one entry, so this falls
                // through and returns 0.
                if (list.Count >= 2)
                {
                    return list[1].EffectValue;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// このサポートキャラの次のレベルに上げる時の必要経験値を返す
        /// </summary>
        /// <returns>次のレベルへの必要経験値</returns>
        public int GetNextLvupExpCost()
        {
            // The cost depends only on the current owned level and not on this character's master
            // data, so characters at the same level share the same cost.
            return Define.GetSupportCharaNextLvUpCost(OwnData.Lv);
        }
        #endregion
    }
}
