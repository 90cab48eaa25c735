// Online through the network stand-in and the Google Play stand-in: high-score sync, the
// service's ranking, the achievements and league screens, ads and rating.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks the online paths against a players file whose first line is the local player, with id
/// local, name Me and a photo, followed by other players with given scores. Tests start online,
/// then read the log, what the screen printed and the stored prefs. Several start again on the same
/// data folder to check that a sync, import, report or reward happens once. The league tests build
/// 20 players from the nineteen scores so that league sizes and ranks can be worked out by hand.
/// Dispose clears GAME_PLAYERS after each test.
/// </summary>
public class OnlineTests : IDisposable {

	/// <summary>A players file: the local player's fields, and others with these scores.</summary>
	static void players (string local, params int[] others) {
		// The local fields are appended after the trailing semicolon, so "score=" leaves the score
		// empty. Other players get ids and names from their index: with others 300 and 200, the
		// file holds Me, Player 0 at 300 and Player 1 at 200.
		Game.players (new[] { "id=local;name=Me;icon=http://photos.local/me.png;" + local }
			.Concat (others.Select ((s, i) => "id=p" + i + ";name=Player " + i + ";score=" + s)));
	}

	/// <summary>
	/// Scores fall from 1950 at i=1 to 150 at i=19 in steps of 100. A local score of 800 has 12
	/// players above it (1950 down to 850), so the local player ranks 13th of 20.
	/// </summary>
	static int[] nineteen = Enumerable.Range (1, 19).Select (i => 100 * (20 - i) + 50).ToArray ();

	public void Dispose () {
		Environment.SetEnvironmentVariable ("GAME_PLAYERS", null);
	}

	static string text (string name) {
		return Game.find<Text> (name).text;
	}

	[Fact]
	public void signInSyncsTheHighScoreBothWaysAndReportsItOnce () {
		players ("score=");
		// The service has no score for the player and the local best is 500, so signing in is
		// expected to push 500 up and store it as the last reported score.
		Game g = new Game ("Scenes/StartScreen", true, (GameController.HIGHSCORE_PARAM_KEY, 500)).run ("wait 0.2");
		Assert.Contains ("SignIn OK", g.logged ());
		Assert.Equal (500, Players.me.score);
		Assert.Equal (500, PlayerPrefs.GetInt (AndroidLeaderboardManager.LAST_REPORTED_HIGHSCORE_PARAM_KEY));
		new Game (g.data, "Scenes/StartScreen", true).run ("wait 0.2");
		Assert.DoesNotContain ("Reporting score", g.logged ());
		// Once the service holds 9999, which is above the local best, the next start pulls it down
		// into the pref and the high score label.
		players ("score=9999");
		new Game (g.data, "Scenes/StartScreen", true).run ("wait 0.2");
		Assert.Equal ("9999", text ("HighScore"));
		Assert.Equal (9999, PlayerPrefs.GetInt (GameController.HIGHSCORE_PARAM_KEY));
	}

	[Fact]
	public void theLeaderboardButtonOpensTheServicesRanking () {
		players ("score=250", 300, 200);
		Game g = new Game ("Scenes/StartScreen", true).run ("wait 0.1", "send StartScreen onLeaderboardClick");
		// Carriage returns are stripped so the expected lines match however the printed newlines
		// are written.
		Assert.Contains ("[leaderboard]\n1. Player 0 300\n2. Me 250 (you)\n3. Player 1 200", g.output ().Replace ("\r", ""));
	}

	[Fact]
	public void theAchievementsScreenImportsOnceReportsOnceAndListsNewestFirst () {
		// Each service entry is an achievement id followed by @ and an epoch time in milliseconds;
		// the larger number is the later one.
		players ("achievements=YOUR_ACHIEVEMENT_ID_01@1600000000000,YOUR_ACHIEVEMENT_ID_33@1700000000000");
		Game g = new Game ("Scenes/StartScreen", true, ("YOUR_ACHIEVEMENT_ID_49.date", "01.01.2024 10:00")).run ("wait 0.2");
		// The achievements screen is opened under a culture whose decimal and time separators
		// differ from the invariant ones, so stored values must still read back correctly.
		Game.inFinnish (() => g.run ("send StartScreen onAchievementsClick", "wait 0.2"));
		var names = Runtime.allObjects ().Where (o => o.name == "AchievementName").Select (o => o.GetComponent<Text> ().text).ToList ();
		// Newest first: the locally stored achievement 49, then 33 at the later time, then 01 at
		// the earlier one.
		Assert.Equal (new[] { "Mark of Persistence I", "Distinction 20+ I", "Red Medal I" }, names);
		string screen = g.run ("show").output ();
		Assert.Contains ("AchievementImage: [Distinctions_0]\nAchievementName: Distinction 20+ I\nAchievementDateCaption: Unlocked:\nAchievementDate: "
			+ Utils.dateFromJavaTimestamp (1700000000000).ToString ("dd.MM.yyyy HH:mm"), screen);
		Assert.Contains ("Destroy 1 groups of 20 or more", screen);
		Assert.Contains ("score x2 for 20+ groups", screen);
		// Importing the red medal is expected to set the red multiplier to 0.05 and the red
		// destroyed stat to 100. Only the locally won achievement 49 is expected to be reported,
		// so exactly one report line appears.
		Assert.Equal (0.05f, PlayerPrefs.GetFloat ("net.prilenix.totemos.score.multiplier.red"));
		Assert.Equal (1, PlayerPrefs.GetInt ("YOUR_ACHIEVEMENT_ID_01.reported"));
		Assert.Equal ("100", PlayerPrefs.GetString ("net.prilenix.totemos.stats.achievements.destroyed.red"));
		Assert.Equal (1, PlayerPrefs.GetInt ("YOUR_ACHIEVEMENT_ID_49.reported"));
		Assert.Single (g.logged ().Split ('\n').Where (l => l == "REPORT GPGS"));
		players ("achievements=YOUR_ACHIEVEMENT_ID_02@1800000000000");
		// Achievement 02 appears on the service only after the first import on this data folder,
		// and it is not expected to be stored, so the import happens once.
		new Game (g.data, "Scenes/StartScreen", true).run ("wait 0.2", "send StartScreen onAchievementsClick", "wait 0.2");
		Assert.Equal (string.Empty, PlayerPrefs.GetString ("YOUR_ACHIEVEMENT_ID_02.date", string.Empty));
		Assert.DoesNotContain ("REPORT GPGS", g.logged ());
		// Offline, on a new data folder, the locally won achievement is still listed but is
		// neither reported nor added to the service's player.
		new Game ("Scenes/StartScreen", false, ("YOUR_ACHIEVEMENT_ID_49.date", "01.01.2024 10:00")).run ("wait 0.2", "send StartScreen onAchievementsClick", "wait 0.2");
		Assert.Equal ("Mark of Persistence I", text ("AchievementName"));
		Assert.Equal (0, PlayerPrefs.GetInt ("YOUR_ACHIEVEMENT_ID_49.reported"));
		Assert.False (Players.me.achievements.ContainsKey ("YOUR_ACHIEVEMENT_ID_49"));
	}

	[Fact]
	public void theLeagueScreenShowsThePlayersLeagueAndRewardsANewLeagueOnce () {
		// With the local score at 800 and leagues of 3,3,3,3,3,5, rank 13 opens league index 4
		// (ranks 13 to 15) as its first member, shown as 13 of 20 and 1 of 3.
		players ("score=800", nineteen);
		Game g = new Game ("Scenes/StartScreen", true).run ("wait 0.2", "send GameManager loadLeaderBoard", "wait 0.5");
		AndroidLeaderboardManager board = Game.find<AndroidLeaderboardManager> ("LeaderBoard");
		Assert.Equal (4, board.displayedLeague);
		// Only the player's own league is selectable here; the league below it keeps the active
		// sprite while its button stays disabled.
		Assert.Equal (new[] { false, false, false, false, true, false }, board.leagueButtons.Select (b => b.interactable));
		Assert.Equal ("LeagueButtons_" + board.getLeagueButtonIndex (4, AndroidLeaderboardManager.LEAGUE_STATE_CURRENT), board.leagueButtons [4].image.sprite.name);
		Assert.Equal ("LeagueButtons_" + board.getLeagueButtonIndex (5, AndroidLeaderboardManager.LEAGUE_STATE_ACTIVE), board.leagueButtons [5].image.sprite.name);
		Assert.Equal ("Me", text ("PlayerName"));
		Assert.Equal ("13 из 20", text ("Rank"));
		Assert.Equal ("1 из 3", text ("LeagueRank"));
		Assert.Equal ("800", text ("PlayerScore"));
		Assert.NotNull (Game.find<Image> ("PlayerIcon").sprite);
		Assert.Equal ("Wood", Game.find<MultiLayerText> ("LeagueName").text);
		// The 1-based key league5 matches league index 4; entering the league raises the start
		// moves from 10 to 11.
		Assert.NotEqual (string.Empty, PlayerPrefs.GetString ("league5.date", string.Empty));
		Assert.Equal (11, PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY));
		PlayerPrefs.SetInt (AndroidLeaderboardManager.PREV_LEAGUE_PARAM_KEY, 5);
		// With the previous league stored as 5, a second start must not raise the start moves
		// again, and the back button returns to the start screen.
		new Game (g.data, "Scenes/StartScreen", true).run ("wait 0.2", "send GameManager loadLeaderBoard", "wait 0.5", "send LeaderBoard onBackClick");
		Assert.Equal (11, PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY));
		Assert.Equal ("Scenes/StartScreen", Runtime.sceneName);
	}

	[Fact]
	public void leaguesTakeTheRemainderAndShrinkToFewPlayers () {
		players ("score=10", nineteen);
		new Game ("Scenes/StartScreen", true).run ("wait 0.2", "send GameManager loadLeaderBoard", "wait 0.5");
		AndroidLeaderboardManager board = Game.find<AndroidLeaderboardManager> ("LeaderBoard");
		// A score of 10 is the lowest of 20, so the player is last overall and 5th of the 5 in the
		// last league.
		Assert.Equal (new uint[] { 3, 3, 3, 3, 3, 5 }, board.leagues.Select (l => l.count));
		Assert.Equal (5, board.displayedLeague);
		Assert.Equal ("20 из 20", text ("Rank"));
		Assert.Equal ("5 из 5", text ("LeagueRank"));
		Assert.Equal ("LeagueButtons_" + board.getLeagueButtonIndex (0, AndroidLeaderboardManager.LEAGUE_STATE_INACTIVE), board.leagueButtons [0].image.sprite.name);
		Game.noErrors ();
		// With four players, four leagues are expected, and the local player, ranked 4th, opens
		// league index 3. The sixth button shows the inactive sprite.
		players ("score=10", 300, 200, 100);
		new Game ("Scenes/StartScreen", true).run ("wait 0.2", "send GameManager loadLeaderBoard", "wait 0.5");
		board = Game.find<AndroidLeaderboardManager> ("LeaderBoard");
		Assert.Equal (4, board.leagues.Count);
		Assert.Equal (3, board.displayedLeague);
		Assert.Equal ("LeagueButtons_" + board.getLeagueButtonIndex (5, AndroidLeaderboardManager.LEAGUE_STATE_INACTIVE), board.leagueButtons [5].image.sprite.name);
		// With no local score, the score label shows the game's no-score message and the rank
		// label is empty.
		players ("score=", 300, 200);
		new Game ("Scenes/StartScreen", true, (AndroidLeaderboardManager.PREV_LEAGUE_PARAM_KEY, 2)).run ("wait 0.2", "send GameManager loadLeaderBoard", "wait 0.5");
		Assert.Equal ("Вы еще не отправили рекорд", text ("PlayerScore"));
		Assert.Equal (string.Empty, text ("Rank"));
		Game.noErrors ();
	}

	[Fact]
	public void onlineTheOneMoveOfferPlaysARewardedVideo () {
		// The tutorial is marked done so the round starts straight away, and the three-second wait
		// lets the board fill.
		Game g = new Game ("Scenes/MainScene", true, (TutorialController.TUTORIAL_COMPLETED_PARAM_KEY + "Main", 1)).run ("wait 3");
		Game.find<MovesDisplayController> ("MovesDisplay").onOneMoveLeft ();
		g.run ("send MovesDisplay onMovesButtonClick");
		Assert.Contains ("[ad] rewardedVideo plays to the end", g.output ());
		// Watching the rewarded video to the end adds one move to the start's 10.
		Assert.Equal (11, Game.find<GameController> ("GameController").moves);
	}

	[Fact]
	public void onlineRateOpensTheStorePage () {
		Game g = new Game ("Scenes/StartScreen", true).run ("wait 0.1", "send RateButton onRateAppClick");
		Assert.Contains ("[store] opens the store page", g.output ());
	}
}
