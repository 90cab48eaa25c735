// Playing a round on the board: the central job, and the rules it rests on.
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests {

	static Game newRound (params (string, object)[] prefs) {
		var all = prefs.Concat (new (string, object)[] { (TutorialController.TUTORIAL_COMPLETED_PARAM_KEY + "Main", 1) }).ToArray ();
		return new Game ("Scenes/MainScene", true, all).run ("wait 3");
	}

	static GameController game { get { return Game.find<GameController> ("GameController"); } }

	/// <summary>Two neighbours of the same colour on the settled board.</summary>
	static Totem pair () {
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
		Assert.Equal (48, Enumerable.Range (0, 48).Count (i => game.totems [i % 6, i / 6] != null));
		Totem first = pair ();
		g.run ("send " + first.name + " OnMouseDown");
		int marked = game.totems.Cast<Totem> ().Count (t => t.markedToDestroy);
		Assert.True (first.markedToDestroy && marked >= 2);
		Assert.Equal (string.Empty + marked, Game.find<UnityEngine.UI.Text> ("GroupSize").text);
		g.run ("send " + first.name + " OnMouseDown", "wait 4");
		Assert.Equal (9, game.moves);
		Assert.True (game.score >= 4);
		Assert.Equal (48, Enumerable.Range (0, 48).Count (i => game.totems [i % 6, i / 6] != null));
		Assert.Contains ("ScoreLayer: " + (int)game.score, g.run ("show").output ());
		game.moves = 1;
		g.run ("send " + pair ().name + " OnMouseDown", "send " + pair ().name + " OnMouseDown", "wait 5");
		Assert.True (game.levelEnded);
		string popup = game.shareAchievement ? "AchievementsPopup" : "ResultsPopup";
		Assert.True (Game.find<RoundResultsController> (popup).gameObject.activeSelf);
		Assert.Contains (popup + "ScoreLayer: " + (int)game.score, g.run ("show").output ());
		Assert.Equal ((int)game.score, PlayerPrefs.GetInt (GameController.HIGHSCORE_PARAM_KEY));
		Game.noErrors ();
	}
}
