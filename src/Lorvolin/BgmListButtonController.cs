/*
 * Drives one row of a BGM list, either a random-play entry through the one-argument SetUp or a
 * specific track through the two-argument SetUp. Both report clicks through onButtonClicked with
 * an id: 0 for the random entry, the track's Id otherwise. UpdatePlayingInfo chooses the Playing
 * or NotPlaying animation, and a null bgmData marks the random row, whose state comes from the
 * player's random-play flag.
 */
using System;
using CommonLibrary;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// BGMリストボタンコントローラークラス
    /// </summary>
    public class BgmListButtonController : MonoBehaviour
    {
        [SerializeField] private Text bgmTypeText;
        [SerializeField] private Text bgmNameText;
        [SerializeField] private Text descriptionText;
        [SerializeField] private Button button;
        [SerializeField] private Animator animator;
        [SerializeField] private GameObject unlockConditionObject;

        /// <summary>
        /// Stays null for the random row; UpdatePlayingInfo relies on that to tell the two kinds of
        /// row apart.
        /// </summary>
        private BgmData bgmData;

        /// <summary>
        /// ランダム再生ボタン用のセットアップ
        /// </summary>
        public void SetUp(Action<int> onButtonClicked)
        {
            bgmTypeText.text = string.Empty;
            bgmNameText.text = "ランダム";
            descriptionText.text = string.Empty;

            button.OnClickAsObservableWithTime(0.5f)
                .Subscribe(_ =>
                {
                    // Id 0 is what the random entry reports.
                    onButtonClicked(0);
                });

            // The random entry has no unlock condition to show.
            unlockConditionObject.SetActive(false);

            UpdatePlayingInfo();
        }

        /// <summary>
        /// BGMデータのセットアップ
        /// </summary>
        public void SetUp(BgmData bgmData, Action<int> onButtonClicked)
        {
            bgmTypeText.text = bgmData.BgmTypeString;
            this.bgmData = bgmData;
            bgmNameText.text = bgmData.Master.Name;
            descriptionText.text = bgmData.Master.Description;
            // A track that is not playable gets a disabled button and shows its unlock condition
            // instead.
            button.interactable = bgmData.IsPlayable;

            unlockConditionObject.SetActive(!bgmData.IsPlayable);

            button.OnClickAsObservableWithTime(0.5f)
                .Subscribe(_ =>
                {
                    // Reports the id of the BgmData passed to this call.
                    onButtonClicked(bgmData.Id);
                });

            UpdatePlayingInfo();
        }

        /// <summary>
        /// 再生中情報を更新
        /// </summary>
        public void UpdatePlayingInfo()
        {
            if (bgmData != null)
            {
                string animationName = bgmData.IsPlaying ? "Playing" : "NotPlaying";
                // Plays on layer 0 from normalized time 0, so each refresh restarts the state from
                // its start.
                animator.Play(animationName, 0, 0f);
            }
            else
            {
                string animationName = GameManager.Instance.PlayerInfo.IsPlayingBgmRandom ? "Playing" : "NotPlaying";
                animator.Play(animationName, 0, 0f);
            }
        }
    }
}
