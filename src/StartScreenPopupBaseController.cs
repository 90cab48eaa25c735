/*
 * Any 2D collision with this object clears popupClicked, which lets the start screen's store and
 * options buttons work again.
 */
using UnityEngine;

public class StartScreenPopupBaseController : MonoBehaviour {

	public StartScreenController startScreenController;

	void OnCollisionEnter2D(Collision2D collision) {
		startScreenController.popupClicked = false;
	}
}
