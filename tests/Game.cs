// What the tests share: a fresh start of the game on its own data folder, the player's commands,
// and what the screen showed.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

class Game {
	readonly StringWriter screen = new StringWriter ();
	readonly StringWriter log = new StringWriter ();
	internal readonly string data;

	/// <summary>Starts the game at a scene on a new data folder; prefs are written before the start.</summary>
	internal Game (string scene = "Scenes/Logo", bool online = true, params (string key, object value)[] prefs)
		: this (Path.Combine (Path.GetTempPath (), "totem-tests", Guid.NewGuid ().ToString ("N")), scene, online, prefs) {
	}

	/// <summary>Starts the game again on the data folder of an earlier start.</summary>
	internal Game (string data, string scene, bool online, params (string key, object value)[] prefs) {
		this.data = data;
		restartStatics ();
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
		Console.SetError (log);
		Runtime.build (scene);
	}

	static Dictionary<FieldInfo, object> statics;

	/// <summary>The game's static fields as a new process has them: taken at the first start, put back at each.</summary>
	static void restartStatics () {
		var fields = typeof (GameController).Assembly.GetTypes ().Where (t => !t.IsGenericTypeDefinition)
			.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where (f => !f.IsLiteral && !f.IsInitOnly);
		if (statics == null) {
			statics = fields.ToDictionary (f => f, f => f.GetValue (null));
		}
		foreach (var s in statics) {
			s.Key.SetValue (null, s.Value);
		}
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

	/// <summary>What the game logged since the last call.</summary>
	internal string logged () {
		string s = log.ToString ();
		log.GetStringBuilder ().Clear ();
		return s;
	}

	/// <summary>The players file the game services hold from the next start on: one player a line.</summary>
	internal static void players (IEnumerable<string> lines) {
		string file = Path.GetTempFileName ();
		File.WriteAllLines (file, lines);
		Environment.SetEnvironmentVariable ("GAME_PLAYERS", file);
	}

	/// <summary>Whether an object of that name is active.</summary>
	internal static bool shown (string name) {
		return Runtime.allObjects ().Any (o => o.name == name && o.activeInHierarchy);
	}

	internal static T find<T> (string name) where T : Component {
		return Runtime.allObjects ().First (o => o.name == name).GetComponent<T> ();
	}

	internal static void noErrors () {
		Assert.Empty (Runtime.errors);
	}

	/// <summary>Runs the steps on a phone set to a culture that writes "1,5" and "12.30".</summary>
	internal static void inFinnish (Action steps) {
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo ("fi-FI");
		try {
			steps ();
		} finally {
			CultureInfo.CurrentCulture = before;
		}
	}
}
