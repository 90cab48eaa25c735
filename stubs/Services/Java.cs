// Stand-in for Unity's bridge to Android Java: AndroidJavaObject and AndroidJavaClass make the C#
// stand-in named like the Java class and call its members by name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class AndroidJavaObject : IDisposable {
		internal object instance;
		internal Type type;

		internal AndroidJavaObject (Type type, object instance) {
			this.type = type;
			this.instance = instance;
		}

		public AndroidJavaObject (string className, params object[] args) {
			type = javaClass (className);
			instance = Activator.CreateInstance (type, args);
		}

		internal static Type javaClass (string className) {
			Type t = typeof (AndroidJavaObject).Assembly.GetType (className);
			if (t == null) {
				throw new Exception ("java.lang.ClassNotFoundException: " + className);
			}
			return t;
		}

		object invoke (object target, string methodName, object[] args) {
			args = args.Select (a => a is AndroidJavaObject ? ((AndroidJavaObject)a).instance : a).ToArray ();
			MethodInfo m = type.GetMethods ().First (x => x.Name == methodName && x.GetParameters ().Length == args.Length);
			ParameterInfo[] ps = m.GetParameters ();
			for (int i = 0; i < args.Length; i++) {
				if (args [i] != null && !ps [i].ParameterType.IsInstanceOfType (args [i])) {
					args [i] = Convert.ChangeType (args [i], ps [i].ParameterType);
				}
			}
			return m.Invoke (target, args);
		}

		public void Call (string methodName, params object[] args) {
			invoke (instance, methodName, args);
		}

		public T Call<T> (string methodName, params object[] args) {
			return (T)invoke (instance, methodName, args);
		}

		public void CallStatic (string methodName, params object[] args) {
			invoke (null, methodName, args);
		}

		public T GetStatic<T> (string fieldName) {
			object value = type.GetField (fieldName).GetValue (null);
			if (typeof (T) == typeof (AndroidJavaObject)) {
				return (T)(object)new AndroidJavaObject (value.GetType (), value);
			}
			return (T)value;
		}

		public void Dispose () {
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string className) : base (javaClass (className), null) {
		}
	}
}

namespace com.unity3d.player {
	/// <summary>Stand-in for the Java side of Unity's player: the activity and messages to the game.</summary>
	public class UnityPlayer {
		public static object currentActivity = new object ();

		public static void UnitySendMessage (string gameObject, string method, string message) {
			UnityEngine.Runtime.unitySendMessage (gameObject, method, message);
		}
	}
}

namespace net.prilenix.android.natlib {
	using UnityEngine;

	/// <summary>Stand-in for the phone's alert dialog: printed on the screen.</summary>
	public class AlertDisplay {
		public static void alert (string title, string message) {
			Runtime.screen.WriteLine ("[alert] " + title + ": " + message);
		}
	}

	/// <summary>Stand-in for the phone's share sheet: printed on the screen.</summary>
	public class Sharing {
		public void share (string text, string path) {
			Runtime.screen.WriteLine ("[share sheet] " + text.Replace ("\n", " ") + " | " + path);
		}
	}

	/// <summary>Stand-in for the store's rating page: printed on the screen.</summary>
	public class RateApp {
		public void rateApp () {
			Runtime.screen.WriteLine ("[store] opens the store page");
		}
	}

	/// <summary>
	/// Stand-in for the Google Play Games wrapper on the Java side: the local player and the others
	/// come from the players file; answers go to the object GPGSWrapper on a later frame.
	/// </summary>
	public class GPGSWrapper {
		static void answer (string method, string message) {
			com.unity3d.player.UnityPlayer.UnitySendMessage ("GPGSWrapper", method, message);
		}

		public void init (object activity) {
		}

		public void signIn () {
			answer ("onConnected", string.Empty);
		}

		public void signOut () {
		}

		public void setLeaderboardId (string leaderboardId) {
		}

		public void reportScore (long score) {
			Players.report (score);
			answer ("onMyScoreSubmitted", "score=" + score);
		}

		public void requestMyScore () {
			answer ("onMyScoreLoaded", "rank=" + Players.rankOf (Players.me) + ";score=" + (Players.me.score ?? 0));
		}

		public void requestPlayersCount () {
			answer ("onPlayersCountGot", string.Empty + Players.ranked.Count);
		}

		public string getMyData () {
			Player me = Players.me;
			return "name=" + me.name + ";hasIcon=" + (me.icon != null ? "true" : "false") + ";iconImage=" + me.icon;
		}

		public void showLeaderboard () {
			Players.print ();
		}

		public void reportAchievement (string achievementId) {
			if (!Players.me.achievements.ContainsKey (achievementId)) {
				Players.me.achievements [achievementId] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
			}
			answer ("onAchievementReported", "0");
		}

		public void requestMyAchievements () {
			answer ("onAchievementsGot", string.Join ("|", Players.me.achievements.Select (a => "achievementId=" + a.Key + ";achievedTimestamp=" + a.Value)));
		}
	}
}
