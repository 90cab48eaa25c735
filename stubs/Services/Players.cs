// Stand-in for what the game services hold: the players, their best scores, photos and unlocked
// achievements, read from players.txt beside the binaries or the file GAME_PLAYERS names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	internal class Player {
		internal string id;
		internal string name;
		internal long? score;
		internal string icon;
		internal readonly Dictionary<string, long> achievements = new Dictionary<string, long> ();
	}

	internal static class Players {
		static List<Player> list;

		internal static void reload () {
			list = null;
		}

		/// <summary>One player a line: id=…;name=…;score=…;icon=…;achievements=id@millis,…; the id local is this device's player.</summary>
		internal static List<Player> all {
			get {
				if (list == null) {
					string file = Environment.GetEnvironmentVariable ("GAME_PLAYERS");
					file = string.IsNullOrEmpty (file) ? Path.Combine (AppContext.BaseDirectory, "players.txt") : file;
					list = new List<Player> ();
					foreach (string line in File.ReadAllLines (file).Where (l => l.Contains ("=") && !l.StartsWith ("#"))) {
						var fields = line.Split (';').Select (f => f.Split (new[] { '=' }, 2)).ToDictionary (f => f [0].Trim (), f => f.Length > 1 ? f [1].Trim () : string.Empty);
						Func<string, string> get = k => fields.ContainsKey (k) && fields [k] != string.Empty ? fields [k] : null;
						var p = new Player { id = get ("id"), name = get ("name"), icon = get ("icon") };
						p.score = get ("score") != null ? long.Parse (get ("score")) : (long?)null;
						foreach (string a in (get ("achievements") ?? string.Empty).Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
							p.achievements [a.Split ('@') [0]] = long.Parse (a.Split ('@') [1]);
						}
						list.Add (p);
					}
				}
				return list;
			}
		}

		internal static Player me { get { return all.First (p => p.id == "local"); } }

		internal static Player byId (string id) {
			return all.FirstOrDefault (p => p.id == id);
		}

		/// <summary>The players who hold a score, best first.</summary>
		internal static List<Player> ranked {
			get { return all.Where (p => p.score != null).OrderByDescending (p => p.score).ToList (); }
		}

		/// <summary>One-based; 0 for a player who holds no score.</summary>
		internal static int rankOf (Player p) {
			return ranked.IndexOf (p) + 1;
		}

		/// <summary>Keeps the best score the local player sent.</summary>
		internal static void report (long score) {
			if (me.score == null || score > me.score) {
				me.score = score;
			}
		}

		/// <summary>The service's own leaderboard screen.</summary>
		internal static void print () {
			Runtime.screen.WriteLine ("[leaderboard]");
			foreach (Player p in ranked) {
				Runtime.screen.WriteLine (rankOf (p) + ". " + p.name + " " + p.score + (p == me ? " (you)" : string.Empty));
			}
		}
	}
}
