/*
 * Lets the player attach owned support characters to the two attendant slots of one battle
 * character, and writes each change to that character's own data through GameManager as it
 * happens. SetUp builds one list button per owned, non-evolved support character, reads both
 * slots, and wires the slot, detach and list buttons. A single focused slot index decides where a
 * tapped character goes. SetCharaId writes the local selectedCharaIds array and the character's
 * own data together, and per-frame observers on that array redraw the slot icons. After changes,
 * UpdateList refreshes the list buttons and the caller's onInfoUpdated callback runs.
 */
using System;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;

namespace Lorvolin
{
    public class SupportCharaSelectPopupController : PopupControllerBase
    {
        [SerializeField] private Image[] charaImages;
        [SerializeField] private Text chara1UnlockedText;
        [SerializeField] private Text chara2UnlockedText;

        [SerializeField] private Button charaSelection1Button;
        [SerializeField] private Button charaSelection2Button;

        [SerializeField] private Animator charaSelection1Animator;
        [SerializeField] private Animator charaSelection2Animator;

        [SerializeField] private Button detachButton;

        [SerializeField] private Text noSupportCharaText;

        [SerializeField] private RectTransform supportCharaHolderTr;

        [SerializeField] private SupportCharaSelectListButtonController supportCharaButtonPrefab;

        /// <summary>
        /// Support chara ids for slot 0 and slot 1, where 0 means empty; a locked slot keeps 0
        /// because SetUp loads ids only for unlocked slots.
        /// </summary>
        private int[] selectedCharaIds = new int[2];

        private int battleCharaId;

        private BattleCharaData battleCharaData;

        /// <summary>
        /// Slot that list taps and the detach button act on; it is changed only through
        /// SetCharaSelectionFocused.
        /// </summary>
        private int selectedSlotIndex;
        /// <summary>
        /// Slot 0 maps to 1, and any other value maps to 0.
        /// </summary>
        private int TheOtherSlotIndex
        {
            get
            {
                return (selectedSlotIndex == 0) ? 1 : 0;
            }
        }

        public void SetUp(int battleCharaId, int slotIndex, Action onInfoUpdated)
        {
            this.battleCharaId = battleCharaId;
            battleCharaData = new BattleCharaData(battleCharaId);

            // 所持しているお供キャラをリストに表示
            var ownedCharaList = MasterDataManager.Instance.SupportCharaMaster.param
                .Where(x => GameManager.Instance.HasSupportChara(x.Id));
            // This text depends only on ownership and is set before evolved characters are skipped
            // below.
            noSupportCharaText.enabled = !ownedCharaList.Any();

            foreach (var master in ownedCharaList)
            {
                var supportCharaData = new SupportCharaData(master.Id);

                // 進化キャラはスキップ
                if (supportCharaData.IsEvolved)
                {
                    continue;
                }

                var button = Instantiate(supportCharaButtonPrefab, supportCharaHolderTr, false);
                button.SetUp(battleCharaId, supportCharaData, () =>
                {
                    // Id of the battle character this support chara is attached to, or 0 when it
                    // is attached to none; the three branches below handle free, attached here,
                    // and attached elsewhere.
                    var attendingBattleCharaId = GameManager.Instance.GetAttendingBattleCharaIdBySupportCharaId(supportCharaData.Master.Id);

                    if (attendingBattleCharaId == 0)
                    {
                        SetCharaId(true, supportCharaData.Id);
                        // キャラ情報画面を更新
                        onInfoUpdated();
                        // お供設定していない方のスロットにフォーカスを移す
                        SwitchSelectedSlotToEmpty();
                        AchievementManager.Instance.CheckSetSupportChara();
                    }
                    else if (attendingBattleCharaId == battleCharaId)
                    {
                        // Already attached to this character, so a tap removes it: if the focused
                        // slot holds it, that slot is cleared; otherwise SetCharaId(false, 0)
                        // clears the other slot, e.g. with focus on slot 1 and the chara in slot
                        // 0, slot 0 is emptied.
                        var isSelected = (selectedCharaIds[selectedSlotIndex] == supportCharaData.Id);
                        SetCharaId(isSelected, 0);
                        // キャラ情報画面を更新
                        onInfoUpdated();
                    }
                    else
                    {
                        // Attached to a different battle character: it is detached there and put
                        // in the focused slot here only after the player confirms.
                        PopupManager.Instance.OKCancelPopupController.SetUp("確認", "他のキャラにお供設定されています。つけかえますか？", () =>
                        {
                            GameManager.Instance.DetachSpecificAttendingSupportChara(supportCharaData.Id);
                            SetCharaId(true, supportCharaData.Id);
                            // キャラ情報画面を更新
                            onInfoUpdated();
                            UpdateList();
                            // お供設定していない方のスロットにフォーカスを移す（セットしたスロットから外れたので）
                            SwitchSelectedSlotToEmpty();
                        }, true);
                    }
                    // Runs for every branch right after the tap, so in the confirm branch it runs
                    // before the player answers; the OK handler calls UpdateList again once the
                    // reassignment is done.
                    UpdateList();
                });
            }

            // 0番スロットの情報をセット
            var isAttend1Released = battleCharaData.OwnData.IsAttendant1Open;
            // A locked slot gets a non-interactable button and shows its locked text, and its id
            // stays 0.
            charaSelection1Button.interactable = isAttend1Released;
            chara1UnlockedText.gameObject.SetActive(!isAttend1Released);
            if (isAttend1Released)
            {
                selectedCharaIds[0] = battleCharaData.OwnData.Attendant1Id;
            }

            // 1番スロットの情報をセット
            var isAttend2Released = battleCharaData.OwnData.IsAttendant2Open;
            charaSelection2Button.interactable = isAttend2Released;
            chara2UnlockedText.gameObject.SetActive(!isAttend2Released);
            if (isAttend2Released)
            {
                selectedCharaIds[1] = battleCharaData.OwnData.Attendant2Id;
            }

            // Initial focus comes from the caller's slotIndex; a value other than 0 or 1 leaves
            // the focus unchanged.
            SetCharaSelectionFocused(slotIndex);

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
                // ObserveEveryValueChanged polls the array each frame, so a write to
                // selectedCharaIds from any handler redraws the icon without an explicit call.
                SetCharaSpriteToSlot(0, charaId);
            });
            this.ObserveEveryValueChanged(x => selectedCharaIds[1]).Subscribe(charaId =>
            {
                SetCharaSpriteToSlot(1, charaId);
            });

            detachButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // Detach clears only the focused slot, in both the array and the character's own
                // data.
                SetCharaId(true, 0);
                UpdateList();
                // キャラ情報画面を更新
                onInfoUpdated();
                SoundEffectManager.Instance.PlayCancelButtonSound();
            });
        }

        /// <summary>
        /// Asks every list button under the holder to refresh itself, so the attachment state each
        /// one shows follows the change just made.
        /// </summary>
        void UpdateList()
        {
            var supportCharaButtons = supportCharaHolderTr.gameObject.Children().OfComponent<SupportCharaSelectListButtonController>();
            foreach (var charaButton in supportCharaButtons)
            {
                charaButton.UpdateInfo();
            }
        }

        /// <summary>
        /// Plays the Focused and NotFocused animator states on the two slots and records the
        /// focused index; indexes other than 0 and 1 are ignored.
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

        /// <summary>
        /// Moves focus to the first slot that is both unlocked and empty, checking slot 0 first; if
        /// neither slot qualifies, focus stays where it was.
        /// </summary>
        private void SwitchSelectedSlotToEmpty()
        {
            if (selectedCharaIds[0] == 0 && battleCharaData.OwnData.IsAttendant1Open)
            {
                SetCharaSelectionFocused(0);
            }
            else if (selectedCharaIds[1] == 0 && battleCharaData.OwnData.IsAttendant2Open)
            {
                SetCharaSelectionFocused(1);
            }
        }

        private void SetCharaId(bool isSelectedSlot, int supportCharaId)
        {
            // true targets the focused slot, and false targets the other one.
            var index = isSelectedSlot ? selectedSlotIndex : TheOtherSlotIndex;

            // 編成キャラ情報を更新
            selectedCharaIds[index] = supportCharaId;

            // ゲームマネージャーに保存
            var charaOwnData = GameManager.Instance.GetBattleCharaOwnDataById(battleCharaId);
            // Written to the battle character's own data at once, not only to the local array.
            charaOwnData.SetAttendant(index, supportCharaId);
        }

        private void SetCharaSpriteToSlot(int slotIndex, int supportCharaId)
        {
            // Id 0 means an empty slot, so the icon is cleared and nothing is loaded.
            if (supportCharaId == 0)
            {
                charaImages[slotIndex].sprite = null;
                return;
            }

            var master = MasterDataManager.Instance.GetSupportCharaMasterById(supportCharaId);
            // The icon is assigned in the load callback, once the support chara's resources have
            // been loaded.
            ResourceLoader.LoadSupportCharaInfo(master.ResourceName, charaInfo =>
            {
                charaImages[slotIndex].sprite = charaInfo.IconSprite;
            });
        }
    }
}
