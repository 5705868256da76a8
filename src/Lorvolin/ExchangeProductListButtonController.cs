/*
 * Shows one row of the exchange list: the product's icon, name and quantity, and the required
 * item's icon and amount. The main button is interactable only while the player owns enough of the
 * required item. SetUp must run before CheckExchangable, which reads the stored exchange product.
 * The manager calls CheckExchangable again on every row after an exchange.
 */
using System;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class ExchangeProductListButtonController: MonoBehaviour
    {
        [SerializeField]
        private Image productIconImage;

        [SerializeField]
        private Text productNameText;

        [SerializeField]
        private Image priceIconImage;

        [SerializeField]
        private Text quantityText;

        [SerializeField]
        private Text priceText;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Button productInfoButton;

        private ExchangeMaster.Param exchangeProduct;

        public void SetUp(ExchangeMaster.Param exchangeProduct, Sprite productIconSprite, string productName, Action onButtonClicked)
        {
            this.exchangeProduct = exchangeProduct;
            
            this.productIconImage.sprite = productIconSprite;

            // Item icons keep the prefab's size, while character icons are resized to 128 by 128
            // below.
            RectTransform productIconImageTr = this.productIconImage.GetComponent<RectTransform>();
            
            switch ((ProductType)this.exchangeProduct.ProductType)
            {
                case ProductType.Item:
                    // The info button opens a popup that matches the product type: item info with
                    // quantity and description, or character info looked up by id.
                    this.productInfoButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                    {
                        ItemMaster.Param itemMaster = MasterDataManager.Instance.GetItemMasterById(this.exchangeProduct.ProductId);
                        PopupManager.Instance.ItemInfoPopupController.SetUp(productName, productIconSprite, this.exchangeProduct.Quantity, itemMaster.Description);
                    });
                    break;
                case ProductType.BattleChara:
                case ProductType.SupportChara:
                    productIconImageTr.sizeDelta = new Vector2(128, 128);
                    this.productInfoButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                    {
                        // BattleChara and SupportChara share this case, so the type is tested
                        // again to pick the matching CharaType.
                        CharaType targetCharaType = ((ProductType)this.exchangeProduct.ProductType == ProductType.BattleChara) ? CharaType.BattleChara : CharaType.SupportChara;
                        PopupManager.Instance.CharaInfoPopupController.SetUp(targetCharaType, this.exchangeProduct.ProductId);
                    });
                    break;
                default:
                    break;
            }
            
            this.productNameText.text = productName;

            
            // The label is "x" followed by the count, so a Quantity of 3 shows as "x3". priceText
            // uses the same form for RequiredQuantity.
            this.quantityText.text = $"x{this.exchangeProduct.Quantity}";
            
            // The price icon stays disabled until the required item's sprite has loaded, so it is
            // never shown without that sprite.
            this.priceIconImage.enabled = false;
            ItemMaster.Param requiredItemMaster = MasterDataManager.Instance.GetItemMasterById(this.exchangeProduct.RequiredItemId);
            ResourceLoader.LoadItemInfo(requiredItemMaster.ResourceName, item =>
            {
                this.priceIconImage.enabled = true;
                this.priceIconImage.sprite = item.IconSprite;
            });
            this.priceText.text = $"x{this.exchangeProduct.RequiredQuantity}";

            this.CheckExchangable();
            
            this.button.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // The caller's action runs before the OK sound plays.
                onButtonClicked();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
        }

        public void CheckExchangable()
        {
            ItemOwnData requiredItemOwnData = GameManager.Instance.GetItemOwnDataById(this.exchangeProduct.RequiredItemId);
            // A row can be exchanged when the owned quantity is at least the requirement. With a
            // requirement of 5, owning 5 enables the button and owning 4 disables it.
            bool isExchangable = requiredItemOwnData.Quantity >= this.exchangeProduct.RequiredQuantity;
            this.button.interactable = isExchangable;
        }
    }
}
