/*
 * Pulses the alpha of the attached Graphic along a sine wave between minAlpha and maxAlpha, with
 * changeSpeed scaling the phase.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicAlphaAnimator : MonoBehaviour {
	private float time;
	public float changeSpeed;
	public float minAlpha;
	public float maxAlpha;
	private float range;
	private Graphic graphic;
	// Use this for initialization
	void Awake () {
		this.graphic = this.gameObject.GetComponent<Graphic>();
		this.range = maxAlpha - minAlpha;
	}

	// Update is called once per frame
	void Update () {
		this.time += Time.deltaTime * changeSpeed;
		// (sin+1)/2 spans 0 to 1, so at time 0 with bounds 0.2 and 1 the alpha is 0.6.
		float alpha = this.minAlpha + (Mathf.Sin (time)+1) / 2 * this.range;
		Color c = this.graphic.color;
		c.a = alpha;
		this.graphic.color = c;
	}
}
