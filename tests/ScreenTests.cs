// The way through the game offline: logo, start screen, options, store popup, tutorial, pause,
// saved state, the +1 move offer, credits, texts and sound.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays through the game offline, with online false. The tests send commands to named objects and
/// check which scene is loaded, which objects are shown, the sound lines in the log and the prefs
/// that were stored. Several start again on the same data folder to check that a stored state or
/// completed tutorial carries over. done is the pref key that marks the main tutorial complete,
/// used with the value 1 to skip it.
/// </summary>
public class ScreenTests {
	const string done = TutorialController.TUTORIAL_COMPLETED_PARAM_KEY + "Main";

	[Fact]
	public void theLogoFadesInHoldsAndFadesOutIntoTheStartScreenOrIsSkipped () {
		Game g = new Game ("Scenes/Logo", false).run ("wait 0.5");
		// Half a second into the fade-in, the fader's alpha is expected to be around 0.5.
		Assert.InRange (Game.find<Image> ("Fader").color.a, 0.4f, 0.6f);
		// The logo is still shown at 2.9 s and gives way to the start screen by 3.1 s. A click
		// skips the wait entirely.
		g.run ("wait 2.4");
		Assert.Equal ("Scenes/Logo", Runtime.sceneName);
		g.run ("wait 0.2");
		Assert.Equal ("Scenes/StartScreen", Runtime.sceneName);
		new Game ("Scenes/Logo", false).run ("send Logo onClick");
		Assert.Equal ("Scenes/StartScreen", Runtime.sceneName);
	}

	[Fact]
	public void playShowsTheLoadingIndicatorOnceAndOpensTheRoundWithItsMusic () {
		// A stored best of 120 is shown on the start screen, whose menu music plays.
		Game g = new Game ("Scenes/StartScreen", false, (GameController.HIGHSCORE_PARAM_KEY, 120)).run ("wait 0.1");
		Assert.Equal ("120", Game.find<Text> ("HighScore").text);
		Assert.Contains ("Soundtrack plays music_menu", g.logged ());
		StartScreenController start = Game.find<StartScreenController> ("StartScreen");
		// A double tap on play must show the loading indicator, play one click sound and load the
		// main scene once. The audio manager survives the scene change as a single object.
		start.onPlayClick ();
		start.onPlayClick ();
		Assert.True (Game.shown ("Loading"));
		g.run ("wait 0.1");
		Assert.Equal ("Scenes/MainScene", Runtime.sceneName);
		string log = g.logged ();
		Assert.Single (log.Split ('\n').Where (l => l.Contains ("ButtonClick plays")));
		Assert.Contains ("Soundtrack plays soundtrack", log);
		Assert.Single (Runtime.allObjects ().Where (o => o.CompareTag ("AudioManager") && !o.destroyed));
	}

	[Fact]
	public void optionsTakeEffectAtOnceAreStoredOnOKAndPutBackOnClose () {
		// Both ways of opening options run the same checks, each on its own new data folder.
		foreach (string button in new[] { "send StartScreen onOptionsClick", "send GameManager loadOptions" }) {
			Game g = new Game ("Scenes/StartScreen", false).run ("wait 0.1", button, "wait 0.1");
			AudioManager audio = AudioManager.getAudioManager ();
			g.run ("send OptionsPopup onToggleSoundClick", "send OptionsPopup onToggleMusicClick");
			// Toggles take effect at once. Closing without OK restores both and writes no sound
			// pref.
			Assert.False (audio.isSoundOn () || audio.isMusicOn ());
			Assert.True (Game.shown ("SoundOff") && Game.shown ("MusicOff"));
			Assert.Contains ("Soundtrack stops", g.logged ());
			g.run ("send OptionsPopup onCloseClick", "wait 3");
			Assert.True (audio.isSoundOn () && audio.isMusicOn ());
			Assert.False (PlayerPrefs.HasKey (AudioManager.SOUND_ON_OPTION_KEY));
			// The popup is displayed again directly, since the close hid it.
			Game.find<OptionsController> ("OptionsPopup").display ();
			// Two +1 steps take the start moves from 10 to 12. A change of 0 is expected to reset
			// them to 10, and twelve -1 steps stop at 1.
			g.run ("wait 0.1", "send OptionsPopup onToggleSoundClick", "send OptionsPopup onStartMovesChange 1", "send OptionsPopup onStartMovesChange 1");
			Assert.Equal ("12", Game.find<Text> ("StartMoves").text);
			g.run ("send OptionsPopup onStartMovesChange 0");
			Assert.Equal ("10", Game.find<Text> ("StartMoves").text);
			for (int i = 0; i < 12; i++) {
				g.run ("send OptionsPopup onStartMovesChange -1");
			}
			Assert.Equal ("1", Game.find<Text> ("StartMoves").text);
			// Two +1 steps from 1 give 3. OK stores sound off, music on and 3 start moves.
			g.run ("send OptionsPopup onStartMovesChange 1", "send OptionsPopup onStartMovesChange 1", "send OptionsPopup onOKClick", "wait 3");
			Assert.False (Game.shown ("OptionsPopup"));
			Assert.Equal (0, PlayerPrefs.GetInt (AudioManager.SOUND_ON_OPTION_KEY));
			Assert.Equal (1, PlayerPrefs.GetInt (AudioManager.MUSIC_ON_OPTION_KEY));
			Assert.Equal (3, PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY));
			PlayerPrefs.SetInt (done, 1);
			// Reading the log clears it, so the check after the pause click sees only that click,
			// which plays no sound with sound off.
			g.run ("scene Scenes/MainScene", "wait 0.1").logged ();
			Assert.Equal (3, Game.find<GameController> ("GameController").moves);
			Assert.DoesNotContain ("ButtonClick plays", g.run ("send GameController onPauseClick").logged ());
		}
	}

	[Fact]
	public void anOpenPopupBlocksTheNextUntilItSlidAwayAndTheStoreTutorialShowsOnce () {
		// While options are open, the store button does nothing.
		Game g = new Game ("Scenes/StartScreen", false).run ("wait 0.1", "send StartScreen onOptionsClick", "send StartScreen onStoreClick");
		Assert.True (Game.shown ("OptionsPopup"));
		Assert.False (Game.shown ("StorePopup"));
		// After OK and a three-second wait for the slide, the store opens with its tutorial on the
		// first visit only.
		g.run ("send OptionsPopup onOKClick", "wait 3", "send StartScreen onStoreClick");
		Assert.True (Game.shown ("StorePopup") && Game.shown ("StoreTutorial"));
		Assert.Contains ("MenuSlide plays", g.logged ());
		g.run ("send StoreTutorial onClick", "send StoreTutorial onClick", "send StorePopup hide", "wait 3", "send StartScreen onStoreClick");
		Assert.True (Game.shown ("StorePopup"));
		Assert.False (Game.shown ("StoreTutorial"));
	}

	[Fact]
	public void theMainTutorialStepsThroughItsFramesBlocksTapsAndShowsOnlyUntilCompleted () {
		Game g = new Game ("Scenes/MainScene", false).run ("wait 3");
		Assert.True (Game.shown ("MainTutorialFrame0"));
		// While tutorial frame 0 shows, a tap on a piece selects nothing.
		g.run ("send Totem0_0 OnMouseDown");
		Assert.Equal ("0", Game.find<Text> ("GroupSize").text);
		g.run ("send MainTutorial onClick");
		Assert.True (Game.shown ("MainTutorialFrame1") && !Game.shown ("MainTutorialFrame0"));
		Assert.Equal ("Tap the selected group again to destroy it. Bigger groups score more.", Game.find<Text> ("MainTutorialText").text);
		g.run ("send MainTutorial onClick", "send MainTutorial onClick");
		Assert.False (Game.shown ("MainTutorial") || PopupController.popupActive);
		// Completion is stored, so a new start on the same data folder shows no tutorial.
		new Game (g.data, "Scenes/MainScene", false).run ("wait 1");
		Assert.False (Game.shown ("MainTutorial"));
	}

	[Fact]
	public void pauseSavesTheRoundAndItsButtonsResumeRestartOrGoHome () {
		// Opening the pause popup by itself leaves the saved state at the text "null".
		Game g = new Game ("Scenes/MainScene", false, (done, 1)).run ("wait 3", "send GameController onPauseClick");
		Assert.True (Game.shown ("PausePopup"));
		Assert.Equal ("null", PlayerPrefs.GetString ("net.prilenix.totemos.state"));
		// The pause command saves the board, so the state starts with mainTotems; resuming puts it
		// back to "null".
		g.run ("send GameController onBackClick", "wait 3", "pause");
		Assert.True (Game.shown ("PausePopup"));
		Assert.StartsWith ("mainTotems[", PlayerPrefs.GetString ("net.prilenix.totemos.state"));
		g.run ("send GameController onBackClick", "wait 3");
		Assert.False (Game.shown ("PausePopup"));
		Assert.Equal ("null", PlayerPrefs.GetString ("net.prilenix.totemos.state"));
		GameController game = Game.find<GameController> ("GameController");
		game.score = 50;
		game.moves = 3;
		// Restart from pause resets the score to 0, the moves to 10 and the board to 48 pieces.
		g.run ("send GameController onPauseClick", "send PausePopup onRestart", "wait 3");
		Assert.Equal (0, game.score);
		Assert.Equal (10, game.moves);
		Assert.Equal (48, game.totems.Cast<Totem> ().Count (t => t != null));
		g.run ("send GameController onPauseClick", "send GameController onHomeClick");
		Assert.Equal ("Scenes/StartScreen", Runtime.sceneName);
	}

	[Fact]
	public void theResultsPopupRestartsTheRoundOrOpensTheFloorAndGoesHome () {
		// With 0 start moves, the first tap ends the round.
		Game g = new Game ("Scenes/MainScene", false, (done, 1), (GameController.START_MOVES_COUNT_PARAM_KEY, 0),
			(GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 1)).run ("wait 3", "send Totem0_0 OnMouseDown", "wait 2");
		GameController game = Game.find<GameController> ("GameController");
		Assert.True (Game.shown ("ResultsPopup") && game.levelEnded);
		g.run ("send ResultsPopup onRestartClick", "wait 3");
		Assert.False (game.levelEnded || Game.shown ("ResultsPopup"));
		game.moves = 0;
		// Going home first hides the floor and lets pieces leave the wall; the start screen loads
		// after about two seconds.
		g.run ("send Totem0_0 OnMouseDown", "wait 2", "send ResultsPopup onHomeClick", "wait 1.5");
		Assert.False (Game.shown ("Floor"));
		Assert.True (game.wall.childCount < 48);
		g.run ("wait 0.6");
		Assert.Equal ("Scenes/StartScreen", Runtime.sceneName);
	}

	[Fact]
	public void aRoundPausedWhenTheAppQuitComesBackOnceOnTheNextStart () {
		Game g = new Game ("Scenes/MainScene", false, (done, 1)).run ("wait 3");
		GameController game = Game.find<GameController> ("GameController");
		// 10 - 3 leaves 7 moves to be saved with the score, the board's colours and a stat.
		game.changeMoves (-3);
		game.score = 77;
		Game.find<StatsManager> ("Stats").setStat ("achievements.destroyed.red", 12);
		string board = string.Join (",", game.totems.Cast<Totem> ().Select (t => t.type));
		g.run ("pause");
		g = new Game (g.data, "Scenes/MainScene", false).run ("wait 4");
		game = Game.find<GameController> ("GameController");
		Assert.Equal (board, string.Join (",", game.totems.Cast<Totem> ().Select (t => t.type)));
		Assert.Equal (7, game.moves);
		Assert.Equal (77, game.score);
		Assert.Equal (12, Game.find<StatsManager> ("Stats").achievementStats ["achievements.destroyed.red"]);
		Game.noErrors ();
		// The saved round is used once: the third start begins fresh, with 10 moves and a score of
		// 0.
		new Game (g.data, "Scenes/MainScene", false).run ("wait 4");
		game = Game.find<GameController> ("GameController");
		Assert.Equal (10, game.moves);
		Assert.Equal (0, game.score);
	}

	[Fact]
	public void theOneMoveOfferGivesAMoveOnceARoundWithoutAdsAndNeedsTheNetworkWithThem () {
		// With ads turned off, the moves display does nothing before the offer appears.
		Game g = new Game ("Scenes/MainScene", false, (done, 1), ("net.prilenix.totemos.dont.display.ads", 1)).run ("wait 3");
		GameController game = Game.find<GameController> ("GameController");
		MovesDisplayController offer = Game.find<MovesDisplayController> ("MovesDisplay");
		Assert.Contains ("MovesDisplay can't be tapped", g.run ("send MovesDisplay onMovesButtonClick").output ());
		game.moves = 1;
		offer.onOneMoveLeft ();
		Assert.True (Game.shown ("Glow") && Game.shown ("Plus"));
		// Taking the offer raises 1 move to 2, and a second offer in the same round does not show.
		g.run ("send MovesDisplay onMovesButtonClick");
		Assert.Equal (2, game.moves);
		Assert.False (Game.shown ("Glow"));
		offer.onOneMoveLeft ();
		Assert.False (Game.shown ("Glow"));
		g = new Game ("Scenes/MainScene", false, (done, 1)).run ("wait 3");
		Game.find<MovesDisplayController> ("MovesDisplay").onOneMoveLeft ();
		// With ads and no network, no move is added and the no-connection alert is printed.
		g.run ("send MovesDisplay onMovesButtonClick");
		Assert.Equal (10, Game.find<GameController> ("GameController").moves);
		Assert.Contains ("[alert] No connection", g.output ());
		// A popup holder with no no-internet popup under it falls back to the alert too.
		new GameObject ("PopupHolder").tag = NoInternetPopupController.POPUP_HOLDER_TAG;
		g.run ("send MovesDisplay onMovesButtonClick");
		Assert.Contains ("[alert] No connection", g.output ());
	}

	[Fact]
	public void offlineTheLeaderboardAndRateButtonsOpenTheNoInternetPopup () {
		// Offline, both the leaderboard and rate buttons open the no-internet popup, and nothing
		// reaches the store.
		Game g = new Game ("Scenes/StartScreen", false).run ("wait 0.1", "send StartScreen onLeaderboardClick");
		Assert.True (Game.shown ("NoInternetPopup"));
		Assert.Equal ("Connect to the internet and try again.", Game.find<Text> ("NoInternetText").text);
		g.run ("send NoInternetPopup hide", "wait 3");
		Assert.False (Game.shown ("NoInternetPopup"));
		g.run ("send RateButton onRateAppClick");
		Assert.True (Game.shown ("NoInternetPopup"));
		Assert.DoesNotContain ("[store]", g.output ());
	}

	[Fact]
	public void theCreditsScrollUpAndCloseADragMovesThemAndATapClosesThem () {
		Game g = new Game ("Scenes/StartScreen", false).run ("wait 0.1", "send Credits display", "wait 1");
		Transform credits = Game.find<Transform> ("Credits");
		// A second after opening, the credits are expected near y = 2 as they scroll up. About
		// five seconds in, they have closed.
		Assert.InRange (credits.localPosition.y, 1.9f, 2.1f);
		g.run ("wait 4.5");
		Assert.False (Game.shown ("CreditsWindow"));
		// A 120-pixel drag lifts them to about 2.2. They stay still while held, a tap during the
		// drag does not close them, and scrolling resumes once the drag ends.
		g.run ("send Credits display", "wait 0.1", "mouse 0 0", "send Credits onBeginDrag", "mouse 0 120", "send Credits onDrag");
		float dragged = credits.localPosition.y;
		Assert.InRange (dragged, 2.1f, 2.3f);
		g.run ("wait 1");
		Assert.Equal (dragged, credits.localPosition.y);
		g.run ("send Credits onClick");
		Assert.True (Game.shown ("CreditsWindow"));
		g.run ("send Credits onEndDrag", "wait 0.5");
		Assert.True (credits.localPosition.y > dragged);
		g.run ("send Credits onClick");
		Assert.False (Game.shown ("CreditsWindow"));
	}

	[Fact]
	public void markedTextsAchievementsAndProductsShowInEnglish () {
		Game g = new Game ("Scenes/StartScreen", false).run ("wait 0.1", "send StartScreen onStoreClick", "wait 0.1");
		string screen = g.run ("show").output ();
		Assert.Contains ("PlayButtonLabel: Play", screen);
		Assert.Contains ("AmuletTitle: Amulet of Fury", screen);
		// The pattern matches any letters or underscores between two percent signs, so no marked
		// text may be left unreplaced on screen.
		Assert.DoesNotMatch ("%[A-Za-z_]+%", screen);
		Assert.Equal ("Red Medal I", new AchievementList ().getById ("YOUR_ACHIEVEMENT_ID_01").achievementName);
	}

	[Fact]
	public void soundsPlayWhileSoundIsOnAndMusicFollowsTheScene () {
		Game g = new Game ("Scenes/StartScreen", false).run ("wait 0.1", "send StartScreen onOptionsClick");
		// The click on the options button plays a sound. Once sound is off, neither clicks nor the
		// slide play, while music still follows the scene.
		Assert.Contains ("ButtonClick plays", g.logged ());
		g.run ("send OptionsPopup onToggleSoundClick").logged ();
		g.run ("send OptionsPopup onOKClick", "wait 3", "send StartScreen onStoreClick");
		string log = g.logged ();
		Assert.DoesNotContain ("ButtonClick plays", log);
		Assert.DoesNotContain ("MenuSlide plays", log);
		GameManager.loadMainSceneStatic ();
		g.run ("wait 0.1");
		Assert.Contains ("Soundtrack plays soundtrack", g.logged ());
		GameManager.loadStartScreenStatic ();
		g.run ("wait 0.1");
		Assert.Contains ("Soundtrack plays music_menu", g.logged ());
		Assert.Single (Runtime.allObjects ().Where (o => o.CompareTag ("AudioManager") && !o.destroyed));
	}

	[Fact]
	public void raterMapsACountToItsRule () {
		// Counts from 2 to 54 map to a rule and 1 and 55 do not. The moves are 0 up to 6 and 1 at
		// 7, and both 31 and 54 give 30.
		Assert.Equal (0, Rater.rate (2).moves);
		Assert.Equal (0, Rater.rate (6).moves);
		Assert.Equal (1, Rater.rate (7).moves);
		Assert.Equal (30, Rater.rate (31).moves);
		Assert.Equal (30, Rater.rate (54).moves);
		Assert.Null (Rater.rate (1));
		Assert.Null (Rater.rate (55));
	}
}
