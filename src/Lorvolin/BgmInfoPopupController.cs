/*
 * Shows a BGM's name and description from its master data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class BgmInfoPopupController : PopupControllerBase
	{
		[SerializeField]
		private Text nameText;
		[SerializeField]
		private Text descriptionText;

		public void SetUp(BgmData bgmData)
		{
			nameText.text = bgmData.Master.Name;
			descriptionText.text = bgmData.Master.Description;
		}
	}
}
