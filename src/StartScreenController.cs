/*
 * Runs the start menu: it shows the saved high score, starts the Play Games wrapper and signs in,
 * then syncs that score to the leaderboard one frame after sign-in succeeds. The button handlers
 * play a click sound and open the store or options popup, the leaderboard, achievements or the
 * main scene. Private flags and the public popupClicked make repeated taps do nothing. Play and
 * achievements first show the loading indicator and wait until it is active before loading.
 * StartScreenPopupBaseController clears popupClicked again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using GooglePlayGames.BasicApi;
using GooglePlayGames;


public class StartScreenController : UnityEngine.MonoBehaviour {

	public Text highScoreText;
	
	public OptionsController optionsController;
	public PopupController storeController;

	public TutorialController tutorial;

	/// <summary>
	/// Tap guards. playClicked and achievementsClicked are set on the first tap and never cleared,
	/// so later taps on those buttons are ignored for as long as this object lives.
	/// </summary>
	bool playClicked = false;
	bool leaderBoardClicked = false;
	bool achievementsClicked = false;

	/// <summary>
	/// Public so popup objects can reset it. One flag covers both the store and options buttons, so
	/// neither opens while the other is pending.
	/// </summary>
	public bool popupClicked = false;

	public MonoBehaviour loadingIndicator;

	private void Awake() {
		Application.targetFrameRate = 60;
	}

	private void Start() {
		int highScore = PlayerPrefs.GetInt(GameController.HIGHSCORE_PARAM_KEY, 0);
		highScoreText.text = "" + highScore;
		
		GPGSWrapper.init();
		Debug.Log("Init OK");
		GPGSWrapper.signIn(onSignIn);		
	}
	
	public void onSignIn() {
		Debug.Log("SignIn OK");
		GPGSWrapper.setLeaderboardId("YOUR_LEADERBOARD_ID");
		StartCoroutine(synchronizeHighscoreAndroid());
	}
	
	IEnumerator synchronizeHighscoreAndroid() {
		// Waits one frame after sign-in, then hands the score text to the leaderboard sync.
		yield return null;
		AndroidLeaderboardManager.updateHighScore(highScoreText);
	}
	
	
	public void onPlayClick() {
		if (playClicked) {
			return;
		}

		loadingIndicator.gameObject.SetActive(true);
		playClicked = true;
		StartCoroutine(loadMainScene());
	}
	
	IEnumerator loadMainScene() {

		// Waiting for the end of the frame and then for the indicator to be active lets it be
		// drawn before the scene load starts.
		yield return new WaitForEndOfFrame();

		while (loadingIndicator.isActiveAndEnabled==false) {
			yield return null;
		}

		AudioManager.playButtonClick();
		
		yield return GameManager.loadMainSceneStatic();
	}
	
	public void onStoreClick() {
		if (popupClicked) {
			return;
		}
		popupClicked = true;

		AudioManager.playButtonClick();
		storeController.display();

		if (!tutorial.isCompleted()) {
			tutorial.display();
		}
	}
	
	public void onLeaderboardClick() {
		if (leaderBoardClicked) {
			return;
		}
		// The blocking connectivity probe runs first. Without a connection, the no-internet popup
		// is shown instead.
		if (Utils.checkForInternetConnection()) {
			AudioManager.playButtonClick();
			
			GPGSWrapper.showLeaderboard();
		} else {
			onNoInternet();
		}
	}
	
	IEnumerator loadLeaderboard() {

		yield return new WaitForEndOfFrame();

		while (loadingIndicator.isActiveAndEnabled==false) {
			yield return null;
		}

		AudioManager.playButtonClick();
	    
		yield return GameManager.loadLeaderBoardStatic();
	}
	
	public void onAchievementsClick() {
		if (achievementsClicked) {
			return;
		}
		loadingIndicator.gameObject.SetActive(true);
		achievementsClicked = true;
		
		StartCoroutine(loadAchievements());
	}
	
	IEnumerator loadAchievements() {

		yield return new WaitForEndOfFrame();

		while (loadingIndicator.isActiveAndEnabled==false) {
			yield return null;
		}
		
		AudioManager.playButtonClick();
		
		yield return GameManager.loadAchievementsStatic();
	}

	public void onOptionsClick() {
		if (popupClicked) {
			return;
		}
		popupClicked = true;
		AudioManager.playButtonClick();
		optionsController.display();
	}

	public void onNoInternet() {
		NoInternetPopupController.display();
	}

	public void signOut() {
		GPGSWrapper.signOut();
	}

}
