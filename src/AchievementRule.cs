/// <summary>
/// Holds one unlock condition: a counter key, a long threshold, an operation code from the four
/// constants and an invert flag. It defaults to OPERATION_GREATER with no inversion, and ToString
/// prints field, operation, value, invert.
/// </summary>
public class AchievementRule {
	public const int OPERATION_EQUALS = 0;
	public const int OPERATION_GREATER = 1;
	public const int OPERATION_LESS = -1;
	public const int OPERATION_EXISTS = 2;

	public string field;
	public long value;
	public int operation;
	public bool invert;
	public AchievementRule(string field, long value, int operation = OPERATION_GREATER, bool invert = false){
		this.field = field;
		this.value = value;
		this.operation = operation;
		this.invert = invert;
	}

	public override string ToString () {
		return string.Format ("AchievementRule: {0} {1} {2} {3}", field, operation, value, invert);
	}
}
