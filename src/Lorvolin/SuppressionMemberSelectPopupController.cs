/*
 * Lets the player pick two different owned battle characters for a suppression battle against one
 * enemy, then hands both ids to the caller after a confirmation. One button is created per owned
 * character and given the enemy's valid species. Each tap places that character in the focused
 * slot of the two-entry selectedCharaIds array, where 0 marks an empty slot, and focus then moves
 * to the first empty slot. Per-frame observers on the array redraw the two slot images and enable
 * Yes only when both slots are filled.
 */
using System;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Lorvolin
{
    public class SuppressionMemberSelectPopupController : PopupControllerBase
    {
        [SerializeField] private SuppressionBattleCharaButtonController charaButtonPrefab;
        [SerializeField] private RectTransform charaHolderTr;
        [SerializeField] private Button yesButton;
        [SerializeField] private Image charaSelection1Image;
        [SerializeField] private Image charaSelection2Image;
        [SerializeField] private Button charaSelection1Button;
        [SerializeField] private Button charaSelection2Button;
        [SerializeField] private Animator charaSelection1Animator;
        [SerializeField] private Animator charaSelection2Animator;

        /// <summary>
        /// Battle chara ids for slots 0 and 1; 0 means empty, and both start at 0.
        /// </summary>
        private int[] selectedCharaIds = new int[2];

        /// <summary>
        /// True only when neither slot is 0; this drives whether the Yes button is interactable.
        /// </summary>
        private bool IsTwoSelected
        {
            get { return !selectedCharaIds.Any(x => x == 0); }
        }

        /// <summary>
        /// Slot that the next character tap fills; it is set only through SetCharaSelectionFocused.
        /// </summary>
        private int selectedSlotIndex;
        private int TheOtherSlotIndex
        {
            get
            {
                return (selectedSlotIndex == 0) ? 1 : 0;
            }
        }

        public void SetUp(int id, Action<int, int> onYesButtonClicked)
        {
            var suppressionEnemyData = new SuppressionEnemyData(id);

            // 表示対象のパーティメンバを取得
            var ownedPartyList = GameManager.Instance.BattleCharaOwnList;

            foreach (var ownedCharaEntity in ownedPartyList)
            {
                var battleCharaId = ownedCharaEntity.Id;
                var battleCharaData = new BattleCharaData(battleCharaId);

                // パーティメンバのボタンを表示する
                var battleCharaButton = Instantiate(charaButtonPrefab, charaHolderTr, false);
                battleCharaButton.SetUp(battleCharaData, suppressionEnemyData.SuppressionEnemyMaster.ValidSpecies, () =>
                {
                    // どちらも選んでいた場合、そのキャラは選択対象から弾く
                    if (selectedCharaIds[TheOtherSlotIndex] == battleCharaId)
                    {
                        // Keeps one character from holding both slots. E.g. slot 0 = 5, slot 1
                        // empty, focus on slot 1: tapping 5 clears slot 0, puts 5 in slot 1, and
                        // the check below moves focus back to slot 0.
                        selectedCharaIds[TheOtherSlotIndex] = 0;
                    }

                    selectedCharaIds[selectedSlotIndex] = battleCharaId;

                    // Focus goes to the first empty slot, checking slot 0 first; with both slots
                    // filled it stays on the slot just set, so the next tap replaces that
                    // character.
                    if (selectedCharaIds[0] == 0)
                    {
                        SetCharaSelectionFocused(0);
                    }
                    else if (selectedCharaIds[1] == 0)
                    {
                        SetCharaSelectionFocused(1);
                    }
                });
            }

            // Each SetUp starts with slot 0 focused.
            SetCharaSelectionFocused(0);

            charaSelection1Button.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                SetCharaSelectionFocused(0);
            });

            charaSelection2Button.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                SetCharaSelectionFocused(1);
            });

            // スロットに表示されているキャラのイメージを随時更新
            this.ObserveEveryValueChanged(x => selectedCharaIds[0]).Subscribe(charaId =>
            {
                if (charaId == 0)
                {
                    charaSelection1Image.sprite = null;
                }
                else
                {
                    var battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(charaId);
                    // The sprite is set when loading completes, only if the slot still holds this
                    // chara, so a slower, earlier load does not overwrite the newer image.
                    ResourceLoader.LoadBattleCharaImageInfo(battleCharaMaster.ResourceName, charaImageInfo =>
                    {
                        if (selectedCharaIds[0] == charaId)
                        {
                            charaSelection1Image.sprite = charaImageInfo.IconSprite;
                        }
                    });
                }
            });

            this.ObserveEveryValueChanged(x => selectedCharaIds[1]).Subscribe(charaId =>
            {
                if (charaId == 0)
                {
                    charaSelection2Image.sprite = null;
                }
                else
                {
                    var battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(charaId);
                    ResourceLoader.LoadBattleCharaImageInfo(battleCharaMaster.ResourceName, charaImageInfo =>
                    {
                        // Same stale-load check as for slot 0.
                        if (selectedCharaIds[1] == charaId)
                        {
                            charaSelection2Image.sprite = charaImageInfo.IconSprite;
                        }
                    });
                }
            });

            // Re-checked each frame, so Yes turns off again if a slot becomes 0, e.g. tapping the
            // character in the unfocused slot moves it and empties that slot.
            this.ObserveEveryValueChanged(x => IsTwoSelected).Subscribe(b =>
            {
                yesButton.interactable = b;
            });

            yesButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // The ids are read when the player confirms, not when Yes is tapped; the OK sound
                // plays as the confirmation opens.
                PopupManager.Instance.OKCancelPopupController.SetUp("討伐", "出撃しますか？\n", () =>
                {
                    onYesButtonClicked(selectedCharaIds[0], selectedCharaIds[1]);
                }, true);
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }

        /// <summary>
        /// Plays Focused on the chosen slot's animator and NotFocused on the other, then records
        /// the index; any index other than 0 or 1 is ignored.
        /// </summary>
        private void SetCharaSelectionFocused(int index)
        {
            switch (index)
            {
                case 0:
                    charaSelection1Animator.Play("Focused");
                    charaSelection2Animator.Play("NotFocused");
                    selectedSlotIndex = 0;
                    break;
                case 1:
                    charaSelection1Animator.Play("NotFocused");
                    charaSelection2Animator.Play("Focused");
                    selectedSlotIndex = 1;
                    break;
            }
        }
    }
}
