// What the tests share: a fresh start of the game on its own data folder, the player's commands,
// and what the screen showed.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

class Game {
	readonly StringWriter screen = new StringWriter ();

	/// <summary>Starts the game at a scene on a new data folder; prefs are written before the start.</summary>
	internal Game (string scene = "Scenes/Logo", bool online = true, params (string key, object value)[] prefs) {
		string data = Path.Combine (Path.GetTempPath (), "totem-tests", Guid.NewGuid ().ToString ("N"));
		Environment.SetEnvironmentVariable ("GAME_DATA", data);
		Environment.SetEnvironmentVariable ("GAME_OFFLINE", null);
		Commands.start (null);
		Network.start (!online);
		UnityEngine.Random.generator = new System.Random (7);
		foreach (var p in prefs) {
			if (p.value is int) {
				PlayerPrefs.SetInt (p.key, (int)p.value);
			} else if (p.value is float) {
				PlayerPrefs.SetFloat (p.key, (float)p.value);
			} else {
				PlayerPrefs.SetString (p.key, (string)p.value);
			}
		}
		Runtime.screen = screen;
		Runtime.build (scene);
	}

	internal Game run (params string[] commands) {
		foreach (string c in commands) {
			Commands.run (c);
		}
		return this;
	}

	/// <summary>What the screen printed since the last call.</summary>
	internal string output () {
		string s = screen.ToString ();
		screen.GetStringBuilder ().Clear ();
		return s;
	}

	internal static T find<T> (string name) where T : Component {
		return Runtime.allObjects ().First (o => o.name == name).GetComponent<T> ();
	}

	internal static void noErrors () {
		Assert.Empty (Runtime.errors);
	}
}
