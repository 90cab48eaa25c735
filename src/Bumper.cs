/*
 * Pushes the Rigidbody2D upward with force every bumpInterval seconds while bumpEnabled is true.
 */
using UnityEngine;

public class Bumper : MonoBehaviour {

    public float bumpInterval;
    public float force;
    private float timeToBump;
    public bool bumpEnabled;
    private Vector3 plusResetVector;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void FixedUpdate () {
        if (bumpEnabled) {
            // timeToBump starts at 0, so the first bump comes on the first physics step after
            // bumping is enabled; inside FixedUpdate, deltaTime is the fixed step.
            timeToBump -= Time.deltaTime;
            if (timeToBump <= 0) {
                GetComponent<Rigidbody2D>().AddForce(new Vector2(0, force));
                timeToBump = bumpInterval;
            }
        }
    }
}
