/*
 * Shows a battle or support character's icon as a button. SetUp wires the click to the character
 * info popup, while SetUpAsAction accepts any click handler. The icon stays transparent until
 * ResourceLoader's callback delivers the sprite. SetButtonInteractive toggles clicks and the
 * optional dark filter together.
 */
using System;
using UnityEngine;
using Lorvolin.Master;
using CommonLibrary;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

namespace Lorvolin
{
    public class CharacterIconController : UnityEngine.MonoBehaviour
    {
        [SerializeField] Image charaImage;
        [SerializeField] UnityEngine.UI.Image blackFilterImage;
        [SerializeField] UnityEngine.UI.Button button;

        public void SetUp(int charaId, CharaType charaType)
        {
            // Delegates to SetUpAsAction, so the popup receives the same id and type the icon was
            // built with.
            SetUpAsAction(charaId, charaType, (id, type) =>
            {
                PopupManager.Instance.CharaInfoPopupController.SetUp(type, id);

            });
        }

        public void SetUpAsAction(int charaId, CharaType charaType, Action<int, CharaType> onButtonClicked)
        {
            // 透明にしておく
            var imageColor = charaImage.color;
            // Alpha 0 hides the placeholder sprite until the load finishes. The callbacks reuse
            // this captured color copy and set alpha back to 1.
            imageColor.a = 0;
            charaImage.color = imageColor;

            // blackFilterImage is optional, and it starts hidden so a newly set up icon looks
            // enabled.
            if (blackFilterImage != null)
            {
                blackFilterImage.enabled = false;
            }


            // Types other than these two load nothing, so the icon stays invisible, although the
            // click handler is still attached below.
            switch (charaType)
            {
                case CharaType.BattleChara:
                    var battlecharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(charaId);
                    ResourceLoader.LoadBattleCharaImageInfo(battlecharaMaster.ResourceName, bc => {
                        imageColor.a = 1;
                        charaImage.color = imageColor;
                        charaImage.sprite = bc.IconSprite;
                    });
                    break;
                case CharaType.SupportChara:
                    var supportCharaMaster = MasterDataManager.Instance.GetSupportCharaMasterById(charaId);
                    ResourceLoader.LoadSupportCharaInfo(supportCharaMaster.ResourceName, sc =>
                    {
                        imageColor.a = 1;
                        charaImage.color = imageColor;
                        charaImage.sprite = sc.IconSprite;
                    });
                    break;
            }

			// ボタンを押したらコールバックを呼ぶようにする
			button.OnClickAsObservableWithTime(intervalSeconds: 0.5f)
		        .Subscribe(_ =>
                {
                    // The handler runs before the OK sound plays, with the charaId and charaType
                    // captured when this method was called.
                    onButtonClicked(charaId, charaType);
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
        }

        public void SetButtonInteractive(bool isInteractive)
        {
            button.interactable = isInteractive;

            if (blackFilterImage != null)
            {
                // The filter is shown exactly when the button is not interactive, so disabled
                // icons look dimmed.
                blackFilterImage.enabled = isInteractive == false;
            }
        }

    }
}
