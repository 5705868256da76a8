/*
 * Lets the player pick battle characters for two slots. Each owned battle character gets a button
 * that writes its id into the focused slot. Per-frame observers turn each slot's id into its icon
 * and enable yes only when both slots hold nonzero ids. Confirming passes both ids to the caller
 * and closes the popup.
 */
using System;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class BattleMemberSelectPopupController : PopupControllerBase
	{
		[SerializeField]
		private SallyBattleCharaButtonController charaButtonPrefab;
		[SerializeField]
		private RectTransform charaHolderTr;
		[SerializeField]
		private Button yesButton;

		[SerializeField]
		private Image charaSelection1Image;
		[SerializeField]
		private Image charaSelection2Image;

		[SerializeField]
		private Button charaSelection1Button;
		[SerializeField]
		private Button charaSelection2Button;

		[SerializeField]
		private Animator charaSelection1Animator;
		[SerializeField]
		private Animator charaSelection2Animator;

		/// <summary>
		/// Id 0 marks an empty slot, and indexes 0 and 1 match the first and second slot widgets.
		/// </summary>
		private int[] selectedCharaIds = new int[2];
		/// <summary>
		/// The slot that a character tap fills; it changes only through SetCharaSelectionFocused.
		/// </summary>
		private int selectedSlotIndex;

		private bool IsTwoSelected
		{
			get { return !selectedCharaIds.Any(x => x == 0); }
		}

		private int TheOtherSlotIndex
		{
			get { return selectedSlotIndex == 0 ? 1 : 0; }
		}

		public void SetUp(int charaId1, int charaId2, Action<int, int> onYesButtonClicked)
		{
			selectedCharaIds[0] = charaId1;
			selectedCharaIds[1] = charaId2;

			foreach (var ownData in GameManager.Instance.BattleCharaOwnList)
			{
				var battleCharaId = ownData.Id;
				var charaData = new BattleCharaData(battleCharaId);
				var btn = Instantiate(charaButtonPrefab, charaHolderTr, false);
				btn.SetUp(
					charaData,
					() => {
						// Picking the character already in the other slot moves it there: the
						// other slot is emptied first, so one character never fills both. Example:
						// with slots [3,5] and focus on 0, tapping 5 gives [5,0].
						if (selectedCharaIds[TheOtherSlotIndex] == battleCharaId)
						{
							selectedCharaIds[TheOtherSlotIndex] = 0;
						}
						selectedCharaIds[selectedSlotIndex] = battleCharaId;

						// Focus then jumps to the first empty slot, the first before the second.
						// With both filled it stays put. Continuing the example, [5,0] moves focus
						// to slot 1.
						if (selectedCharaIds[0] == 0)
						{
							SetCharaSelectionFocused(0);
						}
						else if (selectedCharaIds[1] == 0)
						{
							SetCharaSelectionFocused(1);
						}
					}
				);
			}

			// Always starts on the first slot, whatever ids were passed in.
			SetCharaSelectionFocused(0);

			charaSelection1Button.OnClickAsObservableWithTime(0.5f).Subscribe(_ => SetCharaSelectionFocused(0));
			charaSelection2Button.OnClickAsObservableWithTime(0.5f).Subscribe(_ => SetCharaSelectionFocused(1));

			// Reloads the icon whenever slot 0's id changes, and id 0 clears the sprite. Slot 1
			// follows the same rule below.
			this.ObserveEveryValueChanged(x => selectedCharaIds[0])
				.Subscribe(charaId => {
					if (charaId == 0)
					{
						charaSelection1Image.sprite = null;
					}
					else
					{
						var charaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(charaId);
						ResourceLoader.LoadBattleCharaImageInfo(
							charaMaster.ResourceName,
							charaImageInfo => charaSelection1Image.sprite = charaImageInfo.IconSprite
						);
					}
				});
			this.ObserveEveryValueChanged(x => selectedCharaIds[1])
				.Subscribe(charaId => {
					if (charaId == 0)
					{
						charaSelection2Image.sprite = null;
					}
					else
					{
						var charaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(charaId);
						ResourceLoader.LoadBattleCharaImageInfo(
							charaMaster.ResourceName,
							charaImageInfo => charaSelection2Image.sprite = charaImageInfo.IconSprite
						);
					}
				});
			// Passing 0 for either starting id leaves yes disabled until that slot is filled.
			this.ObserveEveryValueChanged(x => IsTwoSelected)
				.Subscribe(b => {
					yesButton.interactable = b;
				});

			yesButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ => {
				onYesButtonClicked(selectedCharaIds[0], selectedCharaIds[1]);
				Hide();
				SoundEffectManager.Instance.PlayOkButtonSound();
			});
		}

		/// <summary>
		/// Indexes other than 0 and 1 change nothing.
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
				default:
					break;
			}
		}
	}
}
