/*
 * Shows the player's common, enabled items as icon buttons and opens the exchange and shop scenes.
 * Setup waits for GameManager's event, then builds the list and wires the buttons. It also
 * registers a callback on ItemMenuModel so the list is rebuilt after the shop or exchange closes.
 */
using UnityEngine;
using CommonLibrary;
using UniRx;
using UnityEngine.SceneManagement;
using Lorvolin.Master;
using Unity.Linq;
using UnityEngine.UI;

namespace Lorvolin
{
	public class ItemListManager : MenuManagerBase
	{
		[SerializeField]
		private RectTransform itemListHolderTr = null;

		[SerializeField]
		private ItemIconButtonController itemIconPrefab = null;

		[SerializeField]
		private Button exchangeButton = null;

        [SerializeField]
        private Button shopButton = null;

        [SerializeField]
		private Button closeButton = null;

		#region MonoBehaviour methods

		private void Start()
		{
			// GameManager.Instanceの初期化コールバックにこのメソッドを登録して、初期化が完了した時に呼び出されるようにする
			GameManager.Instance.InitializedEvent += Initialize;
		}

		#endregion //MonoBehaviour methods



		#region public methods

		#endregion //public methods



		#region private methods

		/// <summary>
		/// 初期化処理
		/// </summary>
		private void Initialize()
		{
			HeaderManager.Instance.ShowInfo(false, true, false);

			this.CreateItemList();

			// 交換ボタン
			this.exchangeButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
			{
				// Loaded additively, so this list stays loaded underneath and can later be rebuilt
				// through the ItemMenuModel callback.
				SceneManager.LoadScene(Define.SCENE_NAME_EXCHANGE, LoadSceneMode.Additive);

				SoundEffectManager.Instance.PlayOkButtonSound();
			});

			// 通販ボタン
			this.shopButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
			{
				SceneManager.LoadScene(Define.SCENE_NAME_SHOP, LoadSceneMode.Additive);

				SoundEffectManager.Instance.PlayOkButtonSound();
			});

			// 閉じるボタン
			this.closeButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
			{
				SceneManager.UnloadSceneAsync(Define.SCENE_NAME_ITEMLIST).AsObservable().Subscribe(__ =>
				{
					BattleCameraController.Instance.Set3DCameraEnabled(true);	
				});

				// MenuTop以外からヘッダーの情報を戻す使用
				HeaderManager.Instance.ShowInfo(true, true, true);

				SoundEffectManager.Instance.PlayCancelButtonSound();
			});

			// 交換、もしくは通販が終了した時のコールバック登録
			// アイテムリストの生成が完了しているので、作成しなおす
			ItemMenuModel.Instance.OnShopOrExchangeClosed = () =>
			{
				// Assigning with = replaces any handler set earlier on the singleton, so only the
				// latest list is rebuilt.
				this.CreateItemList();
			};
		}

		/// <summary>
		/// アイテムリストを作る
		/// </summary>
		private void CreateItemList()
		{
			// Old icons are destroyed first so a rebuild does not duplicate entries.
			this.itemListHolderTr.gameObject.Children().Destroy();

			// アイテム類のリストを取得して、アイコン作成
			foreach (var itemMaster in MasterDataManager.Instance.ItemMaster.param)
			{
				// 共通アイテムのみ
				if (!itemMaster.IsCommon || !itemMaster.IsEnabled)
				{
					continue;
				}

				var itemData = new ItemData(itemMaster.Id);
				ResourceLoader.LoadItemInfo(itemMaster.ResourceName, (itemInfo) =>
				{
					var buttonController = Instantiate(this.itemIconPrefab, this.itemListHolderTr, false);
					// Quantity is read when the icon is created and read again when it is tapped.
					buttonController.SetUpAsOwnedItem(itemInfo.IconSprite, itemData.OwnData.Quantity, () =>
					{
						// タップ時はポップアップ表示
						PopupManager.Instance.ItemInfoPopupController.SetUp(itemMaster.Name, itemInfo.IconSprite, itemData.OwnData.Quantity, itemMaster.Description);
					});
				});
			}
		}
		#endregion //private methods
	}
}
