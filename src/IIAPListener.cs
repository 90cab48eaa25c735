using UnityEngine.Purchasing;

/// <summary>
/// Told by IAPManager, on the same object, of a purchase that has been processed.
/// </summary>
public interface IIAPListener {

	void onPurchase (PurchaseEventArgs e);
}
