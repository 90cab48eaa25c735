/*  A Class storing the achievement objective (count of tasks), its rules and date of success
 */

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Achievement {

    public string achievementId;
    /// <summary>
    /// Each private key field holds a localization key; its public text counterpart is resolved
    /// once in the constructor.
    /// </summary>
    private string achievementNameKey;
    public List<AchievementRule> rules;
    public string parameters;
    private string bonusKey;
    private string descriptionKey;
    public string achievementName;
    public string bonus;
    public string description;

    /// <summary>
    /// The constructor does not set targetCount, so it stays 0 until assigned elsewhere.
    /// </summary>
    public int targetCount;
    // image
    public string imageName;
    public int imageIdx;

    // date and time of completion
    public DateTime achievementDate;
    // should this achievement be reported?

    public bool reportable;


    /// <summary>
    /// The section argument becomes imageName and spriteIndex becomes imageIdx, so both together
    /// pick one sprite; reportable defaults to true.
    /// </summary>
    public Achievement(string achievementId, string achievementNameKey, List<AchievementRule> rules, string parameters, string bonusKey, string descriptionKey,
                        string section, int spriteIndex = 0, bool reportable = true) {
        this.achievementId = achievementId;
        this.achievementNameKey = achievementNameKey;
        this.rules = rules;
        this.parameters = parameters;
        this.bonusKey = bonusKey;
        this.descriptionKey = descriptionKey;
        this.imageName = section;
        this.imageIdx = spriteIndex;
        this.reportable = reportable;

        // The localized text is looked up only here, so these strings keep the values from
        // construction time.
        achievementName = LanguageManager.getLocalizedStringByKey(achievementNameKey);
        bonus = LanguageManager.getLocalizedStringByKey(bonusKey);
        description = LanguageManager.getLocalizedStringByKey(descriptionKey);

    }

    /// <summary>
    /// Only the id appears, so achievements with different names but the same id print alike.
    /// </summary>
    public override string ToString() {
        return string.Format("Achievement: {0}", achievementId);
    }
}
