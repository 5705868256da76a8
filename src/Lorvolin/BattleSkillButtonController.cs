/*
 * Drives one skill button for a character slot: its use-count gauge and level label, its cool-time
 * gauge and countdown, a reservation badge, and click forwarding. SetUp picks Attack2 or Attack3
 * data by the serialized attackType and subscribes to clicks and to BattleModel's cool time for
 * the given slot number. The cool-time stream sets isSkillUsable, which gates the click handler.
 * UpdateInfo animates the gauge after a skill use, and OnDestroy releases both subscriptions.
 */
using System;
using CommonLibrary;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// スキルボタン用のコントローラ.
    /// </summary>
    public class BattleSkillButtonController : MonoBehaviour
    {
        [SerializeField]
        BattleAttackType attackType;

        [SerializeField]
        Button button;

        [SerializeField]
        Image coolTimeGaugeImage;

        [SerializeField]
        Text coolTimeCounterText;

        [SerializeField]
        Text levelText;

        [SerializeField]
        Image useCountGaugeFGImage;

        [SerializeField]
        Text reservationText;

        [SerializeField]
        Text reservationFadeText;

        [SerializeField]
        Animator buttonAnimator;

        [SerializeField]
        Animator reservationAnimator;

        IDisposable onClickDisposable;
        IDisposable coolTimeDisposable;

        /// <summary>
        /// False while cool time is above zero; clicks that arrive then are filtered out before
        /// onButtonClicked runs.
        /// </summary>
        bool isSkillUsable;

        public void SetUp(int number, BattleCharaOwnData charaData, Action onButtonClicked)
        {
            var nowCount = 0;
            var lv = 0;
            // Any other attack type leaves the count and the level at 0.
            switch(attackType)
            {
                case BattleAttackType.Skill:
                    nowCount = charaData.Attack2UsedCountInNowLv;
                    lv = charaData.Attack2Lv;
                    break;
                case BattleAttackType.SpecialSkill:
                    nowCount = charaData.Attack3UsedCountInNowLv;
                    lv = charaData.Attack3Lv;
                    break;
            }

            // Fraction of uses done toward the next level; for example, 3 uses at Lv 5 fills 0.6
            // of the gauge.
            useCountGaugeFGImage.fillAmount = (float)nowCount / (float)lv;
            levelText.text = string.Format("Lv.{0}", lv);
            reservationAnimator.Play("Normal");

            // Earlier subscriptions are disposed before resubscribing, so a repeated SetUp does
            // not stack a second click or cool-time handler.
            if (onClickDisposable != null)
            {
                onClickDisposable.Dispose();
                onClickDisposable = null;
            }
            onClickDisposable = button.OnClickAsObservableWithTime(0.5f)
                                      .Where(x => this.isSkillUsable)
                                      .Subscribe(_ =>
                                      {
                                          onButtonClicked();
                                          SoundEffectManager.Instance.PlaySkillReservedSound();
                                      });

            if (coolTimeDisposable != null)
            {
                coolTimeDisposable.Dispose();
                coolTimeDisposable = null;
            }
            coolTimeDisposable = SingletonClass<BattleModel>.Instance.GetCurrentCoolTime(number, attackType)
                                        .Subscribe(x =>
                                        {
                                            // A positive cool time locks the button and shows the
                                            // counter. Zero or less unlocks it, restarts the Ready
                                            // animation and plays the charged sound, on every such
                                            // value the stream emits.
                                            if (x > 0f)
                                            {
                                                this.isSkillUsable = false;
                                                this.UpdateCoolTime(number);
                                                this.coolTimeCounterText.enabled = true;
                                            }
                                            else
                                            {
                                                this.isSkillUsable = true;
                                                UpdateCoolTime(number);
                                                this.coolTimeCounterText.enabled = false;
                                                this.buttonAnimator.Play("Ready", 0, 0);
                                                SoundEffectManager.Instance.PlaySkillChargedSound();
                                            }
                                        });
        }

        public void UpdateInfo(BattleCharaOwnData charaData, bool isLevelUp)
        {
            // isLevelUp時はLvを一つ下げて使用回数取得
            var nowCount = 0;
            var lv = 0;
            switch (attackType)
            {
                case BattleAttackType.Skill:
                    // After a level-up the count is read for the level just finished, so the gauge
                    // can fill completely before it resets. For example, Attack2Lv 4 gives lv 3,
                    // and 3 uses in Lv 3 tweens the gauge to 1.0.
                    lv = isLevelUp ? charaData.Attack2Lv - 1 : charaData.Attack2Lv;
                    nowCount = charaData.GetSkillUsedCountInLv(lv, BattleAttackType.Skill);
                    break;
                case BattleAttackType.SpecialSkill:
                    lv = isLevelUp ? charaData.Attack3Lv - 1 : charaData.Attack3Lv;
                    nowCount = charaData.GetSkillUsedCountInLv(lv, BattleAttackType.SpecialSkill);
                    break;
            }

            // ゲージ
            var gaugeRate = (float)nowCount / (float)lv;
            var sequence = DOTween.Sequence();
            sequence.Append(useCountGaugeFGImage.DOFillAmount(gaugeRate, 0.25f));

            // Lvアップ
            if (nowCount == lv)
            {
                // Runs after the 0.25-second fill tween: empties the gauge and shows the next
                // level, such as Lv.4 when lv is 3.
                sequence.AppendCallback(() =>
                {
                    useCountGaugeFGImage.fillAmount = 0f;
                    levelText.text = string.Format("Lv.{0}", lv + 1);
                });
            }

            sequence.Play();
        }

        public void UpdateCoolTime(int number)
        {
            coolTimeGaugeImage.fillAmount = SingletonClass<BattleModel>.Instance.GetCoolTimeRate(number, attackType);
            // The f0 format prints no decimals and rounds, so 2.6 seconds left shows as 3.
            coolTimeCounterText.text = string.Format("{0:f0}", SingletonClass<BattleModel>.Instance.GetCurrentCoolTime(number, attackType).Value);
        }

        public void SetReservationText(int reservationNumber)
        {
            // A value of 0 means not reserved and returns the badge to Normal. Any other value
            // shows its reservation order, copied to the fade text so both layers read the same.
            if (reservationNumber == 0)
            {
                this.reservationAnimator.Play("Normal", 0, 0);
            }
            else
            {
                this.reservationAnimator.Play("Reserved", 0, 0);
                this.reservationText.text = string.Format("予約 {0}", reservationNumber);
                this.reservationFadeText.text = this.reservationText.text;
            }
        }

        public void SetEnabled(bool enabled)
        {
            button.interactable = enabled;
        }

        void OnDestroy()
        {
            // Disposes both subscriptions so neither can fire on a destroyed button.
            if (onClickDisposable != null)
            {
                onClickDisposable.Dispose();
                onClickDisposable = null;
            }
            if (coolTimeDisposable != null)
            {
                coolTimeDisposable.Dispose();
                coolTimeDisposable = null;
            }
        }
    }
}
