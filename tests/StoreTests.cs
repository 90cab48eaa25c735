// The store popup: amulets listed, bought through the billing stand-in that answers unpaid, restored.
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests {
	/// <summary>
	/// Its purchased flag is stored under "net.prilenix.totemos." + this id + ".purchased".
	/// </summary>
	const string fury = "net.prilenix.totemos.products.amulet.of.fury";

	static Game openStore (bool online, params (string, object)[] prefs) {
		// Opens the store from the start screen, tapping the store tutorial twice on the way.
		return new Game ("Scenes/StartScreen", online, prefs).run ("wait 0.1", "send StartScreen onStoreClick", "send StoreTutorial onClick", "send StoreTutorial onClick", "wait 0.1");
	}

	/// <summary>
	/// n counts from zero in scene order, while the #k names in send commands count from one, so
	/// Amulet(Clone)#2 is amulet(1).
	/// </summary>
	static StoreProductController amulet (int n) {
		return Runtime.allObjects ().Where (o => o.name == "Amulet(Clone)").ElementAt (n).GetComponent<StoreProductController> ();
	}

	[Fact]
	public void theStoreListsTheAmuletsAndGreysOutOneBought () {
		// Offline, with the fury amulet already marked as bought.
		Game g = openStore (false, ("net.prilenix.totemos." + fury + ".purchased", 1));
		string screen = g.run ("show").output ();
		Assert.Equal (7, Runtime.allObjects ().Count (o => o.name == "Amulet(Clone)"));
		// A bought non-consumable shows a greyed image, and its button refuses taps.
		Assert.Contains ("AmuletImage: [Amulets_2] greyed\nAmuletTitle: Amulet of Fury\nAmuletBonusCaption: Bonus:\nAmuletBonus:            +2 start moves, +50% score for red pieces\nAmuletPrice: $0.99", screen);
		Assert.Contains ("AmuletImage: [Amulets_0]\nAmuletTitle: Amulet of Virtue", screen);
		Assert.Contains ("Amulet(Clone)#1 can't be tapped", g.run ("send Amulet(Clone)#1 onPurchaseClick").output ());
	}

	[Fact]
	public void aPurchaseIsDeclinedOnlineAndNeedsTheNetwork () {
		Game g = openStore (true);
		// Online, buying the second amulet goes through init and a declined purchase to
		// OnPurchaseFailed. Its button stays usable and no start moves are granted.
		g.run ("send Amulet(Clone)#2 onPurchaseClick", "wait 0.1");
		string log = g.logged ();
		Assert.Contains ("IAPManager init OK", log);
		Assert.Contains ("store: purchase of net.prilenix.totemos.products.amulet.of.calmness declined", log);
		Assert.Contains ("OnPurchaseFailed", log);
		Assert.True (amulet (1).button.interactable);
		// The send fails because onPurchase returns a bool, which is why later tests call it
		// directly.
		Assert.Contains ("StorePopup has no onPurchase that returns nothing", g.run ("send StorePopup onPurchase " + fury).output ());
		Assert.False (PlayerPrefs.HasKey (GameController.START_MOVES_COUNT_PARAM_KEY));
		// Offline, a purchase tap opens the no-internet popup instead.
		g = openStore (false).run ("send Amulet(Clone)#2 onPurchaseClick");
		Assert.True (Runtime.allObjects ().First (o => o.name == "NoInternetPopup").activeSelf);
	}

	[Fact]
	public void restoreShowsItsAlertOnlineAndSeedsTheStartMoves () {
		// Online, restore shows its alert and sets the start moves to 10. Offline, it only opens
		// the no-internet popup.
		Game g = openStore (true).run ("send StorePopup onRestoreClick", "wait 0.1");
		Assert.Contains ("[alert] Восстановление покупок", g.output ());
		Assert.Equal (10, PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY));
		g = openStore (false).run ("send StorePopup onRestoreClick");
		Assert.True (Runtime.allObjects ().First (o => o.name == "NoInternetPopup").activeSelf);
		Assert.False (PlayerPrefs.HasKey (GameController.START_MOVES_COUNT_PARAM_KEY));
	}

	[Fact]
	public void aPaidAmuletAppliesItsBonusesAndOnlyANonConsumableIsGreyed () {
		// The start moves are seeded at 10, so fury's +2 gives 12 and its +50% red score stores a
		// 0.5 multiplier.
		openStore (true, (GameController.START_MOVES_COUNT_PARAM_KEY, 10));
		IAPManager iap = Game.find<IAPManager> ("StorePopup");
		Game.inFinnish (() => Assert.True (iap.onPurchase (fury)));
		Assert.Equal (12, PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY));
		Assert.Equal (0.5f, PlayerPrefs.GetFloat ("net.prilenix.totemos.score.multiplier.red"));
		Assert.Equal (1, PlayerPrefs.GetInt ("net.prilenix.totemos." + fury + ".purchased"));
		Assert.False (amulet (0).button.interactable);
		// Greyed means the amulet image has an alpha of 0.3.
		Assert.Equal (0.3f, amulet (0).image.color.a);
		// A consumable keeps its button usable and writes no purchased flag.
		iap.onPurchase ("net.prilenix.totemos.products.amulet.of.virtue.consumable");
		Assert.True (amulet (6).button.interactable);
		Assert.False (PlayerPrefs.HasKey ("net.prilenix.totemos.net.prilenix.totemos.products.amulet.of.virtue.consumable.purchased"));
	}

	[Fact]
	public void aRefusedReceiptGrantsNothing () {
		openStore (true);
		IAPManager iap = Game.find<IAPManager> ("StorePopup");
		// The receipt carries only a Store field. ProcessPurchase still answers Complete but
		// grants no flag and leaves the button usable.
		var e = new PurchaseEventArgs { purchasedProduct = new Product { definition = new ProductDefinition { id = fury }, receipt = "{\"Store\":\"GooglePlay\"}" } };
		Assert.Equal (PurchaseProcessingResult.Complete, iap.ProcessPurchase (e));
		Assert.False (PlayerPrefs.HasKey ("net.prilenix.totemos." + fury + ".purchased"));
		Assert.True (amulet (0).button.interactable);
	}

	[Fact]
	public void applyParamAddsRelativeValuesAndSetsAbsoluteOnes () {
		// A "+" value adds to the stored one: 3 + 5 = 8 and 1.5 + 0.25 = 1.75. Without a sign the
		// value is set as is, and a decimal point makes it a float.
		new Game ("Scenes/Logo", false, ("k.int", 3), ("k.float", 1.5f));
		Utils.applyParam ("k.int", "+5");
		Utils.applyParam ("k.float", "+0.25");
		Utils.applyParam ("k.abs", "7");
		Utils.applyParam ("k.absfloat", "0.5");
		Assert.Equal (8, PlayerPrefs.GetInt ("k.int"));
		Assert.Equal (1.75f, PlayerPrefs.GetFloat ("k.float"));
		Assert.Equal (7, PlayerPrefs.GetInt ("k.abs"));
		Assert.Equal (0.5f, PlayerPrefs.GetFloat ("k.absfloat"));
	}
}
