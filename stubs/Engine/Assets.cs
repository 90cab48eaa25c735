// Stand-in for Unity's stored data and media: PlayerPrefs, Resources, text, audio, animation,
// sprites, textures and cameras. Nothing is drawn or heard: each holds what it would show or play.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine {

	/// <summary>Typed values in prefs.txt in the data folder, read at start, written when set.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, KeyValuePair<char, string>> values;

		static string file { get { return Path.Combine (Application.persistentDataPath, "prefs.txt"); } }

		internal static void reload () {
			values = null;
		}

		static Dictionary<string, KeyValuePair<char, string>> all {
			get {
				if (values == null) {
					values = new Dictionary<string, KeyValuePair<char, string>> ();
					if (File.Exists (file)) {
						foreach (string line in File.ReadAllLines (file)) {
							string[] parts = line.Split ('\t');
							if (parts.Length == 3) {
								values [parts [1]] = new KeyValuePair<char, string> (parts [0] [0], parts [2].Replace ("\\n", "\n"));
							}
						}
					}
				}
				return values;
			}
		}

		static void set (string key, char type, string value) {
			all [key] = new KeyValuePair<char, string> (type, value);
			// Every set rewrites the whole file at once in this stub, whereas Unity keeps changes
			// in memory until Save is called or the application quits.
			Save ();
		}

		static string get (string key, char type) {
			KeyValuePair<char, string> v;
			return all.TryGetValue (key, out v) && v.Key == type ? v.Value : null;
		}

		public static void Save () {
			File.WriteAllLines (file, all.Select (p => p.Value.Key + "\t" + p.Key + "\t" + p.Value.Value.Replace ("\n", "\\n")));
		}

		public static bool HasKey (string key) {
			return all.ContainsKey (key);
		}

		public static int GetInt (string key, int defaultValue = 0) {
			string v = get (key, 'i');
			return v == null ? defaultValue : int.Parse (v, CultureInfo.InvariantCulture);
		}

		public static void SetInt (string key, int value) {
			set (key, 'i', value.ToString (CultureInfo.InvariantCulture));
		}

		public static float GetFloat (string key, float defaultValue = 0) {
			string v = get (key, 'f');
			return v == null ? defaultValue : float.Parse (v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat (string key, float value) {
			set (key, 'f', value.ToString ("R", CultureInfo.InvariantCulture));
		}

		public static string GetString (string key, string defaultValue = "") {
			return get (key, 's') ?? defaultValue;
		}

		public static void SetString (string key, string value) {
			set (key, 's', value ?? string.Empty);
		}
	}

	/// <summary>Reads src/Resources as copied beside the binaries, and the prefabs the player registers.</summary>
	public static class Resources {
		static string root { get { return Path.Combine (AppContext.BaseDirectory, "Resources"); } }

		public static Object Load (string path) {
			GameObject prefab;
			if (Runtime.prefabs.TryGetValue (path, out prefab)) {
				return prefab;
			}
			string dir = Path.GetDirectoryName (Path.Combine (root, path));
			string file = Directory.Exists (dir) ? Directory.GetFiles (dir, Path.GetFileName (path) + ".*").FirstOrDefault () : null;
			if (file == null) {
				return null;
			}
			if (file.EndsWith (".txt")) {
				return new TextAsset { name = Path.GetFileNameWithoutExtension (file), text = File.ReadAllText (file) };
			}
			// Any found file that is not .txt becomes an AudioClip holding only its name, whereas
			// Unity loads each asset as its own type.
			return new AudioClip { name = Path.GetFileNameWithoutExtension (file) };
		}

		public static T Load<T> (string path) where T : Object {
			return Load (path) as T;
		}

		public static T[] LoadAll<T> (string path) where T : Object {
			string dir = Path.Combine (root, path);
			if (!Directory.Exists (dir)) {
				return new T[0];
			}
			return Directory.GetFiles (dir, "*.png")
				.OrderBy (f => int.Parse (f.Substring (f.LastIndexOf ('_') + 1).Replace (".png", "")))
				.Select (f => (T)(Object)Sprite.fromFile (f)).ToArray ();
		}
	}

	public class TextAsset : Object {
		public string text;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;

		/// <summary>
		/// This only logs a line, where Unity plays the clip.
		/// </summary>
		public void Play () {
			Debug.Log ("sound: " + name + " plays " + (clip != null ? clip.name : "nothing"));
		}

		public void Stop () {
			Debug.Log ("sound: " + name + " stops " + (clip != null ? clip.name : "nothing"));
		}
	}

	public class AnimationClip : Object {
		public float length;
	}

	public class RuntimeAnimatorController : Object {
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public class Animator : Behaviour {
		public RuntimeAnimatorController runtimeAnimatorController;
		internal string state;
		internal readonly Dictionary<string, int> integers = new Dictionary<string, int> ();

		/// <summary>
		/// This only records the state name, and layer and normalizedTime are ignored, where Unity
		/// starts playing that state.
		/// </summary>
		public void Play (string stateName, int layer = -1, float normalizedTime = 0) {
			state = stateName;
		}

		public void SetInteger (string parameter, int value) {
			integers [parameter] = value;
		}
	}

	public class Texture : Object {
		public int width;
		public int height;
	}

	public enum TextureFormat {
		RGB24 = 3
	}

	public class Texture2D : Texture {
		public Texture2D (int width, int height) {
			this.width = width;
			this.height = height;
		}

		public Texture2D (int width, int height, TextureFormat format, bool mipChain) : this (width, height) {
		}

		/// <summary>Nothing is rendered, so the pixels read stay blank.</summary>
		public void ReadPixels (Rect source, int destX, int destY) {
		}

		/// <summary>A valid PNG of this texture's size, every pixel black.</summary>
		public byte[] EncodeToPNG () {
			var png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new MemoryStream ();
			writeInt (header, width);
			writeInt (header, height);
			header.Write (new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			chunk (png, "IHDR", header.ToArray ());
			var pixels = new MemoryStream ();
			using (var z = new ZLibStream (pixels, CompressionLevel.Fastest, true)) {
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) {
					z.Write (row, 0, row.Length);
				}
			}
			chunk (png, "IDAT", pixels.ToArray ());
			chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		/// <summary>Width and height from a PNG's header; null when the data is no PNG.</summary>
		internal static Texture2D fromPNG (byte[] data) {
			if (data == null || data.Length < 24 || data [1] != 'P' || data [2] != 'N' || data [3] != 'G') {
				return null;
			}
			return new Texture2D (readInt (data, 16), readInt (data, 20));
		}

		static int readInt (byte[] d, int at) {
			return d [at] << 24 | d [at + 1] << 16 | d [at + 2] << 8 | d [at + 3];
		}

		static void writeInt (Stream s, int v) {
			s.Write (new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
		}

		static void chunk (Stream s, string type, byte[] data) {
			writeInt (s, data.Length);
			byte[] body = Encoding.ASCII.GetBytes (type).Concat (data).ToArray ();
			s.Write (body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			writeInt (s, (int)~crc);
		}
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;

		public RenderTexture (int width, int height, int depth) {
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object {
		public Texture2D texture;

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) {
			// rect and pivot are ignored here, unlike Unity, which cuts the sprite from that part
			// of the texture around that pivot.
			return new Sprite { texture = texture, name = texture.name ?? "sprite" };
		}

		internal static Sprite fromFile (string file) {
			Texture2D texture = Texture2D.fromPNG (File.ReadAllBytes (file)) ?? new Texture2D (1, 1);
			return new Sprite { texture = texture, name = Path.GetFileNameWithoutExtension (file) };
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class Camera : Behaviour {
		public RenderTexture targetTexture;

		public static Camera main {
			get {
				GameObject o = GameObject.FindGameObjectWithTag ("MainCamera");
				return o != null ? o.GetComponent<Camera> () : null;
			}
		}

		/// <summary>The renderer is not rebuilt: nothing is drawn.</summary>
		public void Render () {
		}
	}

	public class Canvas : Behaviour {
		/// <summary>
		/// This does nothing here, while Unity brings every canvas's layout up to date.
		/// </summary>
		public static void ForceUpdateCanvases () {
		}
	}
}
