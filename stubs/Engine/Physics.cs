// Stand-in for Unity's 2D physics, vertical only: bodies fall under gravity and rest on the first
// active box collider below them that overlaps them in x; first contact goes to both sides.
using System.Linq;

namespace UnityEngine {

	public class Rigidbody2D : Component {
		public float gravityScale = 1;
		public float mass = 1;
		public Vector2 velocity;
		internal bool resting;

		public void AddForce (Vector2 force) {
			velocity = velocity + force * (Runtime.deltaTime / mass);
			resting = false;
		}

		public bool IsSleeping () {
			return velocity.y == 0 && (resting || gravityScale == 0);
		}
	}

	public class Collider2D : Behaviour {
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2 (1, 1);
		public Vector2 offset;

		internal float centerX { get { return transform.position.x + offset.x; } }

		internal float bottom { get { return transform.position.y + offset.y - size.y / 2; } }

		internal float top { get { return bottom + size.y; } }
	}

	public class Collision2D {
		public GameObject gameObject;
		public Collider2D collider;
	}

	public class Collision {
		public GameObject gameObject;
	}

	static class PhysicsWorld {
		const float epsilon = 0.001f;

		internal static void step (float dt) {
			var all = Runtime.allObjects ().Where (o => o.activeInHierarchy).ToList ();
			var colliders = all.SelectMany (o => o.components.OfType<BoxCollider2D> ()).Where (c => c.isEnabled && !c.destroyed).ToList ();
			var bodies = all.SelectMany (o => o.components.OfType<Rigidbody2D> ()).Where (b => !b.destroyed)
				.OrderBy (b => b.transform.position.y).ToList ();
			foreach (Rigidbody2D body in bodies) {
				BoxCollider2D own = body.gameObject.GetComponent<BoxCollider2D> ();
				float halfWidth = own != null ? own.size.x / 2 : 0.5f;
				float x = own != null ? own.centerX : body.transform.position.x;
				float bottom = own != null ? own.bottom : body.transform.position.y - 0.5f;
				float before = body.velocity.y;
				float v = before - 9.81f * body.gravityScale * dt;
				float next = bottom + v * dt;
				BoxCollider2D support = colliders
					.Where (c => c.gameObject != body.gameObject && c.top <= bottom + epsilon
						&& System.Math.Abs (c.centerX - x) < c.size.x / 2 + halfWidth - epsilon)
					.OrderByDescending (c => c.top).FirstOrDefault ();
				Vector3 pos = body.transform.position;
				if (v <= 0 && support != null && next <= support.top) {
					pos.y += support.top - bottom;
					body.transform.position = pos;
					body.velocity = new Vector2 (0, 0);
					body.resting = true;
					if (before < 0) {
						// No OnCollisionStay2D or OnCollisionExit2D is ever sent, unlike Unity.
						touch (body.gameObject, support);
						touch (support.gameObject, own);
					}
				} else {
					// Only y is integrated: velocity.x is kept but never moves the body, and
					// nothing collides sideways, unlike Unity, which simulates both axes.
					pos.y += v * dt;
					body.transform.position = pos;
					body.velocity = new Vector2 (body.velocity.x, v);
					body.resting = false;
				}
			}
		}

		static void touch (GameObject receiver, Collider2D other) {
			var collision = new Collision2D { gameObject = other != null ? other.gameObject : null, collider = other };
			foreach (MonoBehaviour b in receiver.components.OfType<MonoBehaviour> ().ToList ()) {
				if (!b.destroyed) {
					Runtime.call (b, "OnCollisionEnter2D", collision);
				}
			}
		}
	}
}
