/*
 * Fills txtPrice with the price of the product whose id matches productID, once the shop reports
 * in-app purchases initialized.
 */
using UnityEngine;

public class InAppButton : MonoBehaviour {

	public string productID;
	public TextMesh txtPrice;

	void OnEnable() {
		ShopController.OnIAPInitialized += OnIAPInitialized;
		// Covers initialization that finished before this enable, so the price shows without
		// waiting for the event.
		if (Singleton<ShopController>.Instance.isIAPInitialized) {
			OnIAPInitialized();
		}
	}

	void OnDisable() {
		ShopController.OnIAPInitialized -= OnIAPInitialized;
	}

	void OnIAPInitialized() {
		Sdkbox.Product product = Singleton<ShopController>.Instance.allProducts.Find(o => o.id == productID);
		txtPrice.text = product.price;
	}

}
