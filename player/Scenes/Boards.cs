// Scenes/Achievements, Scenes/AndroidLeaderBoard, Scenes/LeaderBoard, Scenes/HighScores and the
// Facebook Pay example's scene: the lists of what was won and who ranks where.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes {
	/// <summary>
	/// Six league names, one for each of the six buttons that leagueButtons makes. Both boards
	/// below are handed this same array, not a copy.
	/// </summary>
	static readonly string[] leagueNames = { "Stone", "Wood", "Bronze", "Silver", "Gold", "Totem" };

	/// <summary>
	/// Scenes/Achievements: AchievementsController gets the stats, a container for the list and a
	/// row prefab made of one image and seven texts.
	/// </summary>
	static void achievements () {
		LanguageManager language = Build.screen (AudioManager.MENU_SOUNDTRACK);
		Build.add<GPGSWrapper> ("GPGSWrapper");
		Build.add<GameManager> ("GameManager");
		AchievementsController list = Build.add<AchievementsController> ("Achievements");
		list.statsManager = Build.add<StatsManager> ("Stats");
		list.achievementsContainer = Build.obj ("AchievementList").transform;
		AchievementsItemController item = Build.add<AchievementsItemController> ("Achievement");
		item.image = Build.image ("AchievementImage", item.transform);
		item.nameText = Build.text ("AchievementName", item.transform);
		item.dateCaption = Build.text ("AchievementDateCaption", item.transform);
		item.dateText = Build.text ("AchievementDate", item.transform);
		item.descriptionCaption = Build.text ("AchievementDescriptionCaption", item.transform);
		item.descriptionText = Build.text ("AchievementDescription", item.transform);
		item.bonusCaption = Build.text ("AchievementBonusCaption", item.transform);
		item.bonusText = Build.text ("AchievementBonus", item.transform);
		// The row is built in the scene first and then handed to Runtime.asset. The controller
		// keeps what Runtime.asset gives back as its prefab.
		list.itemPrefab = Runtime.asset (item.gameObject);
		Build.button ("BackButton", null, "%Back%");
		Build.localize (language);
	}

	/// <summary>
	/// Makes buttons League1 to League6 with empty labels. An empty label does not start with %, so
	/// none of them is listed for the language manager. Each call makes new buttons for the scene
	/// being built.
	/// </summary>
	static Button[] leagueButtons () {
		return Enumerable.Range (0, 6).Select (i => Build.button ("League" + (i + 1), null, string.Empty)).ToArray ();
	}

	static void androidLeaderBoard () {
		LanguageManager language = Build.screen (AudioManager.MENU_SOUNDTRACK);
		Build.add<GPGSWrapper> ("GPGSWrapper");
		AndroidLeaderboardManager board = Build.add<AndroidLeaderboardManager> ("LeaderBoard");
		board.leagueButtons = leagueButtons ();
		board.leagueNameText = Build.layered ("LeagueName", null);
		board.leagueNames = leagueNames;
		board.nameText = Build.text ("PlayerName", null);
		board.rankText = Build.text ("Rank", null);
		board.leagueRankText = Build.text ("LeagueRank", null);
		board.scoreText = Build.text ("PlayerScore", null);
		board.playerIcon = Build.image ("PlayerIcon", null);
		Build.button ("BackButton", null, "%Back%");
		Build.localize (language);
	}

	/// <summary>A leaderboard row: highlight, photo, position, name, score and its two delimiters.</summary>
	static LeaderBoardItem leaderBoardItem (string name, Transform parent) {
		// Every child name starts with the row's name, so Row, PrevPlayer and NextPlayer give
		// distinct names such as PrevPlayerScore. The highlight takes the first sprite of the
		// Highlight sheet and, like both delimiters, starts hidden.
		LeaderBoardItem item = Build.add<LeaderBoardItem> (name, parent);
		item.highlight = Build.image (name + "Highlight", item.transform, Build.sprite ("Highlight", 0), false);
		item.photo = Build.image (name + "Photo", item.transform);
		item.positionText = Build.text (name + "Position", item.transform);
		item.nameText = Build.text (name + "Name", item.transform);
		item.scoreText = Build.text (name + "Score", item.transform);
		item.topDelimiter = Build.obj (name + "TopDelimiter", item.transform, 0, 0, false);
		item.bottomDelimiter = Build.obj (name + "BottomDelimiter", item.transform, 0, 0, false);
		return item;
	}

	static void leaderBoard () {
		LanguageManager language = Build.screen (AudioManager.MENU_SOUNDTRACK);
		GameObject go = Build.obj ("LeaderBoard");
		LeaderBoardManager board = go.AddComponent<LeaderBoardManager> ();
		// Twenty rows a page. Rows below is 2000 tall and each item 50, which is room for 40 rows,
		// two pages.
		board.pageSize = 20;
		board.leagueButtons = leagueButtons ();
		board.leagueNameText = Build.layered ("LeagueName", null);
		board.leagueNames = leagueNames;
		// The board and both single rows hang under a 720 by 1280 canvas, while the Row prefab is
		// built with no parent.
		RectTransform canvas = Build.rect ("Canvas", null, 720, 1280);
		canvas.gameObject.AddComponent<Canvas> ();
		board.leaderBoard = Build.rect ("Board", canvas, 600, 500);
		board.scrollRect = board.leaderBoard.gameObject.AddComponent<ScrollRect> ();
		RectTransform rows = Build.rect ("Rows", board.leaderBoard, 600, 2000);
		board.leaderBoardContainer = rows;
		board.scrollable = rows.gameObject.AddComponent<Scrollable> ();
		board.scrollable.itemHeight = 50;
		board.scrollable.scrollSpeed = 1;
		// The scroll listener is the LeaderBoard object that holds the manager, not the rows.
		board.scrollable.scrollListener = go;
		board.leaderBoardPrefab = Runtime.asset (leaderBoardItem ("Row", null).gameObject);
		board.prevPlayer = leaderBoardItem ("PrevPlayer", canvas).transform;
		board.nextPlayer = leaderBoardItem ("NextPlayer", canvas).transform;
		board.canChangePage = true;
		Build.button ("BackButton", null, "%Back%");
		Build.localize (language);
	}

	/// <summary>
	/// Scenes/HighScores: LeaderBoardController gets a container and five rows a page but no prefab
	/// field. Its row prefab is registered under the path Prefabs/LeaderBoardItem instead, which
	/// Resources.Load looks up among the registered prefabs before the disk.
	/// </summary>
	static void highScores () {
		LanguageManager language = Build.screen (AudioManager.MENU_SOUNDTRACK);
		LeaderBoardController board = Build.add<LeaderBoardController> ("LeaderBoard");
		board.leaderBoardContainer = Build.obj ("Rows").transform;
		board.pageSize = 5;
		Runtime.asset (leaderBoardItem ("Row", null).gameObject, "Prefabs/LeaderBoardItem");
		Build.localize (language);
	}

	/// <summary>
	/// This scene skips Build.screen, so it has no language manager or audio. The component type is
	/// looked up by name, at run time, in the assembly named Game.
	/// </summary>
	static void pay () {
		Build.camera ();
		Build.obj ("PayMenu").AddComponent (Type.GetType ("Facebook.Unity.Example.Pay, Game"));
	}
}
