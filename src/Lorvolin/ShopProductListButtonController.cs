/*
 * Builds one row of the shop product list from a product master entry. SetUp stores the entry,
 * fills the icon, name, quantity and price display, and wires the info button and the purchase
 * button. The info button opens an item popup or a character popup depending on the product type.
 * The purchase button runs the caller's callback and then plays the OK sound. CheckPurchassable
 * reads the player's gold and purchase records to decide whether the buy button is enabled and
 * whether the purchased tape is shown; it relies on SetUp having stored the product first.
 */
using System;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// ショップ商品リストに配置するコントローラ
    /// </summary>
    public class ShopProductListButtonController : MonoBehaviour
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
        private Image purchasedImage;
        [SerializeField]
        private Button productInfoButton;

        /// <summary>
        /// Kept so CheckPurchassable can be re-run later with no arguments; it stays null until
        /// SetUp runs, so CheckPurchassable must not be called before that.
        /// </summary>
        ShopProductMaster.Param shopProduct;

        public void SetUp(ShopProductMaster.Param shopProduct, 
            Sprite productIconSprite,
            string productName,
            Action onButtonClicked)
        {
            this.shopProduct = shopProduct;

            productIconImage.sprite = productIconSprite;
            // Only the character branch below uses this, to resize the icon; item icons keep their
            // prefab size.
            var rt = productIconImage.GetComponent<RectTransform>();
            
            //商品のタイプに応じて情報ボタンタップ時の挙動を変える
            switch ((ProductType)shopProduct.ProductType)
            {
                // The item master is looked up at click time, so its description is read only when
                // the popup is actually opened.
                case ProductType.Item:      //アイテム
                    //商品情報ボタンにアイテム説明ポップアップ表示を登録
                    productInfoButton.OnClickAsObservableWithTime(.5f)
                        .Subscribe(_ => 
                        {
                            //アイテムマスターを取得
                            var itemMaster = MasterDataManager.Instance.GetItemMasterById(shopProduct.ProductId);
                            // The popup receives the name and sprite from the caller, and only the
                            // description comes from the item master.
                            PopupManager.Instance.ItemInfoPopupController.SetUp(productName, 
                                productIconSprite, 
                                shopProduct.Quantity, 
                                itemMaster.Description);
                        });
                    break;

                // Battle and support characters share one branch; any other product type gets no
                // info-button handler and keeps its icon size.
                case ProductType.BattleChara:
                case ProductType.SupportChara:      //バトルキャラまたはサポートキャラ
                    //サイズを調整
                    rt.sizeDelta = new Vector2(128, 128);
                    //商品情報ボタンにキャラ説明ポップアップ表示を登録
                    productInfoButton.OnClickAsObservableWithTime(.5f)
                        .Subscribe(_ => 
                        {
                            // The product type is checked again here to choose which character
                            // kind the popup should show, e.g. BattleChara maps to
                            // CharaType.BattleChara.
                            var charaType = (shopProduct.ProductType == (int)ProductType.BattleChara)
                        ? CharaType.BattleChara : CharaType.SupportChara;
                            PopupManager.Instance.CharaInfoPopupController.SetUp(
                            charaType,
                            shopProduct.ProductId);
                        });
                    break;            
            }

            productNameText.text = productName;
            // For a quantity of 3 this shows "x3".
            quantityText.text = $"x{shopProduct.Quantity}";

            //通常購入かゲーム内通貨での購入で挙動を変える
            switch ((ShopType)shopProduct.ShopType)
            {
                // In-game currency: the price icon is shown and the price is written as a plain
                // number.
                case ShopType.Normal:
                    priceIconImage.enabled = true;
                    priceText.text = $"{this.shopProduct.Price}";
                    break;

                // IAP: the currency icon is hidden and priceText is not written in this branch.
                case ShopType.IAP:
                    priceIconImage.enabled = false;
                    break;
            }

            // Runs after the display fields are set, so the row starts out with the correct
            // enabled state and tape.
            CheckPurchassable();


            //購入ボタンにタップ時の処理を登録
            button.OnClickAsObservableWithTime(.5f)
                .Subscribe(_ => 
                {              
                    // The caller's handler runs before the confirm sound plays.
                    onButtonClicked.Invoke();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                }); 
        }

        /// <summary>
        /// 購入可能かチェック
        /// </summary>
        public void CheckPurchassable()
        {
            //通常ショップの場合
            if (shopProduct.ShopType == (int)ShopType.Normal)
            {
                //所持ゲーム内通貨が足りているか
                bool isReturn = GameManager.Instance.PlayerInfo.Gold >= shopProduct.Price;

                //購入済みチェック
                bool isPurchased = GameManager.Instance.PlayerInfo.IsPurchased(shopProduct.Id);

                //条件が達成されていたら購入ボタンを操作可能状態に
                button.interactable = isReturn && !isPurchased;

                //購入済みならテープを表示
                purchasedImage.gameObject.SetActive(isPurchased);
            }
            //IAPショップの場合
            else
            {
                // Any shop type other than Normal is judged only by the IAP purchase record; gold
                // is not checked. For example, with 100 gold and a price of 120 in the Normal
                // branch, isReturn is false and the button is disabled even if the item was never
                // bought.
                bool isPurchased = GameManager.Instance.PlayerInfo.IsIAPPurchased(shopProduct.Id);
                button.interactable = !isPurchased;
                purchasedImage.gameObject.SetActive(isPurchased);
            }
        }
    }
}
