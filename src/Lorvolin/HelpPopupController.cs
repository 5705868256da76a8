/*
 * Fills the help text from a text asset bundled under Resources.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class HelpPopupController : PopupControllerBase
    {
        [SerializeField]
        Text helpText; // 操作説明のテキスト

        public void SetUp()
        {
            // Loads the asset named "Help" from a Resources folder; the text replaces the label's
            // content as a whole.
            var textAsset = Resources.Load<TextAsset>("Help");
            helpText.text = textAsset.text;
        }
    }
}
