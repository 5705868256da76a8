/*
 * After GameManager initializes, fades in and marks the tutorial as ended before creating
 * TutorialManager. A title screen initialized later therefore reads true and sends proceed
 * straight to battle.
 */
using CommonLibrary;
using UnityEngine;

namespace Lorvolin
{
    public class TutorialStartManager : MonoBehaviour
    {
        private void Start()
        {
            GameManager.Instance.InitializedEvent += Initialize;
        }

        private void Initialize()
        {
            TransitionManager.FadeIn(null);

            // チュートリアル終了済みをtrueにしておく
            GameManager.Instance.PlayerInfo.IsTutorialEnd = true;

            TutorialManager.CreateInstance();
        }
    }
}
