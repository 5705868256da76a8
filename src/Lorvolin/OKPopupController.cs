/*
 * Shows a title and a message; closing is left to the base class's close button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class OKPopupController : PopupControllerBase
    {
        [SerializeField]
        Text titleText;
        [SerializeField]
        Text messageText;

        /// <summary>
        /// Sets both texts and nothing else.
        /// </summary>
        public void SetUp(string title, string message)
        {
            titleText.text = title;
            messageText.text = message;
        }
    }
}
