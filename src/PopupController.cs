/*
 * Slides popups in and out: display enables the holder and optional background, places the popup
 * at startY and sets the static popupActive flag shared by all popups, while hide only disables
 * the holder. The popup, its background and the flag are cleared once it hits the object named
 * PopupReset.
 */
using UnityEngine;

public class PopupController : MonoBehaviour {

	public float startY;
	public GameObject popupHolder;
	public GameObject background;
	public static bool popupActive = false;

	public void display(){
		popupActive = true;
		if (background != null) {
			background.SetActive(true);
		}
		popupHolder.SetActive (true);

		transform.position = new Vector3 (transform.position.x, startY); 
		gameObject.SetActive (true);
		AudioManager.playMenuSlide ();
	}

	public void hide(){
		AudioManager.playMenuSlide ();
		popupHolder.SetActive(false);
	}

	void OnCollisionEnter2D(Collision2D collision){
		if("PopupReset".Equals(collision.gameObject.name)){
			gameObject.SetActive(false);

			if(background != null){
				background.SetActive(false);
			}

			popupActive = false;
		}
	}

	public void deactivate(){
		gameObject.SetActive(false);
	}
}
