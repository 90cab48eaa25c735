// The Game Center leaderboards: the league board with its pages, and the plain high-score list.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Runs the leaderboard scene against a players file written before each start. The tests check how
/// players are split into leagues, which league and page open first, how far paging and dragging
/// move the window of rows, the local player's highlight and photos, and the league rewards kept in
/// prefs. Each test writes the file, starts a Game on Scenes/LeaderBoard and waits so the board has
/// loaded before it is read. Several tests start again on the same data folder to check that a
/// reward is not given twice. Dispose clears GAME_PLAYERS after each test so the next one starts
/// without a players file.
/// </summary>
public class LeaderBoardTests : IDisposable {

	/// <summary>Players ranked 1 to count; the local player holds the given rank; every third one has a photo.</summary>
	static void players (int count, int localRank) {
		// Rank r scores 100*(count-r)+50, so scores fall strictly with rank: with count 150, rank
		// 1 scores 14950 and rank 150 scores 50. The local player takes the same formula at its
		// own rank, with id local and name Me. Every other player gets id p plus its rank, and a
		// photo only when the rank is divisible by 3, so rank 51 has a photo and rank 52 does not.
		Game.players (Enumerable.Range (1, count).Select (r => r == localRank
			? "id=local;name=Me;score=" + (100 * (count - r) + 50)
			: "id=p" + r + ";name=Player " + r + ";score=" + (100 * (count - r) + 50) + (r % 3 == 0 ? ";icon=http://photos.local/p.png" : string.Empty)));
	}

	public void Dispose () {
		// xUnit disposes the class after each fact, so each test's players file ends with it.
		Environment.SetEnvironmentVariable ("GAME_PLAYERS", null);
	}

	/// <summary>
	/// Looked up again on each use because every new Game builds the scene afresh, and a component
	/// kept from before would belong to the earlier start.
	/// </summary>
	static LeaderBoardManager board { get { return Game.find<LeaderBoardManager> ("LeaderBoard"); } }

	static string[] rows (string field = "Position") {
		// Destroyed children are filtered out so rows already destroyed but still listed are not
		// counted. Any field other than "Position" reads the name label.
		return board.leaderBoardContainer.children.Where (t => !t.gameObject.destroyed)
			.Select (t => t.gameObject.GetComponent<LeaderBoardItem> ()).Select (i => field == "Position" ? i.positionText.text : i.nameText.text).ToArray ();
	}

	static string[] range (int from, int to) {
		// Bounds are inclusive and given as strings to match the labels: range (51, 55) gives "51"
		// to "55".
		return Enumerable.Range (from, to - from + 1).Select (i => string.Empty + i).ToArray ();
	}

	[Fact]
	public void theLeagueBoardOpensOnThePlayersPageWithItsNeighboursAndPages () {
		// 150 players split into six leagues of 25, so rank 60 falls in league index 2, which
		// holds ranks 51 to 75; the page is expected to open on ranks 51 to 70.
		players (150, 60);
		Game g = new Game ("Scenes/LeaderBoard", true).run ("wait 0.5");
		Assert.Equal (2, board.displayedLeague);
		// Leagues above the player's league are not selectable; the player's own league and the
		// ones below it are.
		Assert.Equal (new[] { false, false, true, true, true, true }, board.leagueButtons.Select (b => b.interactable));
		Assert.Equal (range (51, 70), rows ());
		LeaderBoardItem me = board.leaderBoardContainer.children.Select (t => t.GetComponent<LeaderBoardItem> ()).Single (i => i.me);
		Assert.Equal ("Me", me.nameText.text);
		Assert.True (me.highlight.gameObject.activeSelf);
		// The neighbour rows show the players just outside the league, at 50 and 76, one on each
		// side of ranks 51 to 75.
		Assert.Equal ("50", board.prevPlayer.GetComponent<LeaderBoardItem> ().positionText.text);
		Assert.Equal ("76", board.nextPlayer.GetComponent<LeaderBoardItem> ().positionText.text);
		// Rank 51 is divisible by 3 and so has a photo; rank 52 has none.
		Assert.NotNull (board.leaderBoardContainer.children.Select (t => t.GetComponent<LeaderBoardItem> ()).Single (i => i.position == 51).photo.sprite);
		Assert.Null (board.leaderBoardContainer.children.Select (t => t.GetComponent<LeaderBoardItem> ()).Single (i => i.position == 52).photo.sprite);
		// Dragging up by 3000 loads the rows below the page, up to the league's end at 75.
		// Dragging down afterwards adds nothing, because 51 is already the league's first rank.
		g.run ("mouse 0 0", "send Rows onDragStart", "mouse 0 3000", "send Rows onDrag", "wait 0.1");
		Assert.Equal (range (51, 75), rows ());
		g.run ("send Rows onDragStart", "mouse 0 -3000", "send Rows onDrag", "wait 0.1");
		Assert.Equal (range (51, 75), rows ());
		// Opening the league gives a bonus: the applied flag becomes 1 and the start moves are one
		// above 10. The 1-based key league3 matches league index 2.
		Assert.Equal (new[] { 1, 1 }, new[] { PlayerPrefs.GetInt ("net.prilenix.totemos.consumable.bonus.moves2.applied"), PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY) - 10 });
		Assert.NotEqual (string.Empty, PlayerPrefs.GetString ("league3.date", string.Empty));
		// League index 4 holds ranks 101 to 125.
		g.run ("send LeaderBoard displayLeague 4", "wait 0.1");
		Assert.Equal (range (101, 125), rows ());
		// A second start on the same data folder must leave the start moves at 11, so the league
		// reward is not paid again.
		new Game (g.data, "Scenes/LeaderBoard", true).run ("wait 0.5");
		Assert.Equal (11, PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY));
		Game.noErrors ();
	}

	[Fact]
	public void theLastLeagueTakesTheRemainderAndThePagingWindowClamps () {
		players (20, 20);
		Game g = new Game ("Scenes/LeaderBoard", true).run ("wait 0.5");
		// 20 players divided by 6 gives 3 per league, and the remainder of 2 goes to the last
		// league: 3+2=5. Rank 20 therefore lands in league 5, with ranks 16 to 20.
		Assert.Equal (new uint[] { 3, 3, 3, 3, 3, 5 }, board.leagues.Select (l => l.count));
		Assert.Equal (5, board.displayedLeague);
		Assert.Equal (range (16, 20), rows ());
		Assert.Equal ("LeagueButtons_" + board.getLeagueButtonIndex (0, LeaderBoardManager.LEAGUE_STATE_INACTIVE), board.leagueButtons [0].image.sprite.name);
		Assert.False (board.nextPlayer.gameObject.activeSelf);
		// Paging up and then down from the league's bottom is expected to leave the window where
		// it was, on ranks 16 to 20.
		board.changePage (LeaderBoardManager.SCROLL_DIR_UP);
		g.run ("wait 0.1");
		board.changePage (LeaderBoardManager.SCROLL_DIR_DOWN);
		g.run ("wait 0.1");
		Assert.Equal (range (16, 20), rows ());
		// 130 players give 21 per league and a remainder of 4, so the last league holds 25
		// players, ranks 106 to 130, and all of them are shown.
		players (130, 129);
		g = new Game ("Scenes/LeaderBoard", true).run ("wait 0.5");
		Assert.Equal (range (106, 130), rows ());
		Assert.Contains ("RowHighlight: [", g.run ("show").output ());
		// A player with no score stands after the last one; with no scores at all no league opens.
		Game.players (Enumerable.Range (1, 150).Select (r => "id=p" + r + ";name=Player " + r + ";score=" + (1000 - r)).Concat (new[] { "id=local;name=Me" }));
		// 150 scored players give six leagues of 25. The local player has no score and opens the
		// last league, whose rows 126 to 150 hold only the scored players.
		new Game ("Scenes/LeaderBoard", true).run ("wait 0.5");
		Assert.Equal (range (126, 150), rows ());
		Game.players (new[] { "id=local;name=Me" });
		// With the only player unscored, no league forms and no button is selectable. A stored
		// previous league must not cause an error.
		new Game ("Scenes/LeaderBoard", true, (LeaderBoardManager.PREV_LEAGUE_PARAM_KEY, 2)).run ("wait 0.5");
		Assert.Empty (board.leagues);
		Assert.DoesNotContain (board.leagueButtons, b => b.interactable);
		Game.noErrors ();
	}

	[Fact]
	public void theSameScreenRunsOnTheFakeLeaderBoard () {
		Game g = new Game ("Scenes/LeaderBoard", true);
		// The provider is swapped right after the scene is built and before the first wait lets
		// the board load.
		board.leaderBoardProvider = new FakeLeaderBoard (board);
		g.run ("wait 0.2");
		Assert.Equal (new uint[] { 2, 2, 2, 2, 2, 5 }, board.leagues.Select (l => l.count));
		Assert.Equal (1, board.displayedLeague);
		Assert.Equal (new[] { "Player 3", "Player 4" }, rows ("Name"));
		Assert.Equal ("Player 2", board.prevPlayer.GetComponent<LeaderBoardItem> ().nameText.text);
		Assert.Equal ("Player 5", board.nextPlayer.GetComponent<LeaderBoardItem> ().nameText.text);
	}

	[Fact]
	public void scrollingMovesTheRowsAndLoadsThePageAboveOrBelowAtTheEdges () {
		// 300 players give leagues of 50, so rank 146 is in league index 2, ranks 101 to 150; the
		// page opens on ranks 121 to 150.
		players (300, 146);
		Game g = new Game ("Scenes/LeaderBoard", true).run ("wait 0.5");
		Assert.Equal (range (121, 150), rows ());
		Transform rowsObject = board.leaderBoardContainer;
		float y = rowsObject.localPosition.y;
		g.run ("mouse 0 0", "send Rows onDragStart", "mouse 0 -10", "send Rows onDrag");
		// A small drag moves the rows exactly as far as the mouse, here 10 units.
		Assert.Equal (y - 10, rowsObject.localPosition.y);
		// Dragging far down loads the page above, to 101 to 140; dragging back up returns to 121
		// to 150.
		g.run ("mouse 0 -3000", "send Rows onDrag", "wait 0.1");
		Assert.Equal (range (101, 140), rows ());
		g.run ("mouse 0 3000", "send Rows onDrag", "wait 0.1");
		Assert.Equal (range (121, 150), rows ());
	}

	[Fact]
	public void theHighScoreListShowsTheRankedPlayersAndKeepsTheBestInStep () {
		players (12, 4);
		// The stored high score of 100 is lower than the service's local score of
		// 100*(12-4)+50=850, so 850 is expected to replace it.
		Game g = new Game ("Scenes/HighScores", true, (GameController.HIGHSCORE_PARAM_KEY, 100)).run ("wait 0.2");
		Transform list = Game.find<Transform> ("Rows");
		var items = list.children.Select (t => t.GetComponent<LeaderBoardItem> ()).ToList ();
		Assert.Equal (range (1, 10), items.Select (i => i.positionText.text));
		Assert.Equal ("Me", items [3].nameText.text);
		Assert.True (items [3].me);
		// Rank 3 is divisible by 3, so the third row has a photo.
		Assert.NotNull (items [2].photo.sprite);
		Assert.Equal (850, PlayerPrefs.GetInt (GameController.HIGHSCORE_PARAM_KEY));
		PlayerPrefs.SetInt (GameController.HIGHSCORE_PARAM_KEY, 5000);
		// A local best of 5000, higher than the service holds, is expected to be sent up and
		// recorded as the last reported score on the next start.
		new Game (g.data, "Scenes/HighScores", true).run ("wait 0.2");
		Assert.Equal (5000, Players.me.score);
		Assert.Equal (5000, PlayerPrefs.GetInt (LeaderBoardController.LAST_REPORTED_HIGHSCORE_PARAM_KEY));
		// g.run goes to whichever start is current, since commands pass through the static
		// Commands. The test expects two showMore calls to add rows after the first ten that carry
		// positions 1 to 10 and the label "Name".
		g.run ("send LeaderBoard showMore", "send LeaderBoard showMore");
		items = Game.find<Transform> ("Rows").children.Select (t => t.GetComponent<LeaderBoardItem> ()).Skip (10).ToList ();
		Assert.Equal (range (1, 10), items.Select (i => i.positionText.text));
		Assert.All (items, i => Assert.Equal ("Name", i.nameText.text));
	}
}
