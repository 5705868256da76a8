/*
 * Shows the experience and gold reward for resuming and hands the movie button's click to the
 * caller.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class GetResumeRewardPopupController : PopupControllerBase
    {
        [SerializeField]
        Text expText;
        [SerializeField]
        Text goldText;
        [SerializeField]
        Button movieButton;

        public void SetUp(int exp, int gold, System.Action onMovieButtonClicked)
        {
            expText.text = string.Format("{0}", exp);
            goldText.text = string.Format("{0}", gold);

            // Unlike the confirm popups, this button plays no sound; the caller's action runs,
            // then the popup hides.
            movieButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                onMovieButtonClicked();
                Hide();
            });
        }
    }
}
