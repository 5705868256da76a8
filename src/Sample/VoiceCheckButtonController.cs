/*
 * A list button that shows a voice set name and a clip name, and plays that clip through the sound
 * manager when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Lorvolin;
using CommonLibrary;

namespace Sample
{
    public class VoiceCheckButtonController : MonoBehaviour
    {
        [SerializeField] Text nameText;
        [SerializeField] Button button;

        public void SetUp(CharaVoiceData voiceData, SoundData soundData)
        {
            nameText.text = string.Format("{0} - {1}", voiceData.name, soundData.Clip.name);

            // Each SetUp call adds another click subscription.
            button.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundManager.Instance.PlayVoice(soundData);
            });
        }
    }
}
