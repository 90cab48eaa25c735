// Stand-in for Unity's value types and static services: vectors, colours, maths, random, time,
// application, screen, input and the log.
using System;
using System.IO;

namespace UnityEngine {

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator + (Vector2 a, Vector2 b) {
			return new Vector2 (a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator - (Vector2 a, Vector2 b) {
			return new Vector2 (a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator * (Vector2 a, float d) {
			return new Vector2 (a.x * d, a.y * d);
		}

		public static implicit operator Vector3 (Vector2 v) {
			return new Vector3 (v.x, v.y, 0);
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2 (v.x, v.y);
		}

		public override string ToString () {
			return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public static readonly Vector3 one = new Vector3 (1, 1, 1);

		public Vector3 (float x, float y, float z = 0) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public override string ToString () {
			return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color (1, 1, 1, 1); } }
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public static float Sin (float f) {
			return (float)Math.Sin (f);
		}

		public static float Abs (float f) {
			return Math.Abs (f);
		}

		public static float Pow (float f, float p) {
			return (float)Math.Pow (f, p);
		}
	}

	public static class Random {
		internal static System.Random generator = new System.Random ();

		public static int Range (int min, int max) {
			return max <= min ? min : generator.Next (min, max);
		}

		public static float Range (float min, float max) {
			return min + (float)generator.NextDouble () * (max - min);
		}
	}

	public static class Time {
		public static float deltaTime { get { return Runtime.deltaTime; } }

		/// <summary>
		/// This is simulated time, advanced 1/60 s per frame, not the wall clock Unity reports.
		/// </summary>
		public static float realtimeSinceStartup { get { return Runtime.time; } }
	}

	public static class Application {
		public static int targetFrameRate;

		public static string bundleIdentifier = "net.prilenix.totemos";

		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable ("GAME_DATA");
				if (string.IsNullOrEmpty (path)) {
					path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".totem-puzzle");
				}
				Directory.CreateDirectory (path);
				return path;
			}
		}
	}

	public static class Screen {
		/// <summary>
		/// The screen size is fixed, unlike Unity, which reports the device's real size.
		/// </summary>
		public static int width { get { return 720; } }

		public static int height { get { return 1280; } }
	}

	public static class Debug {
		public static void Log (object message) {
			Console.Error.WriteLine (message);
		}

		public static void LogError (object message) {
			Console.Error.WriteLine ("ERROR: " + message);
		}
	}

	public enum TouchPhase {
		Began,
		Moved,
		Stationary,
		Ended
	}

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>A phone without touches in this stand-in: the finger is the mouse, set by the player.</summary>
	public static class Input {
		internal static Vector3 mouse;

		public static bool touchSupported { get { return false; } }

		public static int touchCount { get { return 0; } }

		public static Vector3 mousePosition { get { return mouse; } }

		public static Touch GetTouch (int index) {
			throw new ArgumentException ("No touch " + index);
		}

		/// <summary>
		/// Buttons never read as pressed, unlike Unity, which reports the real state.
		/// </summary>
		public static bool GetMouseButton (int button) {
			return false;
		}

		public static bool GetMouseButtonDown (int button) {
			return false;
		}

		public static bool GetMouseButtonUp (int button) {
			return false;
		}
	}

	public static class JsonUtility {
		public static T FromJson<T> (string json) {
			return System.Text.Json.JsonSerializer.Deserialize<T> (json, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
		}
	}
}
