/*
 * Drives the title screen after GameManager initializes: it fades in, plays the title BGM, and
 * picks the proceed button's target from whether the tutorial has ended. Proceed goes to the
 * battle scene if it has, and to the tutorial start scene if not. The restore button is shown only
 * before the tutorial ends, and once its popup confirms, it also goes to battle.
 */
using CommonLibrary;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Lorvolin
{
    public class TitleManager : MonoBehaviour
    {
        [SerializeField]
        private Button proceedButton;

        [SerializeField]
        private Button restoreButton;

        private void Start()
        {
            GameManager.Instance.InitializedEvent += Initialize;
        }

        private void Initialize()
        {
            TransitionManager.FadeIn(null);

            // タイトルＢＧＭを再生する。
            BgmManager.Instance.PlayTitleBgm();

            // チュートリアルしているかどうかでボタンの選択肢が変化する。
            var isTutorialEnd = GameManager.Instance.PlayerInfo.IsTutorialEnd;

            // isTutorialEnd is read once above, so this handler uses the value from initialization
            // even if the flag changes later. The 1-second interval is passed to
            // OnClickAsObservableWithTime.
            proceedButton.OnClickAsObservableWithTime(intervalSeconds: 1f).Subscribe((_) =>
            {
                if (isTutorialEnd)
                {
                    // 戦闘画面に遷移
                    MoveOnToBattle();
                }
                else
                {
                    // チュートリアルを開始する。
                    StartTutorial();
                }

                // クリック音を鳴らす
                SoundEffectManager.Instance.PlayOkButtonSound();
            });


            // Once the tutorial has ended, the restore button is hidden and gets no click
            // subscription.
            restoreButton.gameObject.SetActive(!isTutorialEnd);
            if (!isTutorialEnd)
            {
                restoreButton.OnClickAsObservableWithTime().Subscribe((_) =>
                {
                    PopupManager.Instance.RestorePopupController.SetUp(() =>
                    {
                        // ポップアップを閉じる
                        PopupManager.Instance.HideAll();

                        // 戦闘画面に遷移
                        MoveOnToBattle();
                    });
                    // クリック音を鳴らす
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
            }
        }

        /// <summary>
        /// 戦闘画面へ移動する。
        /// </summary>
        private void MoveOnToBattle()
        {
            TransitionManager.FadeOut(Define.SCENE_NAME_BATTLE);
        }

        /// <summary>
        /// チュートリアルを開始する。
        /// </summary>
        private void StartTutorial()
        {
            TransitionManager.FadeOut(Define.SCENE_NAME_TUTORIALSTART);
        }
    }
}
