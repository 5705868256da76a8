/*
 * Shows the suppression ready screen. Once GameManager initializes, it writes the enemy name set
 * by the list screen, fades in, plays the boss appeared sound, and fades to the battle scene when
 * the ready animation ends.
 */
using CommonLibrary;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    public class SuppressionReadyManager : MonoBehaviour
    {
        [SerializeField]
        private Text enemyNameText;

        [SerializeField]
        private Animator suppressionReadyAnimator;

        private void Start()
        {
            GameManager.Instance.InitializedEvent += Initialize;
        }

        private void Initialize()
        {
            enemyNameText.text = SuppressionBattleModel.Instance.EnemyName;
            
            TransitionManager.FadeIn(() =>
            {
                // Subscribed inside the fade-in callback, so the wait for the animation's end
                // starts only after the fade-in.
                suppressionReadyAnimator.EndAsObservable().Subscribe((_) =>
                {
                    TransitionManager.FadeOut(Define.SCENE_NAME_BATTLE);
                });

                // レディー音を鳴らす
                SoundEffectManager.Instance.PlayBossAppearedSound();
            });
        }

    }
}
