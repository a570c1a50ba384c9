// Stand-in for Unity IAP (UnityEngine.Purchasing; no store here): the minimal subset the game calls.
// Answers arrive on a later frame. Whether a purchase is paid is decided by StandardPurchasingModule.store,
// which by default declines every payment; only test code may plug in another IStore.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Products added through ConfigurationBuilder become a StoreController when Initialize runs,
	/// and initialization and every purchase report to the one IStoreListener through callbacks
	/// queued with Engine.Post.
	/// </summary>
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IExtensionProvider { }
	public interface IPurchasingModule { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	// The stand-in's own payment point (not part of Unity IAP): true means the payment went through.
	public interface IStore { bool Pay(Product product); }

	class UnpaidStore : IStore { public bool Pay(Product product) => false; }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static IStore store = new UnpaidStore();
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		/// <summary>
		/// Always true in this stub, whereas in Unity IAP it reflects what the store reports for
		/// the product.
		/// </summary>
		public bool availableToPurchase { get; } = true;
		internal Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection
	{
		readonly List<Product> list;
		internal ProductCollection(IEnumerable<Product> products) { list = products.ToList(); }
		public Product[] all => list.ToArray();
		public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new StoreController(listener, builder.products.Select(d => new Product(d)));
			Engine.Post(() =>
			{
				if (controller.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(controller, new Extensions());
			});
		}

		class Extensions : IExtensionProvider { }

		class StoreController : IStoreController
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; }
			public StoreController(IStoreListener listener, IEnumerable<Product> products) { this.listener = listener; this.products = new ProductCollection(products); }
			public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));
			public void InitiatePurchase(Product product)
			{
				// The result of ProcessPurchase is ignored here, so returning Pending changes
				// nothing, unlike Unity IAP, which keeps such a transaction pending until it is
				// confirmed.
				Engine.Post(() =>
				{
					if (product == null || !product.availableToPurchase) listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					else if (StandardPurchasingModule.store.Pay(product)) listener.ProcessPurchase(new PurchaseEventArgs(product));
					else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				});
			}
		}
	}
}
