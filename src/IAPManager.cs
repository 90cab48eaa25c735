/*
 * Runs the in-game store. At Start it builds one product view per ProductList entry, and it
 * initializes Unity Purchasing lazily on the first purchase or restore request. Requests made
 * before initialization are remembered in requestedProductId and restoreRequested and replayed
 * from OnInitialized. ProcessPurchase validates the receipt, grants the product's parameters
 * through onPurchase unless PlayerPrefs already flags it as purchased, and informs an IIAPListener
 * on the same object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoBehaviour, IStoreListener {
	private IStoreController controller;
	private IExtensionProvider extensions;
	public Transform productContainer;
	public GameObject productPrefab;
	private ProductList productList;
	private Dictionary<string, StoreProductController> productControllers;
	private bool initialized;
	/// <summary>
	/// Set by doPurchase and cleared once a purchase is processed; OnInitialized starts a purchase
	/// for it when it is set.
	/// </summary>
	private string requestedProductId;
	private bool restoreRequested;

	// Use this for initialization
	void Start () {
		this.loadProducts ();
	}

	private void loadProducts() {
		Debug.Log ("START loadProducts");
		this.productControllers = new Dictionary<string, StoreProductController>();
		Sprite[] images = Resources.LoadAll<Sprite>("sprite-sheets/Amulets");
		this.productList = new ProductList ();
		foreach (ProductTO product in this.productList.products) {
			GameObject productGo = (GameObject) Instantiate(productPrefab, this.productContainer, false);
			StoreProductController controller = productGo.GetComponent<StoreProductController>();
			// imageIdx indexes the loaded Amulets sprite array, so the listed products, whose
			// largest index is 6, need at least seven sprites.
			controller.init(this, product, images[product.imageIdx]);
			this.productControllers.Add(product.productId, controller);			
		}
	}

	/// <summary>
	/// Returns true only when initialization already ran. The first call starts initialization and
	/// returns false, so callers defer their action to OnInitialized.
	/// </summary>
	private bool initIAP() {
		if (this.initialized) {
			return true;
		}
		Debug.Log ("START IAPManager init");
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		bool storepaymentsOK = builder.Configure<IAppleConfiguration>().canMakePayments;
		Debug.Log ("PAYMENTS ENABLED: " + storepaymentsOK);
		foreach (ProductTO product in this.productList.products) {
			// Product ids ending in ".consumable" register as consumable and all others as
			// non-consumable.
			builder.AddProduct (product.productId, product.consumable ? ProductType.Consumable : ProductType.NonConsumable);
		}
		UnityPurchasing.Initialize (this, builder);
		Debug.Log ("IAPManager init OK");
		this.initialized = true;
		return false;
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) 
	{
		this.controller = controller;
		this.extensions = extensions;
		Debug.Log("OnInitialized");
		if (this.requestedProductId != null) {
			this.initiatePurchase (this.requestedProductId);
		}
		if (this.restoreRequested) {
			// onRestoreClick runs again, this time finding the store initialized.
			this.onRestoreClick();
		}
	    // Asks the Apple extension to refresh the app receipt, and both the success and the
	    // failure callbacks are empty.
	    extensions.GetExtension<IAppleExtensions>().RefreshAppReceipt(receipt =>
	    {
	    },
	    () =>
	    {
	    });
	}
	
	public void OnInitializeFailed(InitializationFailureReason error) 
	{
		Debug.Log ("OnInitializeFailed");
	}


	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) 
	{
		Debug.Log ("Process purchase");
		Debug.Log (e);
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		try
		{
		    // On Google Play, result has a single product ID.
		    // On Apple stores, receipts contain multiple products.
		    IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);
		    Debug.Log("Receipt is valid. Contents:");
		    foreach (IPurchaseReceipt receipt in result)
		    {
		        Debug.Log(receipt.productID);
		        Debug.Log(receipt.purchaseDate);
		        Debug.Log(receipt.transactionID);
		    }
			// The stored flag stops a non-consumable from being granted twice when the store
			// delivers it again, e.g. on restore; consumables never set it.
			bool purchased = PlayerPrefs.GetInt("net.prilenix.totemos." + e.purchasedProduct.definition.id + ".purchased", 0) == 1;
			bool result2 = purchased;
			if (!purchased) {
				result2 = this.onPurchase( e.purchasedProduct.definition.id);
			}
			// Pending leaves the transaction unfinished, so the store delivers it again later.
			if (!result2) {
				Debug.Log ( "Purchase is NOT processed");
				return PurchaseProcessingResult.Pending ;		
			}
			this.requestedProductId = null;
			IIAPListener listener = (IIAPListener)this.gameObject.GetComponent<IIAPListener>();
			if (listener != null) {
				listener.onPurchase(e);
			}
		} catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product i, PurchaseFailureReason p) 
	{
		Debug.Log ("OnPurchaseFailed");
	}

	public void doPurchase(string productId) {
		this.requestedProductId = productId;
		if (this.initIAP ()) {
			this.initiatePurchase (productId);
		}
	}

	private void initiatePurchase(string productId){
		Debug.Log("Initiate purchase...");
		this.controller.InitiatePurchase(productId);
		Debug.Log("Purchase initiated");
	}

	public bool onPurchase(string productId) {
		ProductTO product = this.productList.getProductById (productId);
		return this.onPurchase (product);
	}

	public bool onPurchase(ProductTO product) {
		Dictionary<string, string> loot = Utils.parseParameters (product.parameters);
		Debug.Log ("onPurchase()");
		// Each parsed key gets the PlayerPrefs prefix before applyParam, and the purchased flag
		// and the view update run inside this loop, once per parameter.
		foreach (string param in loot.Keys) {
			string key = "net.prilenix.totemos." + param;
			string value = loot [param];
			Utils.applyParam (key, value);
			if (!product.consumable) {
				PlayerPrefs.SetInt("net.prilenix.totemos." + product.productId + ".purchased", 1);
				Debug.Log ("Purchase stored");
			}
			this.productControllers[product.productId].onPurchased();
		}
		return true;
	}
	
	public void onRestoreClick() {
		if (!Utils.checkForInternetConnection ()) {
			NoInternetPopupController.display();
			return;
		}
		// If the start-moves setting is missing or 0, it is set to 10 and marked initialized
		// before the restore.
		if (PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY, 0) == 0) {
			PlayerPrefs.SetInt(GameController.START_MOVES_COUNT_PARAM_KEY, 10);
			PlayerPrefs.SetInt(GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 1);
		}
		this.restoreRequested = true;
		// The alert shows only when the store was already initialized; otherwise OnInitialized
		// calls this method again.
		if (this.initIAP ()) {
			Alert.alert ("Восстановление покупок", "Запрошено восстановление покупок, процесс может занять некоторое время");
		}
	}
}
