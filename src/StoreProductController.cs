/*
 * Shows one store product with a localized title, bonus and price, and forwards taps to IAPManager
 * after an internet check. The button is disabled and the image dimmed to alpha 0.3 by init when
 * the stored purchased flag is set, and by onPurchased when a non-consumable is bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreProductController : MonoBehaviour {
	public Button button;
	public Image image;
	public Text title;
	public Text bonusCaption;
	public Text bonusText;
	public Text price;
	public const string BONUS_CAPTION_KEY = "Bonus";
	private ProductTO productTO;
	private IAPManager iapManager;


	public void init(IAPManager iapManager, ProductTO productTO, Sprite image) {
		this.productTO = productTO;
		this.image.sprite = image;
		this.title.text = LanguageManager.getLocalizedStringByKey (productTO.titleKey);
		this.bonusCaption.text = LanguageManager.getLocalizedStringByKey (BONUS_CAPTION_KEY);
		this.bonusText.text = "           " + LanguageManager.getLocalizedStringByKey (productTO.bonusKey);
		this.price.text = LanguageManager.getLocalizedStringByKey (productTO.priceKey);
		this.iapManager = iapManager;
		// This local is true when the stored flag is 0, i.e. not yet bought, and that value drives
		// whether the button is interactable.
		bool purchased = PlayerPrefs.GetInt("net.prilenix.totemos." + productTO.productId + ".purchased", 0) == 0;
		Debug.Log ("PRODUCT: " + productTO.productId + ": " + purchased );
		this.button.interactable = purchased;
		if (!purchased) {
			Color c = this.image.color;
			c.a = 0.3f;
			this.image.color = c;
		}
	}

	public void onPurchaseClick() {
		if (!Utils.checkForInternetConnection ()) {
			NoInternetPopupController.display();
			return;
		}
		this.iapManager.doPurchase (this.productTO.productId);
	}

	public void onPurchased() {
		Debug.Log ("onPurchased()");
		// Consumables stay buyable, so their view is left unchanged.
		if (!this.productTO.consumable) {
			this.button.interactable = false;
			Color c = this.image.color;
			c.a = 0.3f;
			this.image.color = c;
			Debug.Log ("PRODUCT DISABLED");
		}
	}
}
