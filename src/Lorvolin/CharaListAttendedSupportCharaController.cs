/*
 * Draws one attendant support slot of a battle character in the character list and handles its
 * clicks. UpdateInfo reads the owned data to set isReleased and then shows either the icon or a
 * status text. The click handler branches on that cached flag. An open slot opens the support
 * selection popup, and a locked slot opens the release confirmation popup. After a confirmed
 * release, the slot is opened, the required items are spent, the view is redrawn and the caller's
 * onSlotReleased runs. A change of support character is announced as an
 * AttendedSupportCharaChangedMessage so other views can refresh.
 */
using CommonLibrary;
using System;
using Lorvolin;
using Lorvolin.Master;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin {

    public class CharaListAttendedSupportCharaController : MonoBehaviour {

        [SerializeField] Button button = null;
        [SerializeField] Image charaImage = null;
        [SerializeField] Text statusText = null;

        /// <summary>
        /// Identify which character and which slot this view shows; set in SetUp and read by
        /// UpdateInfo and the click handler.
        /// </summary>
        int battleCharaId;
        int slotIndex;
        /// <summary>
        /// Cached by UpdateInfo; the click handler relies on it, so it must be recomputed whenever
        /// the slot state changes.
        /// </summary>
        bool isReleased;

        /// <summary>
        /// The ids are stored and the slot is drawn before the click subscription, so isReleased is
        /// already valid at the first click.
        /// </summary>
        public void SetUp(int battleCharaId, int slotIndex, Action onSlotReleased) {

            this.battleCharaId = battleCharaId;
            this.slotIndex = slotIndex;

            UpdateInfo();

            // ボタン
            button.OnClickAsObservableWithTime().Subscribe(_ => {
                // 援助キャラ選択ポップアップを表示
                BattleCharaData battleChara = new BattleCharaData(battleCharaId);
                // The release state comes from the last UpdateInfo, not from this freshly built
                // BattleCharaData.
                if (isReleased) {
                    PopupManager.Instance.SupportCharaSelectPopupController.SetUp(battleChara.Id, slotIndex, (() => {
                        // アタッチされている援助キャラが変更されたメッセージを発行
                        MessageBroker.Default.Publish(new AttendedSupportCharaChangedMessage());
                    }));
                }
                else {
                    // 開放条件を満たしているか判定し、満たしていればアンロックを行う
                    PopupManager.Instance.ReleaseSupportConfirmPopupController.SetUp(battleChara, slotIndex, (() => {
                        // 開放条件を満たしているのでアンロックを行う
                        BattleCharaOwnData ownData = GameManager.Instance.GetBattleCharaOwnDataById(battleCharaId);
                        // The slot is opened first, then the item list is read from battleChara,
                        // which was built at click time, for the same slotIndex.
                        ownData.OpenAttendantSlot(slotIndex);

                        // アイテムを消費
                        foreach (var item in battleChara.GetReleaseSupportRequiredItemList(slotIndex)) {
                            GameManager.Instance.DecreaseItemQuantity(item.ItemData.Master.Id, item.RequiredQuantity);
                        }
                        
                        // Redrawing here sets isReleased to true, so the next click on this slot
                        // goes to the support selection popup instead of the release popup.
                        UpdateInfo();
                        onSlotReleased();
                    }));
                }
                
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }

        public void UpdateInfo() {
            
            // 開放したか
            BattleCharaData battleChara = new BattleCharaData(battleCharaId);
            // slotIndex 0 maps to attendant slot 1, and any other value, for example 1, maps to
            // slot 2.
            isReleased = slotIndex == 0 ? battleChara.OwnData.IsAttendant1Open : battleChara.OwnData.IsAttendant2Open;

            if (isReleased) {

                int supportCharaId = slotIndex == 0 ? battleChara.OwnData.Attendant1Id : battleChara.OwnData.Attendant2Id;

                // A null master means no support character is attached to the open slot, so the
                // empty label is shown instead.
                SupportCharaMaster.Param master = MasterDataManager.Instance.GetSupportCharaMasterById(supportCharaId);
                if (master != null) {
                    // The icon is set in the load callback, while the status text is hidden right
                    // away.
                    ResourceLoader.LoadSupportCharaInfo(master.ResourceName, sc => {
                        // 援助キャラがアタッチされている
                        charaImage.sprite = sc.IconSprite;
                    });
                    statusText.enabled = false;
                }
                else {
                    // 援助キャラはアタッチされていない
                    charaImage.sprite = null;
                    statusText.enabled = true;
                    statusText.text = "空";
                }
            }
            else {
                // まだ開放していないスロット
                charaImage.sprite = null;
                statusText.enabled = true;
                statusText.text = "未開放";
            }
        }
    }
}
