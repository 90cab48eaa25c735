/*
 * Runs the extra-move offer: when one move is left it shows a pulsing glow, a bouncing plus icon
 * and an enabled button. A click either plays a rewarded ad or, when ads are turned off in
 * PlayerPrefs, grants the move at once through GameController. addMoveAvailable gates the offer,
 * so after one click it is not shown again while this component lives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MovesDisplayController : MonoBehaviour{

	public Image glow;
	public GameObject plus;
	public Button button;
	public GameController gameController;

	public float plusJumpInterval;
	public float plusJumpY;

	public bool addMoveAvailable;

	private float timeToPlusJump;
	private bool plusJumpEnabled;
	private Vector3 plusResetVector;

	private float glowAlpha;
	public float glowAlphaSpeed;
	private bool glowAlphaChangeEnabled;

	private bool adsDisabled;



	void Start () {
		// A stored value of 1 turns ads off; the default 0 leaves them on.
		adsDisabled = PlayerPrefs.GetInt("net.prilenix.totemos.dont.display.ads", 0) == 1;
		Debug.Log("ads disabled: " + adsDisabled);
		addMoveAvailable = true;
	}
	
	
	void Update () {

		if(plusJumpEnabled){
			timeToPlusJump -= Time.deltaTime;
			if(timeToPlusJump <= 0){
				plus.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, plusJumpY));
				AudioManager.playOneMove();
				timeToPlusJump = plusJumpInterval;
			}
		}

		if(glowAlphaChangeEnabled){
			glowAlpha +=  Time.deltaTime;
			// Maps sine from [-1,1] to an alpha in [0,1]; with glowAlphaSpeed 3.14 and 0.5 s
			// elapsed, sin is near 1 and alpha near 1.
			float alpha =(Mathf.Sin((glowAlpha)*glowAlphaSpeed)+1)/2;
			Color glowColor = glow.color;
			glowColor.a = alpha;
			glow.color = glowColor;
		}
	}

	public void onOneMoveLeft(){
		if(addMoveAvailable == true){
			glow.gameObject.SetActive(true);
			plus.SetActive(true);
			button.interactable = true;
			
			plusJumpEnabled = true;
			plus.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, plusJumpY));
			plus.transform.Translate(plusResetVector);

			timeToPlusJump = plusJumpInterval;
			glowAlphaChangeEnabled = true;
			AudioManager.playOneMove();
		}

	}

	public void onMovesButtonClick(){
		if (!adsDisabled) {
			if (Utils.checkForInternetConnection()) {
				addMoveAvailable = false;
				deactivate ();
				displayAds ();
			} else {
				// Without a connection the offer stays active, so the player can try again.
				NoInternetPopupController.display();
			}
		} else {
			addMoveAvailable = false;
			deactivate ();
			onAdsViewCompleted ();
		}
	}

	public void onNoMovesLeft(){
		deactivate ();
	}

	public void deactivate(){
		plusJumpEnabled = false;
		glow.gameObject.SetActive(false);
		plus.SetActive(false);
		button.interactable = false;
		glowAlphaChangeEnabled = false;
	}

	private void displayAds(){
		if (Advertisement.IsReady("rewardedVideo")) {
			var options = new ShowOptions { resultCallback = handleShowResult };
			Advertisement.Show("rewardedVideo", options);
		} 
	}

	/// <summary>
	/// Only a finished ad grants the move; a skipped or failed ad grants nothing, and the click has
	/// already withdrawn the offer.
	/// </summary>
	private void handleShowResult(ShowResult result){
		switch(result){
			case ShowResult.Finished:
				Debug.Log("The ad was successfully shown.");
				onAdsViewCompleted();
				break;
			case ShowResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;
			case ShowResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
		}
	}

	private void onAdsViewCompleted(){
		gameController.changeMoves(1);
		AudioManager.playMovesAdded();
	}
}
