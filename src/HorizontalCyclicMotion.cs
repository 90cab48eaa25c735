/*
 * Slides the object along x in direction dir at speed units per second. When x reaches dir-signed
 * maxX within epsilon, the object jumps back to its start position with x set to baseX.
 */
using UnityEngine;

public class HorizontalCyclicMotion : MonoBehaviour {
	public float maxX;
	public float baseX;
	public int dir;
	public float speed;
	public float epsilon;
	private Vector3 startPos;
	// Use this for initialization
	void Start () {
		this.startPos = this.transform.position;
		this.startPos.x = this.baseX;
	}
	
	// Update is called once per frame
	void Update () {
		if (this.dir != 0) {
			// With dir -1 and maxX 5, the reset happens near x = -5, and dir 0 disables motion.
			if (Mathf.Abs (this.maxX - this.transform.position.x * this.dir) > this.epsilon) {
				this.transform.Translate (new Vector3 (
					dir * speed * Time.deltaTime, 0, 0));
			} else {
			
				this.transform.position = startPos;
			}
		}
	}
}
