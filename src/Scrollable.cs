/*
 * Scrolls a content rect vertically inside its parent window by drag, keeping its local y within 0
 * to dH, the size difference between content and window; a drag past either end notifies a
 * ScrollListener instead of moving. scrollTo places an item index at the center, top or bottom.
 */
using UnityEngine;

public class Scrollable : MonoBehaviour {

	public const int POSITION_BOTTOM = -1;
	public const int POSITION_CENTER = 0;
	public const int POSITION_TOP = 1;

	public float scrollSpeed;

	private Vector2 prevPos;

	private RectTransform rect;
	private Canvas canvas;
	private Vector2 baseRectSize;

	private float dH;

	public GameObject scrollListener;
	private ScrollListener listener;

	public const float EPSILON = 0.0000001f;

	public float itemHeight;
	private float windowHeight;

	private int itemsOnScreen;

	// Use this for initialization
	void Start () {

		listener = scrollListener.GetComponent<ScrollListener> ();

		onSizeChanged ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void onDragStart(){
		prevPos = MouseInputWrapper.getTouchPosition ();
	}

	public void onDrag(){
		Vector2 pos = MouseInputWrapper.getTouchPosition ();

		float dy = pos.y - prevPos.y;

		prevPos = pos;

		float localY = this.transform.localPosition.y + dy*scrollSpeed;

		// A step is applied only if it keeps y within [0, dH]; otherwise a target below 1 reports
		// the top, any other the bottom.
		if (localY <= dH && localY >= 0) {
			transform.Translate (0, dy*scrollSpeed, 0);
		} else {
			if(localY < 1){
				listener.onTopReached();
			} else {
				listener.onBottomReached();
			}
		}
	}

	public void onSizeChanged(){
		Debug.Log ("****ON SIZE CHANGED****");
		Canvas.ForceUpdateCanvases ();
		rect = gameObject.GetComponent<RectTransform> ();
		canvas = transform.GetComponentInParent<Canvas> ();
		
		baseRectSize = new Vector2 (rect.rect.width*canvas.transform.localScale.x, rect.rect.height*canvas.transform.localScale.y);
		
		windowHeight = transform.parent.gameObject.GetComponent<RectTransform> ().rect.height;

		dH = baseRectSize.y*transform.localScale.y-windowHeight;
		dH = Mathf.Abs (dH);

		// The 0.01 absorbs float error: a window of 499.999 with 100-high items still counts 5.
		itemsOnScreen = (int)((windowHeight + 0.01f)/itemHeight);
	}

	public void scrollTo(int idx, int position){

		if (transform.childCount < 1)
			return;

		int cycleIndex = itemsOnScreen/2;
		float offset = itemsOnScreen % 2 == 1 ? 0.5f : 1f;
		float dy = 0;

		// With 5 items on screen, offset is 0.5 and cycleIndex 2; item 3 at height 100 gives dy
		// 350 centered or 450 for the top, before half the window is subtracted and the result
		// clamped.
		if (position == POSITION_CENTER) {
			dy = (idx-(offset -1))*itemHeight;
		} else {
			dy = (idx - offset+cycleIndex*position)*itemHeight;
		}

		Vector3 pos = transform.localPosition;

		pos.y = dy - windowHeight/2;

		transform.localPosition = pos;

		correctPosition ();
	}

	private void correctPosition(){
		
		Vector3 pos = transform.localPosition;
		
		if (pos.y < 0) {
			pos.y = 0;
		} else if (pos.y > dH) {
			pos.y = dH;
		}
		
		transform.localPosition = pos;
	}
}
