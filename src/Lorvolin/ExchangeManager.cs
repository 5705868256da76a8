/*
 * Builds the exchange scene's product list from the exchange master table and carries out an
 * exchange when the player confirms one. Initialize runs when GameManager raises its initialized
 * event; it fills the list and wires the back button to unload the exchange scene. Each product
 * row is created inside a resource-loader callback with that product's icon and name. Clicking a
 * row opens an OK/Cancel popup whose OK grants the product, removes the required item, refreshes
 * the header and then rechecks every row. The rows read ownership data from GameManager, so that
 * recheck is what disables rows the player can no longer afford.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unity.Linq;

namespace Lorvolin
{
    public class ExchangeManager: MenuManagerBase
    {
        [SerializeField]
        private RectTransform productListHolderTr;

        [SerializeField]
        private ExchangeProductListButtonController exchangeProductListButtonPrefab;

        [SerializeField]
        private Button backButton;

        private void Start()
        {
            // Subscribing here means the list is built only after GameManager reports it is
            // initialized, rather than when Start runs.
            GameManager.Instance.InitializedEvent += this.Initialize;
        }

        private void Initialize()
        {
            this.UpdateExchangeProductList();
            
            // Closing unloads this scene and notifies the item menu model only when one exists, so
            // the exchange also closes cleanly without an item menu.
            this.backButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SceneManager.UnloadSceneAsync(Define.SCENE_NAME_EXCHANGE);
                if (ItemMenuModel.Instance != null)
                {
                    ItemMenuModel.Instance.OnShopOrExchangeClosed();
                }
                SoundEffectManager.Instance.PlayCancelButtonSound();
            });
        }

        private void UpdateExchangeProductList()
        {
            // Existing rows are destroyed first, so calling this again replaces the list instead
            // of adding duplicate buttons.
            this.productListHolderTr.gameObject.Children().Destroy();

            // Rows are requested in ascending ProductId order. Each button is created in a load
            // callback, though, so its sibling order in the holder follows the order in which
            // those callbacks run.
            IOrderedEnumerable<ExchangeMaster.Param> sortedExchangeProductArray = MasterDataManager.Instance.ExchangeMaster.param.OrderBy(x => x.ProductId);

            foreach (ExchangeMaster.Param product in sortedExchangeProductArray)
            {
                // ProductType values outside the three handled cases reach default and get no row.
                ProductType productType = (ProductType)product.ProductType;
                switch (productType)
                {
                    case ProductType.Item:
                        ItemMaster.Param itemMaster = MasterDataManager.Instance.GetItemMasterById(product.ProductId);
                        ResourceLoader.LoadItemInfo(itemMaster.ResourceName, (ItemInfoScriptableObject i) =>
                        {
                            // The lambda captures the foreach variable product. Since C# 5 each
                            // iteration has its own variable, so every callback builds its button
                            // for its own product.
                            this.CreateProductButton(product, i.IconSprite, itemMaster.Name);
                        });
                        break;
                    case ProductType.BattleChara:
                        BattleCharaMaster.Param battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(product.ProductId);
                        ResourceLoader.LoadBattleCharaImageInfo(battleCharaMaster.ResourceName, (BattleCharaImageScriptableObject bc) =>
                        {
                            this.CreateProductButton(product, bc.IconSprite, battleCharaMaster.ShortName);
                        });
                        break;
                    case ProductType.SupportChara:
                        SupportCharaMaster.Param supportCharaMaster = MasterDataManager.Instance.GetSupportCharaMasterById(product.ProductId);
                        ResourceLoader.LoadSupportCharaInfo(supportCharaMaster.ResourceName, (SupportCharaInfoScriptableObject s) =>
                        {
                            this.CreateProductButton(product, s.IconSprite, supportCharaMaster.ShortName);
                        });
                        break;
                    default:
                        break;
                }
            }
        }

        private void CreateProductButton(ExchangeMaster.Param exchangeProduct, Sprite productIconSprite, string productName)
        {
            // Passing false for worldPositionStays lets the row take its layout from the holder
            // rather than keep the prefab's world position.
            ExchangeProductListButtonController button = Instantiate(this.exchangeProductListButtonPrefab, this.productListHolderTr, false);
            button.SetUp(exchangeProduct, productIconSprite, productName, () =>
            {
                string questionText = $"{productName} を交換しますか？";
                PopupManager.Instance.OKCancelPopupController.SetUp("交換所", questionText, () =>
                {
                    // The grant depends on the product type. Items add Quantity of ProductId,
                    // while characters are added by id alone, so Quantity is not used for them.
                    switch ((ProductType)exchangeProduct.ProductType)
                    {
                        case ProductType.Item:
                            GameManager.Instance.AddItemOwnData(exchangeProduct.ProductId, exchangeProduct.Quantity);
                            break;
                        case ProductType.BattleChara:
                            GameManager.Instance.AddBattleCharaOwnData(exchangeProduct.ProductId);
                            break;
                        case ProductType.SupportChara:
                            GameManager.Instance.AddSupportCharaOwnData(exchangeProduct.ProductId);
                            break;
                        default:
                            break;
                    }

                    // The cost is taken after the grant. For example, a product needing 5 of item
                    // 3 lowers item 3 by 5.
                    GameManager.Instance.DecreaseItemQuantity(exchangeProduct.RequiredItemId, exchangeProduct.RequiredQuantity);
                    HeaderManager.Instance.Refresh();
                
                    PopupManager.Instance.OKPopupController.SetUp("交換所", "交換しました");

                    // Every row is rechecked, not only this one, because any row may require the
                    // item that was just spent.
                    this.UpdateButtons();
                }, true);
            });
        }

        private void UpdateButtons()
        {
            // Only the holder's children that carry the row controller are collected and updated.
            IEnumerable<ExchangeProductListButtonController> exchangeProductListButtonControllers = productListHolderTr.gameObject.Children().OfComponent<ExchangeProductListButtonController>();
            foreach (ExchangeProductListButtonController exchangeProductListButtonController in exchangeProductListButtonControllers)
            {
                exchangeProductListButtonController.CheckExchangable();
            }
        }
    }
}
