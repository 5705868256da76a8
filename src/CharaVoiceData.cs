/*
 * Holds three arrays of voice clips, one per attack kind, in an asset made from the Create menu.
 * Each single-voice property returns one clip picked at random through GetRandomVoice, while the
 * array properties return the stored arrays themselves.
 */
using UnityEngine;
using CommonLibrary;

/// <summary>
/// キャラクターのボイスを格納した構造体
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObject/CharaVoiceData", fileName = "CharaVoiceData", order = 10000)]
public class CharaVoiceData : ScriptableObject
{
    [SerializeField]
    private SoundData[] normalAttackVoiceArray;     // 通常攻撃ボイス

    [SerializeField]
    private SoundData[] skillVoiceArray;            // 必殺技ボイス

    [SerializeField]
    private SoundData[] specialSkillVoiceArray;     // 超必殺技ボイス

    // ↓Arrayを残しておき、メソッドから返ってきたSoundDataをプレイヤーに渡すことで、
    //  Inspector上で音源をプレビューできるようにしている
    //（渡す値を固定しているとInspector上でDebugの時とちがう値を表示してしまうため）
    public SoundData[] NormalAttackVoiceArray { get { return normalAttackVoiceArray; } }
    public SoundData[] SkillVoiceArray { get { return skillVoiceArray; } }
    public SoundData[] SpecialSkillVoiceArray { get { return specialSkillVoiceArray; } }

    public SoundData NormalAttackVoice { get { return GetRandomVoice(normalAttackVoiceArray); } }
    public SoundData SkillVoice { get { return GetRandomVoice(skillVoiceArray); } }
    public SoundData SpecialSkillVoice { get { return GetRandomVoice(specialSkillVoiceArray); } }


    /// <summary>
    /// Picks a uniform index with Unity's int Random.Range, whose upper bound is exclusive, so a
    /// length of 3 yields 0, 1 or 2. The array needs at least one entry, because Random.Range(0, 0)
    /// returns 0 and index 0 of an empty array throws.
    /// </summary>
    private SoundData GetRandomVoice(SoundData[] soundDataArray)
    {
        var randomIdx = Random.Range(0, soundDataArray.Length);
        return soundDataArray[randomIdx];
    }
}
