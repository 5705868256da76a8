/*
 * Fills a battle character's info panel with two switchable groups: main stats (name, attack type,
 * level, species, four stats) and a second group (skills, seal releases, belongings level). SetUp
 * refreshes the text, rebuilds two attended-support slots and subscribes to
 * AttendedSupportCharaChangedMessage so every slot refreshes when that message is published.
 * isShowingMainInfo is the shared state between SetDisplayInfo and SwitchDisplayInfo. Each SetUp
 * call drops the previous message subscription before creating a new one.
 */
using System;
using UnityEngine;
using Unity.Linq;
using UniRx;
using UnityEngine.SceneManagement;

using CommonLibrary;

namespace Lorvolin
{
    /// <summary>
    /// 戦闘中のキャラ情報表示制御用クラス.
    /// </summary>
    public class BattleCharaInfoUIController : MonoBehaviour
    {
        [SerializeField]
        private RectTransform mainInfoGroupTr;

        [SerializeField]
        private UnityEngine.UI.Text charaNameText;

        [SerializeField]
        private UnityEngine.UI.Text attackEffectText;

        [SerializeField]
        private UnityEngine.UI.Text lvText;

        [SerializeField]
        private UnityEngine.UI.Text speciesText;

        [SerializeField]
        private UnityEngine.UI.Text powerText;

        [SerializeField]
        private UnityEngine.UI.Text speedText;

        [SerializeField]
        private UnityEngine.UI.Text dexText;

        [SerializeField]
        private UnityEngine.UI.Text luckText;

        [SerializeField]
        private RectTransform subInfoGroupTr;

        [SerializeField]
        private UnityEngine.UI.Text attack2NameText;

        [SerializeField]
        private UnityEngine.UI.Text attack2LvText;

        [SerializeField]
        private UnityEngine.UI.Text attack2RateText;

        [SerializeField]
        private UnityEngine.UI.Text attack3NameText;

        [SerializeField]
        private UnityEngine.UI.Text attack3LvText;

        [SerializeField]
        private UnityEngine.UI.Text attack3RateText;

        [SerializeField]
        private UnityEngine.UI.Text sealReleasedCountText;

        [SerializeField]
        private UnityEngine.UI.Text belongingsLvText;

        /// <summary>
        /// Cloned twice per SetUp, once for each slot index 0 and 1, under
        /// attendedSupportCharaHolderTr.
        /// </summary>
        [SerializeField]
        private CharaListAttendedSupportCharaController attendedSupportCharaPrefab;

        [SerializeField]
        private RectTransform attendedSupportCharaHolderTr;

        /// <summary>
        /// Parent for the release effects that a slot's callback spawns.
        /// </summary>
        [SerializeField]
        private RectTransform effectHolderTr;
        [SerializeField]
        private ReleaseAttendantEffectController releaseAttendantEffectPrefab;

        /// <summary>
        /// Replaces white on the name, power and luck texts when the character is revived.
        /// </summary>
        [SerializeField]
        private Color reviveStatusColor;

        /// <summary>
        /// Keeps the message subscription so a repeated SetUp can dispose it, leaving one live
        /// subscription instead of one per call.
        /// </summary>
        private IDisposable updateAttendedSupportCharaDisposable = null;
        /// <summary>
        /// Starts true, which matches SetUp forcing the main group visible.
        /// </summary>
        private bool isShowingMainInfo = true;

        //*　コードでの関数呼び出し順
        //* Awake->SetUp->SetDisplayInfo

        /// <summary>
        /// 初期化
        /// ここで初期化しないとシーン遷移するたびに名前だけ表示されたキャラ情報ポップアップが表示される
        /// </summary>
        void Awake()
        {
            charaNameText.text = string.Empty;
            attackEffectText.text = string.Empty;
            lvText.text = string.Empty;
            speciesText.text = string.Empty;
            powerText.text = string.Empty;
            speedText.text = string.Empty;
            dexText.text = string.Empty;
            luckText.text = string.Empty;
            attack2NameText.text = string.Empty;
            attack2LvText.text = string.Empty;
            attack2RateText.text = string.Empty;
            attack3NameText.text = string.Empty;
            attack3LvText.text = string.Empty;
            attack3RateText.text = string.Empty;
        }

        /// <summary>
        /// キャラの戦闘用情報でUIを更新
        /// </summary>
        /// <param name="charaData"></param>
        public void SetUp(BattleCharaData charaData)
        {
            // Texts are filled before the slots are rebuilt, so the panel is updated even before
            // the loop runs.
            UpdateInfo(charaData);

            // Removes the slots from any earlier SetUp; without this each call would add two more
            // slots to the holder.
            attendedSupportCharaHolderTr.gameObject.Children().Destroy();
            const int attendedCount = 2;
            for (int i = 0; i < attendedCount; i++)
            {
                // Passing false as worldPositionStays keeps the prefab's local layout under the
                // holder.
                var slot = Instantiate(attendedSupportCharaPrefab, attendedSupportCharaHolderTr, false);

                // Each slot gets the character id and its index; the callback spawns a release
                // effect with SetUp(true), while the list button passes false for the same effect.
                slot.SetUp(charaData.Id, i, () =>
                {
                    var effect = Instantiate(releaseAttendantEffectPrefab, effectHolderTr, false);
                    effect.SetUp(true);
                });
            }

            // Every SetUp returns the panel to the main group, whatever was showing before.
            SetDisplayInfo(true);

            // Disposes the subscription from the previous SetUp before making a new one.
            if (updateAttendedSupportCharaDisposable != null)
            {
                updateAttendedSupportCharaDisposable.Dispose();
                updateAttendedSupportCharaDisposable = null;
            }

            // AddTo ties the subscription to this GameObject, so it also ends when the object is
            // destroyed even if SetUp is never called again.
            updateAttendedSupportCharaDisposable = MessageBroker.Default.Receive<AttendedSupportCharaChangedMessage>()
                .Subscribe(data =>
                {
                    // The message payload is ignored; every slot re-reads its own info.
                    UpdateAttendedSupportSlot();
                }).AddTo(this.gameObject);
        }

        /// <summary>
        /// 戦闘キャラの情報を更新
        /// </summary>
        public void UpdateInfo(BattleCharaData charaData)
        {
            charaNameText.text = charaData.Master.ShortName;
            // Revived characters get reviveStatusColor; otherwise the colour is reset to white so
            // an earlier revived state does not linger.
            charaNameText.color = charaData.IsRevived ? reviveStatusColor : Color.white;

            attackEffectText.text = string.Format("攻撃属性:{0}", charaData.GetAttackEffectString());

            // For example level 12 with a cap of 50 shows "Lv.12/50".
            lvText.text = string.Format("Lv.{0}/{1}", charaData.OwnData.Lv, charaData.OwnData.MaxLv);
            // The master's species value is cast to SpeciesType before being turned into a display
            // name.
            speciesText.text = Define.GetSpeciesName((SpeciesType)charaData.Master.Species);

            powerText.text = string.Format("{0}", charaData.Attack);
            powerText.color = charaData.IsRevived ? reviveStatusColor : Color.white;
            speedText.text = string.Format("{0}", charaData.Speed);
            dexText.text = string.Format("{0}", charaData.Dex);
            luckText.text = string.Format("{0}", charaData.Luck);
            luckText.color = charaData.IsRevived ? reviveStatusColor : Color.white;

            // Characters flagged IsCopyShotSpellcardChara show Define.COPY_SKILL_NAME in both
            // skill rows instead of the master's skill names.
            attack2NameText.text = charaData.IsCopyShotSpellcardChara ? Define.COPY_SKILL_NAME : charaData.Master.Attack2Name;
            attack2LvText.text = string.Format("Lv.{0}/{1}", charaData.OwnData.Attack2Lv, Define.SKILL_MAX_LV);
            // The "0.0" format always shows one decimal place, so a rate of 2 shows "x2.0" and 1.5
            // shows "x1.5".
            attack2RateText.text = string.Format("x{0:0.0}", charaData.SkillAttackRate);

            attack3NameText.text = charaData.IsCopyShotSpellcardChara ? Define.COPY_SKILL_NAME : charaData.Master.Attack3Name;
            attack3LvText.text = string.Format("Lv.{0}/{1}", charaData.OwnData.Attack3Lv, Define.SKILL_MAX_LV);
            attack3RateText.text = string.Format("x{0:0.0}", charaData.SpecialSkillAttackRate);

            // Shows the released seal count over the fixed Define maximum, for example "3/5" if
            // that maximum were 5.
            sealReleasedCountText.text = string.Format("{0}/{1}", charaData.OwnData.SealReleasedCount, Define.MAX_RELEASE_SEAL_LV);
            belongingsLvText.text = string.Format("Lv.{0}/{1}", charaData.OwnData.BelongingsLv, Define.MAX_BELONGINGS_LV);
        }

        /// <summary>
        /// 表示が基礎情報の場合は2つ目の情報群に切り替え、逆の場合も同じ。
        /// </summary>
        public void SwitchDisplayInfo()
        {
            // Flips whichever group is currently visible, using the stored flag rather than
            // reading the objects' active state.
            SetDisplayInfo(!isShowingMainInfo);
        }

        /// <summary>
        /// 基礎情報と2つ目の情報群のどちらを表示するか切り替える
        /// </summary>
        /// <param name="showMainInfo">基礎情報を表示するか</param>
        private void SetDisplayInfo(bool showMainInfo)
        {
            // Exactly one of the two groups is active after this call.
            mainInfoGroupTr.gameObject.SetActive(showMainInfo);
            subInfoGroupTr.gameObject.SetActive(!showMainInfo);

            isShowingMainInfo = showMainInfo;
        }

        /// <summary>
        /// サポートスロット情報更新
        /// ステータス更新時に呼ばれる
        /// </summary>
        private void UpdateAttendedSupportSlot()
        {
            // Only children carrying CharaListAttendedSupportCharaController are refreshed; any
            // other children of the holder are skipped.
            foreach (var supportCharaSlot in attendedSupportCharaHolderTr.gameObject.Children().OfComponent<CharaListAttendedSupportCharaController>())
            {
                supportCharaSlot.UpdateInfo();
            }
        }
    }
}
