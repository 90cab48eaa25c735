/*
 * Reads pointer input from the mouse or from the first touch, depending on whether the device
 * supports touch.
 */
using UnityEngine;

public class MouseInputWrapper {

    public static bool isTouch() {
        Touch touch = new Touch();
        bool touchPresent = false;
        if (Input.touchSupported) {
            if(Input.touchCount > 0) {
                touch = Input.GetTouch(0);
                touchPresent = true;
            }
        }
        if (!Input.touchSupported) {
            return Input.GetMouseButton(0);
        } else if (touchPresent) {
            // A touch counts only once it has moved, held still or ended; a touch in the frame it
            // begins, or a cancelled one, gives false.
            return touch.phase.Equals(TouchPhase.Moved) || touch.phase.Equals(TouchPhase.Ended) || touch.phase.Equals(TouchPhase.Stationary);
        }
        return false;
    }

    public static Vector2 getTouchPosition() {
        Vector3 pos = new Vector3();
        if (!Input.touchSupported) {
            pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        } else {
            // Reads touch 0 without checking touchCount, so call this only while a touch is
            // present.
            pos = Input.GetTouch(0).position;
        }
        return pos;
    }

    public static bool isMouseDown() {
        return Input.GetMouseButtonDown(0);
    }

    public static bool isMouseUp() {
        return Input.GetMouseButtonUp(0);
    }
}
