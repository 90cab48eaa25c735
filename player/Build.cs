// What a scene asset holds, made in code: the helpers the scene builders make objects with.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Build {
	static readonly List<Component> toLocalize = new List<Component> ();

	internal static GameObject obj (string name, Transform parent = null, float x = 0, float y = 0, bool active = true) {
		var go = new GameObject (name);
		go.transform.SetParent (parent, false);
		go.transform.localPosition = new Vector3 (x, y, 0);
		go.SetActive (active);
		return go;
	}

	internal static T add<T> (string name, Transform parent = null, float x = 0, float y = 0, bool active = true) where T : Component {
		return obj (name, parent, x, y, active).AddComponent<T> ();
	}

	internal static RectTransform rect (string name, Transform parent, float width, float height, float x = 0, float y = 0) {
		var go = new GameObject (name, typeof (RectTransform));
		go.transform.SetParent (parent, false);
		go.transform.localPosition = new Vector3 (x, y, 0);
		((RectTransform)go.transform).sizeDelta = new Vector2 (width, height);
		return (RectTransform)go.transform;
	}

	internal static Text text (string name, Transform parent, string value = "", bool active = true) {
		Text t = add<Text> (name, parent, 0, 0, active);
		t.text = value;
		if (value.StartsWith ("%")) {
			toLocalize.Add (t);
		}
		return t;
	}

	/// <summary>A MultiLayerText with one Text layer under it, both showing value.</summary>
	internal static MultiLayerText layered (string name, Transform parent, string value = "") {
		MultiLayerText m = add<MultiLayerText> (name, parent);
		m.text = value;
		text (name + "Layer", m.transform, value);
		return m;
	}

	internal static Image image (string name, Transform parent, Sprite sprite = null, bool active = true) {
		Image i = add<Image> (name, parent, 0, 0, active);
		i.sprite = sprite;
		return i;
	}

	/// <summary>A button with its label; a tap is a send to the object that holds the handler.</summary>
	internal static Button button (string name, Transform parent, string label) {
		Button b = add<Button> (name, parent);
		b.targetGraphic = b.gameObject.AddComponent<Image> ();
		text (name + "Label", b.transform, label);
		return b;
	}

	internal static BoxCollider2D box (string name, Transform parent, float x, float y, float width, float height, bool active = true) {
		BoxCollider2D c = add<BoxCollider2D> (name, parent, x, y, active);
		c.size = new Vector2 (width, height);
		return c;
	}

	internal static AudioSource sound (string name, Transform parent, string clip) {
		AudioSource s = add<AudioSource> (name, parent);
		s.clip = Resources.Load<AudioClip> ("Audio/" + clip);
		return s;
	}

	internal static Sprite sprite (string sheet, int index) {
		return Resources.LoadAll<Sprite> ("sprite-sheets/" + sheet) [index];
	}

	internal static RuntimeAnimatorController clips (float length) {
		return new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { length = length } } };
	}

	/// <summary>
	/// A popup that slides: a body resting on its shelf at startY; when the shelf goes, it falls
	/// onto PopupReset. The popup starts hidden.
	/// </summary>
	internal static GameObject popup (string name, float x, out GameObject shelf) {
		GameObject go = obj (name, null, x, 5, false);
		go.AddComponent<Rigidbody2D> ();
		go.AddComponent<BoxCollider2D> ();
		shelf = box (name + "Shelf", null, x, 4, 1, 1, false).gameObject;
		return go;
	}

	internal static PopupController popupController (string name, float x) {
		GameObject shelf;
		PopupController p = popup (name, x, out shelf).AddComponent<PopupController> ();
		p.startY = 5;
		p.popupHolder = shelf;
		return p;
	}

	/// <summary>The object named PopupReset that popups fall onto when they slide away.</summary>
	internal static void popupReset () {
		box ("PopupReset", null, 0, -40, 400, 1);
	}

	internal static GameObject camera () {
		GameObject go = obj ("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera> ();
		return go;
	}

	/// <summary>The music and sound object, tagged AudioManager, and its sources.</summary>
	internal static AudioManager audio (string soundtrack) {
		GameObject go = obj ("Audio");
		go.tag = "AudioManager";
		AudioManager a = go.AddComponent<AudioManager> ();
		a.audio = go;
		a.soundtrack = sound ("Soundtrack", go.transform, soundtrack);
		a.buttonClick = sound ("ButtonClick", go.transform, "button_click");
		a.menuSlide = sound ("MenuSlide", go.transform, "menu_slide");
		a.groupSelect = sound ("GroupSelect", go.transform, "group_select");
		a.groupDestroy = sound ("GroupDestroy", go.transform, "group_destroy");
		a.oneMove = sound ("OneMove", go.transform, "one_move");
		a.movesAdded = sound ("MovesAdded", go.transform, "moves_added");
		a.emotions = new[] { "emotion_yawn", "emotion_cough", "emotion_look", "emotion_sleep" }.Select (c => Resources.Load<AudioClip> ("Audio/" + c)).ToArray ();
		return a;
	}

	/// <summary>What every screen starts with: the language manager first, so its texts are loaded before the others start, the camera and the audio.</summary>
	internal static LanguageManager screen (string soundtrack) {
		toLocalize.Clear ();
		LanguageManager language = add<LanguageManager> ("LanguageManager");
		camera ();
		audio (soundtrack);
		return language;
	}

	/// <summary>Hands the language manager every %KEY% text made since.</summary>
	internal static void localize (LanguageManager language) {
		language.autoLocalize = toLocalize.Select (c => c.gameObject).ToArray ();
	}
}
