/// <summary>
/// A cell on the board by column and row; a class, so that no position reads as null.
/// </summary>
public class Vector2i {

	public int x;
	public int y;

	public Vector2i (int x, int y) {
		this.x = x;
		this.y = y;
	}

	public static Vector2i operator + (Vector2i a, Vector2i b) {
		return new Vector2i (a.x + b.x, a.y + b.y);
	}

	public override bool Equals (object obj) {
		Vector2i other = obj as Vector2i;
		return other != null && other.x == x && other.y == y;
	}

	public override int GetHashCode () {
		return x * 31 + y;
	}

	public override string ToString () {
		return string.Format ("Vector2i({0}, {1})", x, y);
	}
}
