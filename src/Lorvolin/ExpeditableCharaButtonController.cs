/*
 * Sets up a button for a battle character that can be picked for an expedition. It loads the
 * character's icon, and inside that load callback it dims and disables the button when the
 * character is sallying or already on an expedition. Also inside the callback, it plays an
 * "Advantage" animation when the character has an advantage at the place selected in
 * ExpeditionMenuModel, and it attaches the click handler.
 */
using System;
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Color = UnityEngine.Color;

namespace Lorvolin
{
    public class ExpeditableCharaButtonController: MonoBehaviour
    {
        [SerializeField]
        private Image charaImage;

        [SerializeField]
        private Text situationText;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Animator animator;

        public void SetUp(BattleCharaData battleChara, Action onButtonClicked)
        {
            // The sprite and status text are cleared first, so nothing shows until the load
            // callback fills them in.
            this.charaImage.sprite = null;
            this.situationText.text = string.Empty;

            ResourceLoader.LoadBattleCharaImageInfo(battleChara.Master.ResourceName, (BattleCharaImageScriptableObject bc) =>
            {
                this.charaImage.sprite = bc.IconSprite;

                bool isSallying = CommonLibrary.GameManager.Instance.PlayerInfo.IsSallying(battleChara.Id);
                bool isExpediting = battleChara.OwnData.IsExpediting;

                if (isSallying || isExpediting)
                {
                    this.button.interactable = false;
                    this.charaImage.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                }
                if (isSallying)
                {
                    this.situationText.text = "出撃中";
                }
                // When both flags are set, this later assignment wins and the expedition status is
                // what shows.
                if (isExpediting)
                {
                    this.situationText.text = "探索中";
                }

                if (battleChara.IsExpeditionPlaceAdvantage(ExpeditionMenuModel.Instance.SelectingPlaceId))
                {
                    this.animator.Play("Advantage");
                }

                this.button.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                {
                    onButtonClicked();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });
            });
        }
    }
}
