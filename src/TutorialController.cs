/*
 * Shows a tutorial popup with several steps. Each click advances one step, swaps the current frame
 * and highlighted object, and loads localized text. The last click hides the popup and stores
 * completion under a key suffixed with tutorialName. While it is shown,
 * PopupController.popupActive is set, which blocks taps on pieces.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : UnityEngine.MonoBehaviour {

	public const string TUTORIAL_COMPLETED_PARAM_KEY = "net.prilenix.totemos.tutorial.completed";

	public int steps;

	public GameObject[] frames;
	
	public GameObject[] activateObjects;

	public Text mainText;
	public Text continueText;

	public string tutorialName;

	public float alphaSpeed;
	public float minAlpha;
	public float maxAlpha;
	
	int curStep = 0;

	int alphaDir = -1;

	void Start () {
		display();
	}

	void Update () {
		Color c = continueText.color;
		c.a += alphaSpeed * alphaDir * Time.deltaTime;
		continueText.color = c;
		// Reverses the pulse at each bound. Alpha can overshoot a bound by one frame's step.
		if ((alphaDir == 1 && c.a >= maxAlpha) || (alphaDir == -1 && c.a <= minAlpha)) {
			alphaDir = -alphaDir;
		}
	}

	public void display() {

		PopupController.popupActive = true;

		gameObject.SetActive(true);
		
		curStep = 0;
		displayCurStep();


	}

	public void hide() {

		gameObject.SetActive(false);

		PopupController.popupActive = false;
	}

	public void onClick() {

		// With steps = 3, clicks move the step from 0 to 1 to 2, and the third click completes the
		// tutorial.
		if (curStep+1 < steps) {
			curStep ++;
			displayCurStep();
		} else {
			onCompleted();
		}

	}

	void displayCurStep() {

		if (curStep > 0 && frames.Length > curStep-1 && frames[curStep-1] != null) {
			frames[curStep-1].SetActive(false);
		}
		
		if (frames.Length > curStep && frames[curStep] != null) {
			frames[curStep].SetActive(true);
		}
		
		if (curStep > 0 && activateObjects.Length > curStep-1 && activateObjects[curStep-1] != null) {
			activateObjects[curStep-1].SetActive(false);
		}

		if (activateObjects.Length > curStep && activateObjects[curStep] != null) {
			activateObjects[curStep].SetActive(true);
		}

		// The key is built from the name and the step: tutorialName Store at step 1 gives
		// TutorialTextStore1.
		mainText.text = LanguageManager.getLocalizedStringByKey("TutorialText" + tutorialName + curStep);
	}

	void onCompleted() {

		hide();

		PlayerPrefs.SetInt(TUTORIAL_COMPLETED_PARAM_KEY + tutorialName, 1);
	}

	public bool isCompleted() {
		return PlayerPrefs.GetInt(TUTORIAL_COMPLETED_PARAM_KEY + tutorialName, 0) == 1;
	}
}
