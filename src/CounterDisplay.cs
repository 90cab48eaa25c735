/*
 * Counts the shown number up toward the value given to setValue at speed units per second, writing
 * each new integer to a MultiLayerText.
 */
using UnityEngine;

public class CounterDisplay : MonoBehaviour {

    public float speed;

    public MultiLayerText text;

    private int targetValue;

    private float nextValue;
    private int curValue;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Counts only upward: a lower target leaves the display unchanged until reset.
        if (curValue < targetValue) {
            nextValue += Time.deltaTime * speed;
            if ((int)nextValue > curValue) {
                curValue = (int) nextValue;
                // Clamps overshoot: with current 9, target 10 and nextValue jumping to 11.3, the
                // display shows 10.
                curValue = curValue > targetValue ? targetValue : curValue;
                text.setText("" + curValue);
            }
        }
	}

    public void setValue(int value) {
        targetValue = value;
    }

    public void reset() {
        targetValue = 0;
        curValue = 0;
        nextValue = 0;
        text.setText("0");
    }
}
