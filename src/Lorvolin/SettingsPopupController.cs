/*
 * Lets the player adjust volume and open related screens. The three sliders are first set from the
 * saved SettingInfo and then subscribed, so each change is written back into
 * GameManager.Instance.SettingInfo. Only a BGM change is pushed to SoundManager straight away. The
 * other buttons open the environment settings popup, the backup popup or the credit page.
 */
using CommonLibrary;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {
    /// <summary>
    /// 音量ポップアップ
    /// </summary>
    public class SettingsPopupController : PopupControllerBase {

        /// <summary>BGMのスライダー</summary>
        [SerializeField]
        private Slider bgmSlider;

        /// <summary>SEのスライダー</summary>
        [SerializeField]
        private Slider seSlider;

        /// <summary>Voiceのスライダー</summary>
        [SerializeField]
        private Slider voiceSlider;

        /// <summary>Environment settings button.</summary>
        [SerializeField]
        private Button environmentSettingsButton;

        /// <summary>Backup button.</summary>
        [SerializeField]
        private Button backupButton;

        /// <summary>Credit button.</summary>
        [SerializeField]
        private Button creditButton;

        /// <summary>
        /// SetUpUI
        /// </summary>
        public void SetUp() {
            // Read once to seed the sliders; the handlers below write through GameManager.Instance
            // each time.
            var info = GameManager.Instance.SettingInfo;

            // 音量スライダーにセーブデータの値を設定
            bgmSlider.value = info.BgmVolume;
            // Values are assigned before subscribing, so UniRx's OnValueChangedAsObservable, which
            // also emits the current value on subscribe, first sends the saved value rather than a
            // slider default.
            seSlider.value = info.SeVolume;
            // Same ordering reason as the other two sliders.
            voiceSlider.value = info.VoiceVolume;

            // 音量スライダーに紐づくSettingInfoの値を更新
            bgmSlider
                .OnValueChangedAsObservable()
                .Subscribe(v => {
                    // Writes the new value into the settings each time the slider moves.
                    GameManager.Instance.SettingInfo.BgmVolume = v;
                    // BGM needs this call to apply now; the SE and voice handlers only store their
                    // values.
                    SoundManager.Instance.ChangeBgmVolume();
                });
            // The SE volume is only stored here; nothing in this handler applies it right away.
            seSlider
                .OnValueChangedAsObservable()
                .Subscribe(v => {
                    // Stores the new SE volume as the slider moves.
                    GameManager.Instance.SettingInfo.SeVolume = v;
                });
            // Voice follows the same store-only pattern as SE.
            voiceSlider
                .OnValueChangedAsObservable()
                .Subscribe(v => {
                    // Stores the new voice volume as the slider moves.
                    GameManager.Instance.SettingInfo.VoiceVolume = v;
                });

            // 環境設定ボタン
            environmentSettingsButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // Opens the environment settings popup; this handler plays no sound.
                    PopupManager.Instance.EnvironmentSettingsPopupController.SetUp();
                });

            // Backup plays the OK sound, unlike the environment and credit buttons.
            backupButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // Opens the backup popup, and the OK sound plays after it.
                    PopupManager.Instance.BackupPopupController.SetUp();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });

            // クレジットボタン
            creditButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // Opens the credit page in the system browser.
                    Application.OpenURL(Define.CREDIT_URL);
                });
        }
    }
}
