/// <summary>
/// Told by Scrollable when a drag runs past the top or the bottom of the rows.
/// </summary>
public interface ScrollListener {

	void onTopReached ();

	void onBottomReached ();
}
