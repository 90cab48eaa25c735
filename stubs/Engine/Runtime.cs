// Stand-in for Unity's player loop: scenes, frames, messages, coroutines and destruction. The
// player program and the tests drive it; the game never calls it directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	internal static class Runtime {
		internal static readonly List<GameObject> roots = new List<GameObject> ();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action> ();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject> ();
		internal static readonly List<string> errors = new List<string> ();
		internal static TextWriter screen = Console.Out;
		internal static bool building;
		internal static float time;
		internal static int frameCount;
		internal static string sceneName;

		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>> ();
		static readonly List<GameObject> assets = new List<GameObject> ();
		static List<Action> later = new List<Action> ();
		static string pendingScene;
		static AsyncOperation pendingOperation;
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]> ();

		internal const float deltaTime = 1f / 60f;

		/// <summary>Once a process: invariant culture, the network stand-in unless GAME_OFFLINE=1, the native plugin.</summary>
		internal static void boot () {
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			Network.start (Environment.GetEnvironmentVariable ("GAME_OFFLINE") == "1");
			NativePlugin.init ();
		}

		/// <summary>Drops every object, queued call and coroutine: a fresh start of the program.</summary>
		internal static void reset () {
			foreach (GameObject root in roots.Concat (assets).ToList ()) {
				destroyNow (root);
			}
			roots.Clear ();
			assets.Clear ();
			coroutines.Clear ();
			destroys.Clear ();
			later.Clear ();
			prefabs.Clear ();
			errors.Clear ();
			pendingScene = null;
			time = 0;
			frameCount = 0;
			Input.mouse = new Vector3 ();
			PlayerPrefs.reload ();
			Players.reload ();
			Social.reset ();
			VkApi.reset ();
			Facebook.Unity.FB.reset ();
			Facebook.Unity.Example.MenuBase.click = null;
			Facebook.Unity.Example.MenuBase.typed.Clear ();
		}

		internal static IEnumerable<GameObject> allObjects () {
			return roots.ToList ().SelectMany (r => r.transform.subtree (true));
		}

		/// <summary>The active object of that name, one not about to be destroyed first; else, when asked, a hidden one.</summary>
		internal static GameObject find (string name, bool orHidden = false) {
			var found = allObjects ().Where (o => o.name == name && o.activeInHierarchy).ToList ();
			return found.FirstOrDefault (o => !destroys.Any (d => d.Key == o)) ?? found.FirstOrDefault ()
				?? (orHidden ? allObjects ().FirstOrDefault (o => o.name == name) : null);
		}

		/// <summary>Marks an object made by a builder as an asset: a prefab that is not in the scene.</summary>
		internal static GameObject asset (GameObject go, string resourcePath = null) {
			roots.Remove (go);
			assets.Add (go);
			if (resourcePath != null) {
				prefabs [resourcePath] = go;
			}
			return go;
		}

		/// <summary>Runs an action at the start of the next frame, as an answer from outside would come.</summary>
		internal static void post (Action action) {
			later.Add (action);
		}

		/// <summary>UnitySendMessage: delivered on the next frame to the active object of that name.</summary>
		internal static void unitySendMessage (string objectName, string method, string message) {
			post (() => {
				GameObject target = find (objectName);
				if (target == null || !send (target, method, message)) {
					Debug.Log ("UnitySendMessage: no " + objectName + "." + method);
				}
			});
		}

		internal static MethodInfo[] methodsOf (Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (!methods.TryGetValue (key, out found)) {
				var list = new List<MethodInfo> ();
				for (Type t = type; t != null && t != typeof (MonoBehaviour); t = t.BaseType) {
					list.AddRange (t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where (m => m.Name == name));
				}
				methods [key] = found = list.ToArray ();
			}
			return found;
		}

		internal static bool call (Component target, string name, params object[] args) {
			MethodInfo m = methodsOf (target.GetType (), name).FirstOrDefault (x => x.GetParameters ().Length == args.Length)
				?? methodsOf (target.GetType (), name).FirstOrDefault (x => args.Length == 0 && x.GetParameters ().Length == 1);
			if (m == null) {
				return false;
			}
			ParameterInfo[] ps = m.GetParameters ();
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) {
				object v = i < args.Length ? args [i] : null;
				if (v is string && ps [i].ParameterType != typeof (string) && ps [i].ParameterType != typeof (object)) {
					v = ps [i].ParameterType == typeof (GameObject) ? find ((string)v, true)
						: Convert.ChangeType (v, ps [i].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
				}
				values [i] = v;
			}
			try {
				m.Invoke (target, values);
			} catch (TargetInvocationException e) {
				errors.Add (e.InnerException.ToString ());
				Debug.LogError (e.InnerException);
			}
			return true;
		}

		internal static bool send (GameObject go, string method, object value) {
			bool any = false;
			foreach (Component c in go.components.ToList ()) {
				if (c is MonoBehaviour && !c.destroyed) {
					any |= value == null ? call (c, method) : call (c, method, value);
				}
			}
			return any;
		}

		internal static void added (Component c) {
			if (!building && c is MonoBehaviour && c.go.activeInHierarchy) {
				awake ((MonoBehaviour)c);
			}
		}

		static void awake (MonoBehaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				call (b, "Awake");
			}
			if (b.isActiveAndEnabled) {
				call (b, "OnEnable");
			}
		}

		internal static void awaken (GameObject root) {
			foreach (MonoBehaviour b in root.transform.GetComponentsInChildren<MonoBehaviour> (false)) {
				if (!b.awoken && b.go.activeInHierarchy) {
					awake (b);
				}
			}
		}

		internal static void activated (GameObject go) {
			if (building || !go.activeInHierarchy) {
				return;
			}
			foreach (MonoBehaviour b in go.transform.GetComponentsInChildren<MonoBehaviour> (false)) {
				awake (b);
			}
		}

		internal static void deactivated (List<MonoBehaviour> wereRunning) {
			foreach (Coroutine c in coroutines) {
				if (wereRunning.Contains (c.owner) && !c.owner.isActiveAndEnabled) {
					c.done = true;
				}
			}
		}

		internal static void destroy (Object o, float delay) {
			if (!Object.isNull (o)) {
				destroys.Add (new KeyValuePair<Object, float> (o, time + delay));
			}
		}

		/// <summary>
		/// Destruction here calls neither OnDisable nor OnDestroy on the object's behaviours,
		/// unlike Unity, which calls both.
		/// </summary>
		static void destroyNow (Object o) {
			GameObject go = o as GameObject;
			if (go == null) {
				o.destroyed = true;
				return;
			}
			foreach (GameObject d in go.transform.subtree (true).ToList ()) {
				d.destroyed = true;
				d.components.ForEach (c => c.destroyed = true);
			}
			if (go.transform.parentT != null) {
				go.transform.parentT.children.Remove (go.transform);
			} else {
				roots.Remove (go);
			}
		}

		internal static Coroutine startCoroutine (MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { owner = owner };
			c.stack.Push (routine);
			coroutines.Add (c);
			advance (c);
			return c;
		}

		static void advance (Coroutine c) {
			while (!c.done) {
				IEnumerator top = c.stack.Peek ();
				bool more;
				try {
					more = top.MoveNext ();
				} catch (Exception e) {
					errors.Add (e.ToString ());
					Debug.LogError (e);
					c.done = true;
					return;
				}
				if (!more) {
					c.stack.Pop ();
					if (c.stack.Count == 0) {
						c.done = true;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) {
					c.stack.Push ((IEnumerator)y);
					continue;
				}
				c.wait = y;
				c.resumeFrame = frameCount + 1;
				if (y is WaitForSeconds) {
					c.resumeAt = time + ((WaitForSeconds)y).seconds;
				}
				return;
			}
		}

		static bool ready (Coroutine c) {
			object w = c.wait;
			if (w is WaitForSeconds) {
				return time >= c.resumeAt - 0.0001f;
			}
			if (w is AsyncOperation) {
				return ((AsyncOperation)w).isDone;
			}
			if (w is Coroutine) {
				return ((Coroutine)w).done;
			}
			return frameCount >= c.resumeFrame;
		}

		static void stepCoroutines (bool endOfFrame) {
			foreach (Coroutine c in coroutines.ToList ()) {
				if (!c.done && (Object.isNull (c.owner) || !c.owner.go.activeInHierarchy)) {
					c.done = true;
				}
				if (!c.done && (c.wait is WaitForEndOfFrame) == endOfFrame && ready (c)) {
					advance (c);
				}
			}
			coroutines.RemoveAll (c => c.done);
		}

		static List<MonoBehaviour> behaviours () {
			return roots.ToList ().SelectMany (r => r.transform.GetComponentsInChildren<MonoBehaviour> (false)).ToList ();
		}

		static void each (List<MonoBehaviour> list, string method) {
			foreach (MonoBehaviour b in list) {
				if (b.isActiveAndEnabled && b.started) {
					call (b, method);
				}
			}
		}

		internal static void frame () {
			frameCount++;
			// Time moves by a fixed 1/60 s each frame, where Unity measures each frame's real
			// length.
			time += deltaTime;
			List<Action> due = later;
			later = new List<Action> ();
			due.ForEach (a => a ());
			List<MonoBehaviour> list = behaviours ();
			foreach (MonoBehaviour b in list) {
				if (b.isActiveAndEnabled && !b.started) {
					b.started = true;
					call (b, "Start");
				}
			}
			// FixedUpdate and physics run exactly once per frame with that same step, unlike
			// Unity, whose fixed step (0.02 s by default) may run zero or several times in a
			// frame.
			each (list, "FixedUpdate");
			PhysicsWorld.step (deltaTime);
			each (list, "Update");
			stepCoroutines (false);
			each (list, "LateUpdate");
			stepCoroutines (true);
			foreach (var d in destroys.Where (d => d.Value <= time + 0.0001f).ToList ()) {
				destroys.Remove (d);
				destroyNow (d.Key);
			}
			if (pendingScene != null) {
				string name = pendingScene;
				AsyncOperation op = pendingOperation;
				pendingScene = null;
				build (name);
				op.isDone = true;
			}
		}

		internal static void run (float seconds) {
			int frames = (int)Math.Round (seconds / deltaTime);
			for (int i = 0; i < frames; i++) {
				frame ();
			}
		}

		internal static AsyncOperation loadScene (string name) {
			// A second call before the next frame replaces the first. The load then finishes whole
			// at the end of the next frame. An unknown name only logs an error at that point and
			// still marks the operation done, whereas Unity reports it at the call.
			pendingScene = name;
			pendingOperation = new AsyncOperation ();
			return pendingOperation;
		}

		/// <summary>Destroys every object not kept and lets the scene's builder make the new scene.</summary>
		internal static void build (string name) {
			foreach (GameObject root in roots.ToList ()) {
				if (!root.keep) {
					destroyNow (root);
				}
			}
			foreach (GameObject a in assets) {
				destroyNow (a);
			}
			assets.Clear ();
			prefabs.Clear ();
			Action builder;
			if (!builders.TryGetValue (name, out builder)) {
				Debug.LogError ("No scene " + name);
				return;
			}
			sceneName = name;
			building = true;
			try {
				builder ();
			} finally {
				building = false;
			}
			foreach (GameObject root in roots.ToList ()) {
				awaken (root);
			}
		}
	}

	public class YieldInstruction {
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal MonoBehaviour owner;
		internal bool done;
		internal object wait;
		internal int resumeFrame;
		internal float resumeAt;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static AsyncOperation LoadSceneAsync (string sceneName) {
			return Runtime.loadScene (sceneName);
		}
	}
}
