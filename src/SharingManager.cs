/*
 * Captures the main camera into a PNG and routes it to VK, Facebook or the native Android share.
 * For VK and Facebook the share menu is hidden, the achievement flag copied from GameController
 * and onSharingCompleted passed on to show the menu again. The native path writes the PNG to
 * persistent storage and shares it with localized text and link. takeScreenshootPNG hands the
 * bytes to its first callback before calling the second.
 */
using System.IO;
using System.Threading;
using UnityEngine;
using System.Collections;

public class SharingManager : MonoBehaviour {

	public VKManager vkManager;
	public FBManager fbManager;
	public GameObject popup;
	public GameController gameController;
	private GameObject shareMenu;

	public string shareHighScoreText;
	public string shareAchievementText;
	public string shareLink;



	// Use this for initialization
	void Start () {
		shareHighScoreText  = LanguageManager.getLocalizedStringByKey("SNShareHighScoreText");
		shareAchievementText = LanguageManager.getLocalizedStringByKey("SNShareAchievementText");
		shareLink = LanguageManager.getLocalizedStringByKey("SNShareAppLink");
	}

	public void shareScreenshootToVK(GameObject shareMenu){
		this.shareMenu = shareMenu;
		Debug.Log ("shareScreenshootToVK");
		shareMenu.SetActive (false);
		vkManager.achievement = gameController.shareAchievement;
		vkManager.shareScreenshoot (onSharingCompleted);
	}

	public void shareScreenshootToFB(GameObject shareMenu){
		this.shareMenu = shareMenu;
		Debug.Log ("shareScreenshootToFB");
		shareMenu.SetActive (false);
		fbManager.achievement = gameController.shareAchievement;
		fbManager.shareScreenshoot (onSharingCompleted);
	}

	public void shareScreenshootNative(GameObject shareMenu){
		if (shareMenu != null) {
			this.shareMenu = shareMenu;
			shareMenu.SetActive (false);
		} 

		StartCoroutine (takeScreenshootPNG (onScreenshootTook, onSharingCompleted));
	}

	private void onScreenshootTook(byte[] data){
		if (shareMenu != null) {
			shareMenu.SetActive (true);
		}

		// The file name is fixed, so each share overwrites the previous screenshot.
		string path = string.Format ("{0}/screen.png", Application.persistentDataPath);
		File.WriteAllBytes (path, data);
		Debug.Log (string.Format ("Took screenshot to: {0}", path));

		// Polls every 500 ms until the file is found, blocking the calling thread meanwhile.
		while (true) {
			FileInfo f = new FileInfo (path);
			if (f == null || !f.Exists) {
				Debug.Log ("NOT EXISTS!!!");
				Thread.Sleep (500);
			} else {
				Debug.Log("EXISTS");
				break;
			}
		}
		
		string text = gameController.shareAchievement ? shareAchievementText : shareHighScoreText;

		AndroidShare.share (text+"\n"+shareLink, path);
	}

	public delegate void OnScreenshootTook(byte[] data);
	public IEnumerator takeScreenshootPNG(OnScreenshootTook callback, AfterScreenshootTook onCompleted){
		// Waiting for end of frame makes the capture happen after the current frame has finished
		// rendering.
		yield return new WaitForEndOfFrame ();
		Debug.Log ("takeScreenshootPNG");
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		RenderTexture rt = new RenderTexture (screenWidth, screenHeight, 24);
		Camera camera = Camera.main;
		camera.targetTexture = rt;
		Texture2D screenShot = new Texture2D (screenWidth, screenHeight, TextureFormat.RGB24, false);
		camera.Render ();
		RenderTexture.active = rt;
		// ReadPixels copies from RenderTexture.active, so rt must be made active first; the camera
		// and active target are then reset before rt is destroyed.
		screenShot.ReadPixels (new Rect (0, 0, screenWidth, screenHeight), 0, 0);
		camera.targetTexture = null;
		RenderTexture.active = null;
		Destroy (rt);

		Debug.Log ("Call delegate");
		callback (screenShot.EncodeToPNG ());
		Destroy (screenShot);
		Debug.Log ("Completed");

		onCompleted ();
	}

	public delegate void AfterScreenshootTook();
	public void onSharingCompleted(){
		if (shareMenu != null) {
			shareMenu.SetActive (true);
		}
	}
}
