// Stand-in for Unity IAP, a billing service: it answers unpaid. Every purchase is declined, and no
// store key ships, so every receipt is refused.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum ProductType {
		Consumable,
		NonConsumable
	}

	public enum PurchaseProcessingResult {
		Complete,
		Pending
	}

	public enum PurchaseFailureReason {
		PaymentDeclined
	}

	public enum InitializationFailureReason {
		PurchasingUnavailable
	}

	public class ProductDefinition {
		public string id;
		public ProductType type;
	}

	public class Product {
		public ProductDefinition definition;
		public string receipt;
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;
	}

	public interface IStoreListener {
		void OnInitialized (IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed (InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e);
		void OnPurchaseFailed (Product i, PurchaseFailureReason p);
	}

	public interface IStoreController {
		void InitiatePurchase (string productId);
	}

	public interface IStoreExtension {
	}

	public interface IStoreConfiguration {
	}

	public interface IExtensionProvider {
		T GetExtension<T> () where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension {
		void RefreshAppReceipt (Action<string> successCallback, Action errorCallback);
	}

	public interface IAppleConfiguration : IStoreConfiguration {
		bool canMakePayments { get; }
	}

	public interface IPurchasingModule {
	}

	public class StandardPurchasingModule : IPurchasingModule {
		public static StandardPurchasingModule Instance () {
			return new StandardPurchasingModule ();
		}
	}

	public class ConfigurationBuilder {
		internal readonly Dictionary<string, ProductDefinition> products = new Dictionary<string, ProductDefinition> ();

		public static ConfigurationBuilder Instance (IPurchasingModule module) {
			// The module is ignored; Unity IAP uses it to choose the store.
			return new ConfigurationBuilder ();
		}

		public T Configure<T> () where T : IStoreConfiguration {
			return (T)(object)new Store (this, null);
		}

		public ConfigurationBuilder AddProduct (string id, ProductType type) {
			products [id] = new ProductDefinition { id = id, type = type };
			return this;
		}
	}

	public static class UnityPurchasing {
		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder) {
			var store = new Store (builder, listener);
			// Initialization always succeeds on the next frame; Unity IAP may call
			// OnInitializeFailed instead.
			Runtime.post (() => listener.OnInitialized (store, store));
		}
	}

	/// <summary>The store the stand-in talks to: payments can't be made, every purchase is declined.</summary>
	class Store : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration {
		readonly ConfigurationBuilder builder;
		readonly IStoreListener listener;

		internal Store (ConfigurationBuilder builder, IStoreListener listener) {
			this.builder = builder;
			this.listener = listener;
		}

		public bool canMakePayments { get { return false; } }

		public void InitiatePurchase (string productId) {
			Debug.Log ("store: purchase of " + productId + " declined");
			var product = new Product { definition = builder.products [productId] };
			Runtime.post (() => listener.OnPurchaseFailed (product, PurchaseFailureReason.PaymentDeclined));
		}

		public T GetExtension<T> () where T : IStoreExtension {
			return (T)(object)this;
		}

		public void RefreshAppReceipt (Action<string> successCallback, Action errorCallback) {
			// This always fails on the next frame, unlike Unity IAP, which can refresh the App
			// Store receipt.
			Runtime.post (errorCallback);
		}
	}
}

namespace UnityEngine.Purchasing.Security {
	public interface IPurchaseReceipt {
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class IAPSecurityException : Exception {
		public IAPSecurityException (string message) : base (message) {
		}
	}

	/// <summary>No store key ships with this build: the tangle holds none.</summary>
	public class GooglePlayTangle {
		public static byte[] Data () {
			return new byte[0];
		}
	}

	/// <summary>No store key ships with this build: the tangle holds none.</summary>
	public class AppleTangle {
		public static byte[] Data () {
			return new byte[0];
		}
	}

	public class CrossPlatformValidator {
		readonly byte[] googleKey;
		readonly byte[] appleRoot;

		public CrossPlatformValidator (byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) {
			googleKey = googlePublicKey;
			appleRoot = appleRootCert;
		}

		/// <summary>Without a store key no signature can be checked: every receipt is refused.</summary>
		public IPurchaseReceipt[] Validate (string receipt) {
			throw new IAPSecurityException ("No store key to check the receipt against (" + googleKey.Length + appleRoot.Length + " key bytes)");
		}
	}
}
