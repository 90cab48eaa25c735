/*
 * Scrolls a caption block upward until its local y reaches maxPos and then hides the parent.
 * Dragging moves the block vertically between its start and maxPos, and a click hides it only
 * while no drag is in progress.
 */
using UnityEngine;

public class CaptionsScroller : MonoBehaviour {

    public float speed;
    public float maxPos;

    private bool scroll;
    private Vector3 startPos;
    private bool posSet;

    private bool isDrag;
    private Vector2 dragPos;
    public float dragSpeed = 1f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // The start position is taken on the first Update, and display returns the block to it.
        if (!posSet) {
            startPos = transform.position;
            posSet = true;
        }
        if (scroll == true)
        {
            transform.Translate(new Vector3(0, Time.deltaTime * speed));
            if (transform.localPosition.y >= maxPos) {
                hide();
            }
        }
    }

    public void display()
    {
		// Before the first Update there is no stored start, so the position is left where it is.
		if (posSet) {
			transform.position = startPos;
		}
        transform.parent.gameObject.SetActive(true);
        scroll = true;
    }

    public void hide()
    {
        scroll = false;
        transform.parent.gameObject.SetActive(false);
    }

    public void onBeginDrag() {
        isDrag = true;
        scroll = false;
        dragPos = MouseInputWrapper.getTouchPosition();
    }

    public void onDrag() {
        Vector2 curDrag = MouseInputWrapper.getTouchPosition();
        Vector2 dragDelta = curDrag - dragPos;
        // Only vertical movement is kept.
        dragDelta.x = 0;
        dragPos = curDrag;

        // The screen delta is scaled by dragSpeed and the frame time, so a 100-unit drag with
        // dragSpeed 1 at 0.02 s per frame moves the block 2 units.
        transform.Translate(dragDelta * dragSpeed * Time.deltaTime);
        if (transform.localPosition.y >= maxPos) {
            Vector3 localPosition = transform.localPosition;
            localPosition.y = maxPos;
            transform.localPosition = localPosition;
        }
        // The block is not allowed to drop below its starting world height.
        if (transform.position.y < startPos.y) {
            Vector3 pos = transform.position;
            pos.y = startPos.y;
            transform.position = pos;
        }
    }

    public void onEndDrag() {
        isDrag = false;
        scroll = true;
    }

    public void onClick() {
        if (!isDrag) {
            hide();
        }
    }
}
