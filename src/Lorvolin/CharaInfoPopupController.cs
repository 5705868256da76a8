/*
 * Shows a small info card for a battle or support character: title, icon, name and two skill
 * lines. The image is cleared first, and everything else is filled once the character's resources
 * load. Battle characters show their second and third attack names, replaced by
 * Define.COPY_SKILL_NAME when IsCopyShotSpellcardChara. Support characters show their first and
 * second buffs.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
	public class CharaInfoPopupController : PopupControllerBase
	{
		[SerializeField]
		private Text titleText;
		[SerializeField]
		private Image charaImage;
		[SerializeField]
		private Text charaNameText;
		[SerializeField]
		private Text skill1Text;
		[SerializeField]
		private Text skill2Text;

		public void SetUp(CharaType charaType, int charaId)
		{
			// Only the image and name are reset here. The title and skill texts keep their
			// previous values until the load callback overwrites them.
			charaImage.sprite = null;
			charaNameText.text = string.Empty;

			switch (charaType)
			{
				case CharaType.BattleChara:
					{
						var battleCharaData = new BattleCharaData(charaId);
						ResourceLoader.LoadBattleCharaImageInfo(
							battleCharaData.Master.ResourceName,
							bc => {
								titleText.text = "バトルキャラ";
								charaImage.sprite = bc.IconSprite;
								charaNameText.text = battleCharaData.Master.Name;

								// コピーショットスペカなら「コピーショット○○」になるので変える
								skill1Text.text = battleCharaData.IsCopyShotSpellcardChara
									? Define.COPY_SKILL_NAME
									: battleCharaData.Master.Attack2Name;
								skill2Text.text = battleCharaData.IsCopyShotSpellcardChara
									? Define.COPY_SKILL_NAME
									: battleCharaData.Master.Attack3Name;
							}
						);
					}
					break;
				case CharaType.SupportChara:
					{
						var charaMaster = MasterDataManager.Instance.GetSupportCharaMasterById(charaId);
						ResourceLoader.LoadSupportCharaInfo(
							charaMaster.ResourceName,
							sc => {
								// Built inside the load callback, after the support master lookup
								// has already succeeded.
								var charaData = new SupportCharaData(charaId);
								titleText.text = "サポートキャラ";
								charaImage.sprite = sc.IconSprite;
								charaNameText.text = charaMaster.Name;
								skill1Text.text = charaData.FirstBuff;
								skill2Text.text = charaData.SecondBuff;
							}
						);
					}
					break;
				default:
					break;
			}
		}
	}
}
