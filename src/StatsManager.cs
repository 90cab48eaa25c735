/*
 * Keeps the achievement counters in achievementStats, a dictionary that AchievementsManager reads
 * when it checks rules. Gameplay events update it through groupDestroyed, figureDetected and the
 * round callbacks. Only keys listed in statKey are loaded from and saved to PlayerPrefs, as
 * strings under STATS_PROP_PREFIX. Other keys, such as CUR_SCORE or the per-line figure keys,
 * exist only in memory. long.MinValue marks a stat as absent on both read and write.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StatsManager : MonoBehaviour {

    private const string STATS_PROP_PREFIX = "net.prilenix.totemos.stats.";

    private const string TOTEM_TYPE_COUNTER_PREFIX = "achievements.destroyed.";
    private const string FIGURE_PREFIX = "achievements.figures.";
    public const string FIGURE_TYPE_NONE = "none";
    public const string FIGURE_TYPE_HORIZONTAL_LINE = "hline";
    public const string FIGURE_TYPE_VERTICAL_LINE = "vline";
    public const string FIGURE_TYPE_ANGLE = "angle";
    public const string FIGURE_TYPE_QUAD = "quad";

    public const string TOTAL_GAMES = "achievements.total.games";
    public const string NO_MOVES = "achievements.no.moves.events";
    public const string CUR_SCORE = "achievements.score";

    public const int MIN_ANGLE_LENGTH = 2;
    public const int MIN_QUAD_LENGTH = 2;

    public static List<string> totemTypeColorMapping = new List<string>
    {
        "blue",
        "green",
        "pink",
        "yellow",
        "red",
    };

    /// <summary>
    /// The sizes must stay in descending order, because groupDestroyed and findGroupSize take the
    /// first size the count reaches: 27 gives 26.
    /// </summary>
    public static List<int> groupSizes = new List<int> { 30, 26, 23, 20 };

    /// <summary>
    /// Each size in groupSizes must be a key here, or the lookup in groupDestroyed throws.
    /// </summary>
    public static SortedDictionary<int, string> groupAchievements = new SortedDictionary<int, string>
    {
        { 30, "achievements.group30plus" },
        { 26, "achievements.group26plus" },
        { 23, "achievements.group23plus" },
        { 20, "achievements.group20plus" },
    };

    public Dictionary<string, long> achievementStats = new Dictionary<string, long>();
    /// <summary>
    /// These are the persisted keys; a stat whose key is missing from this list is lost when the
    /// game restarts.
    /// </summary>
    public string[] statKey =
    {
        "achievements.destroyed.red",
        "achievements.destroyed.green",
        "achievements.destroyed.blue",
        "achievements.destroyed.pink",
        "achievements.destroyed.yellow",
        "achievements.destroyed.quad",
        "achievements.destroyed.angle",
        "achievements.destroyed.line",
        "achievements.group20plus",
        "achievements.group23plus",
        "achievements.group26plus",
        "achievements.group30plus",
        "achievements.figures.line",
        "achievements.figures.angle",
        "achievements.figures.quad",
        "achievements.achieved.line_medal2",
        TOTAL_GAMES,
        NO_MOVES,
    };

    // Use this for initialization
    void Start () {
        loadStats();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void loadStats() {
        achievementStats.Clear();
        foreach (var key in statKey) {
            long stat = readStat(key);
            // A missing pref reads as long.MinValue and is left out of the dictionary, so rules
            // treat that stat as missing.
            if (stat != long.MinValue) {
                achievementStats.Add(key, stat);
            }
        }
    }

    public void saveStats() {
        foreach (var key in statKey) {
            // A key that is not in memory becomes long.MinValue, which writeStat skips, so the
            // stored value is kept.
            long value = achievementStats.ContainsKey(key) ? achievementStats[key] : long.MinValue;
            writeStat(key, value);
        }
        PlayerPrefs.Save();
    }

    private long readStat(string key) {
        // A stored value that is not a number makes long.Parse throw.
        return long.Parse(PlayerPrefs.GetString(STATS_PROP_PREFIX + key, string.Empty + long.MinValue));
    }

    private void writeStat(string key, long value) {
        if (value != long.MinValue) {
            PlayerPrefs.SetString(STATS_PROP_PREFIX + key, string.Empty + value);
        }
    }

    public void logStats() {
        foreach (var key in achievementStats.Keys) {
            Debug.Log(string.Format("{0}={1}", key, achievementStats[key]));
        }
    }

    public void groupDestroyed(int type, int count) {
        Debug.Log("groupDestroyed: " + type);
        lock (achievementStats) {
            // type indexes the color list, so only 0 to 4 are valid; type 0 adds count to
            // "achievements.destroyed.blue".
            string counterKey = TOTEM_TYPE_COUNTER_PREFIX + totemTypeColorMapping[type];
            long destroyed = achievementStats.ContainsKey(counterKey) ? achievementStats[counterKey] : 0;
            Debug.Log(destroyed);
            destroyed += count;
            Debug.Log(destroyed);
            achievementStats[counterKey] = destroyed;
            // At most one size bracket is counted per group: a group of 31 increments only
            // group30plus.
            foreach (var groupSize in groupSizes) {
                Debug.Log("Check group: " + groupSize);
                if (count >= groupSize) {
                    string groupKey = groupAchievements[groupSize];
                    incStat(groupKey);
                    break;
                }
            }
        }
    }

    public void figureDetected(string figureType) {
        Debug.Log("*****FIGURE DETECTED: " + figureType);
        // hline and vline are both counted under "line" and, through incLineCount, also under
        // their own key; for example "hline" increments both figures.line and figures.hline.
        string figure = figureType.Equals(FIGURE_TYPE_VERTICAL_LINE) || figureType.Equals(FIGURE_TYPE_HORIZONTAL_LINE) ? "line" : figureType;
        lock (achievementStats) {
            string figureKey = FIGURE_PREFIX + figure;
            incStat(figureKey);
            if (figure.Equals("line")) {
                Debug.Log("****LINE**** " + figureType);
                incLineCount(figureType);
            }
        }
    }

    private void incLineCount(string lineType) {
        string lineKey = FIGURE_PREFIX + lineType;
        incStat(lineKey);
    }

    public int findGroupSize(int count) {
        foreach (var groupSize in groupSizes) {
            if (count >= groupSize) {
                return groupSize;
            }
        }
        return 0;
    }

    /// <summary>
    /// Writes 0 for every persisted key but does not call PlayerPrefs.Save; the dictionary keeps
    /// its values until loadStats runs.
    /// </summary>
    public void resetStats() {
        foreach (var key in statKey) {
            writeStat(key, 0);
        }
    }

    public void onRoundCompleted() {
        incStat(TOTAL_GAMES);
    }

    public void onNoMovesLeft() {
        incStat(NO_MOVES);
    }

    public void onCurScoreChanged(int score) {
        setStat(CUR_SCORE, score);
    }

    private void incStat(string stat) {
        // A missing stat counts as 0, so its first increment stores 1.
        long value = achievementStats.ContainsKey(stat) ? achievementStats[stat] : 0;
        value++;
        achievementStats[stat] = value;
    }

    /// <summary>
    /// Overwrites the value in memory only; it is persisted by saveStats if the key is in statKey.
    /// </summary>
    public void setStat(string stat, long val) {
        achievementStats[stat] = val;
    }
}
