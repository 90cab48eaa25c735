/*
 * Holds a fixed catalogue of 61 achievements in one public list and finds entries by id. The
 * entries run in five sections, in list order: Medals (25), Orders (7), Distinctions (16), Leagues
 * (6) and Marks (7). Each entry pairs one or more counter rules with a reward string, three text
 * keys and, for most entries, a sprite index. getById reads through a dictionary that it fills
 * from items on its first call and then keeps. Entries added, removed or replaced in items after
 * that call are therefore not seen by lookups.
 */
using System.Collections.Generic;
using System;

public class AchievementList {
	/// <summary>
	/// Order matters only for display and iteration. Lookup goes through getById. Each rule pairs a
	/// counter key with a threshold and, by default, uses OPERATION_GREATER. So 99L means the
	/// counter must exceed 99, i.e. reach 100, and 0L means "at least once". Thresholds are
	/// therefore written one below the target count. Reward strings are semicolon-separated
	/// "key=value" pairs, such as "score.multiplier.line=0.05;achievements.bonus.line_medal1=1".
	/// Keys are matched as plain strings, so a change in spelling or case makes them a different
	/// key. Most "score.multiplier" values are fractions such as 0.05 or 0.30, while the group
	/// distinctions use whole numbers 2 to 5 and league6 uses 0. How the two scales combine is set
	/// by the code that reads these strings. Entries that pass reportable leave it false
	/// explicitly, and the rest take the constructor default, which is not shown in this file.
	/// Entries in "Marks" with no spriteIndex also fall back to that default.
	/// </summary>
	public List<Achievement> items = new List<Achievement>(){
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_01",
			"RedMedal1Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.red", 99L)
			},
			"score.multiplier.red=0.05",
			"RedMedal1Bonus",
			"RedMedal1Description",
			section : "Medals",
			spriteIndex : 4
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_02",
			"RedMedal2Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.red", 499L)
			},
			"score.multiplier.red=0.15",
			"RedMedal2Bonus",
			"RedMedal2Description",
			section : "Medals",
			spriteIndex : 9
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_03",
			"RedMedal3Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.red", 999L)
			},
			"score.multiplier.red=0.20",
			"RedMedal3Bonus",
			"RedMedal3Description",
			section : "Medals",
			spriteIndex : 14
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_04",
			"RedMedal4Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.red", 1999L)
			},
			"score.multiplier.red=0.25",
			"RedMedal4Bonus",
			"RedMedal4Description",
			section : "Medals",
			spriteIndex : 19
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_05",
			"RedMedal5Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.red", 4999L)
			},
			"score.multiplier.red=0.30",
			"RedMedal5Bonus",
			"RedMedal5Description",
			section : "Medals",
			spriteIndex : 24
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_06",
			"GreenMedal1Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.green", 99L)
			},
			"score.multiplier.green=0.05",
			"GreenMedal1Bonus",
			"GreenMedal1Description",
			section : "Medals",
			spriteIndex : 2
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_07",
			"GreenMedal2Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.green", 499L)
			},
			"score.multiplier.green=0.15",
			"GreenMedal2Bonus",
			"GreenMedal2Description",
			section : "Medals",
			spriteIndex : 7
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_08",
			"GreenMedal3Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.green", 999L)
			},
			"score.multiplier.green=0.20",
			"GreenMedal3Bonus",
			"GreenMedal3Description",
			section : "Medals",
			spriteIndex : 12
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_09",
			"GreenMedal4Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.green", 1999L)
			},
			"score.multiplier.green=0.25",
			"GreenMedal4Bonus",
			"GreenMedal4Description",
			section : "Medals",
			spriteIndex : 17
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_10",
			"GreenMedal5Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.green", 4999L)
			},
			"score.multiplier.green=0.30",
			"GreenMedal5Bonus",
			"GreenMedal5Description",
			section : "Medals",
			spriteIndex : 22
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_11",
			"PinkMedal1Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.pink", 99L)
			},
			"score.multiplier.pink=0.05",
			"PinkMedal1Bonus",
			"PinkMedal1Description",
			section : "Medals",
			spriteIndex : 0
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_12",
			"PinkMedal2Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.pink", 499L)
			},
			"score.multiplier.pink=0.15",
			"PinkMedal2Bonus",
			"PinkMedal2Description",
			section : "Medals",
			spriteIndex : 5
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_13",
			"PinkMedal3Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.pink", 999L)
			},
			"score.multiplier.pink=0.20",
			"PinkMedal3Bonus",
			"PinkMedal3Description",
			section : "Medals",
			spriteIndex : 10
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_14",
			"PinkMedal4Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.pink", 1999L)
			},
			"score.multiplier.pink=0.25",
			"PinkMedal4Bonus",
			"PinkMedal4Description",
			section : "Medals",
			spriteIndex : 15
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_15",
			"PinkMedal5Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.pink", 4999L)
			},
			"score.multiplier.pink=0.30",
			"PinkMedal5Bonus",
			"PinkMedal5Description",
			section : "Medals",
			spriteIndex : 20
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_16",
			"YellowMedal1Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.yellow", 99L)
			},
			"score.multiplier.yellow=0.05",
			"YellowMedal1Bonus",
			"YellowMedal1Description",
			section : "Medals",
			spriteIndex : 3
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_17",
			"YellowMedal2Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.yellow", 499L)
			},
			"score.multiplier.yellow=0.15",
			"YellowMedal2Bonus",
			"YellowMedal2Description",
			section : "Medals",
			spriteIndex : 8
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_18",
			"YellowMedal3Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.yellow", 999L)
			},
			"score.multiplier.yellow=0.20",
			"YellowMedal3Bonus",
			"YellowMedal3Description",
			section : "Medals",
			spriteIndex : 13
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_19",
			"YellowMedal4Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.yellow", 1999L)
			},
			"score.multiplier.yellow=0.25",
			"YellowMedal4Bonus",
			"YellowMedal4Description",
			section : "Medals",
			spriteIndex : 18
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_20",
			"YellowMedal5Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.yellow", 4999L)
			},
			"score.multiplier.yellow=0.30",
			"YellowMedal5Bonus",
			"YellowMedal5Description",
			section : "Medals",
			spriteIndex : 23
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_21",
			"BlueMedal1Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.blue", 99L)
			},
			"score.multiplier.blue=0.05",
			"BlueMedal1Bonus",
			"BlueMedal1Description",
			section : "Medals",
			spriteIndex : 1
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_22",
			"BlueMedal2Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.blue", 499L)
			},
			"score.multiplier.blue=0.15",
			"BlueMedal2Bonus",
			"BlueMedal2Description",
			section : "Medals",
			spriteIndex : 6
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_23",
			"BlueMedal3Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.blue", 999L)
			},
			"score.multiplier.blue=0.20",
			"BlueMedal3Bonus",
			"BlueMedal3Description",
			section : "Medals",
			spriteIndex : 11
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_24",
			"BlueMedal4Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.blue", 1999L)
			},
			"score.multiplier.blue=0.25",
			"BlueMedal4Bonus",
			"BlueMedal4Description",
			section : "Medals",
			spriteIndex : 16
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_25",
			"BlueMedal5Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.destroyed.blue", 4999L)
			},
			"score.multiplier.blue=0.30",
			"BlueMedal5Bonus",
			"BlueMedal5Description",
			section : "Medals",
			spriteIndex : 21
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_26",
			"quad_medal1Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.figures.quad", 1L)
			},
			"score.multiplier.quad=0.05",
			"quad_medal1Bonus",
			"quad_medal1Description",
			section : "Orders",
            spriteIndex : 0
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_27",
			"quad_medal2Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.figures.quad", 10L)
			},
			"score.multiplier.quad=0.1",
			"quad_medal2Bonus",
			"quad_medal2Description",
			section : "Orders",
            spriteIndex : 3
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_28",
			"angle_medal1Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.figures.angle", 1L)
			},
			"score.multiplier.angle=0.05",
			"angle_medal1Bonus",
			"angle_medal1Description",
			section : "Orders",
            spriteIndex : 1
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_29",
			"angle_medal2Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.figures.angle", 10L)
			},
			"score.multiplier.angle=0.1",
			"angle_medal2Bonus",
			"angle_medal2Description",
			section : "Orders",
            spriteIndex : 4
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_30",
			"line_medal1Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.figures.line", 10L)
			},
			"score.multiplier.line=0.05;achievements.bonus.line_medal1=1",
			"line_medal1Bonus",
			"line_medal1Description",
			section : "Orders",
            spriteIndex : 2
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_31",
			"line_medal2Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.figures.line", 50L)
			},
			"score.multiplier.line=0.1",
			"line_medal2Bonus",
			"line_medal2Description",
			section : "Orders",
            spriteIndex : 5
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_32",
			"line_medal3Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.figures.hline", 0L),
                new AchievementRule("achievements.figures.vline", 0L),
                new AchievementRule("achievements.figures.line", 50L),
			},
			"score.multiplier.line=0.15",
			"line_medal3Bonus",
			"line_medal3Description",
			section : "Orders",
            spriteIndex : 8
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_33",
			"distinction_20plus1Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group20plus", 0L)
			},
			"score.multiplier.group20plus=2",
			"distinction_20plus1Bonus",
			"distinction_20plus1Description",
			section : "Distinctions",
            spriteIndex : 0
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_34",
			"distinction_20plus2Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group20plus", 4L)
			},
			"score.multiplier.group20plus=3",
			"distinction_20plus2Bonus",
			"distinction_20plus2Description",
			section : "Distinctions",
            spriteIndex : 4
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_35",
			"distinction_20plus3Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group20plus", 9L)
			},
			"score.multiplier.group20plus=4",
			"distinction_20plus3Bonus",
			"distinction_20plus3Description",
			section : "Distinctions",
            spriteIndex : 8
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_36",
			"distinction_20plus4Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group20plus", 49L)
			},
			"score.multiplier.group20plus=5",
			"distinction_20plus4Bonus",
			"distinction_20plus4Description",
			section : "Distinctions",
            spriteIndex : 12
		),
        new Achievement(
            "YOUR_ACHIEVEMENT_ID_37",
            "distinction_23plus1Title",
            new List<AchievementRule>()
            {
                new AchievementRule("achievements.group23plus", 0L)
            },
            "score.multiplier.group23plus=2",
            "distinction_23plus1Bonus",
            "distinction_23plus1Description",
            section : "Distinctions",
            spriteIndex : 1
        ),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_38",
			"distinction_23plus2Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group23plus", 4L)
			},
			"score.multiplier.group23plus=3",
			"distinction_23plus2Bonus",
			"distinction_23plus2Description",
			section : "Distinctions",
            spriteIndex : 5
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_39",
			"distinction_23plus3Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group23plus", 9L)
			},
			"score.multiplier.group23plus=4",
			"distinction_23plus3Bonus",
			"distinction_23plus3Description",
			section : "Distinctions",
            spriteIndex : 9
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_40",
			"distinction_23plus4Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group23plus", 49L)
			},
			"score.multiplier.group23plus=5",
			"distinction_23plus4Bonus",
			"distinction_23plus4Description",
			section : "Distinctions",
            spriteIndex : 13
		),
        new Achievement(
            "YOUR_ACHIEVEMENT_ID_41",
            "distinction_26plus1Title",
            new List<AchievementRule>()
            {
                new AchievementRule("achievements.group26plus", 0L)
            },
            "score.multiplier.group26plus=2",
            "distinction_26plus1Bonus",
            "distinction_26plus1Description",
            section : "Distinctions",
            spriteIndex : 2
        ),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_42",
			"distinction_26plus2Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group26plus", 4L)
			},
			"score.multiplier.group26plus=3",
			"distinction_26plus2Bonus",
			"distinction_26plus2Description",
			section : "Distinctions",
            spriteIndex : 6
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_43",
			"distinction_26plus3Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group26plus", 9L)
			},
			"score.multiplier.group26plus=4",
			"distinction_26plus3Bonus",
			"distinction_26plus3Description",
			section : "Distinctions",
            spriteIndex : 10
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_44",
			"distinction_26plus4Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group26plus", 49L)
			},
			"score.multiplier.group26plus=5",
			"distinction_26plus4Bonus",
			"distinction_26plus4Description",
			section : "Distinctions",
            spriteIndex : 14
		),
        new Achievement(
            "YOUR_ACHIEVEMENT_ID_45",
            "distinction_30plus1Title",
            new List<AchievementRule>()
            {
                new AchievementRule("achievements.group30plus", 0L)
            },
            "score.multiplier.group30plus=2",
            "distinction_30plus1Bonus",
            "distinction_30plus1Description",
            section : "Distinctions",
            spriteIndex : 3
        ),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_46",
			"distinction_30plus2Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group30plus", 4L)
			},
			"score.multiplier.group30plus=3",
			"distinction_30plus2Bonus",
			"distinction_30plus2Description",
			section : "Distinctions",
            spriteIndex : 7
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_47",
			"distinction_30plus3Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group30plus", 9L)
			},
			"score.multiplier.group30plus=4",
			"distinction_30plus3Bonus",
			"distinction_30plus3Description",
			section : "Distinctions",
            spriteIndex : 11
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_48",
			"distinction_30plus4Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.group30plus", 49L)
			},
			"score.multiplier.group30plus=5",
			"distinction_30plus4Bonus",
			"distinction_30plus4Description",
			section : "Distinctions",
            spriteIndex : 15
		),
		new Achievement(
			"league6",
			"league6Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.score", 999L)
			},
			"score.multiplier.league=0",
			"league6Bonus",
			"league6DescriptionAndroid",
			section : "Leagues",
            spriteIndex : 0,
            reportable : false
		),
		new Achievement(
			"league5",
			"league5Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.score", 1999L)
			},
			"score.multiplier.league=0.05;consumable.bonus.moves=1",
			"league5Bonus",
			"league5DescriptionAndroid",
			section : "Leagues",
            spriteIndex : 1,
            reportable : false
		),
		new Achievement(
			"league4",
			"league4Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.score", 2999L)
			},
			"score.multiplier.league=0.1;consumable.bonus.moves=1",
			"league4Bonus",
			"league4DescriptionAndroid",
			section : "Leagues",
            spriteIndex : 2,
            reportable : false
		),
		new Achievement(
			"league3",
			"league3Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.score", 3999L)
			},
			"score.multiplier.league=0.15;consumable.bonus.moves=1",
			"league3Bonus",
			"league3DescriptionAndroid",
			section : "Leagues",
            spriteIndex : 3,
            reportable : false
		),
		new Achievement(
			"league2",
			"league2Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.score", 4999L)
			},
			"score.multiplier.league=0.20;consumable.bonus.moves=1",
			"league2Bonus",
			"league2DescriptionAndroid",
			section : "Leagues",
            spriteIndex : 4,
            reportable : false
		),
		new Achievement(
			"league1",
			"league1Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.score", 5999L)
			},
			"score.multiplier.league=0.30;consumable.bonus.moves=1",
			"league1Bonus",
			"league1DescriptionAndroid",
			section : "Leagues",
            spriteIndex : 5,
            reportable : false
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_49",
			"bono_mark1Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.total.games", 9L)
			},
			"consumable.bonus.moves=1",
			"bono_mark1Bonus",
			"bono_mark1Description",
			section : "Marks"
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_50",
			"bono_mark2Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.total.games", 99L)
			},
			"consumable.bonus.moves=1",
			"bono_mark2Bonus",
			"bono_mark2Description",
			section : "Marks"
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_51",
			"bono_mark3Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.total.games", 999L)
			},
			"consumable.bonus.moves=1",
			"bono_mark3Bonus",
			"bono_mark3Description",
			section : "Marks"
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_52",
			"bono_mark4Title",
			new List<AchievementRule>() {
				new AchievementRule("achievements.total.games", 9999L)
			},
			"consumable.bonus.moves=2",
			"bono_mark4Bonus",
			"bono_mark4Description",
			section : "Marks"
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_53",
			"gichi_mark1Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.no.moves.events", 0L)
			},
			"consumable.bonus.moves=1",
			"gichi_mark1Bonus",
			"gichi_mark1Description",
            section : "Marks",
            spriteIndex : 1
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_54",
			"gichi_mark2Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.no.moves.events", 9L)
			},
			"consumable.bonus.moves=1",
			"gichi_mark2Bonus",
			"gichi_mark2Description",
            section : "Marks",
            spriteIndex : 1
		),
		new Achievement(
			"YOUR_ACHIEVEMENT_ID_55",
			"gichi_mark3Title",
			new List<AchievementRule>() {
                new AchievementRule("achievements.no.moves.events", 19L)
			},
			"consumable.bonus.moves=1",
			"gichi_mark3Bonus",
			"gichi_mark3Description",
            section : "Marks",
            spriteIndex : 1
		)
	};
	/// <summary>
	/// Index from achievementId to entry. It stays null until the first getById call and is then
	/// built once from items. Within this class only getById reads or writes it.
	/// </summary>
	Dictionary<String, Achievement> map = null;

	/// <summary>
	/// Returns the entry whose id matches exactly, using the dictionary built on the first call. An
	/// id that is not in items makes the indexer throw KeyNotFoundException, and a null id makes it
	/// throw ArgumentNullException. Because no membership test is exposed here, callers that are
	/// unsure an id exists have to catch the exception or check items themselves.
	/// </summary>
	public Achievement getById(string achievementId) {
		// The first call pays for one pass over all entries, and later calls cost a single hash
		// lookup. map is assigned before the loop fills it. A call that throws while filling
		// therefore leaves map non-null, and later calls skip this branch and search only the
		// entries added before the failure.
		if (map == null) {
			// Uses the default string comparer, which is ordinal and case-sensitive. "League3"
			// therefore does not find "league3", and ids differing only in case count as separate
			// keys.
			map = new Dictionary<String, Achievement> ();
			// Entries are added in list order. If two entries shared an id, the first would be
			// added and the second would make Add throw. The ids here are all distinct: 55
			// numbered ones plus league1 to league6.
			foreach (Achievement a in items) {
				// Unlike the indexer setter, Add throws ArgumentException on a duplicate key and
				// ArgumentNullException on a null id. A repeated or missing id in items therefore
				// surfaces only at the first lookup, not when the list is built.
				map.Add (a.achievementId, a);
			}
		}
		// For example, getById("league3") returns the Leagues entry whose single rule reads
		// achievements.score with 3999L and whose reward is
		// "score.multiplier.league=0.15;consumable.bonus.moves=1". The league ladder runs 999,
		// 1999, 2999, 3999, 4999 and 5999 from league6 to league1, with league multipliers 0,
		// 0.05, 0.1, 0.15, 0.20 and 0.30. league5 through league1 each also add
		// consumable.bonus.moves=1.
		return map [achievementId];
	}
}
