using UnityEngine;

public class NoInternetPopupController : MonoBehaviour {

	public const string POPUP_HOLDER_TAG = "popupHolder";

	/// <summary>
	/// Prefers the popup found under the tagged holder and falls back to a plain alert when the
	/// holder, the popup under it or its PopupController is absent.
	/// </summary>
	public static void display(){
		GameObject popupHolder = GameObject.FindGameObjectWithTag(POPUP_HOLDER_TAG);

		if (popupHolder != null && popupHolder.GetComponentInChildren<NoInternetPopupController> (true) != null) {

			// Passing true includes inactive children, since the popup stays hidden until shown.
			GameObject popupGO = popupHolder.GetComponentInChildren<NoInternetPopupController> (true).gameObject;
			PopupController popup = popupGO.GetComponent<PopupController> ();
			if (popup != null) {
				popup.display ();
				return;
			}

		}

		Alert.alert(LanguageManager.getLocalizedStringByKey("NO_INTERNET_TITLE"), 
		            LanguageManager.getLocalizedStringByKey("NoInternetText"));
	}

}
