// Plain stand-in for Unity's in-app purchasing package. Not a store: it answers unpaid
// (PaymentDeclined) unless a test's own call sets PurchasingStandIn.Pays. Prices come from a
// catalogue the host may fill; answers come in the next frame, as from a real store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public static class PurchasingStandIn
	{
		public static readonly Dictionary<string, (decimal price, string currency)> Catalogue = new Dictionary<string, (decimal, string)>();
		public static InitializationFailureReason? InitFailure { get; set; }
		public static bool CanMakePayments { get; set; }
		public static bool Pays { get; set; }

		internal static void Reset()
		{
			Catalogue.Clear();
			InitFailure = null;
			CanMakePayments = true;
			Pays = false;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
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

	public interface IStoreExtension { }
	public interface IStoreConfiguration { }
	public interface IPurchasingModule { }

	public interface IAppleConfiguration : IStoreConfiguration
	{
		bool canMakePayments { get; }
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		/// <summary>
		/// Every product counts as buyable here, whereas in Unity this flag comes from what the
		/// store reported for the product.
		/// </summary>
		public bool availableToPurchase => true;
	}

	public class ProductCollection
	{
		internal List<Product> all = new List<Product>();
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> definitions = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

		public T Configure<T>() where T : IStoreConfiguration => (T)(object)new StandInStore(null);

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Engine.Later(() =>
			{
				if (PurchasingStandIn.InitFailure.HasValue)
					listener.OnInitializeFailed(PurchasingStandIn.InitFailure.Value);
				else
				{
					StandInStore store = new StandInStore(listener);
					foreach (ProductDefinition d in builder.definitions)
					{
						PurchasingStandIn.Catalogue.TryGetValue(d.id, out var price);
						store.products.all.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPrice = price.price, isoCurrencyCode = price.currency ?? "" } });
					}
					listener.OnInitialized(store, store);
				}
			});
		}
	}

	class StandInStore : IStoreController, IExtensionProvider, IAppleConfiguration, IAppleExtensions
	{
		readonly IStoreListener listener;

		public StandInStore(IStoreListener listener) { this.listener = listener; }

		public ProductCollection products { get; } = new ProductCollection();
		public bool canMakePayments => PurchasingStandIn.CanMakePayments;
		public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

		public void InitiatePurchase(Product product)
		{
			Engine.Later(() =>
			{
				// The listener's answer is not read, so Pending changes nothing here, whereas
				// Unity leaves such a purchase open until it is confirmed.
				if (PurchasingStandIn.Pays) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			});
		}

		// Nothing was bought through the stand-in, so there is nothing to restore.
		public void RestoreTransactions(Action<bool> callback) { Engine.Later(() => callback(true)); }
	}
}
