// The scene builders, one a scene: each makes what that scene asset would hold.
using UnityEngine;

static partial class Scenes {

	internal static void register () {
		Runtime.builders ["Scenes/Logo"] = logo;
		Runtime.builders ["Scenes/StartScreen"] = startScreen;
		Runtime.builders ["Scenes/Options"] = optionsScene;
		Runtime.builders ["Scenes/MainScene"] = mainScene;
		Runtime.builders ["Scenes/Achievements"] = achievements;
		Runtime.builders ["Scenes/AndroidLeaderBoard"] = androidLeaderBoard;
		Runtime.builders ["Scenes/LeaderBoard"] = leaderBoard;
		Runtime.builders ["Scenes/HighScores"] = highScores;
		Runtime.builders ["Scenes/Pay"] = pay;
	}
}
