/*
 * Generic two-button confirmation with a title and message, whose OK action the caller provides.
 * The longer overload relabels both buttons and then runs the shorter one.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class OKCancelPopupController : PopupControllerBase
    {
        [SerializeField]
        Button okButton;
        [SerializeField]
        Text okButtonText;
        [SerializeField]
        Text cancelButtonText;
        [SerializeField]
        Text titleText;
        [SerializeField]
        Text messageText;

        /// <summary>
        /// Passing hideAutomatically as false keeps the popup open after OK, so the caller's action
        /// must hide it.
        /// </summary>
        public void SetUp(string title, string message, System.Action onOKButtonClicked, bool hideAutomatically = true)
        {
            titleText.text = title;
            messageText.text = message;

            // はいボタン
            okButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // The caller's action runs before any hide, then the OK sound plays whatever the
                // hide setting.
                onOKButtonClicked();
                if (hideAutomatically)
                {
                    Hide();
                }
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }

        /// <summary>
        /// Only the labels are set here; the title, message, action and hide setting go through the
        /// shorter overload.
        /// </summary>
        public void SetUp(string caption, string message, string yesButtonText, string noButtonText, System.Action onYesButtonClicked, bool hideAutomatically = true)
        {
            okButtonText.text = yesButtonText;
            cancelButtonText.text = noButtonText;
            SetUp(caption, message, onYesButtonClicked, hideAutomatically);
        }
    }
}
