/*
 * Shares text, links, photos and screenshots to a VK wall through the HTTP API. Each public share
 * call runs the connectivity probe first. If not yet authenticated, it parks the payload in fields
 * and starts native sign-in, naming a callback method. That callback parses the reply into userId
 * and token and re-enters the same share call. Requests run as WWW coroutines, and every outcome
 * ends in an alert. A photo share is a chain of four requests: get the upload server, upload the
 * PNG, save the photo, and post to the wall.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public class VKManager : MonoBehaviour {

	/// <summary>
	/// Each template takes the owner id and token first, then the escaped message and attachment
	/// fields, in that order.
	/// </summary>
	static string SHARE_TEXT_URL = "https://api.vk.com/method/wall.post?owner_id={0}&access_token={1}&message={2}";
	
	static string SHARE_TEXT_AND_LINK_URL = "https://api.vk.com/method/wall.post?owner_id={0}&access_token={1}&message={2}&attachment={3}";
	
	static string SHARE_PHOTO_GET_SERVER_URL = "https://api.vk.com/method/photos.getWallUploadServer?owner_id={0}&access_token={1}";
	
	static string SHARE_PHOTO_SAVE_WALL_PHOTO_URL = "https://api.vk.com/method/photos.saveWallPhoto?owner_id={0}&access_token={1}&server={2}&photo={3}&hash={4}";
	
	static string SHARE_PHOTO_POST_URL = "https://api.vk.com/method/wall.post?owner_id={0}&access_token={1}&message={2}&attachments={3}";
	
	/// <summary>
	/// Matches "key": followed by a value, optionally quoted, up to the next quote, comma or brace.
	/// {0} is filled with string Replace, because string.Format would reject the lone brace in this
	/// pattern.
	/// </summary>
	static string EXTRACT_JSON_PARAM_PATTERN = ".*\"{0}\":\"?([^\",}]+)\"?.*";
	
	public string appId;
	bool authenticated;
	
	string userId;
	string token;
	
	/// <summary>
	/// Payload parked across the sign-in round trip and read back by the *Authenticated callbacks.
	/// </summary>
	string textToShare = null;
	string linkToShare = null;
	
	byte[] photoToShare = null;
	
	public Texture2D testTexture;

	public SharingManager sharingManager;

	public bool achievement = false;


	/// <summary>
	/// Greedy matching returns the last occurrence. For {"error_code":5,"error_msg":"bad"} and key
	/// error_msg, the result is bad. The key must follow a quote directly, so id does not match
	/// owner_id.
	/// </summary>
	string extractStringParamFromResponse(string response, string key, string def) {
		string pattern = EXTRACT_JSON_PARAM_PATTERN.Replace("{0}", key);
		if (Regex.IsMatch(response, pattern)) {
			return Regex.Replace(response, pattern, "$1");
		}
		return def;
	}
	
	long extractNumericParamFromResponse(string response, string key, long def) {
		// The default is turned into a string and parsed back, so a missing key returns def. A
		// non-numeric match makes long.Parse throw.
		string value = extractStringParamFromResponse(response, key, "" + def);
		return long.Parse(value);
	}
	
	public void authenticate(string action) {
		Debug.Log("VKManager.authenticate()");
		// The object name and action tell the native side which method to call with the sign-in
		// result. action is one of the *Authenticated method names.
		VKLoginController.vkAuth(appId, "wall,photos", "VKManager", action);
	}
	
	public void logout() {
		if (Utils.checkForInternetConnection() == false) {
			NoInternetPopupController.display();
			return;
		}

		Debug.Log("VKManager.logout()");
		VKLoginController.vkLogout();
		authenticated = false;
		userId = null;
		token = null;
	}
	
	void processAuthentication(string data) {
		Debug.Log("VKManager.processAuthentication()");
		Properties props = new Properties();
		// If loadFromString reports failure, authenticated, userId and token keep their previous
		// values.
		if (props.loadFromString(data, ";")) {
			Debug.Log("props loaded");
			authenticated = true;
			userId = props.getProperty("userId");
			token = props.getProperty("token");
			Debug.Log(userId);
		}
	}
	
	public void shareText(string text) {
		if (Utils.checkForInternetConnection() == false) {
			NoInternetPopupController.display();
			return;
		}
		
		Debug.Log("shareText STARTED");
		if (authenticated) {
			Debug.Log("Authenticated");
			StartCoroutine(shareTextCR(text));
		} else {
			// Without a token, the text is parked and sign-in starts. shareTextAuthenticated then
			// calls back into this method.
			textToShare = text;
			authenticate("shareTextAuthenticated");
		}
	}
	
	public void shareTextAndLink(string text, string link) {
		if (Utils.checkForInternetConnection() == false) {
			NoInternetPopupController.display();
			return;
		}
		
		Debug.Log("shareTextAndLink STARTED");
		if (authenticated) {
			Debug.Log("Authenticated");
			StartCoroutine(shareTextAndLinkCR(text, link));
		} else {
			textToShare = text;
			linkToShare = link;
			authenticate("shareTextAndLinkAuthenticated");
		}
	}
	
	public void sharePhoto(string text, string link) {
		if (Utils.checkForInternetConnection() == false) {
			NoInternetPopupController.display();
			return;
		}
		
		Debug.Log("sharePhoto STARTED");
		if (authenticated) {
			Debug.Log("Authenticated");
			StartCoroutine(sharePhotoCR(getPNGFromTexture(testTexture), text, link));
		} else {
			textToShare = text;
			linkToShare = link;
			authenticate("sharePhotoAuthenticated");
		}
	}
	
	
	IEnumerator shareTextCR(string text) {
		
		Debug.Log("shareTextCR()");
		
		// The message is URL-escaped. userId and token are inserted exactly as sign-in supplied
		// them.
		string url = string.Format(SHARE_TEXT_URL, userId, token, WWW.EscapeURL(text));
		
		WWW www = new WWW(url);
		yield return www;
		
		Debug.Log("Response: ");

		Debug.Log(www.text);

		// An error_msg in the body wins. Otherwise the transport error is used, and a null or
		// empty result counts as success.
		string error = extractStringParamFromResponse(www.text, "error_msg", www.error);
		if (string.IsNullOrEmpty(error) == false) {
			handleVKError("shareTextCR", "www", error);
			yield break;
		}

		Alert.alert("VK share action", "Action completed successfully");
	}
	
	
	IEnumerator shareTextAndLinkCR(string text, string link) {
		
		Debug.Log("shareTextAndLinkCR()");
		
		string url = string.Format(SHARE_TEXT_AND_LINK_URL, userId, token, WWW.EscapeURL(text), WWW.EscapeURL(link));
		
		WWW www = new WWW(url);
		yield return www;
		
		Debug.Log("Response: ");
		
		Debug.Log(www.text);

		string error = extractStringParamFromResponse(www.text, "error_msg", www.error);
		if (string.IsNullOrEmpty(error) == false) {
			handleVKError("shareTextAndLinkCR", "www", error);
			yield break;
		}

		Alert.alert("VK share action", "Action completed successfully");
	}


	IEnumerator sharePhotoCR(byte[] photoData, string text, string link) {
		Debug.Log("sharePhotoCR()");


		Debug.Log("Requesting server address...");
		string getServerURL = string.Format(SHARE_PHOTO_GET_SERVER_URL, userId, token);
		WWW getServerRequest = new WWW(getServerURL);
		yield return getServerRequest;
		
		if (string.IsNullOrEmpty(getServerRequest.error) == false) {
			handleVKError("sharePhotoCR", "getServerRequest", getServerRequest.error);
			yield break;
		}

		Debug.Log("Response: ");
		string getServerResponse = System.Text.Encoding.ASCII.GetString(getServerRequest.bytes);
		Debug.Log(getServerRequest);
		string uploadURL = extractStringParamFromResponse(getServerResponse, "upload_url", null);
		if (uploadURL == null) {
			handleVKError("sharePhotoCR", "getServerRequest", getServerResponse);
			yield break;
		}
		// The JSON reply writes slashes as \/, and that escaping is undone before the URL is used.
		uploadURL = uploadURL.Replace("\\/", "/");
		Debug.Log("Upload URL: " + uploadURL);



		Debug.Log("Uploading...");
		WWWForm photoForm = new WWWForm();
		// The PNG bytes are uploaded as the multipart field named photo.
		photoForm.AddBinaryData("photo", photoData, "photo.png", "image/png");
		WWW uploadPhotoRequest = new WWW(uploadURL, photoForm);
		yield return uploadPhotoRequest;
		
		if (string.IsNullOrEmpty(uploadPhotoRequest.error) == false) {
			handleVKError("sharePhotoCR", "uploadPhotoRequest", uploadPhotoRequest.error);
			yield break;
		}

		Debug.Log("Response: ");
		string uploadResponseStr = System.Text.Encoding.ASCII.GetString(uploadPhotoRequest.bytes);
		Debug.Log(uploadResponseStr);

		
		VKPhotoUploadResponse uploadResponse = JsonUtility.FromJson<VKPhotoUploadResponse>(uploadResponseStr);
		
		// The upload reply's server, photo and hash are passed on to saveWallPhoto. photo is
		// URL-escaped for the query string.
		string server = "" + uploadResponse.server;
		string photo = uploadResponse.photo;
		string hash = uploadResponse.hash;
		
		Debug.Log("server: " + server);
		Debug.Log("photo: " + photo);
		Debug.Log("hash: " + hash);
		photo = WWW.EscapeURL(photo);
		Debug.Log(photo);
		

		Debug.Log("Requesting save...");
		string saveURL = string.Format(SHARE_PHOTO_SAVE_WALL_PHOTO_URL, userId, token, server, photo, hash);
		WWW saveRequest = new WWW(saveURL);
		yield return saveRequest;
		
		if (string.IsNullOrEmpty(saveRequest.error) == false) {
			handleVKError("sharePhotoCR", "saveRequest", saveRequest.error);
			yield break;
		}

		Debug.Log("Response: ");
		string saveResponse = System.Text.Encoding.ASCII.GetString(saveRequest.bytes);
		Debug.Log(saveResponse);
		// The last "id" in the save reply becomes the attachment. If none is found, it is empty.
		string photoId = extractStringParamFromResponse(saveResponse, "id", string.Empty);
		Debug.Log("photoId: " + photoId);




		Debug.Log("Requesting post to wall...");
		string attachments = WWW.EscapeURL(photoId);
		// Attachments are the photo id alone, or the id and the escaped link joined by a comma.
		attachments = (string.IsNullOrEmpty(link)) ? attachments : (attachments + "," + WWW.EscapeURL(link));
		string postURL = string.Format(SHARE_PHOTO_POST_URL, userId, token, WWW.EscapeURL(text), attachments);
		WWW postPhotoRequest = new WWW(postURL);
		yield return postPhotoRequest;
		
		// Only this last step checks the body for error_msg. Earlier steps check the transport
		// error, and the first step also fails when upload_url is missing.
		string postError = extractStringParamFromResponse(postPhotoRequest.text, "error_msg", postPhotoRequest.error);
		if (string.IsNullOrEmpty(postError) == false) {
			handleVKError("sharePhotoCR", "postPhotoRequest", postError);
			yield break;
		}

		Debug.Log("Response: ");
		string postPhotoResponse = System.Text.Encoding.ASCII.GetString(postPhotoRequest.bytes);
		Debug.Log(postPhotoResponse);
		
		Debug.Log("Photo share COMPLETED");

		Alert.alert("VK share action", "Action completed successfully");
	}
	
	/// <summary>
	/// Logs and alerts one message that names the error, the request step and the coroutine.
	/// </summary>
	void handleVKError(string process, string step, string error) {
		string errMessage = string.Format("(x)VKError: {0} at {1} at {2}", error, step, process); 
		Debug.Log(errMessage);

		Alert.alert("VK share action ERROR", errMessage);
	}
	
	
	
	
	
	/// <summary>
	/// Native sign-in callback: stores the credentials from message, then retries the parked share.
	/// If parsing failed, the retry starts sign-in again.
	/// </summary>
	public void shareTextAuthenticated(string message) {
		Debug.Log("shareTextAuthenticated()");
		processAuthentication(message);
		shareText(textToShare);
		Debug.Log("shareText() COMPLETED");
	}
	
	public void shareTextAndLinkAuthenticated(string message) {
		Debug.Log("shareTextAndLinkAuthenticated()");
		processAuthentication(message);
		shareTextAndLink(textToShare, linkToShare);
		Debug.Log("shareTextAndLink() COMPLETED");
	}
	
	public void sharePhotoAuthenticated(string message) {
		Debug.Log("sharePhotoAuthenticated()");
		processAuthentication(message);
		sharePhoto(textToShare, linkToShare);
		Debug.Log("sharePhoto() COMPLETED");		
	}
	
	public void onSharePhotoClicked() {
		sharePhoto("Тестовый пост c фото и ссылкой", "http://prilenix.net");
	}
	
	
	byte[] getPNGFromTexture(Texture2D texture) {
		return texture.EncodeToPNG();
	}


	public bool isAuthenticated() {
		return authenticated;
	}

	/// <summary>
	/// Takes a screenshot through sharingManager's coroutine, which hands the PNG to
	/// onScreenshootTook. onCompleted is passed straight through.
	/// </summary>
	public void shareScreenshoot(SharingManager.AfterScreenshootTook onCompleted) {
		Debug.Log("shareScreenshoot");
		StartCoroutine(sharingManager.takeScreenshootPNG(onScreenshootTook, onCompleted));
	}

	void onScreenshootTook(byte[] data) {
		// The achievement flag selects the achievement text instead of the high-score text.
		string sharedString = (achievement) ? sharingManager.shareAchievementText : sharingManager.shareHighScoreText;

		string link = sharingManager.shareLink;
		Debug.Log("onScreenshootTook");
		if (authenticated) {
			Debug.Log("Authenticated");
			StartCoroutine(sharePhotoCR(data, sharedString, link));
		} else {
			textToShare = sharedString;
			linkToShare = link;
			// The screenshot bytes are parked so that shareScreenshootAuthenticated can resume the
			// share after sign-in.
			photoToShare = data;
			authenticate("shareScreenshootAuthenticated");
		}
	}

	public void shareScreenshootAuthenticated(string message) {
		Debug.Log("shareScreenshootAuthenticated()");
		processAuthentication(message);
		onScreenshootTook(photoToShare);
		Debug.Log("sharePhoto() COMPLETED");		
	}
	
}
