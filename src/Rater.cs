/*
 * Maps a count to the first rule whose half-open range [rangeStart, rangeEnd) holds it: 12 falls
 * in 11–16, giving 5 moves, while counts under 2 or from 55 up match nothing and give null.
 */
using UnityEngine;

public class Rater {

	public static RaterRule[] rules = {
		new RaterRule(2, 7,  0),
		new RaterRule(7, 8,  1),
		new RaterRule(8, 9,  2),
		new RaterRule(9, 10, 3),
		new RaterRule(10,11, 4),
		new RaterRule(11,16, 5),
		new RaterRule(16,21,10),
		new RaterRule(21,31,20),
		new RaterRule(31,55,30)
	};

	public static RaterRule rate(int count){
		foreach (RaterRule rule in rules) {
			if(checkRule(rule, count)){
				return rule;
			}
		}
		return null;
	}

	private static bool checkRule(RaterRule rule, int value){
		return value >= rule.rangeStart && value < rule.rangeEnd;
	}
}

public class RaterRule{

	public int rangeStart;
	public int rangeEnd;
	public int moves;

	public RaterRule(int rangeStart, int rangeEnd, int moves){
		this.rangeStart = rangeStart;
		this.rangeEnd = rangeEnd;
		this.moves = moves;
	}
}
