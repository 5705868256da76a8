/*
 * Shows a field's name on a list button and, when the button is clicked, passes that field's Id to
 * the callback given to SetUp.
 */
using System;
using CommonLibrary;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// フィールドリストボタンコントローラークラス
    /// </summary>
    public class FieldListButtonController : MonoBehaviour
    {
        [SerializeField] private Text fieldNameText;
        [SerializeField] private Button button;

        /// <summary>
        /// フィールドデータのセットアップ
        /// </summary>
        public void SetUp(FieldData fieldData, Action<int> onButtonClicked)
        {
            fieldNameText.text = fieldData.Master.Name;

            button.OnClickAsObservableWithTime(0.5f)
                .Subscribe(_ =>
                {
                    // Uses the fieldData captured from SetUp; the controller keeps no other
                    // reference to it.
                    onButtonClicked(fieldData.Id);
                });
        }
    }
}
