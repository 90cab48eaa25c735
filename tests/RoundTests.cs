// Playing a round on the board: the central job, and the rules it rests on.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays rounds on the main scene with the tutorial marked done, tapping pieces by sending
/// OnMouseDown to objects named Totem followed by x_y. The board is 6 columns by 8 rows and is read
/// through game.totems[x, y]. paint recolours every cell into a two-colour checkerboard that has no
/// group, plus blue cells where asked, so the tests can predict group size, score, moves and stats.
/// The first tap on a piece marks its group; a second tap on it destroys the group and spends a
/// move, and the waits let pieces fall and the board refill.
/// </summary>
public class RoundTests {

	static Game newRound (params (string, object)[] prefs) {
		// The tutorial key is added to every round's prefs so no test stops on the tutorial.
		var all = prefs.Concat (new (string, object)[] { (TutorialController.TUTORIAL_COMPLETED_PARAM_KEY + "Main", 1) }).ToArray ();
		return new Game ("Scenes/MainScene", true, all).run ("wait 3");
	}

	static GameController game { get { return Game.find<GameController> ("GameController"); } }

	/// <summary>Two neighbours of the same colour on the settled board.</summary>
	static Totem pair () {
		// x stops at 4 so that x+1 stays inside the 6 columns. The left piece of the first pair
		// that matches across a row is returned, or null when none does.
		for (int x = 0; x < 5; x++) {
			for (int y = 0; y < 8; y++) {
				if (game.totems [x, y].type == game.totems [x + 1, y].type) {
					return game.totems [x, y];
				}
			}
		}
		return null;
	}

	[Fact]
	public void aRoundIsPlayedFromTheFullBoardToTheResults () {
		Game g = newRound ();
		// i%6 and i/6 visit every one of the 48 cells: i=13 is (1, 2).
		Assert.Equal (48, Enumerable.Range (0, 48).Count (i => game.totems [i % 6, i / 6] != null));
		Totem first = pair ();
		g.run ("send " + first.name + " OnMouseDown");
		int marked = game.totems.Cast<Totem> ().Count (t => t.markedToDestroy);
		Assert.True (first.markedToDestroy && marked >= 2);
		Assert.Equal (string.Empty + marked, Game.find<UnityEngine.UI.Text> ("GroupSize").text);
		// The second tap destroys the group: moves fall from 10 to 9, a group of at least 2 scores
		// at least 2 squared, which is 4, and the refill brings the board back to 48 pieces.
		g.run ("send " + first.name + " OnMouseDown", "wait 4");
		Assert.Equal (9, game.moves);
		Assert.True (game.score >= 4);
		Assert.Equal (48, Enumerable.Range (0, 48).Count (i => game.totems [i % 6, i / 6] != null));
		Assert.Contains ("ScoreLayer: " + (int)game.score, g.run ("show").output ());
		// With one move left, destroying the next pair ends the round. Marking does not change
		// colours, so both pair() calls return the same piece.
		game.moves = 1;
		g.run ("send " + pair ().name + " OnMouseDown", "send " + pair ().name + " OnMouseDown", "wait 5");
		Assert.True (game.levelEnded);
		// The round ends in one of two popups, depending on whether an achievement is to be
		// shared.
		string popup = game.shareAchievement ? "AchievementsPopup" : "ResultsPopup";
		Assert.True (Game.find<RoundResultsController> (popup).gameObject.activeSelf);
		Assert.Contains (popup + "ScoreLayer: " + (int)game.score, g.run ("show").output ());
		Assert.Equal ((int)game.score, PlayerPrefs.GetInt (GameController.HIGHSCORE_PARAM_KEY));
		Game.noErrors ();
	}

	/// <summary>Colours the board: a checkerboard of green and pink with no group, and blue where given.</summary>
	static void paint (params (int x, int y)[] blue) {
		for (int x = 0; x < 6; x++) {
			for (int y = 0; y < 8; y++) {
				// Type 0 is blue. Other cells take 1 or 2 by the parity of x+y, so (0,0) gets 1
				// and (1,0) gets 2, and no two neighbours match unless both are blue.
				game.setTotemType (game.totems [x, y], blue.Contains ((x, y)) ? 0 : 1 + (x + y) % 2);
			}
		}
	}

	static (int, int)[] cells (int fromX, int fromY, int width, int height) {
		// Cells go row by row: cells (0, 0, 2, 1) gives (0,0) and (1,0), and cells (0, 0, 6, 3)
		// gives 18 cells.
		return Enumerable.Range (0, width * height).Select (i => (fromX + i % width, fromY + i / width)).ToArray ();
	}

	static long stat (string key) {
		var stats = Game.find<StatsManager> ("Stats").achievementStats;
		// A stat that was never counted reads as 0.
		return stats.ContainsKey (key) ? stats [key] : 0;
	}

	[Fact]
	public void aLonePieceSelectsNothingAndNoGroupMeansNoMove () {
		Game g = newRound ();
		// With no blue cells, the checkerboard has no group, so there is no move and a tap marks
		// nothing.
		paint ();
		Assert.False (game.hasMove ());
		g.run ("send Totem0_0 OnMouseDown");
		Assert.False (game.totems [0, 0].markedToDestroy);
		Assert.Equal ("0", Game.find<UnityEngine.UI.Text> ("GroupSize").text);
		// Two blue cells stacked in the last column form a group of 2, so a move exists again.
		paint ((5, 7), (5, 6));
		Assert.True (game.hasMove ());
	}

	[Fact]
	public void scoreIsTheSquareOfTheGroupTimesTheStoredMultipliers () {
		Game g = newRound (("net.prilenix.totemos.score.multiplier.blue", 0.5f), ("net.prilenix.totemos.score.multiplier.league", 0.25f),
			("net.prilenix.totemos.score.multiplier.group20plus", 3f));
		paint (cells (0, 0, 2, 1));
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown", "wait 3");
		// A blue pair scores 2 squared, which is 4, times (1 + 0.5) for blue and (1 + 0.25) for
		// the league: 4*1.5*1.25 = 7.5.
		Assert.Equal (4 * 1.5f * 1.25f, game.score);
		paint (cells (0, 0, 6, 3).Concat (cells (0, 3, 2, 1)).ToArray ());
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown", "wait 3");
		// 18 + 2 = 20 blue cells form one group: 400*1.5*1.25, times the stored 3 for a group of
		// 20 or more, gives 2250, which is added to the earlier 7.5.
		Assert.Equal (7.5f + 400 * 1.5f * 3 * 1.25f, game.score);
		Assert.Equal (1, stat ("achievements.group20plus"));
	}

	[Fact]
	public void groupsOfMoreThanFiveGiveMovesBackAndFiguresAreCounted () {
		Game g = newRound ();
		paint (cells (0, 0, 6, 1));
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown", "wait 3");
		// Six in a row spends one move and gives one back, so moves stay at 10. The group counts
		// as a line and as a horizontal line.
		Assert.Equal (10 - 1 + 1, game.moves);
		Assert.Equal (1, stat ("achievements.figures.line"));
		Assert.Equal (1, stat ("achievements.figures.hline"));
		Assert.Equal (6, stat ("achievements.destroyed.blue"));
		paint (cells (2, 2, 2, 2));
		g.run ("send Totem2_2 OnMouseDown", "send Totem2_2 OnMouseDown", "wait 3");
		Assert.Equal (1, stat ("achievements.figures.quad"));
		paint ((4, 4), (5, 4), (4, 5));
		g.run ("send Totem4_4 OnMouseDown", "send Totem4_4 OnMouseDown", "wait 3");
		Assert.Equal (1, stat ("achievements.figures.angle"));
		paint (cells (1, 0, 1, 8));
		g.run ("send Totem1_0 OnMouseDown", "send Totem1_0 OnMouseDown", "wait 3");
		Assert.Equal (1, stat ("achievements.figures.vline"));
		// Four groups spend four moves. The group of six gives one back and the full column of
		// eight gives three, so 10 - 4 + 1 + 3 = 10.
		Assert.Equal (10 - 4 + 1 + 3, game.moves);
		// Both kinds of line once the second line medal is reached win the third; a present stat passes EXISTS.
		AchievementsManager achievements = Game.find<AchievementsManager> ("AchievementsManager");
		// Raising the line count to 51 is expected to make achievement 32 one of those
		// checkAchievements returns.
		Game.find<StatsManager> ("Stats").setStat ("achievements.figures.line", 51);
		Assert.Contains ("YOUR_ACHIEVEMENT_ID_32", achievements.checkAchievements ().Select (a => a.achievementId));
		// An EXISTS rule passes once the quad stat is present. The same rule with the extra flag
		// set is expected to fail.
		Assert.True (achievements.checkAchievementRule (new AchievementRule ("achievements.figures.quad", 0, AchievementRule.OPERATION_EXISTS)));
		Assert.False (achievements.checkAchievementRule (new AchievementRule ("achievements.figures.quad", 0, AchievementRule.OPERATION_EXISTS, true)));
	}

	[Fact]
	public void theHighScoreEffectShowsOnceAndWonAchievementsAreRewarded () {
		// Start moves are fixed at 2, the best score is 3 and the game count is 9, so this round
		// is expected to end as the tenth game.
		Game g = newRound ((GameController.HIGHSCORE_PARAM_KEY, 3), ("net.prilenix.totemos.stats." + StatsManager.TOTAL_GAMES, "9"),
			(GameController.START_MOVES_COUNT_PARAM_KEY, 2), (GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 1));
		GameObject effect = Game.find<Animator> ("HighScore").gameObject;
		paint (cells (0, 0, 2, 1));
		// A pair scores 4, which beats the stored 3, so the high score effect shows on the
		// destroying tap; it is gone three seconds later.
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown");
		Assert.True (effect.activeSelf);
		g.run ("wait 3");
		Assert.False (effect.activeSelf);
		paint (cells (0, 0, 2, 1));
		// The second pair beats the best again, but the effect is not expected to show a second
		// time in the round.
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown", "wait 0.5");
		Assert.False (effect.activeSelf);
		g.run ("wait 4");
		Assert.True (game.shareAchievement);
		Assert.Contains ("AchievementIcon(Clone): [Marks_0]", g.run ("show").output ());
		// Winning the achievement stores its date and raises the start moves from 2 to 3.
		Assert.Equal (3, PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY));
		Assert.NotEqual (string.Empty, PlayerPrefs.GetString ("YOUR_ACHIEVEMENT_ID_49.date", string.Empty));
	}

	[Fact]
	public void groupsPlayTheirIdleAnimationAfterAWhileWithoutATap () {
		Game g = newRound ();
		bool animated = false;
		// Polls for up to 20 one-second waits until any piece's animation renderer is on.
		for (int i = 0; i < 20 && !animated; i++) {
			g.run ("wait 1");
			animated = game.totems.Cast<Totem> ().Any (t => t.animationRenderer.enabled);
		}
		Assert.True (animated);
		Game.noErrors ();
	}

	static Game oneMoveRound (params (string, object)[] prefs) {
		// One start move, marked as set up, so a single destruction ends the round.
		return newRound (prefs.Concat (new (string, object)[] { (GameController.START_MOVES_COUNT_PARAM_KEY, 1),
			(GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 1) }).ToArray ());
	}

	[Fact]
	public void aRestartedRoundIsMeasuredAgainstTheBestStoredBeforeIt () {
		Game g = oneMoveRound ();
		paint (cells (0, 0, 5, 1));
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown", "wait 5");
		// A group of 5 scores 5 squared, which is 25, and becomes the stored best.
		Assert.Equal (25, PlayerPrefs.GetInt (GameController.HIGHSCORE_PARAM_KEY));
		g.run ("send " + (game.shareAchievement ? "AchievementsPopup" : "ResultsPopup") + " onRestartClick", "wait 3");
		paint (cells (0, 0, 2, 1));
		// After the restart, a pair scores 4 against the stored 25, so neither the high score
		// effect nor the sharing results popup shows.
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown");
		Assert.False (Game.shown ("HighScore"));
		g.run ("wait 5");
		Assert.True (Game.shown ("ResultsPopup") && !Game.shown ("ResultsPopupWithSharing"));
	}

	[Fact]
	public void tapsAfterTheLastMoveEndTheRoundOnce () {
		Game g = oneMoveRound (("net.prilenix.totemos.stats." + StatsManager.TOTAL_GAMES, "4"));
		paint (cells (0, 0, 2, 1));
		// Taps after the last move must not end the round again: the game count goes from 4 to 5
		// exactly once, and only one of the two popups shows.
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown", "send Totem3_3 OnMouseDown", "send Totem4_4 OnMouseDown", "wait 5");
		Assert.Equal (5, stat (StatsManager.TOTAL_GAMES));
		Assert.NotEqual (Game.shown ("ResultsPopup"), Game.shown ("AchievementsPopup"));
	}

	[Fact]
	public void aRoundSavedWhilePiecesFallComesBackWhole () {
		Game g = newRound ();
		// A group at the far side keeps a move on the board while the destroyed columns refill; the
		// second group goes 2 s after the first, before the first one's refill lands.
		paint (cells (0, 0, 1, 4).Concat (cells (2, 0, 2, 1)).Concat (cells (4, 7, 2, 1)).ToArray ());
		// The column of 4 at x=0 and the pair at (2,0) and (3,0) are each destroyed, spending two
		// moves (10 to 8), while the pair at (4,7) and (5,7) keeps a move on the board.
		g.run ("send Totem0_0 OnMouseDown", "send Totem0_0 OnMouseDown", "wait 2", "send Totem2_0 OnMouseDown", "send Totem2_0 OnMouseDown", "wait 0.5");
		// The falling pieces are saved where the decimal point is a comma.
		Game.inFinnish (() => g.run ("pause"));
		float score = game.score;
		// The next start on the same data folder is expected to rebuild 48 distinct pieces and
		// restore the moves and score saved while pieces were still falling.
		g = new Game (g.data, "Scenes/MainScene", true).run ("wait 4");
		Assert.Equal (48, game.totems.Cast<Totem> ().Where (t => t != null).Distinct ().Count ());
		Assert.Equal (8, game.moves);
		Assert.Equal (score, game.score);
		Game.noErrors ();
	}
}
