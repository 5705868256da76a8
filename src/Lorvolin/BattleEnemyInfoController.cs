/*
 * Shows one enemy's level, species-and-element label and HP gauge. SetUp must run first because it
 * caches the Animator and sets the gauge instantly. UpdateHp then tweens the gauge to the new rate
 * and, for a dead enemy, plays the Hide animation once the tween ends.
 */
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using DG.Tweening;

namespace Lorvolin
{
    /// <summary>
    /// バトルの敵のHPを表示するコントローラ.
    /// </summary>
    public class BattleEnemyInfoController : MonoBehaviour
    {
        [SerializeField]
        Text levelText;

        [SerializeField]
        Text speciesAndElementText;

        [SerializeField]
        Image hpGaugeFGImage;

        Animator animator;

        /// <summary>
        /// HPゲージ変更処理.
        /// </summary>
        private Sequence hpGaugeSequence;

        public void SetUp(CurrentEnemyData enemyData, int lv)
        {
            animator = gameObject.GetComponent<Animator>();
            var enemyMaster = MasterDataManager.Instance.GetEnemyMasterById(enemyData.EnemyId);
            // Stays empty when no enemy master matches the id, so the label is cleared rather than
            // left showing an older enemy.
            var speciesAndElement = string.Empty;
            if (enemyMaster != null)
            {
                speciesAndElement = Define.GetEnemySpeciesAndElement((EnemySpeciesType)enemyMaster.Species, (EnemyElementType)enemyMaster.Element);
            }
            
            levelText.text = string.Format("Lv.{0}", lv);
            speciesAndElementText.text = speciesAndElement;
            hpGaugeFGImage.fillAmount = enemyData.HpRate;
        }

        public void UpdateHp(CurrentEnemyData enemyData, bool isDead)
        {
            // Killing a running tween keeps two tweens from driving the same fill. DOTween's Kill
            // does not fire the killed sequence's OnComplete, so a Hide queued by an earlier dead
            // call is dropped unless this call also passes isDead.
            if (this.hpGaugeSequence != null && this.hpGaugeSequence.IsPlaying())
            {
                this.hpGaugeSequence.Kill();
            }

            var sequence = DOTween.Sequence();
            sequence.Append(this.hpGaugeFGImage.DOFillAmount(enemyData.HpRate, 0.5f));

            if (isDead)
            {
                sequence.OnComplete(() =>
                {
                    animator.Play("Hide");
                    animator.DestroyWhenFinished("Hide");
                });
            }

            this.hpGaugeSequence = sequence.Play();
        }
    }
}
