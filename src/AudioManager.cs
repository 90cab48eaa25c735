/*
 * Plays sound effects and the soundtrack. The on/off flags are static, so every instance and every
 * static play method shares them. getAudioManager finds the object tagged "AudioManager" once and
 * caches it, and each play method plays only while sound is on. Start keeps the first audio object
 * alive across scene loads, destroys later ones, and reads both flags from PlayerPrefs, where the
 * default of 1 means on. setSoundtrack loads its clip from Resources under "Audio/".
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static string SOUND_ON_OPTION_KEY = "net.prilenix.totemos.sound.on";
    public static string MUSIC_ON_OPTION_KEY = "net.prilenix.totemos.music.on";
    public static string MENU_SOUNDTRACK = "music_menu";
    public static string GAMEPLAY_SOUNDTRACK = "soundtrack";
    /// <summary>
    /// Starts as the menu track, so the first call to setSoundtrack(MENU_SOUNDTRACK) does nothing.
    /// </summary>
    private static string currentSoundtrack = MENU_SOUNDTRACK;

    public static GameObject globalAudio;

    public GameObject audio;
    public AudioSource soundtrack;
    public AudioSource buttonClick;
    public AudioSource menuSlide;
    public AudioSource groupSelect;
    public AudioSource groupDestroy;
    public AudioSource oneMove;
    public AudioSource movesAdded;

    private static bool musicOn;
    private static bool soundOn;
    private static AudioManager audioManager;
    public AudioClip[] emotions;

    public static AudioManager getAudioManager()
    {
        // The result is cached after the first successful lookup; it stays null while no object
        // carries the tag, and a play call then throws.
        if (audioManager == null)
        {
            GameObject audioManagerObject = GameObject.FindGameObjectWithTag("AudioManager");
            if (audioManagerObject != null) {
                audioManager = audioManagerObject.GetComponent<AudioManager>();
            }
        }
        return audioManager;
    }

    public static void playButtonClick()
    {
        if (soundOn)
        {
            getAudioManager().buttonClick.Play();
        }
    }

    public static void playMenuSlide()
    {
        if (soundOn)
        {
            getAudioManager().menuSlide.Play();
        }
    }

    public static void playGroupSelect()
    {
        if (soundOn)
        {
            getAudioManager().groupSelect.Play();
        }
    }

    public static void playGroupDestroy()
    {
        if (soundOn)
        {
            getAudioManager().groupDestroy.Play();
        }
    }

    public static void playOneMove()
    {
        if (soundOn)
        {
            getAudioManager().oneMove.Play();
        }
    }

    public static void playMovesAdded()
    {
        if (soundOn)
        {
            getAudioManager().movesAdded.Play();
        }
    }

    //region Initialize
    // Use this for initialization
    void Start()
    {
		if (audio != null) {
			DontDestroyOnLoad(audio);
			// A later instance destroys its own audio object and returns before reading the prefs,
			// leaving the first object and the static flags as they were.
			if (globalAudio != null) {
				Destroy (audio);
				return;
			} else {
				globalAudio = audio;
			}
		}
        // These instance setters write the static flags that the static play methods read.
        setSoundOn(PlayerPrefs.GetInt(SOUND_ON_OPTION_KEY, 1) == 1);
        setMusicOn(PlayerPrefs.GetInt(MUSIC_ON_OPTION_KEY, 1) == 1);
    }
    
    // Update is called once per frame
    void Update()
    {

    }
    // endregion

    public bool isSoundOn() {
        return soundOn;
    }

    public bool isMusicOn() {
        return musicOn;
    }

    public void setSoundOn(bool value) {
        soundOn = value;
    }

    public void setMusicOn(bool value) {
        // The soundtrack is started or stopped only when the flag actually changes, so repeating
        // the current setting has no effect.
        if (musicOn == value) {
            return;
        }
        musicOn = value;
        if (value) {
            soundtrack.Play();
        }
        else {
            soundtrack.Stop();
        }
    }

    public static void setSoundtrack(string soundtrack)
    {
        if (currentSoundtrack.Equals(soundtrack))
        {
            return;
        }
        // The new clip is assigned whatever the music flag says, but it plays only while music is
        // on.
        getAudioManager().soundtrack.Stop();
        // Loads the clip from Resources/Audio/<name>; if the asset is missing or is not an
        // AudioClip, the result is null.
        getAudioManager().soundtrack.clip = Resources.Load("Audio/" + soundtrack) as AudioClip;
        if (musicOn)
        {
            getAudioManager().soundtrack.Play();
        }
        currentSoundtrack = soundtrack;
    }

}
