// Stand-in for Unity IAP (UnityEngine.Purchasing): a store with the game's own products where every purchase fails as unpaid, unless a test asks for one success.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	/// <summary>The kind of a product.</summary>
	public enum ProductType
	{
		NonConsumable = 1
	}

	/// <summary>Why initialization failed (it never fails here).</summary>
	public enum InitializationFailureReason
	{
		PurchasingUnavailable
	}

	/// <summary>Why a purchase failed.</summary>
	public enum PurchaseFailureReason
	{
		ProductUnavailable = 2,
		PaymentDeclined = 5
	}

	/// <summary>What the listener did with a purchase.</summary>
	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	/// <summary>A product's id in the store.</summary>
	public class ProductDefinition
	{
		/// <summary>The id the product was added with.</summary>
		public string storeSpecificId { get; }

		internal ProductDefinition(string id)
		{
			storeSpecificId = id;
		}
	}

	/// <summary>What the store tells about a product: its id as title, no price.</summary>
	public class ProductMetadata
	{
		public string localizedTitle { get; }
		public string localizedPriceString { get; }

		internal ProductMetadata(string title)
		{
			localizedTitle = title;
			localizedPriceString = string.Empty;
		}
	}

	/// <summary>A product of the store.</summary>
	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>True once bought.</summary>
		public bool hasReceipt { get; internal set; }

		internal Product(string id)
		{
			definition = new ProductDefinition(id);
			metadata = new ProductMetadata(id);
		}
	}

	/// <summary>The products of the store.</summary>
	public class ProductCollection
	{
		/// <summary>Every product, in the order they were configured.</summary>
		public Product[] all { get; }

		internal ProductCollection(Product[] products)
		{
			all = products;
		}
	}

	/// <summary>A purchase handed to <see cref="IStoreListener.ProcessPurchase"/>.</summary>
	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	/// <summary>Receives the store's results.</summary>
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	/// <summary>Starts purchases.</summary>
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	/// <summary>Store-specific extensions.</summary>
	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	/// <summary>A store-specific extension.</summary>
	public interface IStoreExtension { }

	/// <summary>Google Play's extension.</summary>
	public interface IGooglePlayStoreExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	/// <summary>A purchasing module.</summary>
	public interface IPurchasingModule { }

	/// <summary>A store's configuration.</summary>
	public interface IStoreConfiguration { }

	/// <summary>Google Play's configuration.</summary>
	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	/// <summary>The standard module; also where a test makes the next purchase succeed.</summary>
	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		internal static bool succeedNextPurchase;

		/// <summary>The module.</summary>
		public static StandardPurchasingModule Instance()
		{
			return instance;
		}

		/// <summary>For tests only: the next purchase is paid and goes to ProcessPurchase instead of failing.</summary>
		public static void SucceedNextPurchaseForTest()
		{
			succeedNextPurchase = true;
		}
	}

	/// <summary>Collects the products and the store settings.</summary>
	public class ConfigurationBuilder
	{
		sealed class GooglePlayConfiguration : IGooglePlayConfiguration
		{
			public string publicKey;

			public void SetPublicKey(string key)
			{
				publicKey = key;
			}
		}

		internal readonly List<string> productIds = new List<string>();
		readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

		ConfigurationBuilder() { }

		/// <summary>A new builder.</summary>
		public static ConfigurationBuilder Instance(IPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		/// <summary>Adds a product by its store id.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!productIds.Contains(id))
			{
				productIds.Add(id);
			}
			return this;
		}

		/// <summary>The configuration of a store (Google Play here).</summary>
		public T Configure<T>() where T : IStoreConfiguration
		{
			return (T)(IStoreConfiguration)googlePlay;
		}
	}

	/// <summary>Starts the store.</summary>
	public static class UnityPurchasing
	{
		sealed class StoreController : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
		{
			readonly IStoreListener listener;

			public ProductCollection products { get; }

			public StoreController(IStoreListener listener, ConfigurationBuilder builder)
			{
				this.listener = listener;
				products = new ProductCollection(builder.productIds.Select(id => new Product(id)).ToArray());
			}

			public void InitiatePurchase(string productId)
			{
				Product product = products.all.FirstOrDefault(p => p.definition.storeSpecificId == productId);
				bool paid = product != null && StandardPurchasingModule.succeedNextPurchase;
				if (paid)
				{
					StandardPurchasingModule.succeedNextPurchase = false;
				}
				Action result = null;
				result = () =>
				{
					FrameLoop.OnUpdate -= result;
					if (product == null)
					{
						listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
					}
					else if (paid)
					{
						product.hasReceipt = true;
						listener.ProcessPurchase(new PurchaseEventArgs(product));
					}
					else
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					}
				};
				FrameLoop.OnUpdate += result;
			}

			public void ConfirmPendingPurchase(Product product)
			{
				// Nothing is held open at a store here.
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return (T)(IStoreExtension)this;
			}

			/// <summary>Hands the products bought with this store (those with a receipt) to ProcessPurchase again, then reports success.</summary>
			public void RestoreTransactions(Action<bool> callback)
			{
				foreach (Product product in products.all.Where(p => p.hasReceipt))
				{
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
				callback(true);
			}
		}

		/// <summary>Initializes at once: the listener gets a controller with the configured products.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new StoreController(listener, builder);
			listener.OnInitialized(controller, controller);
		}
	}
}
