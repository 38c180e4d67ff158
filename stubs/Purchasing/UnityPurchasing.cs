// Stands in for UnityEngine.Purchasing (Unity IAP): the store lists the products but answers unpaid; callbacks are synchronous.
using System.Collections.Generic;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}

	public abstract class AbstractPurchasingModule : IPurchasingModule
	{
	}
}

namespace UnityEngine.Purchasing
{
	using UnityEngine.Purchasing.Extension;

	public enum AndroidStore
	{
		GooglePlay
	}

	public enum FakeStoreUIMode
	{
		StandardUser
	}

	public enum ProductType
	{
		Consumable
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		UserCancelled,
		PaymentDeclined
	}

	public enum InitializationFailureReason
	{
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public ProductType type { get; internal set; }
	}

	// Every product has the same plain price, in US dollars.
	public class ProductMetadata
	{
		public string localizedPriceString { get { return "$0.99"; } }
		public decimal localizedPrice { get { return 0.99m; } }
		public string isoCurrencyCode { get { return "USD"; } }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> m_Products = new List<Product>();

		public Product WithID(string id)
		{
			return m_Products.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class StandardPurchasingModule : AbstractPurchasingModule
	{
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }

		public static StandardPurchasingModule Instance(AndroidStore androidStore)
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			m_Products.RemoveAll(p => p.id == id);
			m_Products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public abstract class UnityPurchasing
	{
		private static int s_Approved;
		private static int s_Transactions;

		// Stand-in only: the next purchase is paid and goes through to ProcessPurchase.
		public static void ApproveNextPurchaseForTests()
		{
			s_Approved++;
		}

		/// <summary>
		/// Calls OnInitialized at once and never OnInitializeFailed, where Unity IAP initializes
		/// asynchronously through the store.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StoreController controller = new StoreController { m_Listener = listener };
			foreach (ProductDefinition definition in builder.m_Products)
			{
				controller.products.m_Products.Add(new Product { definition = definition, metadata = new ProductMetadata() });
			}
			listener.OnInitialized(controller, controller);
		}

		private class StoreController : IStoreController, IExtensionProvider
		{
			internal IStoreListener m_Listener;

			public ProductCollection products { get; } = new ProductCollection();

			public T GetExtension<T>() where T : IStoreExtension
			{
				// Gives null for every extension in this stub, where Unity IAP hands back the
				// active store's extension.
				return default(T);
			}

			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				if (product == null)
				{
					Debug.Log("Unable to purchase unknown product with id: " + productId);
					return;
				}
				// Unless ApproveNextPurchaseForTests was called, every purchase fails with
				// PurchasingUnavailable; for an approved one, ProcessPurchase's return value is
				// ignored, unlike Unity IAP, which keeps an unfinished purchase pending.
				if (s_Approved == 0)
				{
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
					return;
				}
				s_Approved--;
				product.transactionID = "test-" + ++s_Transactions;
				product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\"}";
				m_Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
		}
	}
}
