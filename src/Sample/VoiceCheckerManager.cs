/*
 * A sample screen for listening to character voices and a test BGM. After the game manager's
 * initialized event, it wires a BGM toggle button. It then loads each battle character named in
 * the serialized master and creates one VoiceCheckButtonController for every clip in that
 * character's normal attack, skill and special skill voice arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using System;
using Lorvolin;
using CommonLibrary;
using Lorvolin.Master;

namespace Sample
{
    public class VoiceCheckerManager : MonoBehaviour
    {
        #region 変数
        // ===================
        // SerializeField
        // ===================
        [SerializeField] Lorvolin.Master.BattleCharaMaster battleCharaMaster;
        [SerializeField] Button bgmButton;
        [SerializeField] BgmDataScriptableObject bgm;
        [SerializeField] RectTransform voiceButtonHolderTr;
        [SerializeField] VoiceCheckButtonController voiceCheckButtonPrefab;
        // ===================
        //    変数
        // ===================
        bool isBgmPlaying;
        #endregion

        #region Unityコールバック
        // ==================================
        //    Unityコールバック メソッド
        // ==================================
        void Start()
        {
            GameManager.Instance.InitializedEvent += Initialize;
        }
        #endregion

        #region 本メソッド
        // ===================
        //     メソッド
        // ===================
        void Initialize()
        {
            bgmButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                if (!isBgmPlaying)
                {
                    SoundManager.Instance.PlayBgm(bgm, 1f, 0.5f);
                }
                else
                {
                    SoundManager.Instance.StopBgm(null);
                }
                // The flag flips after every press, whether the sound manager played or stopped.
                isBgmPlaying = !isBgmPlaying;
            });

            // Reads the serialized master asset assigned in the inspector, not the master data
            // manager.
            foreach (var param in battleCharaMaster.param)
            {
                // Each load callback adds all of one character's buttons together, in normal
                // attack, skill, special skill order. Characters appear in the order their loads
                // complete.
                ResourceLoader.LoadBattleCharaController(param.ResourceName, (bc) =>
                {
                    var voiceData = bc.BattleCharaInfo.VoiceData;
                    foreach (var soundData in voiceData.NormalAttackVoiceArray)
                    {
                        var button = Instantiate<VoiceCheckButtonController>(voiceCheckButtonPrefab, voiceButtonHolderTr, false);
                        // Every button receives the same voice data, so all of one character's
                        // buttons share the voice set name in their label.
                        button.SetUp(voiceData, soundData);
                    }
                    foreach (var soundData in voiceData.SkillVoiceArray)
                    {
                        var button = Instantiate<VoiceCheckButtonController>(voiceCheckButtonPrefab, voiceButtonHolderTr, false);
                        button.SetUp(voiceData, soundData);
                    }
                    foreach (var soundData in voiceData.SpecialSkillVoiceArray)
                    {
                        var button = Instantiate<VoiceCheckButtonController>(voiceCheckButtonPrefab, voiceButtonHolderTr, false);
                        button.SetUp(voiceData, soundData);
                    }
                });


            }


        }
        #endregion
    }
}
