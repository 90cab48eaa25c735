// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and RectTransform, driven by the frame loop in Runtime.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		internal string objName;

		internal virtual Object nameHost { get { return this; } }

		public string name {
			get { return nameHost.objName; }
			set { nameHost.objName = value; }
		}

		internal static bool isNull (Object o) {
			return ReferenceEquals (o, null) || o.destroyed;
		}

		public static bool operator == (Object a, Object b) {
			if (isNull (a) || isNull (b)) {
				return isNull (a) && isNull (b);
			}
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool (Object o) {
			return !isNull (o);
		}

		public static void Destroy (Object o) {
			Runtime.destroy (o, 0);
		}

		public static void Destroy (Object o, float delay) {
			Runtime.destroy (o, delay);
		}

		public static void DontDestroyOnLoad (Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			while (go.transform.parent != null) {
				go = go.transform.parent.gameObject;
			}
			go.keep = true;
		}

		public static T Instantiate<T> (T original) where T : Object {
			return Instantiate (original, null, true);
		}

		public static T Instantiate<T> (T original, Transform parent) where T : Object {
			return Instantiate (original, parent, false);
		}

		public static T Instantiate<T> (T original, Transform parent, bool worldPositionStays) where T : Object {
			GameObject go = original as GameObject ?? ((Component)(Object)original).gameObject;
			GameObject clone = Cloner.clone (go, parent, worldPositionStays);
			if (original is GameObject) {
				return (T)(Object)clone;
			}
			return (T)(Object)clone.GetComponent (original.GetType ());
		}

		/// <summary>
		/// Gives only the name, unlike Unity, whose ToString adds the type in parentheses, as "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString () {
			return name;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component> ();
		internal bool active = true;
		internal bool keep;
		internal bool asset;
		public string tag = "Untagged";
		public readonly Transform transform;

		public GameObject () : this ("New Game Object") {
		}

		public GameObject (string name, params Type[] types) {
			this.name = name;
			transform = types.Contains (typeof (RectTransform)) ? new RectTransform () : new Transform ();
			transform.go = this;
			components.Add (transform);
			Runtime.roots.Add (this);
			foreach (Type t in types) {
				if (t != typeof (RectTransform)) {
					AddComponent (t);
				}
			}
		}

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (active == value) {
				return;
			}
			if (value) {
				active = true;
				Runtime.activated (this);
			} else {
				// OnDisable is never called here when an object is deactivated, unlike Unity; only
				// the coroutines of the behaviours that were running are stopped.
				List<MonoBehaviour> running = transform.GetComponentsInChildren<MonoBehaviour> (false).ToList ();
				active = false;
				Runtime.deactivated (running);
			}
		}

		public bool CompareTag (string t) {
			return tag == t;
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof (T));
		}

		public Component AddComponent (Type t) {
			Component c = (Component)Activator.CreateInstance (t, true);
			c.go = this;
			components.Add (c);
			Runtime.added (c);
			return c;
		}

		public T GetComponent<T> () {
			return (T)(object)GetComponent (typeof (T));
		}

		public Component GetComponent (Type t) {
			return components.FirstOrDefault (c => t.IsInstanceOfType (c) && !c.destroyed);
		}

		public T GetComponentInChildren<T> (bool includeInactive = false) {
			return transform.GetComponentsInChildren<T> (includeInactive).FirstOrDefault ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			return transform.GetComponentsInChildren<T> (includeInactive);
		}

		public static GameObject FindGameObjectWithTag (string tag) {
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			return Runtime.allObjects ().FirstOrDefault (o => o.tag == tag && o.activeInHierarchy);
		}

		public void SendMessage (string methodName) {
			SendMessage (methodName, null);
		}

		public void SendMessage (string methodName, object value) {
			if (!Runtime.send (this, methodName, value)) {
				Debug.LogError ("SendMessage " + methodName + " has no receiver on " + name);
			}
		}
	}

	public class Component : Object {
		internal GameObject go;

		internal override Object nameHost { get { return (Object)go ?? this; } }

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public string tag { get { return go.tag; } set { go.tag = value; } }

		public bool CompareTag (string t) {
			return go.tag == t;
		}

		public T GetComponent<T> () {
			return go.GetComponent<T> ();
		}

		public T GetComponentInChildren<T> (bool includeInactive = false) {
			return go.GetComponentInChildren<T> (includeInactive);
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			return go.GetComponentsInChildren<T> (includeInactive);
		}

		public T GetComponentInParent<T> () {
			for (Transform t = transform; t != null; t = t.parent) {
				T found = t.gameObject.GetComponent<T> ();
				if (found != null) {
					return found;
				}
			}
			return default (T);
		}

		public void SendMessage (string methodName, object value = null) {
			go.SendMessage (methodName, value);
		}
	}

	public class Behaviour : Component {
		internal bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				// Turning a behaviour off calls no OnDisable here, unlike Unity; turning it on
				// calls OnEnable, as Unity does, but only on an active object.
				if (isEnabled == value) {
					return;
				}
				isEnabled = value;
				if (value && go != null && go.activeInHierarchy && this is MonoBehaviour) {
					Runtime.call (this, "OnEnable");
				}
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy && !destroyed; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine (IEnumerator routine) {
			return Runtime.startCoroutine (this, routine);
		}

		public void StopCoroutine (Coroutine routine) {
			if (routine != null) {
				routine.done = true;
			}
		}

		public static void print (object message) {
			Debug.Log (message);
		}
	}

	public class Transform : Component {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 position {
			// World position is the sum of the parents' local positions, so parent rotation and
			// scale are ignored, unlike Unity, where a parent with scale 2 doubles a child's
			// offset.
			get { return parentT == null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT == null ? value : value - parentT.position; }
		}

		public Transform parent {
			get { return parentT; }
			set { SetParent (value, true); }
		}

		public void SetParent (Transform p) {
			SetParent (p, true);
		}

		public void SetParent (Transform p, bool worldPositionStays) {
			Vector3 world = position;
			if (parentT != null) {
				parentT.children.Remove (this);
			} else {
				Runtime.roots.Remove (go);
			}
			parentT = p;
			if (p != null) {
				p.children.Add (this);
			} else {
				Runtime.roots.Add (go);
			}
			if (worldPositionStays) {
				position = world;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index) {
			return children [index];
		}

		public void Translate (Vector3 v) {
			localPosition += v;
		}

		public void Translate (float x, float y, float z) {
			Translate (new Vector3 (x, y, z));
		}

		/// <summary>This object and its children, the inactive ones left out unless asked for.</summary>
		internal IEnumerable<GameObject> subtree (bool includeInactive) {
			yield return go;
			foreach (Transform c in children.ToList ()) {
				if (includeInactive || c.go.active) {
					foreach (GameObject o in c.subtree (includeInactive)) {
						yield return o;
					}
				}
			}
		}

		internal new T[] GetComponentsInChildren<T> (bool includeInactive) {
			return subtree (includeInactive).SelectMany (o => o.components).Where (c => c is T && !c.destroyed).Cast<T> ().ToArray ();
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2 (100, 100);

		/// <summary>
		/// The pivot is fixed at the centre and anchors are ignored, so sizeDelta is the whole
		/// size; in Unity, rect also depends on pivot and anchors.
		/// </summary>
		public Rect rect { get { return new Rect (-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}

	/// <summary>
	/// Makes Unity's copy of a game object: new components, public fields copied, references into
	/// the copied hierarchy pointed at the copies.
	/// </summary>
	static class Cloner {
		internal static GameObject clone (GameObject original, Transform parent, bool worldPositionStays) {
			var map = new Dictionary<Object, Object> ();
			bool wasBuilding = Runtime.building;
			Runtime.building = true;
			GameObject copy = copyTree (original, map);
			foreach (var pair in map.ToList ()) {
				if (pair.Key is Component) {
					copyFields ((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			copy.name = original.name + "(Clone)";
			copy.transform.SetParent (parent, false);
			Runtime.building = wasBuilding;
			if (!wasBuilding) {
				Runtime.awaken (copy);
			}
			return copy;
		}

		static GameObject copyTree (GameObject src, Dictionary<Object, Object> map) {
			var dst = new GameObject (src.name, src.transform is RectTransform ? new[] { typeof (RectTransform) } : new Type[0]);
			dst.tag = src.tag;
			dst.active = src.active;
			map [src] = dst;
			map [src.transform] = dst.transform;
			foreach (Component c in src.components) {
				if (c is Transform) {
					continue;
				}
				map [c] = dst.AddComponent (c.GetType ());
			}
			foreach (Transform child in src.transform.children) {
				GameObject childCopy = copyTree (child.gameObject, map);
				childCopy.transform.SetParent (dst.transform, false);
			}
			return dst;
		}

		static void copyFields (Component src, Component dst, Dictionary<Object, Object> map) {
			if (src is Transform) {
				((Transform)dst).localPosition = ((Transform)src).localPosition;
				((Transform)dst).localScale = ((Transform)src).localScale;
				if (src is RectTransform) {
					((RectTransform)dst).sizeDelta = ((RectTransform)src).sizeDelta;
				}
				return;
			}
			for (Type t = src.GetType (); t != typeof (Component); t = t.BaseType) {
				bool engine = t.Assembly == typeof (Component).Assembly;
				foreach (var f in t.GetFields (System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)) {
					// Unity copies serialized fields, so it also copies private fields marked
					// SerializeField and skips public ones marked NonSerialized; this stub does
					// neither.
					if ((engine || f.IsPublic) && !f.IsInitOnly && !f.IsLiteral) {
						f.SetValue (dst, copyValue (f.GetValue (src), map));
					}
				}
			}
		}

		static object copyValue (object v, Dictionary<Object, Object> map) {
			if (v is Object) {
				Object mapped;
				return map.TryGetValue ((Object)v, out mapped) ? mapped : v;
			}
			if (v is Array) {
				var a = (Array)((Array)v).Clone ();
				for (int i = 0; i < a.Length; i++) {
					a.SetValue (copyValue (a.GetValue (i), map), i);
				}
				return a;
			}
			if (v is IList && v.GetType ().IsGenericType) {
				var list = (IList)Activator.CreateInstance (v.GetType ());
				foreach (object e in (IList)v) {
					list.Add (copyValue (e, map));
				}
				return list;
			}
			// Other reference values stay shared with the original, unlike Unity, which gives the
			// copy its own instances of serializable class fields.
			return v;
		}
	}
}
