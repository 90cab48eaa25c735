/*
 * Moves a score label upward and fades its alpha every frame, at per-second rates set by
 * motionSpeed and fadeSpeed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TotemScoreController : UnityEngine.MonoBehaviour {

	public float motionSpeed;

	public float fadeSpeed;

	Text text;

	void Start () {
		text = GetComponent<Text>();
	}
	
	void Update () {
		transform.Translate(new Vector3(0, Time.deltaTime * motionSpeed));

		Color c = text.color;
		c.a -= Time.deltaTime * fadeSpeed;
		text.color = c;
	}
}
