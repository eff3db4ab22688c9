// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in. Initialising lists the
// products the code configured (no price is known, so the price string is empty); every purchase is
// answered unpaid (OnPurchaseFailed, PaymentDeclined) and a restore finds nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class WinRT { public const string Name = "WinRT"; }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IMicrosoftConfiguration
	{
		bool useMockBillingSystem { get; set; }
	}

	// The store ids of one product, by store name.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
			{
				ids[store] = id;
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
		public string id { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
		public string localizedPriceString { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(string.Empty); }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>
		/// Always true in this stub; in Unity IAP it tells whether the store offers the product for
		/// purchase.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
	}

	public class ProductCollection
	{
		private readonly List<Product> all;
		internal ProductCollection(List<Product> all) { this.all = all; }
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder : IMicrosoftConfiguration
	{
		internal readonly List<Product> products = new List<Product>();

		/// <summary>
		/// The module argument is ignored in this stub; in Unity IAP it supplies the store that the
		/// builder configures.
		/// </summary>
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		/// <summary>
		/// Stored but read by nothing in this stub; in Unity IAP it makes the Windows store use its
		/// mock billing.
		/// </summary>
		public bool useMockBillingSystem { get; set; }

		/// <summary>
		/// Hands back the builder itself, so only IMicrosoftConfiguration is served and any other
		/// type comes back null in this stub; Unity IAP returns the store-specific configuration
		/// asked.
		/// </summary>
		public T Configure<T>() where T : class { return this as T; }

		/// <summary>
		/// The storeIDs argument is ignored, so a product is known only by its own id here; in
		/// Unity IAP those ids name it on each store.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new Product(new ProductDefinition(id, type)));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Answers on a later frame, as the store does.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, builder.products);
			if (builder.products.Count == 0)
			{
				StoreRunner.Later(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
			}
			else
			{
				StoreRunner.Later(() => listener.OnInitialized(store, store));
			}
		}
	}

	internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private readonly IStoreListener listener;

		public Store(IStoreListener listener, List<Product> all)
		{
			this.listener = listener;
			products = new ProductCollection(new List<Product>(all));
		}

		public ProductCollection products { get; private set; }

		/// <summary>
		/// Every extension asked is this store, so a type other than IAppleExtensions throws an
		/// InvalidCastException in this stub; Unity IAP serves each supported extension type.
		/// </summary>
		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		// Nothing was paid for, so the restore finds nothing and ends well on a later frame.
		public void RestoreTransactions(Action<bool> callback)
		{
			StoreRunner.Later(() => callback(true));
		}

		public void InitiatePurchase(Product product)
		{
			StoreRunner.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
		}
	}

	// Runs the store's answers on the next frame, from a hidden object kept across scenes.
	internal class StoreRunner : MonoBehaviour
	{
		private static StoreRunner runner;
		private static readonly List<Action> queue = new List<Action>();

		public static void Later(Action answer)
		{
			if (runner == null)
			{
				var go = new GameObject("Purchasing store");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				runner = go.AddComponent<StoreRunner>();
				queue.Clear();
			}
			queue.Add(answer);
		}

		private void Update()
		{
			var due = new List<Action>(queue);
			queue.Clear();
			foreach (Action answer in due)
			{
				answer();
			}
		}
	}
}
