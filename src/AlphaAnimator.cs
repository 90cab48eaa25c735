/*
 * Pulses the alpha of the Image on the same GameObject between 0 and 1 on every frame, following a
 * sine of the accumulated time.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaAnimator : MonoBehaviour {

    private bool glowAlphaChangeEnabled = true;
    private float glowAlpha;
    public float glowAlphaSpeed;
    private bool adsDisabled;
    private Image glow;

	// Use this for initialization
	void Start () {
        glow = gameObject.GetComponent<Image>();
    }
	
	// Update is called once per frame
	void Update () {
        if (glowAlphaChangeEnabled) {
            glowAlpha += Time.deltaTime;
            // The sine is moved from [-1, 1] into [0, 1], and one full cycle takes 2π /
            // glowAlphaSpeed seconds, so a speed of π gives a 2-second pulse.
            float alpha = (Mathf.Sin(glowAlpha * glowAlphaSpeed) + 1) / 2.0f;
            Color color = glow.color;
            color.a = alpha;
            glow.color = color;
        }

    }
}
