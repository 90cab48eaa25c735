/*
 * Defines the fixed store catalog as seven ProductTO entries built in the constructor. Each entry
 * has an id, localization keys for title, bonus and price, a sprite index and a parameter string
 * that IAPManager applies on purchase. getProductById builds an id lookup map on first use.
 */
using System.Collections.Generic;

public class ProductList {
	private Dictionary<string, ProductTO> productMap;
	public List<ProductTO> products;

	public ProductList() {
		List<ProductTO> products = new List<ProductTO> ();
		// Parameter strings are key=value pairs separated by ';'. IAPManager.onPurchase prefixes
		// each key before applying it.
		products.Add (
			new ProductTO(
				"net.prilenix.totemos.products.amulet.of.fury",
				"amuletOfFuryTitle",
				"amuletOfFuryBonus",
				2,
				"amuletOfFuryPrice",
				"start.moves=+2;score.multiplier.red=0.5"
			)
		);
		products.Add (
			new ProductTO(
				"net.prilenix.totemos.products.amulet.of.calmness",
				"amuletOfCalmnessTitle",
				"amuletOfCalmnessBonus",
				3,
				"amuletOfCalmnessPrice",
				"start.moves=+2;score.multiplier.blue=0.5"
			)
		);
		products.Add (
			new ProductTO(
				"net.prilenix.totemos.products.amulet.of.happiness",
				"amuletOfHappinessTitle",
				"amuletOfHappinessBonus",
				5,
				"amuletOfHappinessPrice",
				"start.moves=+2;score.multiplier.pink=0.5"
			)
		);
		products.Add (
			new ProductTO(
				"net.prilenix.totemos.products.amulet.of.joy",
				"amuletOfJoyTitle",
				"amuletOfJoyBonus",
				6,
				"amuletOfJoyPrice",
				"start.moves=+2;score.multiplier.yellow=0.5"
			)
		);
		products.Add (
			new ProductTO(
				"net.prilenix.totemos.products.amulet.of.confidence",
				"amuletOfConfidenceTitle",
				"amuletOfConfidenceBonus",
				4,
				"amuletOfConfidencePrice",
				"start.moves=+2;score.multiplier.green=0.5"
			)
		);
		products.Add (
			new ProductTO(
			"net.prilenix.totemos.products.amulet.of.serenity",
				"amuletOfSerenityTitle",
				"amuletOfSerenityBonus",
				1,
				"amuletOfSerenityPrice",
				"start.moves=+2;dont.display.ads=1"
			)
		);
		// This is the only id ending in ".consumable", so it is the only consumable, and its
		// parameter string is empty.
		products.Add (
			new ProductTO(
				"net.prilenix.totemos.products.amulet.of.virtue.consumable",
				"amuletOfVirtueTitle",
				"amuletOfVirtueBonus",
				0,
				"amuletOfVirtuePrice",
				""
				)
		);
		this.products = products;
	}

	public ProductTO getProductById(string productId) {
		// The map is built once from the list on the first call. Entries added to products
		// afterwards are not found, a duplicate id throws on Add, and an unknown id throws
		// KeyNotFoundException.
		if (this.productMap == null) {
			this.productMap = new Dictionary<string, ProductTO>();
			foreach (ProductTO product in this.products) {
				this.productMap.Add(product.productId, product);
			}
		}
		return this.productMap[productId];
	}
}

public class ProductTO {
	public string productId;
	public string titleKey;
	public string bonusKey;
	public int imageIdx;
	public string priceKey;
	public string parameters;
	public bool consumable;

	public ProductTO(string productId, string titleKey, string bonusKey, int imageIdx, string priceKey, string parameters) {
		this.productId = productId;
		this.titleKey = titleKey;
		this.bonusKey = bonusKey;
		this.imageIdx = imageIdx;
		this.priceKey = priceKey;
		this.parameters = parameters;
		// Consumability comes from the id suffix alone.
		this.consumable = productId.EndsWith(".consumable");
	}
}
