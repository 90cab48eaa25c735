// Scenes/Logo, Scenes/StartScreen and Scenes/Options: the way into the game.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes {

	/// <summary>
	/// Scenes/Logo skips Build.screen and Build.localize, so it has no language manager, camera or
	/// audio, and its title is a fixed string.
	/// </summary>
	static void logo () {
		LogoPlayer logo = Build.add<LogoPlayer> ("Logo");
		logo.fader = Build.image ("Fader", logo.transform);
		logo.fadeDuration = 1;
		logo.holdDuration = 1;
		Build.text ("LogoTitle", logo.transform, "Prilenix");
	}

	static void startScreen () {
		LanguageManager language = Build.screen (AudioManager.MENU_SOUNDTRACK);
		Build.popupReset ();
		Build.add<GPGSWrapper> ("GPGSWrapper");
		Build.add<GameManager> ("GameManager");
		StartScreenController start = Build.add<StartScreenController> ("StartScreen");
		Build.text ("HighScoreCaption", null, "%HighScore%");
		start.highScoreText = Build.text ("HighScore", null, "0");
		// The loading indicator starts hidden and fades at speed 4. Its LoadingText child is
		// hidden along with it.
		AlphaAnimator loading = Build.image ("Loading", null, null, false).gameObject.AddComponent<AlphaAnimator> ();
		loading.glowAlphaSpeed = 4;
		Build.text ("LoadingText", loading.transform, "%Loading%");
		start.loadingIndicator = loading;
		// Six buttons such as PlayButton, each labelled with its own %KEY%, for example %Play%.
		foreach (string b in new[] { "Play", "Options", "Store", "Leaderboard", "Achievements", "Credits" }) {
			Build.button (b + "Button", null, "%" + b + "%");
		}
		// The rate button is a RateApp object with a label child. It is made without Build.button,
		// so it has no Button component.
		RateApp rate = Build.add<RateApp> ("RateButton");
		rate.appId = "1000000000";
		Build.text ("RateButtonLabel", rate.transform, "%Rate%");

		// The options and store popups are handed the start screen controller. The store tutorial
		// uses frames 3 and 4, after the main tutorial's three.
		start.optionsController = options (start);
		start.storeController = store (start);
		start.tutorial = tutorial ("Store", 2, 3);
		noInternet ();
		credits ();

		GraphicAlphaAnimator glow = Build.image ("PlayGlow", null).gameObject.AddComponent<GraphicAlphaAnimator> ();
		glow.changeSpeed = 2;
		glow.minAlpha = 0.3f;
		glow.maxAlpha = 1;
		// The cloud starts at baseX −8 and moves right (dir 1) toward maxX 8 at speed 1.
		HorizontalCyclicMotion cloud = Build.image ("Cloud", null, null).gameObject.AddComponent<HorizontalCyclicMotion> ();
		cloud.transform.localPosition = new Vector3 (-8, 6, 0);
		cloud.baseX = -8;
		cloud.maxX = 8;
		cloud.dir = 1;
		cloud.speed = 1;
		cloud.epsilon = 0.05f;
		// The play bumper rests at x 40, y 1 on its shelf at y 0, with a force of 200 every 3.
		Bumper bumper = Build.add<Bumper> ("PlayBumper", null, 40, 1);
		bumper.gameObject.AddComponent<Rigidbody2D> ();
		bumper.gameObject.AddComponent<BoxCollider2D> ();
		Build.box ("PlayBumperShelf", null, 40, 0, 1, 1);
		bumper.bumpEnabled = true;
		bumper.bumpInterval = 3;
		bumper.force = 200;
		Build.localize (language);
	}

	/// <summary>The options popup: sound and music with their off indicators, the start moves.</summary>
	static OptionsController options (StartScreenController start, bool shown = false) {
		// Built from Build.popup rather than popupController because the popup behaviour here is
		// OptionsController. startY 5 matches the y that Build.popup gives the body.
		GameObject shelf;
		GameObject popup = Build.popup ("OptionsPopup", 26, out shelf);
		OptionsController options = popup.AddComponent<OptionsController> ();
		options.startY = 5;
		options.popupHolder = shelf;
		// In Scenes/Options start is null, so the popup gets no StartScreenPopupBaseController.
		if (start != null) {
			popup.AddComponent<StartScreenPopupBaseController> ().startScreenController = start;
		}
		Build.text ("SoundCaption", popup.transform, "%Sound%");
		options.soundIndicator = Build.text ("SoundOff", popup.transform, "%Off%").gameObject;
		Build.text ("MusicCaption", popup.transform, "%Music%");
		options.musicIndicator = Build.text ("MusicOff", popup.transform, "%Off%").gameObject;
		Build.text ("StartMovesCaption", popup.transform, "%StartMoves%");
		options.startMovesText = Build.text ("StartMoves", popup.transform);
		Build.button ("OptionsOK", popup.transform, "%OK%");
		Build.button ("OptionsClose", popup.transform, "%Close%");
		// Only the options scene asks for shown. Body and shelf are switched on together, so the
		// body rests on its shelf instead of falling onto PopupReset.
		if (shown) {
			popup.SetActive (true);
			shelf.SetActive (true);
		}
		return options;
	}

	/// <summary>The store popup: the amulets from IAPManager's product list and the restore button.</summary>
	static PopupController store (StartScreenController start) {
		PopupController popup = Build.popupController ("StorePopup", 28);
		popup.gameObject.AddComponent<StartScreenPopupBaseController> ().startScreenController = start;
		// IAPManager sits on the store popup itself. The Amulet product row is built at the root
		// and handed to Runtime.asset as its prefab.
		IAPManager iap = popup.gameObject.AddComponent<IAPManager> ();
		iap.productContainer = Build.obj ("Products", popup.transform).transform;
		StoreProductController product = Build.add<StoreProductController> ("Amulet");
		product.button = product.gameObject.AddComponent<Button> ();
		product.image = Build.image ("AmuletImage", product.transform);
		product.title = Build.text ("AmuletTitle", product.transform);
		product.bonusCaption = Build.text ("AmuletBonusCaption", product.transform);
		product.bonusText = Build.text ("AmuletBonus", product.transform);
		product.price = Build.text ("AmuletPrice", product.transform);
		iap.productPrefab = Runtime.asset (product.gameObject);
		Build.button ("RestoreButton", popup.transform, "%Restore%");
		return popup;
	}

	/// <summary>The no-internet popup, under the object tagged popupHolder where NoInternetPopupController looks.</summary>
	static void noInternet () {
		// NoInternetHolder carries the tag that NoInternetPopupController looks for. The popup is
		// moved under it and keeps its local x 32 and y 5, while its shelf stays at the root.
		GameObject holder = Build.obj ("NoInternetHolder");
		holder.tag = NoInternetPopupController.POPUP_HOLDER_TAG;
		PopupController popup = Build.popupController ("NoInternetPopup", 32);
		popup.transform.SetParent (holder.transform, false);
		popup.gameObject.AddComponent<NoInternetPopupController> ();
		Build.text ("NoInternetTitle", popup.transform, "%NO_INTERNET_TITLE%");
		Build.text ("NoInternetText", popup.transform, "%NoInternetText%");
	}

	/// <summary>The credits: a window, hidden, whose captions scroll up.</summary>
	static void credits () {
		// The window starts hidden, so the scroller and its text under it are not active until the
		// window is shown.
		GameObject window = Build.obj ("CreditsWindow", null, 0, 0, false);
		CaptionsScroller scroller = Build.add<CaptionsScroller> ("Credits", window.transform);
		scroller.speed = 2;
		scroller.maxPos = 10;
		scroller.dragSpeed = 1;
		Build.text ("CreditsText", scroller.transform, "%CreditsText%");
	}

	/// <summary>
	/// Scenes/Options: the options popup with no start screen, shown from the start, plus a Back
	/// button.
	/// </summary>
	static void optionsScene () {
		LanguageManager language = Build.screen (AudioManager.MENU_SOUNDTRACK);
		Build.popupReset ();
		Build.add<GameManager> ("GameManager");
		options (null, true);
		Build.button ("BackButton", null, "%Back%");
		Build.localize (language);
	}
}
