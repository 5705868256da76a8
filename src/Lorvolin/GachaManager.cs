/*
 * Drives the summon screen: once GameManager signals initialization, it wires three summon
 * buttons, a character-list button and a close button. Single and select summons disable all four
 * action buttons, pay the cost, record the pulled character through GameManager, then create an
 * effect prefab. That prefab's completion callback calls ShowResultInfo, which fills the result
 * panel and re-enables the buttons. The consecutive summon pays for ten pulls at once and passes
 * the list to a popup instead. Each result is drawn before the character is added, so IsOwned and
 * BeforeLimitBreakCount describe the state before the pull.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonLibrary;
using UniRx;
using UnityEngine.SceneManagement;
using Lorvolin.Master;
using Unity.Linq;
using UnityEngine.UI;

namespace Lorvolin
{
	public class GachaManager : MenuManagerBase
	{
		// ガチャ結果表示群
		[SerializeField]
		private Text charaNameText = null;

		[SerializeField]
		private RectTransform newTextTr = null;

		[SerializeField]
		private RectTransform limitBreakGroupTr = null;

		[SerializeField]
		private RectTransform maxLimitBreakGroupTr = null;

		[SerializeField]
		private Text limitBreakText = null;

		[SerializeField]
		private Image maxLimitBreakBonusItemImage = null;

		// ガチャエフェクト
		[SerializeField]
		private Camera gachaEffectCamera = null;

		[SerializeField]
		private RawImage gachaEffectRawImage = null;

		// UI群
		[SerializeField]
		private Button closeButton = null;

		[SerializeField]
		private Button gachaButton = null;

		[SerializeField]
		private Button gachaConsecutiveButton = null;

		[SerializeField]
		private Button selectGachaButton = null;

		[SerializeField]
		private Button gettableCharaListButton = null;

		[SerializeField]
		private Animator gachaResultInfoAnimator = null;

		[SerializeField]
		private CanvasScaler canvasScaler = null;

		// エフェクト
		[SerializeField]
		private GachaCharaImageController gachaEffectPrefab = null;

		[SerializeField]
		private RectTransform gachaEffectHolderTr = null;



		#region MonoBehaviour methods

		private void Start()
		{
			// Setup waits for GameManager's event because the handlers read PlayerInfo and master
			// data; the handler is added with += and never removed here.
			GameManager.Instance.InitializedEvent += Initialize;
		}

		#endregion //MonoBehaviour methods



		#region public methods

		#endregion //public methods



		#region private methods

		private void Initialize()
		{
			HeaderManager.Instance.ShowInfo(false, false, true);

			// 上限突破ボーナスアイテムのアイコン
			var data = MasterDataManager.Instance.GetItemMasterById(Define.MAX_LIMITBREAK_BONUS_ITEM_ID);
			// The icon is loaded asynchronously and assigned in the callback, so it can appear
			// after the buttons are already wired.
			ResourceLoader.LoadItemInfo(data.ResourceName, (item) =>
			{
				this.maxLimitBreakBonusItemImage.sprite = item.IconSprite;
			});

			// 召喚ボタン
			this.gachaButton.OnClickAsObservable().Subscribe(_ =>
			{
				// The crystal count is read once per click and captured, so the confirm callback
				// compares this snapshot with the cost rather than a fresh value.
				int ownedCrystalCount = GameManager.Instance.PlayerInfo.CrystalCount;
				int requiredCrystalCount = Define.GACHA_CRYSTAL_COUNT;

				// 召喚確認ポップアップ
				PopupManager.Instance.GachaConfirmPopupController.SetUp(ownedCrystalCount, requiredCrystalCount, () =>
				{
					// 直前の召喚エフェクトを全て削除
					this.gachaEffectHolderTr.gameObject.Children().Destroy();

					// A shortfall only shows a message: nothing is charged and the buttons stay
					// enabled.
					if (ownedCrystalCount < requiredCrystalCount)
					{
						// 幻想結晶が足りない
						PopupManager.Instance.OKPopupController.SetUp("召喚", "幻想結晶が足りません");
					}
					else
					{
						// 召喚演出
						this.gachaButton.interactable = false;
						// All four buttons stay disabled until ShowResultInfo runs from the
						// effect's completion callback.
						this.gachaConsecutiveButton.interactable = false;
						this.selectGachaButton.interactable = false;
						this.closeButton.interactable = false;

						// 結果表示消す
						this.HideResultInfo();

						// ここでガチャ抽選処理
						var gachaResult = GachaProcessor.DoGacha();

						// 幻想結晶を消費して、新規キャラの場合は配置情報とキャラのオーナー情報追加
						GameManager.Instance.PlayerInfo.UseCrystal(requiredCrystalCount);
						// The header is refreshed right after UseCrystal so the displayed crystal
						// total matches the deduction.
						HeaderManager.Instance.Refresh();

						// 召喚に関する実績の開放チェック
						AchievementManager.Instance.CheckTakeGacha();

						// The draw happened before the add calls below, so gachaResult reflects
						// ownership and limit-break count from before this pull.
						switch (gachaResult.CharaType)
						{
							case CharaType.BattleChara:
								GameManager.Instance.AddBattleCharaOwnData(gachaResult.CharaId);

								// 1体ガチャの演出
								var battleMasterData = MasterDataManager.Instance.GetBattleCharaMasterById(gachaResult.CharaId);
								// Loading is asynchronous: the effect is created only when the
								// images arrive, and its completion shows the result.
								ResourceLoader.LoadBattleCharaImageInfo(battleMasterData.ResourceName, (pc) =>
								{
									var gachaEffect = Instantiate(gachaEffectPrefab, this.gachaEffectHolderTr, false);
									gachaEffect.Setup(pc.CutinSprite, pc.GachaEffectOffsetVec, () =>
									{
										ShowResultInfo(gachaResult);
									});
								});
								break;

							case CharaType.SupportChara:
								GameManager.Instance.AddSupportCharaOwnData(gachaResult.CharaId);

								// 1体ガチャの演出
								var supportMasterData = MasterDataManager.Instance.GetSupportCharaMasterById(gachaResult.CharaId);
								ResourceLoader.LoadSupportCharaInfo(supportMasterData.ResourceName, (s) =>
								{
									var gachaEffect = Instantiate(gachaEffectPrefab, this.gachaEffectHolderTr, false);
									gachaEffect.Setup(s.CharaSprite, s.GachaEffectOffsetVec, () =>
									{
										ShowResultInfo(gachaResult);
									});
								});
								break;
						}

					}
				});

				SoundEffectManager.Instance.PlayOkButtonSound();
			});

			// 連続召喚ボタン
			this.gachaConsecutiveButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
			{
				int ownedCrystalCount = GameManager.Instance.PlayerInfo.CrystalCount;
				// Ten pulls cost ten single costs, 50 * 10 = 500 crystals, with no discount.
				int requiredCrystalCount = Define.GACHA_CRYSTAL_COUNT * 10;

				// 連続召喚確認ポップアップ
				PopupManager.Instance.GachaConsecutiveConfirmPopupController.SetUp(ownedCrystalCount, requiredCrystalCount, () =>
				{
					// 直前の召喚エフェクトを全て削除
					this.gachaEffectHolderTr.gameObject.Children().Destroy();

					// 結果表示消す
					this.HideResultInfo();

					// Unlike the single summon, the result panel is hidden before the crystal
					// check, so a failed attempt still clears the previous result.
					if (ownedCrystalCount < requiredCrystalCount)
					{
						// 幻想結晶が足りない
						PopupManager.Instance.OKPopupController.SetUp("召喚", "幻想結晶が足りません");
					}
					else
					{
						// ここでガチャ抽選処理
						// 幻想結晶を消費して、新規キャラの場合は配置情報とキャラのオーナー情報追加
						GameManager.Instance.PlayerInfo.UseCrystal(requiredCrystalCount);
						HeaderManager.Instance.Refresh();

						// 召喚に関する実績の開放チェック
						AchievementManager.Instance.CheckTakeGacha();

						// 結果リスト生成
						List<GachaResult> resultList = new List<GachaResult>();
						// Each pull is added before the next is drawn, so a character pulled twice
						// in one batch is reported as new the first time and as owned the second.
						for (int i = 0; i < 10; i++)
						{
							var gachaResult = GachaProcessor.DoGacha();
							switch (gachaResult.CharaType)
							{
								case CharaType.BattleChara:
									GameManager.Instance.AddBattleCharaOwnData(gachaResult.CharaId);
									break;

								case CharaType.SupportChara:
									GameManager.Instance.AddSupportCharaOwnData(gachaResult.CharaId);
									break;
							}

							resultList.Add(gachaResult);
						}

						// The buttons are not disabled on this path; the results go to a popup
						// instead of ShowResultInfo.
						PopupManager.Instance.GachaConsecutiveResultPopupController.SetUp(resultList);
					}
				});

				SoundEffectManager.Instance.PlayOkButtonSound();
			});

			// 選択召喚ボタン
			this.selectGachaButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
			{
				// 選択用ポップアップ表示
				PopupManager.Instance.SelectGachaConfirmPopupController.SetUp((charaId, charaType) =>
				{
					// 直前の召喚エフェクトを全て削除
					this.gachaEffectHolderTr.gameObject.Children().Destroy();

					// 保持数確認
					var itemData = new ItemData(Define.SELECTABLE_GACHATICKET_ITEM_ID);
					// Each selection consumes exactly one ticket. With no ticket the handler
					// returns before disabling anything, so the screen stays usable.
					int decreaseCount = 1;
					bool isQuantityOk = decreaseCount <= itemData.OwnData.Quantity;

					if (!isQuantityOk)
					{
						// ガチャチケットが足りない
						PopupManager.Instance.OKPopupController.SetUp("選択召喚", "アイテムが足りません");

						return;
					}

					// 召喚演出
					this.gachaButton.interactable = false;
					this.gachaConsecutiveButton.interactable = false;
					this.selectGachaButton.interactable = false;
					this.closeButton.interactable = false;

					// 結果表示消す
					this.HideResultInfo();

					// ガチャチケット消費
					GameManager.Instance.DecreaseItemQuantity(Define.SELECTABLE_GACHATICKET_ITEM_ID, 1);

					// 召喚に関する実績の開放チェック
					AchievementManager.Instance.CheckTakeGacha();

					// 結果取得
					var gachaResult = GachaProcessor.GetGachaResultByCharaInfo(charaId, charaType);

					// The result was built from current ownership before the add below, so it
					// reports whether the chosen character is new.
					switch (charaType)
					{
						case CharaType.BattleChara:
							GameManager.Instance.AddBattleCharaOwnData(charaId);
							// 1体ガチャの演出
							var battleMasterData = MasterDataManager.Instance.GetBattleCharaMasterById(charaId);
							ResourceLoader.LoadBattleCharaImageInfo(battleMasterData.ResourceName, (pc) =>
							{
								var gachaEffect = Instantiate(gachaEffectPrefab, this.gachaEffectHolderTr, false);
								gachaEffect.Setup(pc.CutinSprite, pc.GachaEffectOffsetVec, () =>
								{
									ShowResultInfo(gachaResult);
								});
							});
							break;

						case CharaType.SupportChara:
							GameManager.Instance.AddSupportCharaOwnData(charaId);
							// 1体ガチャの演出
							var supportMasterData = MasterDataManager.Instance.GetSupportCharaMasterById(charaId);
							ResourceLoader.LoadSupportCharaInfo(supportMasterData.ResourceName, (s) =>
							{
								var gachaEffect = Instantiate(gachaEffectPrefab, this.gachaEffectHolderTr, false);
								gachaEffect.Setup(s.CharaSprite, s.GachaEffectOffsetVec, () =>
								{
									ShowResultInfo(gachaResult);
								});
							});

							break;
					}
				});
			});

			this.gettableCharaListButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ => PopupManager.Instance.GachaGettableCharaListPopupController.SetUp());

			this.closeButton.OnClickAsObservable().Subscribe(_ =>
			{
				// The 3D camera is re-enabled only after the gacha scene has finished unloading,
				// while the header is restored at once.
				SceneManager.UnloadSceneAsync(Define.SCENE_NAME_GACHA).AsObservable().Subscribe(__ =>
				{
					BattleCameraController.Instance.Set3DCameraEnabled(true);
				});

				// MenuTop以外からヘッダーの情報を戻す使用
				HeaderManager.Instance.ShowInfo(true, true, true);

				SoundEffectManager.Instance.PlayCancelButtonSound();
			});

		}

		/// <summary>
		/// Fills the result panel for one pull and re-enables the four buttons; each single or
		/// select effect calls it from its completion callback.
		/// </summary>
		private void ShowResultInfo(GachaResult gachaResult)
		{
			string charaName = string.Empty;
			bool isGetNew = false;
			switch (gachaResult.CharaType)
			{
				case CharaType.BattleChara:
					var data = MasterDataManager.Instance.GetBattleCharaMasterById(gachaResult.CharaId);
					charaName = data.ShortName;
					break;

				case CharaType.SupportChara:
					var supportData = MasterDataManager.Instance.GetSupportCharaMasterById(gachaResult.CharaId);
					charaName = supportData.ShortName;
					break;
			}
			// IsOwned was captured before the add, so !IsOwned means this pull gave the first
			// copy.
			isGetNew = !gachaResult.IsOwned;

			// 召喚キャラの名前
			this.charaNameText.text = charaName;

			// 新規
			this.newTextTr.gameObject.SetActive(isGetNew);

			// リミットブレイク上昇情報
			this.limitBreakGroupTr.gameObject.SetActive(!isGetNew);
			// The max group is hidden first so a panel left from an earlier capped result does not
			// stay visible.
			this.maxLimitBreakGroupTr.gameObject.SetActive(false);
			if (!isGetNew)
			{
				int currentLimitBreakPoint = gachaResult.BeforeLimitBreakCount;
				int maxLimitBreakPoint = gachaResult.CharaType == CharaType.BattleChara ? Define.MAX_BATTLECHARA_LIMITBREAK_COUNT : Define.MAX_SUPPORTCHARA_LIMITBREAK_COUNT;
				// 上限に達していない
				if (currentLimitBreakPoint < maxLimitBreakPoint)
				{
					// Previews the level cap after one more break. A battle character at 2 breaks
					// shows "MaxLv. 70 → 80"; a support character at 2 shows "MaxLv. 30 → 35".
					int nextLimitBreakPoint = currentLimitBreakPoint + 1;
					int currentMaxLv = 0;
					int nextMaxLv = 0;
					if (gachaResult.CharaType == CharaType.BattleChara)
					{
						currentMaxLv = Define.GetBattleCharaLimitBreakCountMaxLv(currentLimitBreakPoint);
						nextMaxLv = Define.GetBattleCharaLimitBreakCountMaxLv(nextLimitBreakPoint);
					}
					else
					{
						currentMaxLv = Define.GetSupportCharaLimitBreakCountMaxLv(currentLimitBreakPoint);
						nextMaxLv = Define.GetSupportCharaLimitBreakCountMaxLv(nextLimitBreakPoint);
					}
					this.limitBreakText.text = string.Format("MaxLv. {0} → {1}", currentMaxLv, nextMaxLv);
				}
				// 上限に達している
				else
				{
					// At the cap, the preview is replaced by the bonus-item group whose icon
					// Initialize loaded.
					this.limitBreakGroupTr.gameObject.SetActive(false);
					this.maxLimitBreakGroupTr.gameObject.SetActive(true);
				}
			}

			// 結果表示
			this.gachaResultInfoAnimator.Play("Show");

			// 召喚ボタン解放
			this.gachaButton.interactable = true;
			this.gachaConsecutiveButton.interactable = true;
			this.selectGachaButton.interactable = true;
			this.closeButton.interactable = true;
		}

		private void HideResultInfo()
		{
			// 結果表示を隠す
			this.gachaResultInfoAnimator.Play("Hide");
		}
		#endregion //private methods
	}
}
