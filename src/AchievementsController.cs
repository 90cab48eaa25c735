/*
 * Imports already-earned achievements from GPGSWrapper at most once, then shows the locally
 * achieved ones and reports any not yet reported. Start takes the import path only when the
 * synchronized flag is unset and isConnected() holds; otherwise it goes straight to
 * onAchievementsSynchronized, as the import does when it finishes. PlayerPrefs holds all shared
 * state. "<id>.date" stores the achieved date text, and a non-empty value means achieved.
 * "<id>.reported" exists once the achievement is reported or imported. Importing also applies an
 * achievement's bonuses and raises the stats its rules name, so the local rules stay satisfied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsController : MonoBehaviour
{

    public GameObject itemPrefab;
    public Transform achievementsContainer;
    public StatsManager statsManager;

    /// <summary>
    /// Created in Start rather than at declaration, so every other method relies on Start having
    /// run first.
    /// </summary>
    private AchievementList achievementList;
    private AchievementImageProvider achievementImageProvider = new AchievementImageProvider();

    /// <summary>
    /// Set to 1 only after a completed import, so the import runs at most once per install.
    /// </summary>
    private const string ACHIEVEMENTS_SYNCHRONIZED_PARAM_KEY = "net.prilenix.totempuzzle.achievements.synchronized";

    // Use this for initialization
    void Start()
    {
        achievementList = new AchievementList();

        // The default of 0 reads as never synchronized.
        bool synchronized = (PlayerPrefs.GetInt(ACHIEVEMENTS_SYNCHRONIZED_PARAM_KEY, 0) == 1);
        // When offline or unauthenticated the import is left for a later Start, and the list is
        // built from local data only.
        if (!synchronized && isConnected())
        {
            synchronizeAchievements();
        }
        else
        {
            onAchievementsSynchronized();
        }
    }

    private void onAchievementsSynchronized()
    {
        loadAchievements();
        if (isConnected())
        {
            // Reporting runs as a coroutine that waits one frame before it starts.
            StartCoroutine(reportAll());
        }
    }
    // Update is called once per frame
    void Update()
    {
    }

    private void loadAchievements()
    {
        List<Achievement> achievements = new List<Achievement>();

        foreach (var achievement in achievementList.items)
        {
            if (isAchieved(achievement.achievementId))
            {
                // The format must match the one markAchieved and
                // AchievementsManager.applyAchievements write, because ParseExact throws on any
                // other text.
                achievement.achievementDate = DateTime.ParseExact(PlayerPrefs.GetString(achievement.achievementId + ".date", string.Empty), "dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                achievements.Add(achievement);
            }
        }

        // Items are sorted before they are instantiated, so the order of the container's children
        // follows AchievementDateComparer.
        achievements.Sort(new AchievementDateComparer());

        foreach (var achievement in achievements)
        {
            addAchievement(achievement);
        }

    }

    private void addAchievement(Achievement achievement)
    {
        // The prefab must carry an AchievementsItemController, or GetComponent returns null and
        // init fails.
        GameObject instantiated = Instantiate(itemPrefab, achievementsContainer);
        AchievementsItemController itemController = instantiated.GetComponent<AchievementsItemController>();
        itemController.init(achievement);
        setImage(achievement, itemController);
    }

    private bool isAchieved(string achievementId)
    {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString(achievementId + ".date", string.Empty));
    }

    private void setImage(Achievement achievement, AchievementsItemController item)
    {
        Debug.Log(achievement.imageName);
        item.image.sprite = achievementImageProvider.getImage(achievement.imageName, achievement.imageIdx);
    }

    private IEnumerator reportAll()
    {
        yield return null;
        Debug.Log("reportAll() STARTED");
        // An exception aborts the loop for the remaining achievements, but the coroutine still
        // logs completion.
        try
        {
            foreach (var achievement in achievementList.items)
            {
                Debug.Log(achievement.achievementId);

                string reportedKey = achievement.achievementId + ".reported";
                string dateKey = achievement.achievementId + ".date";
                // Skips achievements that are not reportable, that have no date or an empty date,
                // or whose reported key exists with any value.
                if (!achievement.reportable || !PlayerPrefs.HasKey(dateKey) || string.IsNullOrEmpty(PlayerPrefs.GetString(dateKey)) || PlayerPrefs.HasKey(reportedKey))
                {
                    Debug.Log("SKIP: " + achievement.achievementId);
                    continue;
                }
                Debug.Log("REPORT: " + achievement.achievementId);
                // The reported flag is written only in the success callback, so a failed report is
                // tried again on the next run.
                reportProgress(achievement.achievementId, reportedKey);
            }
        }
        catch
        {
            Debug.Log("Unable to report achievements");
        }
        Debug.Log("All reported");
    }

    private void reportProgress(string achievementId, string reportedKey)
    {
        Debug.Log("REPORT GPGS");

        GPGSWrapper.reportAchievement(achievementId, delegate (bool result)
        {
            if (result)
            {
                Debug.Log("REPORTED: " + achievementId);
                PlayerPrefs.SetInt(reportedKey, 1);
            }
            else
            {
                Debug.Log("FAILED: " + achievementId);
            }
        });
    }

    private void synchronizeAchievements()
    {
        // The reply arrives as a single string in onAchievementsLoadedAndroid.
        GPGSWrapper.requestMyAchievements(onAchievementsLoadedAndroid);
    }

    private void onAchievementsLoadedAndroid(string data)
    {
        Debug.Log("onAchievementsLoaded");
        Debug.Log(data);
        // Records are separated by '|' and empty ones are dropped; Utils.parseParametersEscaped
        // turns each record into key/value pairs such as achievementId and achievedTimestamp.
        string[] items = data.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var item in items)
        {
            Debug.Log("item: " + item);
            Dictionary<string, string> parameters = Utils.parseParametersEscaped(item);
            string achievementId = parameters.ContainsKey("achievementId") ? parameters["achievementId"] : null;
            string achievedTimestamp = parameters.ContainsKey("achievedTimestamp") ? parameters["achievedTimestamp"] : null;
            Debug.Log(achievementId);
            // The timestamp must be present and numeric, otherwise long.Parse throws and the rest
            // of this handler, including setting the flag, does not run.
            DateTime achievedDate = Utils.dateFromJavaTimestamp(long.Parse(achievedTimestamp));
            Debug.Log(achievedDate);
            // An achievement already dated locally keeps its local date and is not imported again,
            // so its bonuses are not applied twice.
            if (isAchieved(achievementId))
            {
                continue;
            }
            markAchieved(achievementId, achievedDate);
        }

        // Stats are saved after every import has raised them, and the flag is written afterwards,
        // so the import is retried if anything before this point failed.
        statsManager.saveStats();
        PlayerPrefs.SetInt(ACHIEVEMENTS_SYNCHRONIZED_PARAM_KEY, 1);
        statsManager.logStats();

        // From here on the import path and the direct path behave the same way.
        onAchievementsSynchronized();

    }

    private void markAchieved(string achievementId, DateTime date)
    {
        Debug.Log("Import achievement: " + achievementId);
        string reportedKey = achievementId + ".reported";
        string dateKey = achievementId + ".date";

        // An imported achievement counts as already reported, so reportAll skips it.
        PlayerPrefs.SetInt(reportedKey, 1);
        string dateText = date.ToString("dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
        Debug.Log(dateText);
        PlayerPrefs.SetString(dateKey, dateText);

        Achievement achievement = achievementList.getById(achievementId);
        // An id that is not in the local list still gets its date and reported keys, but no
        // bonuses and no stat updates.
        if (achievement != null)
        {
            AchievementsManager.applyAchievementBonuses(achievement);
            updateStats(achievement);
        }
        Debug.Log("Achievement imported: " + achievementId);

    }


    /// <summary>
    /// Raises each stat named by an EQUALS or GREATER rule to the smallest value that passes it;
    /// the value is saved later by onAchievementsLoadedAndroid.
    /// </summary>
    private void updateStats(Achievement achievement)
    {
        Debug.Log("Update stats: " + achievement.achievementId);
        List<AchievementRule> rules = achievement.rules;
        foreach (AchievementRule rule in rules)
        {
            if (rule.operation != AchievementRule.OPERATION_EQUALS && rule.operation != AchievementRule.OPERATION_GREATER)
            {
                continue;
            }
            string statName = rule.field;
            long ruleValue = rule.value;
            // GREATER needs a value one above the rule's, so a rule "GREATER 99" needs 100; EQUALS
            // uses the rule's value as it is.
            ruleValue = rule.operation == AchievementRule.OPERATION_EQUALS ? ruleValue : ruleValue + 1;
            long statValue = statsManager.achievementStats.ContainsKey(statName) ? statsManager.achievementStats[statName] : 0;

            // Stats are only ever raised: with the rule above, a stat of 40 becomes 100 and a stat
            // of 150 stays 150.
            if (ruleValue > statValue)
            {
                statsManager.setStat(statName, ruleValue);
            }
        }
    }

    private bool isConnected()
    {
        // Both checks must pass before any sync or report is attempted.
        return Utils.checkForInternetConnection() && GPGSWrapper.isAuthenticated();
    }
}
