/*
 * Shows one summon result as a character icon plus one marker: a new label for an unowned
 * character, a max-level-up label for an owned one below its limit-break cap, or the bonus item
 * icon once the character is at the cap.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
	public class GachaResultCharacterIconController : CharacterIconController
	{
		[SerializeField]
		private Text newText = null;

		[SerializeField]
		private Text maxLvUpText = null;

		[SerializeField]
		private Image bonusItemIconImage = null;

		/// <summary>
		/// ガチャ結果から自身のパラメータを整えるセッター
		/// </summary>
		/// <param name="gachaResult">ガチャ結果</param>
		public void SetUp(GachaResult gachaResult)
		{
			this.SetUp(gachaResult.CharaId, gachaResult.CharaType);

			// 初期化
			this.newText.enabled = false;
			// All three markers are turned off first so a reused icon does not keep a marker from
			// an earlier result.
			this.maxLvUpText.enabled = false;
			this.bonusItemIconImage.enabled = false;

			// 所有キャラ
			if (gachaResult.IsOwned)
			{
				int maxLimitBreakPoint = gachaResult.CharaType == CharaType.BattleChara ? Define.MAX_BATTLECHARA_LIMITBREAK_COUNT : Define.MAX_SUPPORTCHARA_LIMITBREAK_COUNT;
				if (gachaResult.BeforeLimitBreakCount < maxLimitBreakPoint)
				{
					this.maxLvUpText.enabled = true;
				}
				else
				{
					var data = MasterDataManager.Instance.GetItemMasterById(Define.MAX_LIMITBREAK_BONUS_ITEM_ID);
					// The bonus icon is enabled only inside the load callback, so it stays hidden
					// until its sprite is set.
					ResourceLoader.LoadItemInfo(data.ResourceName, (item) =>
					{
						this.bonusItemIconImage.enabled = true;
						this.bonusItemIconImage.sprite = item.IconSprite;
					});
				}
			}
			// 新規キャラ
			else
			{
				this.newText.enabled = true;
			}
		}
	}
}
