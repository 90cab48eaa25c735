/// <summary>
/// Describes a straight run of grid cells by its start and end cells, its length, and an
/// orientation given by one of the two constants.
/// </summary>
public class LinearGroup {

    public const int LINE_ORIENTATION_HORIZONTAL = 1;
    public const int LINE_ORIENTATION_VERTICAL = 2;

	public Vector2i start;
	public Vector2i end;
	public int length;
    public int orientation;
}
