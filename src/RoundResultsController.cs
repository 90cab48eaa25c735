/*
 * Drives the end-of-round popup: it shows the popup, with the sharing buttons only for a high
 * score when that flag is passed, sets the score text and clears achievement entries. Buttons
 * restart, leave the level or start a native screenshot share with no menu to hide.
 */
using UnityEngine;

public class RoundResultsController : MonoBehaviour {

	public PopupController popup;
	public Transform achievements;
	public MultiLayerText scoreText;
	public GameController gameController;

	public GameObject shareMenu;
	public GameObject buttonsWithSharing;
	public GameObject buttonsWithoutSharing;

	public SharingManager sharingManager;

	void Start () {
	
	}
	
	void Update () {
	}

	public void display(){
		popup.display();
	}

	public void display(bool highscore){
		buttonsWithSharing.SetActive (highscore);
		buttonsWithoutSharing.SetActive (!highscore);
		popup.display ();
	}

	public void clearAchievements(){
		if (achievements != null) {
			Utils.clearTransform(achievements);
		}
	}

	public void setScoreText(string text){
		scoreText.setText(text);
	}

	public void onRestartClick(){
		popup.hide();
		gameController.restart();
	}

	public void onShareClick(){
		sharingManager.shareScreenshootNative(null);
	}

	public void onHomeClick(){
		gameController.leaveLevel();
	}
}
