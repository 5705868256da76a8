/*
 * Shows a large illustration of either a battle or a support character. Texts and the CV and
 * illustrator banners are cleared first and then filled in the callback once the character's image
 * resources load, so fields stay empty until then. Both paths use the same sprite for the
 * character and its shadow, which is tinted and offset from the loaded resource. Any other
 * character type leaves the popup cleared.
 */
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
	public class CharaIllustPopupController : PopupControllerBase
	{
		[SerializeField]
		private Text charaNameText;
		[SerializeField]
		private Image bgColorImage;
		[SerializeField]
		private Image charaImage;
		[SerializeField]
		private Image charaShadowImage;
		[SerializeField]
		private RectTransform cvBGImageTr;
		[SerializeField]
		private Text cvText;
		[SerializeField]
		private RectTransform illustratorBGImageTr;
		[SerializeField]
		private Text illustratorText;
		[SerializeField]
		private Transform charaBgEffectHolderTr;

		private readonly string cvNameFormat = "CV:{0}";
		private readonly string illustNameFormat = "ILLUST:{0}";

		public void SetUp(CharaType charaType, int charaId)
		{
			// This reset is needed because the load callbacks only turn banners on and never turn
			// them off.
			charaNameText.text = string.Empty;
			cvBGImageTr.gameObject.SetActive(false);
			cvText.text = string.Empty;
			illustratorBGImageTr.gameObject.SetActive(false);
			illustratorText.text = string.Empty;

			// Fetched once here and shared by both branches for the shadow offset.
			var charaShadowImageTr = charaShadowImage.GetComponent<RectTransform>();

			switch (charaType)
			{
				case CharaType.BattleChara:
					{
						var charaData = new BattleCharaData(charaId);
						ResourceLoader.LoadBattleCharaImageInfo(
							charaData.Master.ResourceName,
							bc => {
								bgColorImage.color = bc.CharaIllustBgColor;
								charaImage.sprite = bc.CutinSprite;
								charaShadowImage.sprite = bc.CutinSprite;
								charaNameText.text = charaData.Master.Name;
								cvText.text = string.Format(cvNameFormat, charaData.Master.Cv);
								illustratorText.text = string.Format(illustNameFormat, charaData.Master.Illust);

								charaShadowImage.color = bc.CharaIllustShadowColor;
								charaShadowImageTr.anchoredPosition = bc.CharaIllustShadowOffsetVec;

								// The background effect is optional per character; when present,
								// it is instantiated under the holder.
								if (bc.CharaBgEffectPrefab != null)
								{
									Instantiate(bc.CharaBgEffectPrefab, charaBgEffectHolderTr, false);
								}

								// Each banner shows only for a nonempty name, so a character
								// without a CV keeps the CV banner hidden.
								if (!string.IsNullOrEmpty(charaData.Master.Cv))
								{
									cvBGImageTr.gameObject.SetActive(true);
								}
								if (!string.IsNullOrEmpty(charaData.Master.Illust))
								{
									illustratorBGImageTr.gameObject.SetActive(true);
								}
							}
						);
					}
					break;
				// This branch never sets cvText, so the CV text stays empty and its banner hidden.
				// Name and illustrator come straight from the support master.
				case CharaType.SupportChara:
					{
						var charaMaster = MasterDataManager.Instance.GetSupportCharaMasterById(charaId);
						ResourceLoader.LoadSupportCharaInfo(
							charaMaster.ResourceName,
							sc => {
								bgColorImage.color = sc.CharaIllustBgColor;
								charaImage.sprite = sc.CharaSprite;
								charaShadowImage.sprite = sc.CharaSprite;
								charaNameText.text = charaMaster.Name;
								illustratorText.text = string.Format(illustNameFormat, charaMaster.Illust);

								charaShadowImage.color = sc.CharaIllustShadowColor;
								charaShadowImageTr.anchoredPosition = sc.CharaIllustShadowOffsetVec;

								if (!string.IsNullOrEmpty(charaMaster.Illust))
								{
									illustratorBGImageTr.gameObject.SetActive(true);
								}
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
