/*
 * Copies one string into every child Text component, looking them up on the first setText call and
 * reusing that array afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiLayerText : MonoBehaviour {

	Text[] layers;
	public string text;




	// Use this for initialization
	void Start () {

	}

	public void setText(string text){
		this.text = text;

		if (layers == null) {
			layers = gameObject.GetComponentsInChildren<Text>();
		}

		foreach (Text layer in layers) {
			layer.text = text;
		}
	}
}
