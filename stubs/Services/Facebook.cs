// Stand-in for the Facebook Unity SDK: init and login succeed with a token, Graph API posts go
// over the network stand-in and are kept and answered with an id, Canvas payments answer unpaid.
// MenuBase is the SDK example's menu over GUILayout, clicked and typed into by the player's gui
// command.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void InitDelegate ();

	public delegate void HideUnityDelegate (bool isUnityShown);

	public delegate void FacebookDelegate<T> (T result) where T : IResult;

	public enum HttpMethod {
		GET,
		POST
	}

	public interface IResult {
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult {
	}

	public interface IGraphResult : IResult {
	}

	public interface IPayResult : IResult {
	}

	class Result : ILoginResult, IGraphResult, IPayResult {
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get; set; }
		public string Error { get; set; }
		public bool Cancelled { get; set; }
	}

	public static class FB {
		static string token;
		internal static readonly List<Dictionary<string, string>> posts = new List<Dictionary<string, string>> ();

		/// <summary>
		/// A fixed id in this stub, where the SDK reads the app id from the project's Facebook
		/// settings.
		/// </summary>
		public static string AppId { get { return "1000000000000"; } }

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return token != null; } }

		internal static void reset () {
			IsInitialized = false;
			token = null;
			posts.Clear ();
		}

		/// <summary>
		/// onHideUnity is ignored in this stub, while the SDK calls it when its own screens hide or
		/// show the game.
		/// </summary>
		public static void Init (InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null) {
			IsInitialized = true;
			Runtime.post (() => onInitComplete ());
		}

		/// <summary>
		/// Permissions are ignored and no dialog shows: login always succeeds with a new token,
		/// where the SDK can come back cancelled or with an error.
		/// </summary>
		public static void LogInWithPublishPermissions (IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			token = System.Guid.NewGuid ().ToString ("N");
			var result = new Result { ResultDictionary = new Dictionary<string, object> { { "access_token", token } }, RawResult = "{\"access_token\":\"" + token + "\"}" };
			Runtime.post (() => callback (result));
		}

		public static void LogOut () {
			token = null;
		}

		/// <summary>
		/// Goes over the network, so offline it fails as the network does; a POST with the current
		/// token is kept and answered with its id; any other is refused.
		/// </summary>
		public static void API (string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData) {
			var fields = formData.fields.ToDictionary (f => f.name, f => f.data != null ? "(" + f.data.Length + " bytes)" : f.value);
			var result = new Result ();
			string networkError = new WWW ("https://graph.facebook.com/" + query, formData).error;
			if (networkError != null) {
				result.Error = networkError;
				result.RawResult = "{\"error\":{\"message\":\"" + networkError + "\"}}";
			} else if (method != HttpMethod.POST || token == null || !fields.ContainsKey ("access_token") || fields ["access_token"] != token) {
				result.Error = "Unauthorized";
				result.RawResult = "{\"error\":{\"message\":\"Unauthorized\"}}";
			} else {
				fields ["query"] = query;
				posts.Add (fields);
				result.RawResult = "{\"id\":\"" + posts.Count + "\"}";
			}
			Runtime.post (() => callback (result));
		}

		public static class Canvas {
			/// <summary>Billing is not rebuilt: every payment answers unpaid.</summary>
			public static void Pay (string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
				string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null) {
				var result = new Result { Error = "Payment of " + product + " not completed: unpaid", RawResult = "{\"error_code\":1383010,\"error_message\":\"unpaid\"}" };
				Runtime.post (() => callback (result));
			}
		}
	}
}

namespace Facebook.Unity.Example {
	public abstract class MenuBase : MonoBehaviour {
		internal static string click;
		internal static readonly Dictionary<string, string> typed = new Dictionary<string, string> ();

		protected abstract void GetGui ();

		void OnGUI () {
			GetGui ();
		}

		protected bool Button (string label) {
			bool hit = label == click;
			if (hit) {
				click = null;
			}
			Runtime.screen.WriteLine ("[button] " + label);
			return hit;
		}

		protected void LabelAndTextField (string label, ref string text) {
			string value;
			if (typed.TryGetValue (label.Trim (), out value)) {
				text = value;
				typed.Remove (label.Trim ());
			}
			Runtime.screen.WriteLine ("[field] " + label + text);
		}

		protected void HandleResult (IResult result) {
			Runtime.screen.WriteLine ("[result] " + (string.IsNullOrEmpty (result.Error) ? "Success: " + result.RawResult : "Error: " + result.Error));
		}
	}
}

namespace UnityEngine {
	public static class GUILayout {
		/// <summary>
		/// Adds nothing in this stub, unlike Unity, where it leaves a gap of that size in the
		/// layout.
		/// </summary>
		public static void Space (float pixels) {
		}
	}
}
