// Sharing a result: the screenshot, the phone's share sheet, VK, Facebook and the Pay example.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SharingTests {

	/// <summary>A round of one move just ended with a new high score, with or without achievements won.</summary>
	static Game ended (bool online, bool achievements) {
		Game g = new Game ("Scenes/MainScene", online, (TutorialController.TUTORIAL_COMPLETED_PARAM_KEY + "Main", 1),
			(GameController.START_MOVES_COUNT_PARAM_KEY, 1), (GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 1),
			("net.prilenix.totemos.stats." + StatsManager.TOTAL_GAMES, achievements ? "9" : "0")).run ("wait 3");
		GameController game = Game.find<GameController> ("GameController");
		Totem first = game.totems.Cast<Totem> ().First (t => game.findSiblings (t).Length > 0);
		g.run ("send " + first.name + " OnMouseDown", "send " + first.name + " OnMouseDown", "wait 4");
		Assert.Equal (achievements, game.shareAchievement);
		return g;
	}

	[Fact]
	public void shareWritesAScreenshotAndHandsItToTheShareSheetWithTheRightText () {
		// Asks the results popup to share. The screenshot lands as screen.png in the game's data
		// folder.
		Game g = ended (true, false).run ("send ResultsPopup onShareClick", "wait 0.1");
		string file = Path.Combine (g.data, "screen.png");
		Texture2D png = Texture2D.fromPNG (File.ReadAllBytes (file));
		// The PNG is decoded to check that the saved screenshot covers the whole screen.
		Assert.Equal ((Screen.width, Screen.height), (png.width, png.height));
		// A share sheet line is the text, then " | ", then the image path. The high-score text
		// ends with the store link.
		Assert.Contains ("[share sheet] I set a new high score in Totem Puzzle! https://play.google.com/store/apps/details?id=net.prilenix.totemos | " + file, g.output ());
		// A fresh round with achievements won shares from the achievements popup, which uses its
		// own text.
		g = ended (true, true).run ("send AchievementsPopup onShareClick", "wait 0.1");
		Assert.Contains ("[share sheet] I won new achievements in Totem Puzzle!", g.output ());
	}

	[Fact]
	public void shareToVKSignsInOnceUploadsAndPostsToTheWall () {
		// The name of the share menu is passed to the VK share, and that menu must still be open
		// afterwards.
		Game g = ended (true, false).run ("send SharingManager shareScreenshootToVK ResultsPopupShareMenu", "wait 0.2");
		Assert.Contains ("[alert] VK share action: Action completed successfully", g.output ());
		// The single saved photo's id and the store link are joined by a comma in the post's
		// attachments, while the message carries the text alone.
		Assert.Single (VkApi.savedPhotos);
		Assert.Equal ("I set a new high score in Totem Puzzle!", VkApi.posts [0] ["message"]);
		Assert.Equal ("456001,https://play.google.com/store/apps/details?id=net.prilenix.totemos", VkApi.posts [0] ["attachments"]);
		Assert.True (Game.find<Transform> ("ResultsPopupShareMenu").gameObject.activeSelf);
		// A second share logs authenticate only once in total, so the session from the first share
		// is reused. Both shares post to the wall.
		g.run ("send SharingManager shareScreenshootToVK ResultsPopupShareMenu", "wait 0.2");
		Assert.Single (g.logged ().Split ('\n').Where (l => l == "VKManager.authenticate()"));
		Assert.Equal (2, VkApi.posts.Count);
		VKManager vk = Game.find<VKManager> ("VKManager");
		// Direct calls post their messages in call order after the two screenshot posts. A null
		// image still gets a photo post.
		vk.shareText ("text only");
		vk.shareTextAndLink ("text and link", "http://example.org");
		vk.sharePhoto ("a photo", null);
		g.run ("wait 0.2");
		Assert.Equal (new[] { "text only", "text and link", "a photo" }, VkApi.posts.Skip (2).Select (p => p ["message"]));
		// The link of shareTextAndLink goes into the attachments, not the message.
		Assert.Equal ("http://example.org", VkApi.posts [3] ["attachments"]);
		// output() returns only text not yet read, so reading it here keeps the earlier success
		// alerts out of the checks below.
		g.output ();
		// The token expires after the photo is saved, before the wall post: the post fails and says so.
		vk.sharePhoto ("cut off", null);
		// Waits up to 60 steps of 0.01 s for the fourth saved photo: the two screenshot shares
		// plus "a photo" make three, so the fourth is "cut off". Logging out right then expires
		// the token between the save and the wall post.
		for (int frame = 0; frame < 60 && VkApi.savedPhotos.Count < 4; frame++) {
			g.run ("wait 0.01");
		}
		VkApi.logout ();
		vk.sharePhoto ("refused", null);
		vk.shareText ("refused");
		vk.shareTextAndLink ("refused", "http://example.org");
		g.run ("wait 0.2");
		string screen = g.output ();
		// Each error names the request that failed and the coroutine it ran in. This tells the
		// wall post failing after a save apart from a refused upload server request and a refused
		// plain post.
		Assert.Contains ("[alert] VK share action ERROR: (x)VKError: User authorization failed at postPhotoRequest at sharePhotoCR", screen);
		Assert.Contains ("[alert] VK share action ERROR: (x)VKError: 401 Unauthorized at getServerRequest at sharePhotoCR", screen);
		Assert.Contains ("[alert] VK share action ERROR: (x)VKError: User authorization failed at www at shareTextCR", screen);
		Assert.Contains ("[alert] VK share action ERROR: (x)VKError: User authorization failed at www at shareTextAndLinkCR", screen);
		Assert.DoesNotContain ("Action completed successfully", screen);
		// VKManager's own logout leaves it unauthenticated.
		vk.logout ();
		Assert.False (vk.isAuthenticated ());
	}

	[Fact]
	public void offlineEveryVKActionOpensTheNoInternetAlertAndFacebookFails () {
		Game g = ended (false, false);
		VKManager vk = Game.find<VKManager> ("VKManager");
		// Offline, each of the four VK calls, logout included, opens one "No connection" alert and
		// posts nothing.
		vk.shareText ("a");
		vk.shareTextAndLink ("a", "b");
		vk.sharePhoto ("a", "b");
		vk.logout ();
		Assert.Equal (4, g.output ().Split ('\n').Count (l => l.StartsWith ("[alert] No connection")));
		Assert.Empty (VkApi.posts);
		// Offline, the Facebook share ends in a "Sharing error" alert and nothing reaches the
		// feed.
		g.run ("send SharingManager shareScreenshootToFB ResultsPopupShareMenu", "wait 0.2");
		Assert.Contains ("[alert] FB error: Sharing error", g.output ());
		Assert.Empty (Facebook.Unity.FB.posts);
	}

	[Fact]
	public void shareToFacebookLogsInAndPostsThePhotoAndTheTestsNeedALogin () {
		Game g = ended (true, true).run ("send SharingManager shareScreenshootToFB AchievementsPopupShareMenu", "wait 0.2");
		Assert.Contains ("[alert] FB share action: Completed successfully", g.output ());
		Assert.True (Game.find<Transform> ("AchievementsPopupShareMenu").gameObject.activeSelf);
		// The screenshot goes to me/photos, with the store link on a new line after the message.
		Assert.Equal ("me/photos", Facebook.Unity.FB.posts [0] ["query"]);
		Assert.Equal ("I won new achievements in Totem Puzzle!\nhttps://play.google.com/store/apps/details?id=net.prilenix.totemos", Facebook.Unity.FB.posts [0] ["message"]);
		// A text share posts to me/feed and a photo share to me/photos, in click order after the
		// first post.
		g.run ("send FBManager onShareTextClick", "send FBManager onSharePhotoClick", "wait 0.1");
		Assert.Equal (new[] { "me/feed", "me/photos" }, Facebook.Unity.FB.posts.Skip (1).Select (p => p ["query"]));
		// After logging out, a text share fails as Unauthorized, and no wait is needed for the
		// alert.
		g.run ("send FBManager onLogOutClick", "send FBManager onShareTextClick");
		Assert.Contains ("[alert] FB error: Unauthorized", g.output ());
		// Logging back in makes sharing work again. That gives four posts: the screenshot, the two
		// clicks and this one.
		g.run ("send FBManager onLoginClick", "wait 0.1", "send FBManager onShareTextClick", "wait 0.1");
		Assert.Equal (4, Facebook.Unity.FB.posts.Count);
	}

	[Fact]
	public void thePayExampleAnswersUnpaid () {
		// The "gui" commands fill the Product field with "coins", then press Call Pay.
		Game g = new Game ("Scenes/Pay", true).run ("gui Product: | coins", "gui Call Pay", "wait 0.1");
		string screen = g.output ();
		Assert.Contains ("[field] Product: coins", screen);
		Assert.Contains ("[result] Error: Payment of coins not completed: unpaid", screen);
	}

	[Fact]
	public void theShareSheetFunctionsReachTheShareSheet () {
		Game g = new Game ("Scenes/Logo", false);
		// The share sheet entry points are called directly. An image line has " | path" appended
		// and a text line has none.
		ShareSheet._TAG_ShareImage ("/tmp/screen.png", "look");
		ShareSheet._TAG_ShareText ("just text");
		// Carriage returns are removed so the comparison does not depend on the platform's line
		// endings.
		Assert.Equal ("[share sheet] look | /tmp/screen.png\n[share sheet] just text\n", g.output ().Replace ("\r", ""));
	}

	[Fact]
	public void vkAnswersAreReadForTheirParameters () {
		new Game ("Scenes/MainScene", false);
		VKManager vk = Game.find<VKManager> ("VKManager");
		// Both helpers are private instance methods, so they are reached by reflection and need
		// the scene's VKManager.
		var extract = typeof (VKManager).GetMethod ("extractStringParamFromResponse", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		var number = typeof (VKManager).GetMethod ("extractNumericParamFromResponse", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		// The value comes back as written in the JSON, with its escaped slashes still in place.
		// The third argument is the default.
		Assert.Equal ("http:\\/\\/vk\\/up", extract.Invoke (vk, new object[] { "{\"response\":{\"upload_url\":\"http:\\/\\/vk\\/up\"}}", "upload_url", null }));
		// A key inside an array is found too, and a number comes back as its digits in a string.
		Assert.Equal ("456", extract.Invoke (vk, new object[] { "{\"response\":[{\"id\":456,\"owner_id\":7}]}", "id", "" }));
		// A missing key gives back the default, here "none".
		Assert.Equal ("none", extract.Invoke (vk, new object[] { "{\"response\":{}}", "id", "none" }));
		// The numeric helper returns a long, 12 here. A missing key gives the default, 5.
		Assert.Equal (12L, number.Invoke (vk, new object[] { "{\"post_id\":12}", "post_id", 0L }));
		Assert.Equal (5L, number.Invoke (vk, new object[] { "{}", "post_id", 5L }));
	}
}
