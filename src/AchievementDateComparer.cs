using System.Collections.Generic;

/// <summary>
/// Orders achievements newest first by achievementDate.
/// </summary>
public class AchievementDateComparer : IComparer<Achievement> {

	public int Compare (Achievement a, Achievement b) {
		return b.achievementDate.CompareTo (a.achievementDate);
	}
}
