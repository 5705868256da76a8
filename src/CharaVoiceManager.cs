/// <summary>
/// キャラクターボイスを管理する
/// </summary>
using CommonLibrary;

public class CharaVoiceManager : SingletonMonoBehaviour<CharaVoiceManager>
{
    /// <summary>
    /// Each call reads one of CharaVoiceData's random-voice properties, so repeated calls can play
    /// different clips. A voiceType outside the three listed cases matches nothing and plays no
    /// sound.
    /// </summary>
    public void PlayCharaVoice(CharaVoiceData voiceData, CameraWork.VoiceType voiceType)
    {
        switch (voiceType)
        {
            case CameraWork.VoiceType.NormalAttackVoice:
                SoundManager.Instance.PlayVoice(voiceData.NormalAttackVoice);
                break;

            case CameraWork.VoiceType.SkillVoice:
                SoundManager.Instance.PlayVoice(voiceData.SkillVoice);
                break;

            case CameraWork.VoiceType.SpecialSkillVoice:
                SoundManager.Instance.PlayVoice(voiceData.SpecialSkillVoice);
                break;
        }
    }
}
