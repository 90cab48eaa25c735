// Scenes/MainScene: the board of 6 x 8 pieces, the counters, the pause, tutorial and results
// popups, and the sharing objects.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes {

	/// <summary>
	/// Scenes/MainScene. Build.localize comes last, so every %KEY% text made here, the popups' too,
	/// goes to the language manager.
	/// </summary>
	static void mainScene () {
		LanguageManager language = Build.screen (AudioManager.GAMEPLAY_SOUNDTRACK);
		// PopupReset is what popups fall onto once their shelf is gone, so it is made before any
		// popup.
		Build.popupReset ();
		StatsManager stats = Build.add<StatsManager> ("Stats");
		AchievementsManager achievements = Build.add<AchievementsManager> ("AchievementsManager");
		achievements.statsManager = stats;

		GameController game = Build.add<GameController> ("GameController");
		game.TOTEM_X_COUNT = 6;
		game.TOTEM_Y_COUNT = 8;
		game.TOTEM_TYPE_COUNT = 5;
		game.SELECTED_BASE = 5;
		game.horizontalSpacing = 1.1f;
		game.newTotemYSpacing = 1;
		game.totemSpriteSheetName = "Totems";
		game.wall = Build.obj ("Wall").transform;
		// Floor is 8 wide at y −0.5. Its x of 2.75 equals (6 − 1) × 1.1 / 2, half the span of six
		// columns 1.1 apart, and TotemDestroyer below uses the same x.
		game.doorTrigger = Build.box ("Floor", null, 2.75f, -0.5f, 8, 1).gameObject;
		game.positionTriggers = Build.obj ("PositionTriggers").transform;
		// One trigger a row: eight children named 0 to 7 at y 1 to 8, so trigger i sits at y i +
		// 1.
		for (int i = 0; i < 8; i++) {
			Build.obj (string.Empty + i, game.positionTriggers, 0, i + 1);
		}
		Build.box ("TotemDestroyer", null, 2.75f, -10, 20, 1).tag = "TotemDestroyer";
		game.totemPrefab = totem ();
		game.statsManager = stats;
		game.achievementsManager = achievements;
		game.achievementPrefab = Runtime.asset (Build.image ("AchievementIcon", null).gameObject);

		Build.text ("MovesCaption", null, "%Moves%");
		game.movesText = Build.layered ("Moves", null);
		Build.text ("ScoreCaption", null, "%Score%");
		// Score carries a MultiLayerText starting at 0 and a CounterDisplay, which the next line
		// points at that text, counting at speed 600.
		game.scoreText = Build.layered ("Score", null, "0").gameObject.AddComponent<CounterDisplay> ();
		game.scoreText.text = game.scoreText.GetComponent<MultiLayerText> ();
		game.scoreText.speed = 600;
		game.groupSizeText = Build.text ("GroupSize", null, "0");
		// The high-score text starts hidden, yet its %NewHighScore% value is still listed for
		// localizing. Its Animator's one clip lasts 2.
		game.highScoreAnimation = Build.text ("HighScore", null, "%NewHighScore%", false).gameObject.AddComponent<Animator> ();
		game.highScoreAnimation.runtimeAnimatorController = Build.clips (2);
		game.movesDisplay = movesDisplay (game);
		Build.button ("PauseButton", null, "%Pause%");

		// Each popup gets its own x (pause 24, results 20 and 22, and on the start screen 26, 28
		// and 32), with its body at y 5 over its shelf at y 4, so no two popups share a column.
		game.pausePopup = Build.popupController ("PausePopup", 24);
		game.pausePopup.gameObject.AddComponent<PauseMenuController> ().gameController = game;
		Build.text ("PauseTitle", game.pausePopup.transform, "%Pause%");
		Build.button ("PauseBackButton", game.pausePopup.transform, "%Back%");
		Build.button ("PauseRestartButton", game.pausePopup.transform, "%Restart%");
		Build.button ("PauseHomeButton", game.pausePopup.transform, "%Home%");

		// Three tutorial frames from index 0 of the Tutorial sheet. The store tutorial on the
		// start screen takes frames 3 and 4.
		game.tutorial = tutorial ("Main", 3, 0);

		SharingManager sharing = Build.add<SharingManager> ("SharingManager");
		sharing.gameController = game;
		sharing.vkManager = Build.add<VKManager> ("VKManager");
		sharing.vkManager.appId = "5000000";
		// Both sharing managers point back at the SharingManager and each gets a blank 64 by 64
		// texture.
		sharing.vkManager.sharingManager = sharing;
		sharing.vkManager.testTexture = new Texture2D (64, 64);
		sharing.fbManager = Build.add<FBManager> ("FBManager");
		sharing.fbManager.sharingManager = sharing;
		sharing.fbManager.testTexture = new Texture2D (64, 64);
		game.roundResults = results ("ResultsPopup", 20, game, sharing, false);
		game.roundResultsAchievements = results ("AchievementsPopup", 22, game, sharing, true);
		// Only the plain results popup becomes SharingManager's popup, not the achievements one.
		sharing.popup = game.roundResults.gameObject;
		Build.localize (language);
	}

	/// <summary>The piece: body, collider, sound, its static and animated looks, score text and destruction effect.</summary>
	static GameObject totem () {
		GameObject go = Build.obj ("Totem");
		Totem totem = go.AddComponent<Totem> ();
		totem.rigid = go.AddComponent<Rigidbody2D> ();
		go.AddComponent<BoxCollider2D> ();
		go.AddComponent<AudioSource> ();
		totem.staticRenderer = go.AddComponent<SpriteRenderer> ();
		// The animated look is a child renderer that starts with the first BlueTotem frame. It is
		// disabled, as is its Animator, whose one clip lasts 1.5.
		totem.animationRenderer = Build.add<SpriteRenderer> ("Animation", go.transform);
		totem.animationRenderer.sprite = Build.sprite ("Animations/Totems/BlueTotem", 0);
		totem.animationRenderer.enabled = false;
		totem.animator = totem.animationRenderer.gameObject.AddComponent<Animator> ();
		totem.animator.runtimeAnimatorController = Build.clips (1.5f);
		totem.animator.enabled = false;
		totem.scoreText = Build.text ("TotemScore", go.transform, string.Empty, false);
		TotemScoreController score = totem.scoreText.gameObject.AddComponent<TotemScoreController> ();
		score.motionSpeed = 1;
		score.fadeSpeed = 1;
		totem.destructionEffect = Build.obj ("Destruction", go.transform, 0, 0, false);
		return Runtime.asset (go);
	}

	/// <summary>The +1 move offer beside the moves counter: its glow and the plus that jumps on its shelf.</summary>
	static MovesDisplayController movesDisplay (GameController game) {
		// The moves offer starts at x 10 with a button that can't be tapped, which the send
		// command reports for MovesDisplay until the button is made interactable.
		MovesDisplayController moves = Build.add<MovesDisplayController> ("MovesDisplay", null, 10, 0);
		moves.button = moves.gameObject.AddComponent<Button> ();
		moves.button.interactable = false;
		moves.glow = Build.image ("Glow", moves.transform, null, false);
		// Plus has no parent and rests at x 30, y 1 on PlusShelf one unit below. Its +1 goes on a
		// Text added directly, so it is never listed for localizing.
		moves.plus = Build.obj ("Plus", null, 30, 1, false);
		moves.plus.AddComponent<Rigidbody2D> ();
		moves.plus.AddComponent<BoxCollider2D> ();
		moves.plus.AddComponent<Text> ().text = "+1";
		Build.box ("PlusShelf", null, 30, 0, 1, 1);
		moves.gameController = game;
		moves.plusJumpInterval = 2;
		moves.plusJumpY = 300;
		moves.glowAlphaSpeed = 3;
		return moves;
	}

	static TutorialController tutorial (string name, int steps, int firstFrame) {
		TutorialController tutorial = Build.add<TutorialController> (name + "Tutorial", null, 0, 0, false);
		tutorial.steps = steps;
		tutorial.tutorialName = name;
		// Frame i takes sprite firstFrame + i of the Tutorial sheet, giving steps frames in all,
		// each hidden.
		tutorial.frames = Enumerable.Range (0, steps).Select (i => Build.image (name + "TutorialFrame" + i, tutorial.transform, Build.sprite ("Tutorial", firstFrame + i), false).gameObject).ToArray ();
		tutorial.activateObjects = new GameObject[0];
		tutorial.mainText = Build.text (name + "TutorialText", tutorial.transform);
		tutorial.continueText = Build.text (name + "TutorialContinue", tutorial.transform, "%TapToContinue%");
		tutorial.alphaSpeed = 1;
		tutorial.minAlpha = 0.3f;
		tutorial.maxAlpha = 1;
		return tutorial;
	}

	/// <summary>A results popup: score, the two button sets, the share menu and, for achievements, their icons.</summary>
	static RoundResultsController results (string name, float x, GameController game, SharingManager sharing, bool achievements) {
		PopupController popup = Build.popupController (name, x);
		RoundResultsController results = popup.gameObject.AddComponent<RoundResultsController> ();
		results.popup = popup;
		results.gameController = game;
		results.sharingManager = sharing;
		Build.text (name + "Title", popup.transform, achievements ? "%NewAchievements%" : "%RoundResults%");
		results.scoreText = Build.layered (name + "Score", popup.transform);
		// Only the achievements popup gets an Icons container. For the plain popup,
		// results.achievements stays unset.
		if (achievements) {
			results.achievements = Build.obj (name + "Icons", popup.transform).transform;
		}
		results.buttonsWithSharing = Build.obj (name + "WithSharing", popup.transform);
		results.buttonsWithoutSharing = Build.obj (name + "WithoutSharing", popup.transform);
		foreach (GameObject set in new[] { results.buttonsWithSharing, results.buttonsWithoutSharing }) {
			// Button names follow the set's name, as in ResultsPopupWithSharingRestart, so the
			// buttons of the two sets differ.
			Build.button (set.name + "Restart", set.transform, "%Restart%");
			Build.button (set.name + "Home", set.transform, "%Home%");
		}
		// The achievements popup hides the set without sharing, while the plain results popup
		// leaves both sets active.
		results.buttonsWithoutSharing.SetActive (!achievements);
		// The share menu sits inside the set with sharing, so hiding that set hides the menu too.
		results.shareMenu = Build.obj (name + "ShareMenu", results.buttonsWithSharing.transform);
		Build.button (name + "ShareNative", results.shareMenu.transform, "%Share%");
		Build.button (name + "ShareVK", results.shareMenu.transform, "VK");
		Build.button (name + "ShareFacebook", results.shareMenu.transform, "Facebook");
		return results;
	}
}
