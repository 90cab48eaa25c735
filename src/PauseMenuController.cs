/*
 * Restart hides this pause popup first, then restarts the game.
 */
using UnityEngine;

public class PauseMenuController : MonoBehaviour {

	public GameController gameController;

	public void onRestart(){
		gameObject.GetComponent<PopupController>().hide();
		gameController.restart();
	}
}
