/*
 * Handles in-app purchases through Unity IAP. Initialize registers shop master rows with ShopType
 * 2 as non-consumable products and starts the store. OnInitialized then keeps the controller and
 * extensions and indexes the products by store-specific id. PurchaseItem stores one pair of
 * callbacks in fields, and the store answers later through ProcessPurchase or OnPurchaseFailed,
 * which call the matching callback once and clear it. ProcessPurchase grants the matching master
 * entry through GameManager unless its Id is already recorded, returns Pending, and confirms the
 * transaction one frame later.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using CommonLibrary;
using Lorvolin.Master;
using System.Linq;
using UniRx.Triggers;
using UniRx;

namespace Lorvolin
{
    /// <summary>
    /// IAP(アプリ内課金)管理クラス
    /// </summary>
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Backing field for the lazily created singleton; it stays null until Instance is first
        /// read.
        /// </summary>
        private static IAPManager instance;

        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        /// <value>The instance.</value>
        public static IAPManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Loads the prefab named "IAPManager" from a Resources folder and clones it;
                    // the clone, not the prefab asset, becomes the singleton.
                    instance = Instantiate(Resources.Load<IAPManager>("IAPManager"));
                    // Keeps the instance across scene loads, so store callbacks still reach it
                    // after a scene change.
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }

        /// <summary>
        /// ショップマスタ
        /// </summary>
        [SerializeField]
        private ShopProductMaster shopProductMaster = null;

        /// <summary>
        /// ストア管理
        /// </summary>
        private IStoreController controller = null;

        /// <summary>
        /// 各プラットフォームの拡張機能とのやり取りを通じて、購入プロセスを管理するクラス
        /// </summary>
        private IExtensionProvider extensions = null;

        /// <summary>
        /// ストアで売られている商品を格納するディクショナリ
        /// key:商品名
        /// value:商品
        /// </summary>
        private Dictionary<string, Product> productDict = new Dictionary<string, Product>();

        /// <summary>
        /// Returns the live dictionary itself, so callers see the entries that OnInitialized adds.
        /// </summary>
        public Dictionary<string, Product> ProductDict => productDict;

        /// <summary>
        /// Only one pair is held at a time; a second PurchaseItem call before the first finishes
        /// replaces the earlier callbacks.
        /// </summary>
        private System.Action onPurchaseSucceeded = null, onPurchaseFailed = null;

        /// <summary>
        /// IAPManager初期化
        /// </summary>
        public void Initialize()
        {
            // インスタンス生成
            var module = StandardPurchasingModule.Instance();
            // Products added below build up in this builder; UnityPurchasing.Initialize answers
            // later through OnInitialized or OnInitializeFailed, not on return.
            var builder = ConfigurationBuilder.Instance(module);

            // 商品情報を取得
            foreach (var data in shopProductMaster.param.Where(x => x.ShopType == 2))
            {
                // 非消費アイテムを設定
                builder.AddProduct(data.StoreProductId, UnityEngine.Purchasing.ProductType.NonConsumable);
            }

            // Google Playの公開鍵を設定
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey(
                   "YOUR_GOOGLE_PLAY_PUBLIC_KEY"
                   );
            // 初期化
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// 初期化完了時
        /// </summary>
        /// <param name="controller">Controller.</param>
        /// <param name="extensions">Extensions.</param>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // PurchaseItem and FinishTransaction rely on controller; until this assignment,
            // PurchaseItem reports failure at once.
            this.controller = controller;
            // RestoreTransaction treats a null extensions as not yet initialized.
            this.extensions = extensions;

            // ストアで売られている商品を走査
            foreach (var product in this.controller.products.all)
            {
                // ストアで売られている商品を格納するディクショナリに追加
                productDict.Add(product.definition.storeSpecificId, product);

                // レシートがある場合はログを出力
                if (product.hasReceipt)
                {
                    // Only logs the receipt; nothing is granted for it in this method.
                    Debug.Log("●Has receipt product id : " + product.definition.storeSpecificId);
                }
            }
        }

        /// <summary>
        /// 初期化失敗時
        /// </summary>
        /// <param name="error">Error.</param>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // controller and extensions stay null on this path, so later PurchaseItem and
            // RestoreTransaction calls fail immediately.
            Debug.LogError("●OnInitializeFailed : " + error);
        }

        /// <summary>
        /// 購入失敗時
        /// </summary>
        /// <param name="i">The index.</param>
        /// <param name="p">P.</param>
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            // Both parameters serve only the log; the stored failure callback takes no arguments.
            Debug.LogError("●OnPurchaseFailed : " + p);

            // 購入失敗時のコールバック
            if (onPurchaseFailed != null)
            {
                // 購入失敗時のコールバックを呼び
                onPurchaseFailed();

                // 購入失敗時のコールバックを削除
                onPurchaseFailed = null;
            }
        }

        /// <summary>
        /// アイテム購入
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        public void PurchaseItem(string productId, System.Action onPurchaseSucceeded, System.Action onPurchaseFailed)
        {
            // The callbacks are stored before the purchase starts because the result arrives later
            // through store callbacks, not from InitiatePurchase.
            this.onPurchaseSucceeded = onPurchaseSucceeded;
            this.onPurchaseFailed = onPurchaseFailed;

            // 初期化されている場合 
            if (controller != null)
            {
                // 購入
                controller.InitiatePurchase(productId);
            }
            // 初期化されていない場合
            else
            {
                // 購入失敗時のコールバックを呼び
                onPurchaseFailed();

                // 購入失敗時のコールバックを削除
                this.onPurchaseFailed = null;
            }
        }

        /// <summary>
        /// 購入処理
        /// </summary>
        /// <returns>The purchase.</returns>
        /// <param name="e">The index.</param>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // 購入したストアの商品情報を取得
            var productMaster = shopProductMaster.param.FirstOrDefault(x => x.StoreProductId.Equals(e.purchasedProduct.definition.storeSpecificId));

            // A store id with no master row grants nothing, but the success callback and the
            // confirmation below still run.
            if (productMaster != null)
            {
                // IAPで購入済みでない場合
                if (!(GameManager.Instance.PlayerInfo.IsIAPPurchased(productMaster.Id)))
                {
                    // ProductType is held as an int in the master, so each case casts the enum to
                    // int; a value that matches no case grants nothing but still records the Id as
                    // purchased.
                    switch (productMaster.ProductType)
                    {
                        // 味方キャラ
                        case (int)CommonLibrary.ProductType.BattleChara:
                            GameManager.Instance.AddBattleCharaOwnData(productMaster.ProductId);
                            break;

                        // 援助キャラ
                        case (int)CommonLibrary.ProductType.SupportChara:
                            GameManager.Instance.AddSupportCharaOwnData(productMaster.ProductId);
                            break;

                        // アイテム
                        case (int)CommonLibrary.ProductType.Item:
                            // Only items carry a quantity; characters are added by ProductId
                            // alone.
                            GameManager.Instance.AddItemOwnData(productMaster.ProductId, productMaster.Quantity);
                            break;
                    }

                    // IAPで購入した商品のIDを追加
                    GameManager.Instance.PlayerInfo.AddIAPPurchasedProductId(productMaster.Id);
                }
            }

            // 購入成功時のコールバック
            if (onPurchaseSucceeded != null)
            {
                // 購入成功時のコールバックを呼び
                onPurchaseSucceeded();

                // 購入成功時のコールバックを削除
                onPurchaseSucceeded = null;
            }

            // The transaction stays pending until this delayed callback runs on a later frame.
            this.DelayFrame(1).Subscribe(_ =>
            {
                // ゲームオブジェクトが有効になる前に取引を終了した場合、1フレーム後ぐらいの処理にしないと購入ウィンドウが消えないことがある
                FinishTransaction(e.purchasedProduct);
            });

            // Pending keeps the purchase unconfirmed so the store can deliver it again;
            // ConfirmPendingPurchase in FinishTransaction completes it.
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// StoreProductIdでストアで売られている商品名を取得
        /// </summary>
        /// <returns>商品名</returns>
        /// <param name="storeProductId">StoreProductId</param>
        public string GetStoreProductName(string storeProductId)
        {
            // An unknown id, including any call made before OnInitialized fills the dictionary,
            // gives an empty string instead of throwing.
            if (!productDict.ContainsKey(storeProductId))
            {
                return string.Empty;
            }

            var product = productDict[storeProductId];

            // localizedTitle is the title the store supplies for the device locale, not the name
            // in the shop master.
            return string.Format("{0}", product.metadata.localizedTitle);
        }

        /// <summary>
        /// StoreProductIdでストアで売られている商品の価格を取得
        /// </summary>
        /// <returns>商品の価格</returns>
        /// <param name="storeProductId">StoreProductId</param>
        public string GetStoreProductPrice(string storeProductId)
        {
            if (!productDict.ContainsKey(storeProductId))
            {
                return string.Empty;
            }

            var product = productDict[storeProductId];

            // The store supplies this price string already formatted, so it is passed through
            // without conversion.
            return string.Format("{0}", product.metadata.localizedPriceString);
        }

        /// <summary>
        /// 取引を終了
        /// </summary>
        /// <param name="product">Product.</param>
        public void FinishTransaction(Product product)
        {
            // Called from ProcessPurchase one frame after granting, which ends the pending state
            // that ProcessPurchase returned.
            controller.ConfirmPendingPurchase(product);
        }

        /// <summary>
        /// トランザクション履歴を取得
        /// </summary>
        /// <param name="onPurchaseSucceeded">On purchase succeeded.</param>
        /// <param name="onPurchaseFailed">On purchase failed.</param>
        public void RestoreTransaction(System.Action onPurchaseSucceeded, System.Action onPurchaseFailed)
        {
            // 初期化されていない場合
            if (extensions == null)
            {
                // Failure is reported synchronously here, and the success callback is never called
                // on this path.
                onPurchaseFailed();
                return;
            }

            // 購入済みの商品はProcessPurchaseに届き、まだ付与していなければ付与される
            extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result =>
            {
                // result is the boolean the Google Play extension reports; these callbacks are
                // only parameters and are never stored in the fields that ProcessPurchase calls.
                if (result)
                {
                    onPurchaseSucceeded();
                }
                else
                {
                    onPurchaseFailed();
                }
            });
        }
    }
}
