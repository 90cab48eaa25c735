/*
 * Backs the options popup: on each enable it reads sound and music state from AudioManager and
 * start moves from PlayerPrefs, remembering the audio state it found. Audio toggles apply live;
 * Close restores the remembered audio state, while OK writes sound, music and start moves to
 * PlayerPrefs. Start-move edits take effect only through OK.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsController : MonoBehaviour {

	public GameObject soundIndicator;
	public GameObject musicIndicator;

	public Text startMovesText;

	public float startY;
	public GameObject popupHolder;


	public AudioManager audioManager;

	private bool soundOn;
	private bool musicOn;

	private bool oldSoundOn;
	private bool oldMusicOn;

	private int startMoves;



	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable(){
		audioManager = AudioManager.getAudioManager();

		soundOn = audioManager.isSoundOn();
		musicOn = audioManager.isMusicOn();

		// Snapshot used by resetOptions so Close can undo live audio toggles.
		oldMusicOn = musicOn;
		oldSoundOn = soundOn;

		soundIndicator.SetActive (!soundOn);
		musicIndicator.SetActive (!musicOn);

		startMoves = PlayerPrefs.GetInt (GameController.START_MOVES_COUNT_PARAM_KEY, GameController.DEF_START_MOVES);
		startMovesText.text = "" + startMoves;
	}

	public void onToggleMusicClick(){
		AudioManager.playButtonClick();
		musicOn = !musicOn;

		musicIndicator.SetActive (!musicOn);

		audioManager.setMusicOn(musicOn);
	}

	public void onToggleSoundClick(){
		AudioManager.playButtonClick();
		soundOn = !soundOn;

		soundIndicator.SetActive (!soundOn);

		audioManager.setSoundOn(soundOn);
	}

	public void onCloseClick(){
		AudioManager.playButtonClick();

		resetOptions ();

		hide ();
	}

	public void onOKClick(){
		AudioManager.playButtonClick();

		PlayerPrefs.SetInt (AudioManager.SOUND_ON_OPTION_KEY, soundOn ? 1 : 0);
		PlayerPrefs.SetInt (AudioManager.MUSIC_ON_OPTION_KEY, musicOn ? 1 : 0);
		PlayerPrefs.SetInt (GameController.START_MOVES_COUNT_PARAM_KEY, startMoves);
		// Extra key set to 1 beside the start-move count whenever OK saves it.
		PlayerPrefs.SetInt (GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 1);


		hide ();
	}

	private void resetOptions(){
		audioManager.setSoundOn(oldSoundOn);
		audioManager.setMusicOn(oldMusicOn);
	}

	public void display(){
		popupHolder.SetActive(true);

		transform.position = new Vector3(transform.position.x, startY);
		gameObject.SetActive(true);
		AudioManager.playMenuSlide ();
	}

	public void hide(){
		popupHolder.SetActive(false);
		AudioManager.playMenuSlide ();
	}

	public void onStartMovesChange(int dir){
		if (dir == 0) {
			startMoves = GameController.DEF_START_MOVES;
			startMovesText.text = ""+startMoves;
		} else {
			startMoves += dir;
			// A step that would reach zero or below is undone: from 1 with dir -1, the count
			// becomes 0 and reverts to 1.
			startMoves = startMoves > 0 ? startMoves : startMoves-dir;

		}
		startMovesText.text = "" + startMoves;
	}

	/// <summary>
	/// The popup deactivates itself when it slides into the object named PopupReset.
	/// </summary>
	void OnCollisionEnter2D(Collision2D collision){
		if("PopupReset".Equals(collision.gameObject.name)){
			gameObject.SetActive(false);
		}
	}
}
