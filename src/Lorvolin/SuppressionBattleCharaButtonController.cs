/*
 * Sets up one button in the battle-character selection popup. It shows the level at once and loads
 * the character image asynchronously. Inside the load callback it marks the character as unusable
 * when its species does not match or it is already out exploring, and only then registers the
 * click handler.
 */
using System;
using CommonLibrary;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace Lorvolin
{
	/// <summary>
	///	探索メニューでバトルキャラ選択ポップアップ製作時に, ボタンに付加するコントローラコンポーネント
	/// </summary>
	public class SuppressionBattleCharaButtonController : MonoBehaviour
	{
		[SerializeField] private Image charaImage;
		[SerializeField] private Text lvText;
		[SerializeField] private Text situationText;
		[SerializeField] private Button button;

		/// <summary>
		/// セットアップ
		/// </summary>
		public void SetUp(BattleCharaData battleChara, 
							int validSpecies, 
							Action onButtonClicked)
		{

			// Both fields are cleared first because the real values are filled in only when the
			// asynchronous load finishes.
			charaImage.sprite = null;
			situationText.text = string.Empty;
			lvText.text = string.Format("Lv{0}", battleChara.OwnData.Lv);
			
			//バトルキャラ画像を読み込む
			ResourceLoader.LoadBattleCharaImageInfo(battleChara.Master.ResourceName,
				bc =>
			{
				charaImage.sprite = bc.IconSprite;

				//探索中かどうか
				var isExpediting = battleChara.OwnData.IsExpediting;
				
				//選択可能か
				var isValidSpecies = validSpecies == 0 || validSpecies == battleChara.Master.Species; 
				
				//選択不可の理由
				if (!isValidSpecies)
				{
					// When both conditions apply, the species message wins over "探索中".
					situationText.text = "出撃不可";
				}
				else if (isExpediting)
				{
					situationText.text = "探索中";
				}
			
				//探索中または種族的に選択不可の場合
				if (isExpediting || !isValidSpecies)
				{
					//ボタン, 画像の操作を無効にして半透明に
					button.interactable = false;
					charaImage.color = new Color(1, 1, 1, 0.5f);
				}
			
				// The click handler is registered only inside the load callback, so taps before
				// the image has loaded do nothing.
				button.OnClickAsObservableWithTime(.5f)
					.Subscribe(_ =>
					{
						onButtonClicked.Invoke();
						SoundEffectManager.Instance.PlayOkButtonSound();
					});
			});
		}
	}
}
