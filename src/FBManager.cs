/*
 * Drives the Facebook SDK for login, logout and Graph API posts, initialising the SDK on demand
 * before a login. Login asks for publish_actions and keeps the returned access token in token,
 * which later posts send as a form field beside the app id. The screenshot share is a chain:
 * shareScreenshoot starts a SharingManager capture coroutine, onScreenshootTook keeps the PNG
 * bytes, then init if needed, login, a text picked by achievement and a me/photos post whose
 * outcome is shown through Alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBManager : MonoBehaviour {

	public Texture2D testTexture;

	/// <summary>
	/// Set only by handleLogin and cleared on logout; sent as access_token with every post, so it
	/// is null until a login has returned one.
	/// </summary>
	private string token;

	public SharingManager sharingManager;

	/// <summary>
	/// PNG bytes kept between the capture callback and the post in onLoggedIn, because login runs
	/// asynchronously in between.
	/// </summary>
	private byte[] screenshoot;

	/// <summary>
	/// Set by SharingManager before each share; true picks the achievement text, false the
	/// high-score text.
	/// </summary>
	public bool achievement;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void onLoginClick(){
		Debug.Log ("onLoginClick()");
		// FB.Init is asynchronous, so the login step is passed as its completion callback rather
		// than called right after it.
		if (!FB.IsInitialized) {
			init(processLogin);
		} else {
			processLogin();
		}
	}

	public void onLogOutClick(){
		Debug.Log ("onLogOutClick");
		if (!FB.IsInitialized) {
			init(processLogOut);
		} else {
			processLogOut();
		}
	}

	public void onShareTextClick(){
		if (FB.IsInitialized && FB.IsLoggedIn) {
			testTextShare();
		} else {
			Alert.alert("FB error", "Unauthorized");
		}
	}

	public void onSharePhotoClick(){
		if (FB.IsInitialized && FB.IsLoggedIn) {
			testPhotoShare();
		} else {
			Alert.alert("FB error", "Unauthorized");
		}
	}

	private void init(Facebook.Unity.InitDelegate callback){
		Debug.Log ("FB Init");
		// onHideUnity is the SDK's hide callback; it is empty, so the game is neither paused nor
		// resumed when the SDK shows its own views.
		FB.Init(callback, onHideUnity);
	}

	private void processLogin(){
		Debug.Log ("processLogin()");

		var perms = new List<string>(){"publish_actions"};
		FB.LogInWithPublishPermissions(perms, handleLogin);
	}

	private void processLogOut(){
		Debug.Log ("processLogOut()");
		FB.LogOut ();
		token = null;
	}
	
	private void onInitComplete(){
		Debug.Log ("OnInitComplete");
	}
	
	private void onHideUnity(bool gameShown){
	}

	private void handleLogin(IResult result){
		Debug.Log ("handleLogin()");

		var dict = result.ResultDictionary;

		// A cancelled login has no access_token entry and leaves the token held.
		object accessToken;
		if (dict.TryGetValue ("access_token", out accessToken)) {
			token = (string)accessToken;
		}
	}

	private void testTextShare(){
		Debug.Log ("testTextShare");
		WWWForm wwwForm = new WWWForm ();
		wwwForm.AddField ("message", "test message");
		wwwForm.AddField ("app_id", FB.AppId);
		wwwForm.AddField ("access_token", token);
		FB.API ("me/feed", HttpMethod.POST, publishCallback, wwwForm); 
		Debug.Log ("Request sent");
	}

	private void testPhotoShare(){
		Debug.Log ("testPhotoShare");

		byte[] photoData = getPNGFromTexture (testTexture);

		WWWForm wwwForm = new WWWForm ();
		wwwForm.AddField ("app_id", FB.AppId);
		wwwForm.AddField ("access_token", token);
		wwwForm.AddBinaryData ("image", photoData, "Screenshot.png");
		wwwForm.AddField ("message", "test message\nhttp://prilenix.net");

		FB.API ("me/photos", HttpMethod.POST, publishCallback, wwwForm); 
		Debug.Log ("Request sent");
	}

	private void publishCallback(IGraphResult result){
		Debug.Log ("Publish callback");
		Debug.Log (result.RawResult);
	}

	private byte[] getPNGFromTexture(Texture2D texture){
		return texture.EncodeToPNG ();
	}

	private void sharePhoto(byte[] photoData, string text, FacebookDelegate<IGraphResult> callback){
		WWWForm wwwForm = new WWWForm ();
		wwwForm.AddField ("app_id", FB.AppId);
		wwwForm.AddField ("access_token", token);
		wwwForm.AddBinaryData ("image", photoData, "Screenshot.png");
		wwwForm.AddField ("message", text);
		
		FB.API ("me/photos", HttpMethod.POST, callback, wwwForm); 
		Debug.Log ("Request sent");
	}

	public void shareScreenshoot(SharingManager.AfterScreenshootTook onCompleted){
		Debug.Log ("shareScreenshoot");
		StartCoroutine (sharingManager.takeScreenshootPNG (onScreenshootTook, onCompleted));
	}

	private void onScreenshootTook(byte[] data){
		Debug.Log ("onScreenshootTook");
		screenshoot = data;
		if (!FB.IsInitialized) {
			init(checkLogin);
		} else {
			checkLogin();
		}
	}

	private void checkLogin(){
		var perms = new List<string>(){"publish_actions"};
		FB.LogInWithPublishPermissions(perms, onLoggedIn);
	}

	private void onLoggedIn(IResult result){
		Debug.Log ("onLoggedIn()");
		// Posting goes ahead after this check whether or not a token was obtained, using whatever
		// token is then held.
		if (result != null) {
			Debug.Log ("GET TOKEN");
			handleLogin (result);
			Debug.Log ("TOKEN GOT");
		} else {
			Debug.Log("EMPTY RESULT");
		}

		// Text is the localized achievement or high-score line, a newline, then the share link,
		// all read from SharingManager.
		string text = achievement ? sharingManager.shareAchievementText + "\n" + sharingManager.shareLink : sharingManager.shareHighScoreText + "\n" + sharingManager.shareLink;

		sharePhoto (screenshoot, text, onPublishCompleted);
	}

	private void onPublishCompleted(IGraphResult result){
		Debug.Log ("Publish callback");
		Debug.Log (result.RawResult);

		// A cancelled request or any non-empty error counts as failure; anything else is reported
		// as success.
		if (result.Cancelled || !String.IsNullOrEmpty (result.Error)) {
			Alert.alert("FB error", "Sharing error");
		} else {
			Alert.alert("FB share action", "Completed successfully");
		}
	}
}
