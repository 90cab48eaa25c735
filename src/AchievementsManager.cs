/*
 * Grants achievements in two steps: checkAchievements returns every undated achievement whose
 * rules all pass against StatsManager.achievementStats, and applyAchievements then grants them.
 * Granting applies the bonuses, stamps "<id>.date" with the current time and saves. The date key
 * is the same one AchievementsController uses to tell achieved from not achieved, so a dated
 * achievement is never returned again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsManager : MonoBehaviour {

	public StatsManager statsManager;

	public AchievementList achievementList = new AchievementList ();

    public const string GLOBAL_PROP_PREFIX = "net.prilenix.totemos.";
    /// <summary>
    /// Both prefixes hold the same string, so score multiplier keys share one namespace with the
    /// other global properties.
    /// </summary>
    public const string SCORE_MULTIPLIER_PROP_PREFIX = "net.prilenix.totemos.";

    public const string CONSUMABLE_BONUS_PREFIX = "consumable.bonus.";
	public const string BONUS_MOVES = "consumable.bonus.moves";
    
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public bool checkAchievement(Achievement achievement) {
		Debug.Log ("checkAchievement");
		Debug.Log (achievement);
		// All rules must pass; the first failure returns false, and an achievement with no rules
		// passes.
		foreach (AchievementRule rule in achievement.rules) {
			if (!checkAchievementRule (rule)) {
				Debug.Log ("Rule FAILED");
				return false;
			} else {
				Debug.Log ("Rule PASSED");
			}
		}
		Debug.Log ("Achievement PASSED");
		return true;
	}

	/// <summary>
	/// A missing stat passes only for an EXISTS rule with invert set; every other rule fails.
	/// A present stat passes EXISTS; invert flips every result.
	/// </summary>
	public bool checkAchievementRule(AchievementRule rule) {
		Debug.Log ("checkAchievementRule");
		Debug.Log (rule);
		if (!statsManager.achievementStats.ContainsKey(rule.field)) {
			if (rule.operation == AchievementRule.OPERATION_EXISTS) {
				Debug.Log ("No field, operation=EXISTS");
				return rule.invert;
			} else {
				Debug.Log ("No field, operation!=EXISTS");
				return false;
			}
		}
		long currentValue = statsManager.achievementStats [rule.field];
		long requiredValue = rule.value;
		bool passed = false;
		// An operation not listed here leaves passed false, which invert turns into true. For
		// example, a current value of 5 passes "GREATER 4", and fails it when invert is set.
		switch (rule.operation) {
		case AchievementRule.OPERATION_EQUALS:
			passed = currentValue.Equals (requiredValue);
			break;
		case AchievementRule.OPERATION_GREATER:
			passed = currentValue > requiredValue;
			break;
		case AchievementRule.OPERATION_LESS:
			passed = currentValue < requiredValue;
			break;
		case AchievementRule.OPERATION_EXISTS:
			passed = true;
			break;
		}
		return rule.invert ? !passed : passed;
	}

	public List<Achievement> checkAchievements() {
		List<Achievement> achievements = new List<Achievement>();

        Debug.Log(statsManager.achievementStats);
		foreach (Achievement achievement in achievementList.items) {
            // Achievements that already have a date are skipped.
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString(achievement.achievementId + ".date", string.Empty))) {
                continue;
            }
            if (checkAchievement(achievement)) {
                achievements.Add(achievement);
            }
        }
		return achievements;
	}

    public void applyAchievements(List<Achievement> achievements) {
        foreach (var achievement in achievements) {
            applyAchievementBonuses (achievement);
            Debug.Log(achievement.achievementId);
            // Uses local time in the same invariant format that AchievementsController parses.
            string dateText = DateTime.Now.ToString("dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            Debug.Log(dateText);
            PlayerPrefs.SetString(achievement.achievementId + ".date", dateText);
        }
        // saveStats ends with PlayerPrefs.Save, which also writes the date strings set above to
        // disk.
        statsManager.saveStats();
    }

    public static void applyAchievementBonuses(Achievement achievement) {
        if (achievement.parameters != null) {
            Dictionary<string, string> rewardParams = Utils.parseParameters(achievement.parameters);
            foreach (var key in rewardParams.Keys) {
                if (!key.StartsWith(CONSUMABLE_BONUS_PREFIX)) {
                    // Any key outside the consumable prefix is stored as a float under
                    // GLOBAL_PROP_PREFIX and parsed with the invariant culture, so "1.5" is read
                    // correctly. Consumable keys other than BONUS_MOVES are ignored.
                    PlayerPrefs.SetFloat(GLOBAL_PROP_PREFIX + key, float.Parse(rewardParams[key], System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (key.Equals(BONUS_MOVES)) {
                    // The first bonus writes the default start move count explicitly, so a bonus
                    // of 5 gives DEF_START_MOVES + 5, and each later grant adds another 5.
                    if (PlayerPrefs.GetInt(GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 0) == 0) {
                        PlayerPrefs.SetInt(GameController.START_MOVES_COUNT_PARAM_KEY, GameController.DEF_START_MOVES);
                        PlayerPrefs.SetInt(GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 1);
                    }
                    int movesCounter = PlayerPrefs.GetInt(GameController.START_MOVES_COUNT_PARAM_KEY, GameController.DEF_START_MOVES);
                    movesCounter += int.Parse(rewardParams[BONUS_MOVES]);
                    PlayerPrefs.SetInt(GameController.START_MOVES_COUNT_PARAM_KEY, movesCounter);
                }
            }
        }
    }
}
