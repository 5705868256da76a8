using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    /// <summary>
    /// スクショ共有ポップアップ
    /// </summary>
    public class ScreenShotSharePopupController : PopupControllerBase {

        /// <summary>Share image.</summary>
        [SerializeField]
        private RawImage shareImage;

        /// <summary>Share button.</summary>
        [SerializeField]
        private Button shareButton;

        /// <summary>
        /// SetUpUI
        /// </summary>
        /// <param name="texture">Texture.</param>
        /// <param name="onShareButtonClicked">On share button clicked.</param>
        public void SetUp(RenderTexture texture, System.Action onShareButtonClicked) {
            // The render texture is shown directly, not copied, so later changes to it show in
            // this popup.
            shareImage.texture = texture;

            // シェアボタン設定
            shareButton
                .OnClickAsObservableWithTime()
                .Subscribe(_ => {
                    // Sharing is left to the caller, and the popup stays open afterward.
                    onShareButtonClicked();
                });
        }
    }
}
