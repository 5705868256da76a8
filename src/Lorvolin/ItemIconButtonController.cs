/*
 * Sets up an item icon button in one of three display modes; each mode sets the sprite and
 * quantity text and subscribes the given callback, plus an OK sound, to the button's clicks.
 */
using System;
using UnityEngine.SceneManagement;
using UniRx;
using UnityEngine.UI;
using CommonLibrary;
using UnityEngine;

namespace Lorvolin
{
	public class ItemIconButtonController : MonoBehaviour
	{
		[SerializeField]
		private Image iconImage = null;

		[SerializeField]
		private Text quantityText = null;

		[SerializeField]
		private Button button = null;

		/// <summary>
		/// 所有アイテムとして情報取得と表示
		/// </summary>
		public void SetUpAsOwnedItem(Sprite iconSprite, int quantity, Action onCompleted)
		{
			this.iconImage.sprite = iconSprite;
			this.quantityText.text = string.Format("x{0}", quantity);

			// Each setup call adds another subscription, so calling setup twice on one instance
			// runs both callbacks on a click.
			this.button.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
			{
				onCompleted();
				SoundEffectManager.Instance.PlayOkButtonSound();
			});
		}

		/// <summary>
		/// 依頼に必要なアイテムとして情報取得と表示
		/// </summary>
		public void SetUpAsRequiredItem(Sprite icon, int requiredCount, int hasCount, Action onClicked)
		{
			this.iconImage.sprite = icon;

			string ownedQuantityStr = hasCount.ToString();
			bool isInvalid = hasCount < requiredCount;
			if (isInvalid)
			{
				// A color rich-text tag marks a shortfall: 3 owned of 5 required shows
				// "<color=red>3</color>/5", while equal counts stay plain.
				ownedQuantityStr = string.Format("<color=red>{0}</color>", hasCount);
			}
			this.quantityText.text = string.Format("{0}/{1}", ownedQuantityStr, requiredCount);

			this.button.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
			{
				onClicked();
				SoundEffectManager.Instance.PlayOkButtonSound();
			});
		}

		/// <summary>
		/// 所有数なしのアイテムとして表示
		/// </summary>
		/// <param name="iconSprite">アイテムアイコンのスプライト</param>
		/// <param name="onCompleted">クリック時のラムダ</param>
		public void SetUpAsNoQuantity(Sprite iconSprite, Action onCompleted)
		{
			this.iconImage.sprite = iconSprite;
			this.quantityText.text = string.Empty;

			this.button.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
			{
				onCompleted();
				SoundEffectManager.Instance.PlayOkButtonSound();
			});
		}
	}
}
