/*
 * Plays music, effects and voices through three AudioSources added in Awake, one per kind, so
 * Awake must run before any play call. Volumes are read from GameManager.Instance.SettingInfo when
 * each sound starts. Music loops and fades in from silence, effects overlap through PlayOneShot,
 * and a new voice replaces the current one.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace CommonLibrary
{
	/// <summary>
	/// BGM・効果音・ボイスの再生。音量は設定（GameManager.Instance.SettingInfo）から読む
	/// </summary>
	public class SoundManager : SingletonMonoBehaviour<SoundManager>
	{
		/// <summary> BGM・効果音・ボイスの再生先 </summary>
		private AudioSource bgmSource;
		private AudioSource seSource;
		private AudioSource voiceSource;

		/// <summary> 再生中のBGMの音量の倍率 </summary>
		private float bgmVolumeRate = 1f;

		protected override void Awake()
		{
			base.Awake();
			bgmSource = gameObject.AddComponent<AudioSource>();
			bgmSource.loop = true;
			seSource = gameObject.AddComponent<AudioSource>();
			voiceSource = gameObject.AddComponent<AudioSource>();
		}

		/// <summary>
		/// BGMを再生する
		/// </summary>
		public void PlayBgm(BgmDataScriptableObject bgm)
		{
			PlayBgm(bgm, 1f, 0f);
		}

		/// <summary>
		/// BGMを音量の倍率を指定して、フェードインしながら再生する
		/// </summary>
		public void PlayBgm(BgmDataScriptableObject bgm, float volumeRate, float fadeSeconds)
		{
			bgmVolumeRate = volumeRate;
			bgmSource.clip = bgm.Clip;
			bgmSource.volume = 0f;
			bgmSource.Play();
			// Volume is setting × rate × fade step: with setting 0.8 and rate 0.5, halfway through
			// the fade (0.5) it is 0.2.
			this.NumberCountAsObservable(0f, 1f, fadeSeconds).Subscribe(rate => bgmSource.volume = GameManager.Instance.SettingInfo.BgmVolume * bgmVolumeRate * rate);
		}

		/// <summary>
		/// BGMを止めてからコールバックを呼ぶ
		/// </summary>
		public void StopBgm(Action onStopped)
		{
			bgmSource.Stop();
			onStopped?.Invoke();
		}

		/// <summary>
		/// 設定のBGM音量を再生中のBGMに反映する
		/// </summary>
		public void ChangeBgmVolume()
		{
			// Uses the rate stored by the last PlayBgm: setting 0.6 and rate 0.5 give 0.3.
			bgmSource.volume = GameManager.Instance.SettingInfo.BgmVolume * bgmVolumeRate;
		}

		/// <summary>
		/// 効果音を再生する（重ねて鳴らせる）
		/// </summary>
		public void PlaySe(SoundData se)
		{
			// Missing data or a missing clip is ignored without error.
			if (se == null || se.Clip == null)
			{
				return;
			}
			// Effect volume is passed with each shot, so a later setting change applies only to
			// new effects.
			seSource.PlayOneShot(se.Clip, GameManager.Instance.SettingInfo.SeVolume);
		}

		/// <summary>
		/// ボイスを再生する（前のボイスは止まる）
		/// </summary>
		public void PlayVoice(SoundData voice)
		{
			if (voice == null || voice.Clip == null)
			{
				return;
			}
			voiceSource.clip = voice.Clip;
			voiceSource.volume = GameManager.Instance.SettingInfo.VoiceVolume;
			voiceSource.Play();
		}
	}
}
