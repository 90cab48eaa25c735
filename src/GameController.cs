/*
 * Runs one round of a tap-to-match board, a TOTEM_X_COUNT by TOTEM_Y_COUNT grid of Totem pieces.
 * The first tap on a piece marks its same-type group, found by flood fill over edge neighbours,
 * and a tap on a marked piece destroys the group. A destroy spends a move, scores the group,
 * checks it for line, angle and quad figures, and spawns replacement pieces stacked above their
 * columns. Start builds the grid or restores saved state through GameStateManager and loads score
 * multipliers from PlayerPrefs, while Update counts down to idle group animations. After each
 * destroy, coroutines wait and end the round when moves or matches run out, and endLevel then
 * shows results and achievements.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Start moves written to PlayerPrefs on first run and used when no count is stored.
	/// </summary>
	public const int DEF_START_MOVES = 10;

	public static string START_MOVES_COUNT_PARAM_KEY = "net.prilenix.totemos.start.moves";
	public static string HIGHSCORE_PARAM_KEY = "net.prilenix.totempuzzle.highscore";

	/// <summary>
	/// Static, so they are shared by every GameController; they serialize access to the grid, the
	/// per-column last pieces, the marked set and the move count.
	/// </summary>
	private static readonly object _matrixLocker = new object ();
	private static readonly object _lastNewTotemsLocker = new object ();
	private static readonly object _toDestroyLocker = new object ();
	private static readonly object _movesLocker = new object ();

	/// <summary>
	/// SELECTED_BASE is the offset in totemTypes from a type's normal sprite to its selected
	/// sprite, so the sheet needs at least TOTEM_TYPE_COUNT + SELECTED_BASE sprites.
	/// </summary>
	public int TOTEM_X_COUNT;
	public int TOTEM_Y_COUNT;
	public int TOTEM_TYPE_COUNT;
	public int SELECTED_BASE;
	public float horizontalSpacing;
	public float newTotemYSpacing;

	/// <summary>
	/// Idle delays in whole seconds; the int Random.Range excludes its maximum, so the first wait
	/// is 3 to 14 s and later ones 3 to 29 s.
	/// </summary>
	public static int MIN_ANIMATION_DELAY = 3;
	public static int MAX_ANIMATION_DELAY = 30;
	public static int MAX_START_ANIMATION_DELAY = 15;
	private float stateChangeInterval = 3f;
	private int stateChangeAttempts = 5;

	public Transform wall;
	public GameObject doorTrigger;
	public Transform positionTriggers;

	/// <summary>
	/// Grid indexed [x, y]; newTotems holds replacement pieces per column in creation order, and
	/// newTotemIndexes gives each column's next free slot.
	/// </summary>
	public Totem[,] totems;
	private int[] newTotemIndexes;
	public Totem[,] newTotems;
	private Sprite[] totemTypes;
	public GameObject totemPrefab;
	public MultiLayerText movesText;
	public CounterDisplay scoreText;

	public string totemSpriteSheetName;

	/// <summary>
	/// toDestroy is the current selection; animated collects pieces flagged for idle animation so
	/// resetAnimatedGroup can restore them.
	/// </summary>
	private HashSet<Totem> toDestroy = new HashSet<Totem> ();
	private HashSet<Totem> animated = new HashSet<Totem>();
	private List<Totem> groups = new List<Totem> ();
	private List<LinearGroup> linearGroupsH = new List<LinearGroup> ();
	private List<LinearGroup> linearGroupsV = new List<LinearGroup> ();

	public int moves;
	private int totemsDestroyed;
	public float score;
	/// <summary>
	/// Position of the piece that was tapped to mark the current group; null after a destroy.
	/// </summary>
	private Vector2i lastMarkedPosition;
	/// <summary>
	/// Latest piece spawned in each column; new pieces are placed relative to its height so they
	/// stack.
	/// </summary>
	private Totem[] lastNewTotems;
	/// <summary>
	/// Local y of each child of positionTriggers, indexed by the number in that child's name.
	/// </summary>
	private float[] triggerPositions;
	private int lastDestroyedCount;

	public bool levelEnded;

	public StatsManager statsManager;
	public AchievementsManager achievementsManager;
	public GameObject achievementPrefab;
	public MovesDisplayController movesDisplay;
	public RoundResultsController roundResults;
	public RoundResultsController roundResultsAchievements;

	public Text groupSizeText;

	public TutorialController tutorial;

	private Dictionary<int, float> typeMultipliers;
	private Dictionary<int, float> groupSizeMultipliers;
	private float leagueMultiplier;
	private int prevHighScore;

	public Animator highScoreAnimation;

	private float timeToStateChange = 0F;
	private AchievementImageProvider achievementImageProvider = new AchievementImageProvider ();
	public bool shareAchievement;
	private bool fieldAnimationEnabled;
	private bool highScoreAchieved;

	public PopupController pausePopup;

	private bool stateSaved;

	//MB

	void Awake ()
	{
		Application.targetFrameRate = 60;
	}

	private void deactivateResultsPopups ()
	{
		roundResults.popup.deactivate ();
		roundResultsAchievements.popup.deactivate ();
	}

	// Use this for initialization
	void Start ()
	{
		statsManager.onCurScoreChanged (0);

		prevHighScore = PlayerPrefs.GetInt (HIGHSCORE_PARAM_KEY, 0);

		PopupController.popupActive = false;

		totems = new Totem[TOTEM_X_COUNT, TOTEM_Y_COUNT];
		newTotems = new Totem[TOTEM_X_COUNT, TOTEM_Y_COUNT];
		lastNewTotems = new Totem[TOTEM_X_COUNT];

		var triggerCount = positionTriggers.childCount;
		triggerPositions = new float[triggerCount];
		for (var i = 0; i < triggerCount; i++) {
			var trigger = positionTriggers.GetChild (i);
			// Child names must be the integers 0 to childCount - 1; any other name makes Parse
			// throw or the index run out of range.
			triggerPositions [int.Parse (trigger.name)] = trigger.localPosition.y;
		}

		totemTypes = Resources.LoadAll<Sprite> ("sprite-sheets/" + totemSpriteSheetName);

		// Runs before the restore so that newTotemIndexes and newTotems exist by the time the
		// state is restored.
		resetNewTotems ();

		bool stateRestored = new GameStateManager (this).restoreState ();

		if (!stateRestored) {
			initTotems ();
			// The ".initialized" flag writes the default start moves only once, so any later
			// stored count is left untouched.
			if (PlayerPrefs.GetInt (START_MOVES_COUNT_PARAM_KEY + ".initialized", 0) == 0) {
				PlayerPrefs.SetInt (START_MOVES_COUNT_PARAM_KEY, DEF_START_MOVES);
				PlayerPrefs.SetInt (START_MOVES_COUNT_PARAM_KEY + ".initialized", 1);
			}
			resetMovesCount ();
		}

		typeMultipliers = new Dictionary<int, float> ();
		for (int i = 0; i < TOTEM_TYPE_COUNT; i++) {
			// Type multipliers default to 0, meaning no bonus, because updateScore adds score
			// times this value.
			var multiplier = PlayerPrefs.GetFloat ("net.prilenix.totemos.score.multiplier." + StatsManager.totemTypeColorMapping [i], 0);
			typeMultipliers.Add (i, multiplier);
		}
		groupSizeMultipliers = new Dictionary<int, float> ();
		foreach (int sz in StatsManager.groupSizes) {
			// Group-size multipliers default to 1, because updateScore multiplies the score by
			// them.
			var multiplier = PlayerPrefs.GetFloat ("net.prilenix.totemos.score.multiplier.group" + sz + "plus", 1);
			groupSizeMultipliers.Add (sz, multiplier);
		}
		leagueMultiplier = PlayerPrefs.GetFloat ("net.prilenix.totemos.score.multiplier.league", 0);

		timeToStateChange = getRandomAnimationTime (true);
		fieldAnimationEnabled = true;

		if (!tutorial.isCompleted ()) {
			tutorial.display ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// When the countdown reaches zero the animation is switched off until onAction arms it
		// again, so animateField runs once per idle period.
		if (fieldAnimationEnabled) {
			if (timeToStateChange <= 0) {
				fieldAnimationEnabled = false;
				animateField ();
			} else {
				timeToStateChange -= Time.deltaTime;
			}
		}
	}

	public static int getRandomAnimationTime (bool start)
	{
		return Random.Range (MIN_ANIMATION_DELAY, start ? MAX_START_ANIMATION_DELAY : MAX_ANIMATION_DELAY);
	}

	private void animateField ()
	{
		// For each piece that is neither marked nor already in an animated group, setGroupState
		// flags its whole same-type group and the piece becomes that group's base, with a random
		// state and delay.
		lock (_matrixLocker) {
			resetAnimatedGroup ();
			groups.Clear ();
			for (int i = 0; i < TOTEM_Y_COUNT; i++) {
				for (int j = 0; j < TOTEM_X_COUNT; j++) {
					Totem totem = totems [j, i];
					if (totem == null || totem.markedToDestroy || totem.animationSet) {
						continue;
					}
					int animationState = Random.Range (Totem.MIN_RANDOM_STATE, Totem.MAX_RANDOM_STATE);
					bool grouped = setGroupState (totem, totem, true);
					if (grouped) {
						groups.Add (totem);
						totem.animateGroup = true;
						totem.groupAnimationState = animationState;
						totem.timeToGroupAnimation = getRandomAnimationTime (true);
					}
				}
			}
			// One base is given delay 0 so that a group starts animating at once.
			if (groups.Count > 0) {
				groups [Random.Range (0, groups.Count - 1)].timeToGroupAnimation = 0;
			}
		}
	}

	public void resetAnimatedGroup ()
	{
		// Clears the animation flags that setGroupState set, so the next animateField can group
		// these pieces again.
		foreach (Totem totem in animated) {
			totem.setState (Totem.TOTEM_STATE_NORMAL);
			totem.animationSet = false;
			totem.animateGroup = false;
		}
		animated.Clear ();
	}

	public Totem getTotem (int x, int y)
	{
		// Out-of-range coordinates return null instead of throwing, so edge pieces need no
		// separate bounds check in neighbour lookups.
		if (x < 0 || x > (totems.GetLength (0) - 1) || y < 0 || y > (totems.GetLength (1) - 1))
			return null;
		return totems [x, y];
	}

	public Totem getTotem (Vector2i pos)
	{
		return getTotem (pos.x, pos.y);
	}

	private void initTotems ()
	{
		for (int i = 0; i < TOTEM_Y_COUNT; i++) {
			for (int j = 0; j < TOTEM_X_COUNT; j++) {
				// idx -1 places each piece directly at height y + 1 instead of stacking it above
				// its column.
				generateNewTotem (j, i, -1, false);
			}
		}
	}

	public void setTotemType (Totem totem, int type)
	{
		totem.type = type;
		totem.setSprites (totemTypes [totem.type], totemTypes [totem.type + SELECTED_BASE]);
	}

	public Totem generateNewTotem (int x, int y, int idx, bool restore)
	{
		var totemObject = GameObject.Instantiate (totemPrefab);
		var totem = totemObject.GetComponent<Totem> ();
		totem.transform.parent = wall;

		lock (_lastNewTotemsLocker) {
			// Spawn height is newTotemYSpacing above the column's last new piece plus 3 when
			// restoring, or plus TOTEM_Y_COUNT + 1 otherwise; an empty column uses TOTEM_Y_COUNT +
			// 1, so with 8 rows and spacing 0.5 it is 9.5.
			var lastPositionY = lastNewTotems [x] != null ? 
				lastNewTotems [x].gameObject.transform.position.y + (restore ? 3 : TOTEM_Y_COUNT+1) : TOTEM_Y_COUNT + 1;
			var ypos = lastPositionY + newTotemYSpacing;
			lastNewTotems [x] = totem;

			totem.transform.localPosition = new Vector3 (x * horizontalSpacing, idx < 0 ? y + 1 : ypos, 0.0f);
		}

		// The type is always random, even when restoring; setTotemType can overwrite it
		// afterwards.
		totem.type = Random.Range (0, TOTEM_TYPE_COUNT);
		totem.posX = x;
		totem.posY = 1000 + y;
		totem.field = this;

		totem.setSprites (totemTypes [totem.type], totemTypes [totem.type + SELECTED_BASE]);

		totem.name = "Totem" + x + "_" + y;
		totem.setPositionTriggers (triggerPositions);
		return totem;
	}

	public Totem generateNewTotem (int x, int y, bool restore)
	{
		// Post-increment claims the column's next slot; more than TOTEM_Y_COUNT pieces in one
		// column between resets would run past newTotems.
		int newTotemIdx = newTotemIndexes [x]++;

		var newTotem = generateNewTotem (x, y, newTotemIdx, restore);
		newTotems [x, newTotemIdx] = newTotem;

		newTotem.initialPosition = new Vector2i (x, newTotemIdx);
		return newTotem;
	}

	public void resetNewTotems ()
	{
		// Pieces still falling keep a slot, from the first of their column, so a state saved before
		// they land holds them.
		Totem[,] falling = newTotems;
		newTotemIndexes = new int[TOTEM_X_COUNT];
		newTotems = new Totem[TOTEM_X_COUNT, TOTEM_Y_COUNT];
		// Surviving pieces are repacked from slot 0 of their column in their previous order, so
		// slots 0 and 3 in column 2 become 0 and 1.
		foreach (Totem totem in falling) {
			if (totem != null) {
				newTotems [totem.posX, newTotemIndexes [totem.posX]] = totem;
				totem.initialPosition = new Vector2i (totem.posX, newTotemIndexes [totem.posX]++);
			}
		}
	}

	public Totem[] findSiblings (Totem totem)
	{
		// Checks only the four edge neighbours, with no diagonals, and keeps only pieces of the
		// same type, so an empty result means the piece is isolated.
		IList result = new ArrayList ();
		Vector2i[] checkPositions = new Vector2i[] {
			new Vector2i (-1, 0), new Vector2i (1, 0),
			new Vector2i (0, 1), new Vector2i (0, -1)
		};
		var current = new Vector2i (totem.posX, totem.posY);
		for (int i = 0; i < checkPositions.Length; i++) {
			Totem sibling = getTotem (current + checkPositions [i]);
			if (sibling != null && sibling.type == totem.type)
				result.Add (sibling);
		}
		Totem[] resultArray = new Totem[result.Count];
		result.CopyTo (resultArray, 0);
		return resultArray;
	}

	/// <summary>
	/// Recursive flood fill that skips neighbours already in the requested state, which stops
	/// revisits. It returns only the start piece's direct siblings, while toDestroy collects the
	/// whole group.
	/// </summary>
	public Totem[] markGroup (Totem totem, bool mark)
	{
		Totem[] toMark = findSiblings (totem);
		foreach (Totem e in toMark) {
			if (e.markedToDestroy == mark) {
				continue;
			} 
			if (mark) {
				lock (_toDestroyLocker) {
					toDestroy.Add (e);
				}
			}
			e.mark (mark);
			markGroup (e, mark);
		}
		return toMark;
	}

	private bool markGroup (Totem totem)
	{
		unmarkAll ();
		// Read after unmarkAll, so it reflects the piece's state once the old selection is
		// cleared.
		bool mark = !totem.markedToDestroy;
		lock (_toDestroyLocker) {
			toDestroy.Clear ();
		}
		Totem[] marked = markGroup (totem, mark);
		// A lone piece with no matching neighbour is never marked, leaving toDestroy empty and the
		// result false.
		if (marked.Length > 0) {
			if (mark) {
				lock (_toDestroyLocker) {
					// The start piece is usually reached again through its siblings' recursion;
					// because toDestroy is a HashSet it is still counted once, so two adjacent
					// pieces give a count of 2.
					toDestroy.Add (totem);
				}
			}
			totem.mark (mark);
			lastMarkedPosition = new Vector2i (totem.posX, totem.posY);
		}
		groupSizeText.text = "" + toDestroy.Count;
		return toDestroy.Count > 0;
	}

	private void unmarkAll ()
	{
		foreach (Totem totem in toDestroy) {
			totem.mark (false);
		}
		toDestroy.Clear ();
		resetGroup ();
	}

	/// <summary>
	/// Flood fill that uses animationSet as its visited flag and appends every piece reached to
	/// groupBase.groupItems. The base is flagged before its neighbours are walked, so it never
	/// lands in its own list.
	/// </summary>
	public bool setGroupState (Totem totem, Totem groupBase, bool needReset)
	{
		Totem[] toMark = findSiblings (totem);
		if (toMark.Length > 0) {
			totem.animationSet = true;
			if (needReset) {
				animated.Add (totem);
			}
		}
		foreach (Totem e in toMark) {
			if (!e.animationSet) {
				setGroupState (e, groupBase, needReset);
				groupBase.groupItems.Add (e);
				e.animationSet = true;
				if (needReset) {
					animated.Add (e);
				}
			} 
		}
		return toMark.Length > 0;
	}
		
	public void resetGroup ()
	{
		groupSizeText.text = "0";
	}

	/// <summary>
	/// Any tap stops the current idle animation and restarts the countdown, using the longer delay
	/// range.
	/// </summary>
	void onAction ()
	{
		resetAnimatedGroup ();
		timeToStateChange = getRandomAnimationTime (false);
		fieldAnimationEnabled = true;
	}

	public void onTotemClick (Totem totem)
	{
		if (levelEnded) {
			return;
		}
		onAction ();
		lock (_movesLocker) {
			// With no moves left, a tap only starts the end-of-round check.
			if (moves < 1) {
				StartCoroutine (CheckObjectsHaveStopped ());
				return;
			}
		}
		lock (_matrixLocker) {
			// A tap on a marked piece destroys its group; a tap on any other piece replaces the
			// selection.
			if (totem.markedToDestroy) {
				confirmDestroy ();
				lastMarkedPosition = null;
			} else {
				bool marked = markGroup (totem);
				if (marked) {
					AudioManager.playGroupSelect ();
				}
			}
		}
	}

	public void confirmDestroy ()
	{
		Debug.Log ("confirmDestroy()");
		AudioManager.playGroupDestroy();
		// unmarkAll clears the selection first, then the group is marked again from the last
		// tapped piece before it is counted.
		if (lastMarkedPosition != null)
			markGroup (getTotem (lastMarkedPosition));
		var destroyedCount = 0;
		lock (_toDestroyLocker) {
			destroyedCount = toDestroy.Count;
		}
		// Must run before processDestroyed, because it reads markedToDestroy on the grid and
		// processDestroyed unmarks each destroyed piece.
		analyzeFigures (destroyedCount);
		changeMoves (-1);
		processDestroyed ();
		totemsDestroyed += destroyedCount;
		onGroupDestroyed (destroyedCount);
		lock (_toDestroyLocker) {
			toDestroy.Clear ();
		}
		// When moves reach 0, checkMoves is stopped so the round ends through
		// CheckObjectsHaveStopped instead; any exception from StopCoroutine is ignored.
		Coroutine coroutine = StartCoroutine (checkMoves ());
		lock (_movesLocker) {
			if (moves == 1) {
				movesDisplay.onOneMoveLeft ();
			} else if (moves == 0) {
				movesDisplay.onNoMovesLeft ();
			} else {
				movesDisplay.deactivate ();
			}
			if (moves < 1) {
				try {
					StopCoroutine (coroutine);
				} catch {
				}
				StartCoroutine (CheckObjectsHaveStopped ());
			}
		}
	}

	public void processDestroyed ()
	{
		// Runs first so the replacements made for this destroy take column slots after the pieces
		// still falling.
		resetNewTotems ();
		lock (_toDestroyLocker) {
			Totem last = null;
			int size = toDestroy.Count;
			foreach (Totem e in toDestroy) {
				e.destroyed = true;
				// The object is removed one second later, but both renderers are switched off at
				// once so the piece vanishes immediately.
				Destroy (e.gameObject, 1);
				e.staticRenderer.enabled = false;
				e.animationRenderer.enabled = false;
				e.mark (false);
				e.displayScore (toDestroy.Count);
				e.onDestroy ();
				generateNewTotem (e.posX, e.posY, false);
				last = e;
			}
			// Every piece in the group shares one type, so the type of the last piece stands for
			// the whole group.
			statsManager.groupDestroyed (last.type, size);
			updateScore (size, last.type);
		}
	}

	void onGroupDestroyed (int count)
	{
		// Each piece beyond five refunds a move: a group of 8 gives back 3 moves, and a group of 5
		// or fewer gives none.
		var added = count - 5;
			if (added > 0) {
				changeMoves (added);
				AudioManager.playMovesAdded ();
			}
		scoreText.setValue ((int)score);
		resetGroup ();
	}

	public void changeMoves (int delta)
	{
		lock (_movesLocker) {
			moves += delta;
			movesText.setText ("" + moves);
		}
	}

	void resetMovesCount ()
	{
		lock (_movesLocker) {
			moves = PlayerPrefs.GetInt (START_MOVES_COUNT_PARAM_KEY, DEF_START_MOVES);
			movesText.setText (moves + "");
		}
	}

	/// <summary>
	/// Finds runs of at least two marked pieces, first in each row and then in each column. It
	/// reads markedToDestroy on every cell, so every cell of totems must be filled.
	/// </summary>
	private void analyzeLines ()
	{
		linearGroupsH.Clear ();
		linearGroupsV.Clear ();

		for (int i = 0; i < TOTEM_Y_COUNT; i++) {
			LinearGroup group = new LinearGroup ();
			bool found = false;
			for (int j = 0; j < TOTEM_X_COUNT; j++) {
				if (totems [j, i].markedToDestroy) {
					if (!found) {
						found = true;
						group.start = new Vector2i (j, i);
						group.length = 1;
						group.orientation = LinearGroup.LINE_ORIENTATION_HORIZONTAL;
						group.end = new Vector2i (j, i);
					} else {
						group.length++;
						group.end = new Vector2i (j, i);
					}
				} else {
					if (found) {
						found = false;
						if (group.length > 1) {
							linearGroupsH.Add (group);
						}
					}
				}
			}
			if (found && group.length > 1) {
				linearGroupsH.Add (group);
			}
		}

		for (int j = 0; j < TOTEM_X_COUNT; j++) {
			LinearGroup group = new LinearGroup ();
			bool found = false;
			for (int i = 0; i < TOTEM_Y_COUNT; i++) {
				if (totems [j, i].markedToDestroy) {
					if (!found) {
						found = true;
						group.start = new Vector2i (j, i);
						group.length = 1;
						group.orientation = LinearGroup.LINE_ORIENTATION_VERTICAL;
						group.end = new Vector2i (j, i);
					} else {
						group.length++;
						group.end = new Vector2i (j, i);
					}
				} else {
					if (found) {
						found = false;
						if (group.length > 1) {
							linearGroupsV.Add (group);
						}
					}
				}
			}

			if (found && group.length > 1) {
				linearGroupsV.Add (group);
			}
		}

		Debug.Log ("HORIZONTAL LINES DETECTED: " + linearGroupsH.Count);
		Debug.Log ("VERTICAL LINES DETECTED: " + linearGroupsV.Count);
	}

	private void analyzeFigures (int count)
	{
		analyzeLines ();

		string figure = "none";

		// hline needs one row run spanning the full width and no column runs; vline is the same
		// for a column.
		if (linearGroupsH.Count == 1 && linearGroupsV.Count == 0 && linearGroupsH [0].length == TOTEM_X_COUNT) {
			figure = "hline";
		} else if (linearGroupsV.Count == 1 && linearGroupsH.Count == 0 && linearGroupsV [0].length == TOTEM_Y_COUNT) {
			figure = "vline";
		} else if (linearGroupsH.Count == 1 && linearGroupsV.Count == 1) {
			Debug.Log ("Check angle");
			var groupH = linearGroupsH [0];
			var groupV = linearGroupsV [0];
			// Example angle: a row run from (0,2) to (3,2) and a column run from (3,2) to (3,5)
			// meet where groupH.end equals groupV.start, and both must be at least
			// MIN_ANGLE_LENGTH long.
			if (groupH.length >= StatsManager.MIN_ANGLE_LENGTH && groupV.length >= StatsManager.MIN_ANGLE_LENGTH) {
				Debug.Log ("Length OK");
				Debug.Log (groupH.start);
				Debug.Log (groupH.end);
				Debug.Log (groupV.start);
				Debug.Log (groupV.end);
				if (groupH.start.Equals (groupV.start)
				    || groupH.end.Equals (groupV.start)
				    || groupH.end.Equals (groupV.end)
					|| groupH.start.Equals (groupV.end)) {
					Debug.Log ("ends match");
					figure = "angle";
				}
			}		
		} else if (linearGroupsH.Count == linearGroupsV.Count && (linearGroupsH.Count * linearGroupsV.Count) == count) {
			var size = linearGroupsH [0].length;
			if (size >= StatsManager.MIN_QUAD_LENGTH) {
				var valid = true;
				foreach (var gr in linearGroupsH) {
					if (gr.length != size) {
						valid = false;
						break;
					}
				}
				if (valid) {
					foreach (var gr in linearGroupsV) {
						if (gr.length != size) {
							valid = false;
							break;
						}
					}
				}
				if (valid) {
					figure = "quad";
				}
			}
		}
		Debug.Log ("Check figure: " + figure);
		if (figure != "none") {
			Debug.Log ("SENT");
			statsManager.figureDetected (figure);
		}
	}

	private void updateScore (int count, int type)
	{
		// Squares the group size, adds the type bonus, multiplies by the group-size factor when
		// one applies, then adds the league bonus; 4 pieces with type 0.5, group 1 and league 0.1
		// give 16, 24, 24 and then 26.4.
		float score = Mathf.Pow (count, 2);
		Debug.Log ("score1: " + score);
		score += score * typeMultipliers [type];
		Debug.Log ("score2: " + score);
		var size = statsManager.findGroupSize (count);
		if (size > 0) {
			var multi = groupSizeMultipliers [size];
			score *= multi;
			Debug.Log ("Group " + count + " (" + size + "+) multiplier " + multi);
		}
		Debug.Log ("score3: " + score);
		Debug.Log ("LM: " + leagueMultiplier);
		score += score * leagueMultiplier;
		Debug.Log ("score4: " + score);
		this.score += score;
		Debug.Log ("score5: " + this.score);
		// Fires once per round, comparing against the best score from before this round.
		if (!highScoreAchieved && (int)this.score > prevHighScore) {
			onHighScore ();
		}
		statsManager.onCurScoreChanged ((int)this.score);
	}

	IEnumerator checkMoves ()
	{
		// The two-second wait gives new pieces time to fall before the grid is scanned.
		yield return new WaitForSeconds (2);
		if (!hasMove ()) {
			Debug.Log ("No moves left");
			statsManager.onNoMovesLeft ();
			StartCoroutine (CheckObjectsHaveStopped ());
		}
	}

	/// <summary>
	/// A move exists if any piece has a same-type edge neighbour.
	/// </summary>
	public bool hasMove ()
	{
		for (int i = 0; i < TOTEM_X_COUNT; i++) {
			for (int j = 0; j < TOTEM_Y_COUNT; j++) {
				Totem totem = totems [i, j];
				if (totem != null) {
					Totem[] group = findSiblings (totem);
					if (group.Length > 0) {
						return true;
					}
				}
			}
		}
		return false;
	}

	IEnumerator CheckObjectsHaveStopped ()
	{

		// The high score is saved as soon as the check starts, before the wait for pieces.
		int highScore = PlayerPrefs.GetInt (HIGHSCORE_PARAM_KEY, 0);

		if (score > highScore) {
			PlayerPrefs.SetInt (HIGHSCORE_PARAM_KEY, (int)score);
		}

		print ("checking... ");

		// Yields one frame for each piece found awake, then moves on without checking that piece
		// again.
		foreach (Totem totem in newTotems) {
			if (totem && !totem.GetComponent<Rigidbody2D> ().IsSleeping ()) {
				yield return null;
			}
		}

		print ("All objects sleeping");

		endLevel ();
	}

	IEnumerator waitDestruction ()
	{
		// Turns the door trigger off for two seconds, then turns it back on and builds a new grid.
		doorTrigger.SetActive (false);
		yield return new WaitForSeconds (2);
		doorTrigger.SetActive (true);
		initTotems ();
	}

	private void endLevel ()
	{
		// Every tap after the last move starts a check, so only the first one to finish ends the round.
		if (levelEnded) {
			return;
		}
		levelEnded = true;
		statsManager.onRoundCompleted ();
		// processAchievements also applies what it finds, so it must run only once per round.
		bool achievements = processAchievements ();
		shareAchievement = achievements;
		if (achievements) {
			roundResultsAchievements.setScoreText ("" + (int)score);
			roundResultsAchievements.display ();
		} else {
			roundResults.setScoreText ("" + (int)score);
			// prevHighScore is read at start and on restart, not here, so this compares with the
			// best from before this round.
			bool hs = (int)score > prevHighScore;
			roundResults.display (hs);
		}
	}

	public void leaveLevel ()
	{
		doorTrigger.SetActive (false);
		StartCoroutine (displayStartScreen ());
	}

	IEnumerator displayStartScreen ()
	{
		yield return new WaitForSeconds (2);
		GameManager.loadStartScreenStatic ();
	}

	public void onPauseClick ()
	{
		AudioManager.playButtonClick ();
		pausePopup.display ();
	}

	/// <summary>
	/// Adds one image per earned achievement under the results panel, then applies the list.
	/// </summary>
	private bool processAchievements ()
	{
		roundResultsAchievements.clearAchievements ();
		List<Achievement> list = achievementsManager.checkAchievements ();
		Debug.Log ("****Achievements****");
		foreach (var e in list) {
			Debug.Log (e.achievementName);
			var img = GameObject.Instantiate (achievementPrefab);
			img.transform.SetParent (roundResultsAchievements.achievements, false);
			img.GetComponent<Image> ().sprite = achievementImageProvider.getImage (e.imageName, e.imageIdx);
		}
		achievementsManager.applyAchievements (list);
		return list.Count > 0;
	}

	//ON BUTTON PRESS
	public void restart ()
	{
		// Destroy is deferred to the end of the frame, so this loop over childCount sees only the
		// old pieces, not the ones initTotems adds next.
		for (int i = 0; i < wall.childCount; i++) {
			Destroy (wall.GetChild (i).gameObject);
		}
		totems = new Totem[TOTEM_X_COUNT, TOTEM_Y_COUNT];
		newTotems = new Totem[TOTEM_X_COUNT, TOTEM_Y_COUNT];
		lastNewTotems = new Totem[TOTEM_X_COUNT];
		initTotems ();
		resetMovesCount ();
		score = 0f;
		scoreText.reset ();
		statsManager.onCurScoreChanged (0);
		statsManager.saveStats ();
		statsManager.loadStats ();
		toDestroy.Clear ();
		movesDisplay.addMoveAvailable = true;
		movesDisplay.deactivate ();
		levelEnded = false;
		resetGroup ();
		onAction ();
		highScoreAchieved = false;
		// Reread here so the next round compares against a best that includes this round.
		prevHighScore = PlayerPrefs.GetInt (HIGHSCORE_PARAM_KEY, 0);
		new GameStateManager (this).resetState ();
	}

	void onHighScore ()
	{
		highScoreAchieved = true;
		// The on-screen time is the length of the controller's first animation clip.
		float duration = highScoreAnimation.runtimeAnimatorController.animationClips [0].length;
		highScoreAnimation.gameObject.SetActive (true);
		StartCoroutine (hideHighScore (duration));
	}

	IEnumerator hideHighScore (float delay)
	{
		yield return new WaitForSeconds (delay);
		highScoreAnimation.gameObject.SetActive (false);
	}

	void OnApplicationPause (bool paused)
	{
		// Saves the game whenever the app is paused and opens the pause popup.
		if (paused) {
			new GameStateManager (this).saveState ();
			stateSaved = true;
			onPauseClick ();
		}
	}

	public void onBackClick ()
	{
		pausePopup.hide ();
		// Leaving through back discards the saved state.
		new GameStateManager (this).resetState ();
	}

	public void onHomeClick ()
	{
		GameManager.loadStartScreenStatic ();
	}

}
