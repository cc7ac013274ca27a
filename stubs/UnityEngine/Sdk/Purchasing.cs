// Stand-in for the Unity IAP billing SDK (UnityEngine.Purchasing and .Security): the store
// initializes with the builder's products and refuses every purchase (unpaid), unless a test armed
// one with StandInStore.ApproveNextPurchase(); the validator accepts only receipts this stand-in issued.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum FakeStoreUIMode { StandardUser }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }
	public enum PurchaseProcessingResult { Complete }

	public interface IPurchasingModule { }
	public interface IMicrosoftConfiguration { bool useMockBillingSystem { get; set; } }
	public interface IAmazonConfiguration { void WriteSandboxJSON(HashSet<ProductDefinition> products); }
	public interface IAppleExtensions { void RegisterPurchaseDeferredListener(Action<Product> callback); }
	public interface IExtensionProvider { T GetExtension<T>(); }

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

	public class StandardPurchasingModule : IPurchasingModule
	{
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
		public string id { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString = "";
		public string localizedTitle = "";
		public string localizedDescription = "";
		public string isoCurrencyCode = "USD";
		public decimal localizedPrice; // 0: the store knows no price, the scripts use their own table
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; } = new ProductMetadata();
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; private set; }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}

	public class ConfigurationBuilder
	{
		readonly StandInStore store = new StandInStore();
		public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}

		public T Configure<T>() { return (T)(object)store; }

		internal StandInStore Store { get { return store; } }
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Initialization always succeeds and ends before Initialize returns. OnInitialized is
		/// called at once with every product the builder added, each titled with its id and with no
		/// price. The real Unity IAP initializes asynchronously and may call OnInitializeFailed.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var list = new List<Product>();
			foreach (ProductDefinition d in builder.products)
				list.Add(new Product(d) { metadata = new ProductMetadata { localizedTitle = d.id } });
			StandInStore store = builder.Store;
			store.listener = listener;
			store.products = new ProductCollection(list.ToArray());
			listener.OnInitialized(store, store);
		}
	}

	// The store, controller and extensions in one: unpaid unless a test armed one purchase.
	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IMicrosoftConfiguration, IAmazonConfiguration
	{
		static bool approveNext;
		static int transactions;
		internal static readonly Dictionary<string, string[]> issued = new Dictionary<string, string[]>(); // receipt -> store, product, transaction

		internal IStoreListener listener;
		public ProductCollection products { get; internal set; }
		public bool useMockBillingSystem { get; set; }

		// Test hook: the next InitiatePurchase is paid (once).
		public static void ApproveNextPurchase() { approveNext = true; }

		public void InitiatePurchase(string productId)
		{
			Product product = Array.Find(products.all, p => p.definition.id == productId);
			if (product == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
			if (!approveNext) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
			approveNext = false;
			transactions++;
			string storeName = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ? "AppleAppStore" : "GooglePlay";
			string transaction = "standin-" + transactions;
			string receipt = "{\"Store\":\"" + storeName + "\",\"TransactionID\":\"" + transaction + "\",\"Payload\":\"standin-store:" + productId + "\"}";
			issued[receipt] = new[] { storeName, productId, transaction };
			product.transactionID = transaction;
			product.receipt = receipt;
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() { return (T)(object)this; }
		/// <summary>
		/// The callback is dropped, so no purchase is ever reported as deferred. The real Apple
		/// extension calls it for purchases awaiting approval.
		/// </summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
		public void WriteSandboxJSON(HashSet<ProductDefinition> products) { }
	}
}

namespace UnityEngine.Purchasing.Security
{
	public enum GooglePurchaseState { Purchased }

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string transactionID { get; internal set; }
		public GooglePurchaseState purchaseState { get; internal set; }
		public string purchaseToken { get; internal set; }
	}

	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string transactionID { get; internal set; }
		public string originalTransactionIdentifier { get; internal set; }
		public DateTime cancellationDate { get; internal set; }
		public int quantity { get; internal set; }
	}

	/// <summary>
	/// These return empty arrays here, unlike the generated tangle classes. The validator below
	/// ignores its keys, so only the table of issued receipts decides what passes.
	/// </summary>
	public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
	public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			string[] r;
			if (unityIAPReceipt == null || !StandInStore.issued.TryGetValue(unityIAPReceipt, out r))
				throw new IAPSecurityException("receipt not issued by the stand-in store");
			// purchaseDate is the time of validation, not of the purchase, and an Apple receipt
			// always has quantity 1. The real validator reads both from the store's signed
			// receipt.
			DateTime now = DateTime.UtcNow;
			if (r[0] == "AppleAppStore")
				return new IPurchaseReceipt[] { new AppleInAppPurchaseReceipt { productID = r[1], transactionID = r[2], purchaseDate = now, originalTransactionIdentifier = r[2], quantity = 1 } };
			return new IPurchaseReceipt[] { new GooglePlayReceipt { productID = r[1], transactionID = r[2], purchaseDate = now, purchaseState = GooglePurchaseState.Purchased, purchaseToken = r[2] } };
		}
	}
}
