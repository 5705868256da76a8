/*
 * Builds and runs the shop screen once the game manager raises its initialized event. Initialize
 * first rerolls the normal lineup if its refresh time has passed. It then lists the products and
 * wires the tab, refresh, restore and back buttons. UpdateShopProductList clears the list and asks
 * the resource loader for each product's icon, and the load callbacks create one button per
 * product through CreateProductButton. A purchase writes to the player info held by GameManager,
 * and UpdateButtons then asks each listed button to check again whether it can still be bought.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using Unity.Linq;
using System;
using CommonLibrary;
using Lorvolin;
using System.Collections.Generic;
using System.Linq;

namespace Lorvolin
{
    public class ShopManager : MenuManagerBase
    {
        #region 変数
        // ===================
        //  SerializeField
        // ===================
        [SerializeField] RectTransform productListHolderTr;
        [SerializeField] ShopProductListButtonController productListButtonPrefab;
        [SerializeField] Text refreshTimeText;
        [SerializeField] Button normalShopButton;
        [SerializeField] Button iapShopButton;
        [SerializeField] Button refreshButton;
        [SerializeField] Button iapRestoreButton;
        [SerializeField] Button backButton;
        [SerializeField] RectTransform purchasingFilterTr;

        // 一覧の更新ごとに増やし、前の更新の読み込み完了ではボタンを作らない
        int productListUpdateCount;
        #endregion

        #region Unityコールバック
        // ==================================
        //    Unityコールバック メソッド
        // ==================================
        void Start()
        {
            // Everything that reads master data or player info runs from this event rather than
            // directly in Start.
            GameManager.Instance.InitializedEvent += Initialize;
            // The purchasing filter starts hidden and is shown only while an in-app purchase is
            // pending.
            purchasingFilterTr.gameObject.SetActive(false);
        }
        #endregion

        #region 本メソッド
        void Initialize()
        {
            // データの更新時間が来ていたら、更新する
            if (GameManager.Instance.PlayerInfo.NextShopRefreshDateTime <= DateTime.Now)
            {
                RefreshNormalShopProductList();
            }

            // The list is built after the possible reroll, so it shows the new ids, and the normal
            // tab is the default view.
            UpdateShopProductList(ShopType.Normal);

            normalShopButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                UpdateShopProductList(ShopType.Normal);
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            iapShopButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                UpdateShopProductList(ShopType.IAP);
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            refreshButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // The free refresh is allowed only once the stored time has passed. Otherwise the
                // player is offered a movie ad, and only the ad's completion callback rerolls and
                // rebuilds the list.
                if (GameManager.Instance.PlayerInfo.NextShopRefreshDateTime <= DateTime.Now)
                {
                    RefreshNormalShopProductList();
                    UpdateShopProductList(ShopType.Normal);
                }
                else
                {
                    AnalyticsManager.SendDisplayShopRefreshEvent();
                    PopupManager.Instance.OKCancelPopupController.SetUp("商品更新",
                    "動画を見て今すぐ商品を更新しますか？",
                    () =>
                    {
                        AdManager.Instance.ShowMovieAd(() =>
                        {
                            RefreshNormalShopProductList();
                            UpdateShopProductList(ShopType.Normal);
                            AnalyticsManager.SendShopRefreshMovieCompleted();
                        });
                    }, true);
                }

                // The OK sound plays in both branches, before any popup or ad result arrives.
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            iapRestoreButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // Restore reuses the purchase success handler. Its failure callback is empty
                // because the restore path never shows the purchasing filter, so there is nothing
                // to hide.
                IAPManager.Instance.RestoreTransaction(OnIAPPurchaseSucceeded, () => { });
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            backButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // The shop scene unloads itself. The null check lets the shop close even when no
                // item menu singleton exists to be notified.
                UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(Define.SCENE_NAME_SHOP);
                if (SingletonMonoBehaviour<ItemMenuModel>.Instance != null)
                {
                    SingletonMonoBehaviour<ItemMenuModel>.Instance.OnShopOrExchangeClosed.Invoke();
                }
                SoundEffectManager.Instance.PlayCancelButtonSound();
            });
        }

        // 通常ショップのラインナップを更新する
        void RefreshNormalShopProductList()
        {
            GameManager.Instance.PlayerInfo.ClearPurchasedProductIdList(); // 通常商品は購入した情報を削除していく
            // Called on every reroll, whether free or after a movie ad.
            GameManager.Instance.PlayerInfo.SetShopRefreshTime();
            // Picks a random subset of normal-shop ids: sorting by a fresh Guid per element
            // shuffles them, and Take keeps the first SHOP_PRODUCT_COUNT. For example, with eight
            // normal products and a count of five, five distinct ids are chosen; with three
            // products, all three are kept.
            var productIdList = MasterDataManager.Instance.ShopProductMaster.param.Where(x => x.ShopType == (int)ShopType.Normal).Select(x => x.Id).OrderBy(i => System.Guid.NewGuid()).Take(Define.SHOP_PRODUCT_COUNT).ToList();
            GameManager.Instance.PlayerInfo.SetPurchasableProductIdList(productIdList);
        }

        void UpdateShopProductList(ShopType shopType)
        {
            // Old buttons are removed before the new loads start, and any late callback from an
            // earlier call is rejected by the count check below.
            productListHolderTr.gameObject.Children().Destroy();
            // Example: switching tabs twice quickly makes the count 1 and then 2. Loads started
            // under 1 still complete, but their callbacks see 2 and create nothing.
            var updateCount = ++productListUpdateCount;

            var targetShopMasterList = new List<Master.ShopProductMaster.Param>(); // 更新に必要な商品データList

            if (shopType == ShopType.Normal)
            {
                refreshButton.gameObject.SetActive(true);
                iapRestoreButton.gameObject.SetActive(false);
                // Normal rows are master entries whose id is in the player's purchasable list, so
                // they appear in master order, not in the shuffled order.
                targetShopMasterList.AddRange(MasterDataManager.Instance.ShopProductMaster.param.Where(x => GameManager.Instance.PlayerInfo.PurchasableProductIdList.Contains(x.Id)));
            }
            else
            {
                refreshButton.gameObject.SetActive(false);
                iapRestoreButton.gameObject.SetActive(true);
                // The IAP tab lists every master row of the IAP shop type, with no lineup and no
                // refresh.
                targetShopMasterList.AddRange(MasterDataManager.Instance.ShopProductMaster.param.Where(x => x.ShopType == (int)ShopType.IAP));
            }

            // Buttons are created in the order the load callbacks arrive, which can differ from
            // the list order if loading is asynchronous.
            foreach (var product in targetShopMasterList)
            {
                var productType = (ProductType)product.ProductType;
                switch (productType)
                {
                    case ProductType.Item:
                        // The master entry is looked up before loading, so the callback can label
                        // the button with its name.
                        var itemMaster = MasterDataManager.Instance.GetItemMasterById(product.ProductId);
                        ResourceLoader.LoadItemInfo(itemMaster.ResourceName, (i) =>
                        {
                            if (updateCount == productListUpdateCount) { CreateProductButton(product, i.IconSprite, itemMaster.Name); }
                        });
                        break;

                    case ProductType.BattleChara:
                        var battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(product.ProductId);
                        ResourceLoader.LoadBattleCharaImageInfo(battleCharaMaster.ResourceName, (bc) =>
                        {
                            if (updateCount == productListUpdateCount) { CreateProductButton(product, bc.IconSprite, battleCharaMaster.ShortName); }
                        });
                        break;

                    case ProductType.SupportChara:
                        var supportCharaMaster = MasterDataManager.Instance.GetSupportCharaMasterById(product.ProductId);
                        ResourceLoader.LoadSupportCharaInfo(supportCharaMaster.ResourceName, (s) =>
                        {
                            if (updateCount == productListUpdateCount) { CreateProductButton(product, s.IconSprite, supportCharaMaster.ShortName); }
                        });
                        break;

                    // Product types without a case get no button.
                    default:
                        break;
                }
            }

            var time = GameManager.Instance.PlayerInfo.NextShopRefreshDateTime;
            // The next refresh time is shown as hours and minutes on both tabs.
            refreshTimeText.text = time.ToString("HH:mm");
        }

        void CreateProductButton(Master.ShopProductMaster.Param shopProduct, Sprite productIconSprite, string productName)
        {
            // Passing false parents the button to the list holder without keeping its world
            // position, so the holder decides where it sits.
            var button = Instantiate<ShopProductListButtonController>(productListButtonPrefab, productListHolderTr, false);
            button.SetUp(shopProduct, productIconSprite, productName, () =>
            {
                // The click action branches on shop type: normal products cost gold after a
                // confirmation popup, and IAP products go to the store.
                if (shopProduct.ShopType == (int)ShopType.Normal)
                {
                    var message = $"{productName}を買いますか？";
                    PopupManager.Instance.OKCancelPopupController.SetUp("ショップ", message, () =>
                    {
                        // The product is granted before gold is taken. Quantity applies only to
                        // items; characters are added once per purchase.
                        switch ((ProductType)shopProduct.ProductType)
                        {
                            case ProductType.Item:
                                GameManager.Instance.AddItemOwnData(shopProduct.ProductId, shopProduct.Quantity);
                                break;

                            case ProductType.BattleChara:
                                GameManager.Instance.AddBattleCharaOwnData(shopProduct.ProductId);
                                break;

                            case ProductType.SupportChara:
                                GameManager.Instance.AddSupportCharaOwnData(shopProduct.ProductId);
                                break;
                        }

                        GameManager.Instance.PlayerInfo.UseGold(shopProduct.Price);
                        // The id goes into the player's purchased list, which every reroll clears.
                        GameManager.Instance.PlayerInfo.AddPurchasedProductId(shopProduct.Id);

                        HeaderManager.Instance.Refresh();
                        // Gold has changed, so every listed button checks its state again, not
                        // only the one that was bought.
                        UpdateButtons();
                        AchievementManager.Instance.CheckPurchaseItem(); // ショップでの商品購入に関する実績チェック
                    }, true);
                }
                else
                {
                    // IAP
                    purchasingFilterTr.gameObject.SetActive(true);
                    // The filter covers the list while the store works. Success hides it in
                    // OnIAPPurchaseSucceeded, and failure hides it through this lambda.
                    IAPManager.Instance.PurchaseItem(shopProduct.StoreProductId, OnIAPPurchaseSucceeded, () => purchasingFilterTr.gameObject.SetActive(false));
                }
            });
        }

        // IAPでの購入・復元が成功した時
        void OnIAPPurchaseSucceeded()
        {
            // Shared by purchase and restore; after a restore the filter is already hidden, and
            // hiding it again changes nothing.
            purchasingFilterTr.gameObject.SetActive(false);
            HeaderManager.Instance.Refresh();
            UpdateButtons();
        }

        // ボタンの状態を更新する
        void UpdateButtons()
        {
            // Only children that carry the button controller are checked.
            foreach (var button in productListHolderTr.gameObject.Children().OfComponent<ShopProductListButtonController>())
            {
                button.CheckPurchassable();
            }
        }
        #endregion
    }
}
