/*
 * Plays a logo splash by animating the alpha of a fader image and then opens the start screen. The
 * fader starts opaque, clears over fadeDuration, stays clear for holdDuration and turns opaque
 * again, after which the start screen is loaded once. A click loads it straight away and stops the
 * sequence.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoPlayer : MonoBehaviour {

    public float fadeDuration;
    public float holdDuration;
    private float fadeTime;
    private float fadeSpeed;
    private int phase;
    public Image fader;
    /// <summary>
    /// Left at the int default of 0, which keeps it distinct from the other phases.
    /// </summary>
    private int PHASE_FADE_IN;
    private int PHASE_HOLD = 1;
    private int PHASE_FADE_OUT = 2;
    private int PHASE_ENDED = 3;
    private bool active = true;

    // Use this for initialization
    void Awake() {
        fadeTime = fadeDuration;
        // This is the alpha change per second, so a full fade takes fadeDuration; for 0.5 seconds,
        // alpha moves by 2 per second.
        fadeSpeed = 1 / fadeDuration;
        Color c = fader.color;
        c.a = 1;
        fader.color = c;
        phase = PHASE_FADE_IN;
    }

    // Update is called once per frame
    void Update() {
        if (!active) {
            return;
        }
        if (phase == PHASE_FADE_IN) {
            if (fadeTime > 0) {
                Color c = fader.color;
                c.a -= Time.deltaTime * fadeSpeed;
                fader.color = c;
                fadeTime -= Time.deltaTime;
            } else {
                phase = PHASE_HOLD;
                fadeTime = holdDuration;
            }
        } else if (phase == PHASE_HOLD) {
            if (fadeTime > 0) {
                fadeTime -= Time.deltaTime;
            } else {
                phase = PHASE_FADE_OUT;
                fadeTime = fadeDuration;
            }
        } else if (phase == PHASE_FADE_OUT) {
            if (fadeTime > 0) {
                Color c = fader.color;
                c.a += Time.deltaTime * fadeSpeed;
                fader.color = c;
                fadeTime -= Time.deltaTime;
            } else {
                phase = PHASE_ENDED;
                GameManager.loadStartScreenStatic();
            }
        }
    }
    public void onClick() {
        // Stops Update so the timed sequence cannot load the start screen a second time.
        active = false;
        GameManager.loadStartScreenStatic();
    }
}
