/*
 * Plays fixed UI and battle sound effects through one persistent instance, loaded from a Resources
 * prefab on first use. Each public method passes one serialized SoundData to
 * SoundManager.Instance.PlaySe, so the sounds are chosen on the prefab and the actual playback
 * belongs to SoundManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CommonLibrary;

namespace Lorvolin
{
    public class SoundEffectManager : MonoBehaviour
    {
        /// <summary>
        /// Backing field for Instance; a destroyed object reads as null under Unity's equality and
        /// is reloaded.
        /// </summary>
        static SoundEffectManager instance;

        #region SerializeField

        [SerializeField]
        private SoundData okButtonSound;

        [SerializeField]
        private SoundData cancelButtonSound;

        [SerializeField]
        private SoundData lvupSound;

        [SerializeField]
        private SoundData releaseSealSound;

        [SerializeField]
        private SoundData belongingsLvupSound;

        [SerializeField]
        private SoundData skillChargedSound;

        [SerializeField]
        private SoundData skillReservedSound;

        [SerializeField]
        private SoundData bossAppearedSound;

        [SerializeField]
        private SoundData enemyDefeatedSound;
        #endregion

        #region プロパティ
        public static SoundEffectManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Clones the Resources asset named "SoundEffectManager", so every SoundData
                    // field takes its value from that prefab; if the asset is missing, Instantiate
                    // throws.
                    instance = Instantiate(Resources.Load<SoundEffectManager>("SoundEffectManager"));
                    // Keeps the object alive across scene loads, so callers in any scene share one
                    // instance.
                    DontDestroyOnLoad(instance);
                }
                return instance;
            }
        }
        #endregion

        #region パブリックメソッド
        public void PlayOkButtonSound()
        {
            // Each Play method only forwards its field; an unassigned field is passed to PlaySe as
            // null, and how that is handled is up to SoundManager.
            SoundManager.Instance.PlaySe(okButtonSound);
        }

        public void PlayCancelButtonSound()
        {
            SoundManager.Instance.PlaySe(cancelButtonSound);
        }

        public void PlayLvupSound()
        {
            SoundManager.Instance.PlaySe(lvupSound);
        }

        public void PlayReleaseSealSound()
        {
            SoundManager.Instance.PlaySe(releaseSealSound);
        }

        public void PlayBelongingsLvupSound()
        {
            SoundManager.Instance.PlaySe(belongingsLvupSound);
        }

        public void PlaySkillChargedSound()
        {
            SoundManager.Instance.PlaySe(skillChargedSound);
        }

        public void PlaySkillReservedSound()
        {
            SoundManager.Instance.PlaySe(skillReservedSound);
        }

        public void PlayBossAppearedSound()
        {
            SoundManager.Instance.PlaySe(bossAppearedSound);
        }

        public void PlayEnemyDefeatedSound()
        {
            SoundManager.Instance.PlaySe(enemyDefeatedSound);
        }
        #endregion
    }
}
