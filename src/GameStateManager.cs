/*
 * Saves and restores a game in progress as a single PlayerPrefs string. saveState writes bracketed
 * sections in the order mainTotems[...]newTotems[...]score[...]moves[...]stats[...]. restoreState
 * pulls each section back out with a regex, parses the totem lists and stats, and recreates the
 * pieces through the GameController given to the constructor. A stored state is read once, because
 * restoreState overwrites it with the "null" marker before parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class GameStateManager {
	private GameController game;

	/// <summary>
	/// %object% is replaced by a section name, and group 1 captures up to the next ']', so section
	/// contents must not contain ']'.
	/// </summary>
	private string objectPattern = ".*%object%\\[([^\\]]*)\\].*";

	public const int TOTEM_STATE_NEW = 0;
	public const int TOTEM_STATE_NORMAL = 1;

	public GameStateManager(GameController gameController) {
		this.game = gameController;
	}

	public void saveState() {
		// Board totems are tagged with state 1 and pending totems with state 0, and restoreState
		// never reads the tag back.
		string mainTotemsStr = totemListToStr (getMainTotemList (), TOTEM_STATE_NORMAL);
		string newTotemsStr = totemListToStr (getNewTotemList (), TOTEM_STATE_NEW);
		mainTotemsStr = "mainTotems[" + mainTotemsStr + "]";
		newTotemsStr = "newTotems[" + newTotemsStr + "]";
		// The score is written with default string conversion and read back with float.Parse, e.g.
		// 12.5 gives "score[12.5]" and then 12.5f.
		string scoreStr = "score[" + game.score + "]";
		string movesStr = "moves[" + game.moves + "]";
		string statsStr = "stats[" + statsToStr(game.statsManager.achievementStats) + "]";
		string state = mainTotemsStr + newTotemsStr + scoreStr + movesStr + statsStr;
		PlayerPrefs.SetString("net.prilenix.totemos.state", state);
		Debug.Log (state);
	}

	public void resetState() {
		PlayerPrefs.SetString("net.prilenix.totemos.state", "null");
	}

	public bool restoreState() {
		string state = PlayerPrefs.GetString("net.prilenix.totemos.state", null);
		// Clearing before parsing means the stored state is consumed even if parsing below throws,
		// so it cannot be restored twice.
		resetState();
		Debug.Log (state);
		if (String.IsNullOrEmpty(state) || "null".Equals(state)) {
			Debug.Log ("NO STATE");
			return false;
		}
		string newTotemStr = extractObject (state, "newTotems");
		string mainTotemStr = extractObject (state, "mainTotems");
		string scoreStr = extractObject (state, "score");
		string movesStr = extractObject (state, "moves");
		List<Totem> mainTotems = deserializeTotemList(mainTotemStr);
		List<Totem> newTotems = deserializeTotemList(newTotemStr);
		float score = float.Parse(scoreStr);
		int moves = int.Parse(movesStr);
		string statsStr = extractObject (state, "stats");
		// Stats are optional: a state without a stats section yields null here, and the current
		// counters are left as they are.
		if (statsStr != null && !"null".Equals(statsStr)) {
			Dictionary<string, string> statsMap = Utils.parseParameters (statsStr);
			foreach (string key in statsMap.Keys) {
				game.statsManager.achievementStats[key] = long.Parse(statsMap[key]);
			}
		}
		// Only position and type are passed on, so the parsed px and py are unused; board totems
		// are generated with true, pending ones with false.
		foreach (Totem t in mainTotems) {
			Totem totem = game.generateNewTotem(t.posX, t.posY, true);
			game.setTotemType(totem, t.type);
		}
		foreach (Totem t in newTotems) {
			Totem totem = game.generateNewTotem(t.posX, t.posY, false);
			game.setTotemType(totem, t.type);
		}
		game.score = score;
		game.scoreText.setValue((int)score);
		game.moves = moves;
		game.changeMoves (0);
		return true;
	}

	private string totemToStr(Totem totem, int state) {
		if ( totem == null) {
			return "null";
		} else {
			Dictionary<string, string> fields = new Dictionary<string, string> ();
			fields.Add ("type", "" + totem.type);
			fields.Add ("posX", "" + totem.posX);
			fields.Add ("posY", "" + totem.posY);
			fields.Add ("state", "" + state);
			// Positions use the invariant culture, so the decimal separator matches the parsing in
			// getFloatField.
			fields.Add ("px", totem.transform.position.x.ToString (CultureInfo.InvariantCulture));
			fields.Add ("py", totem.transform.position.y.ToString (CultureInfo.InvariantCulture));
			return Utils.paramsToStr (fields);
		}
	}

	private string totemListToStr(List<Totem>list, int state) {
		String[] listStr = new String[list.Count];
		int c = 0;
		foreach (Totem totem in list) {
			string totemStr = totemToStr(totem, state);
			listStr[c++] = totemStr;
		}
		// An empty list gives an empty string, e.g. "mainTotems[]", which deserializeObjectList
		// turns back into an empty list.
		return string.Join(",", listStr);
	}

	private List<Totem> getMainTotemList() { 
		List<Totem> totems = new List<Totem>();
		Totem totem;
		Totem[,] totemArray = game.totems;
		int colsCount = totemArray.GetLength(0);
		int rowsCount = totemArray.GetLength(1);
		// The array is indexed [column, row]: dimension 0 counts columns and dimension 1 counts
		// rows.
		for (int i = 0; i < colsCount; i++) {
			for (int j = 0; j < rowsCount; j++) {
				totem = totemArray[i, j];
				// A piece that moved down may still stand in the cell it left; it is written at its own cell only.
				if (totem != null && !totem.destroyed && totem.posY == j) {
					totems.Add(totem);
				}
			}
		}
		return totems;
	}

	private List<Totem> getNewTotemList() { 
		List<Totem> totems = new List<Totem>();
		Totem totem;
		Totem[,] totemArray = game.newTotems;
		int colsCount = totemArray.GetLength(0);
		int rowsCount = totemArray.GetLength(1);
		for (int i = 0; i < colsCount; i++) {
			for (int j = 0; j < rowsCount; j++) {
				totem = totemArray[i, j];
				if (totem != null) {
					totems.Add(totem);
				}
			}
		}
		return totems;
	}


	private string extractObject(string state, string name) {
		Regex regexp = new Regex (this.objectPattern.Replace ("%object%", name));
		if (regexp.IsMatch (state)) {
			// The leading and trailing .* make Replace swap the whole input for group 1, e.g.
			// "score" on "...newTotems[]score[12]moves[7]..." returns "12".
			return regexp.Replace (state, "$1");
		}
		return null;
	}

	private List<Dictionary<string, string>> deserializeObjectList(string data) {
		if (data == null) {
			return null;
		}
		string[] os = data.Split (',');
		List<Dictionary<string, string>> deserializedList = new List<Dictionary<string, string>>();
		foreach (string o in os) {
			// Entries written as "null" by totemToStr, and empty entries, are dropped.
			if (!"null".Equals (o) && !String.IsNullOrEmpty (o)) {
				deserializedList.Add (Utils.parseParameters (o));
			}
		}
		return deserializedList;
	}

	private List<Totem> deserializeTotemList(string listStr) {
		List<Totem> totems = new List<Totem> ();
		List<Dictionary<string, string>> dList = deserializeObjectList (listStr);
		foreach (Dictionary<string, string> d in dList) {
			if (!"null".Equals( d)) {
				totems.Add (deserializeTotem (d));
			}
		}
		return totems;
	}

	private Totem deserializeTotem(Dictionary<string, string> fields) {
		return new Totem() {
			type = this.getIntField(fields, "type"), 
				posX = this.getIntField(fields, "posX"),
				posY = this.getIntField(fields, "posY"),
				px = this.getFloatField(fields, "px"),
				py = this.getFloatField(fields, "py")};
	}

	private int getIntField(Dictionary<string, string> fields, string name) {
		// A missing field becomes 0 rather than an error, but a present non-numeric value still
		// throws from int.Parse.
		return fields.ContainsKey (name) ? int.Parse (fields [name]) : 0;
	}

	private float getFloatField(Dictionary<string, string> fields, string name) {
		return fields.ContainsKey (name) ? float.Parse (fields [name], CultureInfo.InvariantCulture) : 0f;
	}

	private string statsToStr(Dictionary<string, long> stats) {
		string res = string.Empty;
		foreach (string key in stats.Keys) {
			// E.g. {a:3, b:5} builds "a=3;b=5;" and TrimEnd removes the final ';'; an empty
			// dictionary gives "".
			string nextStat = key + "=" + stats [key] + ";";
			res += nextStat;
		}
		return res.TrimEnd (';');
	}
}
