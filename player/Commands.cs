// The player's commands: what a phone would do, typed one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using Facebook.Unity.Example;
using UnityEngine;
using UnityEngine.UI;

static class Commands {
	static bool booted;

	/// <summary>Boots the engine stand-in once a process, drops what a run before left and opens the first scene, if one is named.</summary>
	internal static void start (string scene) {
		if (!booted) {
			Runtime.boot ();
			booted = true;
		}
		Runtime.reset ();
		Scenes.register ();
		if (scene != null) {
			Runtime.build (scene);
		}
	}

	/// <summary>Runs one command; false when the program should end.</summary>
	internal static bool run (string line) {
		string[] words = line.Trim ().Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		switch (words [0]) {
		case "wait":
			Runtime.run (float.Parse (words [1], CultureInfo.InvariantCulture));
			break;
		case "send":
			GameObject target = findTarget (words [1]);
			if (target == null) {
				Runtime.screen.WriteLine ("no active object " + words [1]);
			} else if (target.GetComponent<Button> () != null && !target.GetComponent<Button> ().interactable) {
				Runtime.screen.WriteLine (words [1] + " can't be tapped");
			} else if (returnsValue (target, words [2]) || !Runtime.send (target, words [2], words.Length > 3 ? string.Join (" ", words.Skip (3)) : null)) {
				Runtime.screen.WriteLine (words [1] + " has no " + words [2] + " that returns nothing, as a tap's handler does");
			}
			Runtime.frame ();
			break;
		case "mouse":
			Input.mouse = new Vector3 (float.Parse (words [1], CultureInfo.InvariantCulture), float.Parse (words [2], CultureInfo.InvariantCulture), 0);
			break;
		case "pause":
			callActive<MonoBehaviour> ("OnApplicationPause", true);
			Runtime.frame ();
			break;
		case "scene":
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (words [1]);
			Runtime.frame ();
			break;
		case "gui":
			string[] parts = line.Trim ().Substring (3).Split ('|');
			if (parts.Length > 1) {
				MenuBase.typed [parts [0].Trim ()] = parts [1].Trim ();
			} else {
				MenuBase.click = parts [0].Trim ();
			}
			callActive<MenuBase> ("OnGUI");
			Runtime.frame ();
			break;
		case "show":
			show ();
			break;
		case "quit":
			return false;
		default:
			Runtime.screen.WriteLine ("unknown command " + words [0]);
			break;
		}
		return true;
	}

	/// <summary>Calls a method on every behaviour of type T on an active object.</summary>
	static void callActive<T> (string method, params object[] args) where T : MonoBehaviour {
		foreach (T b in Runtime.allObjects ().Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<T> ()).ToList ()) {
			Runtime.call (b, method, args);
		}
	}

	/// <summary>True when a behaviour of the object has a method of that name that returns a value: no button or touch is wired to one.</summary>
	static bool returnsValue (GameObject target, string method) {
		return target.components.OfType<MonoBehaviour> ().Any (b => Runtime.methodsOf (b.GetType (), method).Any (m => m.ReturnType != typeof (void)));
	}

	/// <summary>
	/// The active object of that name, else an inactive one (a button reaches a hidden handler too);
	/// NAME#N picks the N-th of several active objects that share a name.
	/// </summary>
	static GameObject findTarget (string name) {
		string[] parts = name.Split ('#');
		if (parts.Length > 1) {
			return Runtime.allObjects ().Where (o => o.name == parts [0] && o.activeInHierarchy).ElementAtOrDefault (int.Parse (parts [1]) - 1);
		}
		return Runtime.find (name, true);
	}

	/// <summary>Prints each active object that shows a text or a sprite, with its name.</summary>
	static void show () {
		Runtime.screen.WriteLine ("--- " + Runtime.sceneName);
		foreach (GameObject o in Runtime.allObjects ().Where (o => o.activeInHierarchy)) {
			string shown = null;
			Text text = o.GetComponent<Text> ();
			Image image = o.GetComponent<Image> ();
			SpriteRenderer sprite = o.GetComponent<SpriteRenderer> ();
			if (text != null && text.enabled && text.text != string.Empty) {
				shown = text.text;
			} else if (image != null && image.enabled && image.sprite != null) {
				shown = "[" + image.sprite.name + "]" + (image.color.a < 0.5f ? " greyed" : string.Empty);
			} else if (sprite != null && sprite.enabled && sprite.sprite != null) {
				shown = "[" + sprite.sprite.name + "]";
			}
			Button button = o.GetComponent<Button> ();
			if (shown != null) {
				Runtime.screen.WriteLine (o.name + ": " + shown + (button != null && !button.interactable ? " (can't be tapped)" : string.Empty));
			}
		}
	}
}
