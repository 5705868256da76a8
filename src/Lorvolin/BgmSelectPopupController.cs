/*
 * Lists BGM choices: first a button set up without BGM data, then one for each BGM master sorted
 * by OrderNo. Any button plays the id it reports and stores it as the player's PlayingBgmId. Then
 * every button under the holder refreshes its playing state.
 */
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using Unity.Linq;
using UnityEngine;

namespace Lorvolin
{
	public class BgmSelectPopupController : PopupControllerBase
	{
		[SerializeField]
		private RectTransform bgmHolderTr;
		[SerializeField]
		private BgmListButtonController bgmListButtonPrefab;

		public void SetUp()
		{
			// This button gets no BGM data, so the id it reports is decided inside
			// BgmListButtonController.
			var noneBtn = Instantiate(bgmListButtonPrefab, bgmHolderTr, false);
			noneBtn.SetUp(id => PlayBgm(id));

			foreach (var singleMaster in MasterDataManager.Instance.BgmMaster.param.OrderBy(x => x.OrderNo))
			{
				var bgmData = new BgmData(singleMaster.Id);

				var btn = Instantiate(bgmListButtonPrefab, bgmHolderTr, false);
				btn.SetUp(bgmData, id => PlayBgm(id));
			}
		}

		private void PlayBgm(int id)
		{
			BgmManager.Instance.PlayBgm(id);
			GameManager.Instance.PlayerInfo.PlayingBgmId = id;

			UpdateButtonsPlayingInfo();
		}

		private void UpdateButtonsPlayingInfo()
		{
			foreach (var btn in bgmHolderTr.gameObject.Children().OfComponent<BgmListButtonController>())
			{
				btn.UpdatePlayingInfo();
			}
		}
	}
}
