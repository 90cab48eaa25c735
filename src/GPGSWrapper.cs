/*
 * Passes static C# calls through to a Java object built with AndroidJavaObject. Each request
 * method stores the caller's delegate in a static field and then calls a Java method by name.
 * Results come back through the public instance methods that take one string, and each passes its
 * reply to the stored delegate. init must run before any other call, because the Java object is
 * created only in preInit and every request calls through it. Only one listener of each kind is
 * kept at a time.
 */
using UnityEngine;
using System;

public class GPGSWrapper : MonoBehaviour {

	/// <summary>
	/// Method names on the Java object, passed to Call as strings; each must match the Java side
	/// exactly.
	/// </summary>
	private const string GPGS_METHOD_INIT = "init";
	private const string GPGS_METHOD_SIGN_IN = "signIn";
	private const string GPGS_METHOD_SIGN_OUT = "signOut";
	private const string GPGS_METHOD_REQUEST_MY_SCORE = "requestMyScore";
	private const string GPGS_METHOD_SET_LEADERBOARD_ID = "setLeaderboardId";
	private const string GPGS_METHOD_REPORT_SCORE = "reportScore";
	private const string GPGS_METHOD_REQUEST_PLAYERS_COUNT = "requestPlayersCount";
	private const string GPGS_METHOD_SHOW_LEADERBOARD = "showLeaderboard";
	private const string GPGS_METHOD_GET_MY_DATA = "getMyData";
	private const string GPGS_METHOD_REPORT_ACHIEVEMENT = "reportAchievement";
	private const string GPGS_METHOD_REQUEST_MY_ACHIEVEMENTS = "requestMyAchievements";

	/// <summary>
	/// Created once by preInit; every static request method calls through it, so init must have run
	/// first.
	/// </summary>
	private static AndroidJavaObject gpgsWrapper = null;
	private static bool preInitialized = false;

	private static AndroidJavaObject currentActivity;
	private static bool initialized = false;
	/// <summary>
	/// Each delegate field holds the latest caller's listener; a new request of the same kind
	/// replaces it, so a reply to an earlier request goes to the newest listener.
	/// </summary>
	private static SignInDelegate signInCallback = null;
	private static UniversalMessageListener myScoreCallback = null;
	private static UniversalMessageListener submitScoreCallback;
	private static LongValueListener playersCountCallback;
	private static BoolValueListener achievementReportedCallback;
	private static UniversalMessageListener achievementsGotCallback;
	private static string leaderboardId;
	/// <summary>
	/// Set by onConnected and cleared by signOut; isAuthenticated reads only this flag and never
	/// asks the Java side.
	/// </summary>
	private static bool authenticated;

	public delegate void SignInDelegate ();
	public delegate void LongValueListener (long value);
	public delegate void UniversalMessageListener (string message);
	public delegate void BoolValueListener (bool value);

	/// <summary>
	/// Reads the current Android activity from the UnityPlayer class's static field, then builds
	/// the Java wrapper object.
	/// </summary>
	private static void preInit ()
	{
		AndroidJavaClass up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		currentActivity = up.GetStatic<AndroidJavaObject> ("currentActivity");
		gpgsWrapper = new AndroidJavaObject ("net.prilenix.android.natlib.GPGSWrapper");
		preInitialized = true;
	}


	/// <summary>
	/// Calling init again skips preInit but repeats the Java init with the same activity.
	/// </summary>
	public static void init ()
	{
		if (!preInitialized)
			preInit ();
		gpgsWrapper.Call (GPGS_METHOD_INIT, currentActivity);
		initialized = true;
	}

	//CALLBACKS

	public void onConnected (string message)
	{
		// The flag is set before the listener runs, so a listener that calls isAuthenticated sees
		// true.
		authenticated = true;
		signInCallback ();
	}

	public void onConnectionFailed (string message)
	{
	}

	public void onMyScoreLoaded (string message)
	{
		myScoreCallback (message);
	}

	public void onMyScoreSubmitted (string message)
	{
		submitScoreCallback (message);
	}

	public void onPlayersCountGot (string message)
	{
		// An empty reply is dropped; otherwise the text must parse as a long, so "42" gives 42.
		if (!string.IsNullOrEmpty (message))
			playersCountCallback (long.Parse (message));
	}

	public void onAchievementReported (string message)
	{
		// A reply of "0" maps to true and any other non-empty text maps to false.
		if (!string.IsNullOrEmpty (message))
			achievementReportedCallback ("0".Equals (message));
	}

	public void onAchievementsGot (string message)
	{
		achievementsGotCallback (message);
	}

	/// <summary>
	/// Errors are only logged; no stored delegate runs, so the pending listener gets no reply.
	/// </summary>
	public void onOperationError (string message)
	{
		Debug.Log ("GPGS OPERATION ERROR: " + message);
	}

	//USE

	public static void signIn (SignInDelegate callback)
	{
		// The listener is stored before the Java call, so a reply that arrives at once finds it.
		signInCallback = callback;
		gpgsWrapper.Call (GPGS_METHOD_SIGN_IN);
	}

	public static void signOut ()
	{
		gpgsWrapper.Call (GPGS_METHOD_SIGN_OUT);
		authenticated = false;
	}

	public static void setLeaderboardId (string lbId)
	{
		// The id is kept in C# as well as sent; nothing in this class reads it back.
		leaderboardId = lbId;
		gpgsWrapper.Call (GPGS_METHOD_SET_LEADERBOARD_ID, leaderboardId);
	}

	public static void requestMyScore (UniversalMessageListener callback)
	{
		myScoreCallback = callback;
		gpgsWrapper.Call (GPGS_METHOD_REQUEST_MY_SCORE);
	}

	public static void reportScore (long score, UniversalMessageListener callback)
	{
		submitScoreCallback = callback;
		gpgsWrapper.Call (GPGS_METHOD_REPORT_SCORE, score);
	}

	public static void requestPlayersCount (LongValueListener callback)
	{
		playersCountCallback = callback;
		gpgsWrapper.Call (GPGS_METHOD_REQUEST_PLAYERS_COUNT);
	}

	public static void showLeaderboard ()
	{
		gpgsWrapper.Call (GPGS_METHOD_SHOW_LEADERBOARD);
	}

	public static string getMyData ()
	{
		// Synchronous: returns the Java method's string result directly instead of using a
		// callback.
		return gpgsWrapper.Call<string> (GPGS_METHOD_GET_MY_DATA);
	}

	public static bool isAuthenticated ()
	{
		return authenticated;
	}

	public static void reportAchievement (string achievementId, BoolValueListener callback)
	{
		achievementReportedCallback = callback;
		gpgsWrapper.Call (GPGS_METHOD_REPORT_ACHIEVEMENT, achievementId);
	}

	public static void requestMyAchievements (UniversalMessageListener callback)
	{
		achievementsGotCallback = callback;
		gpgsWrapper.Call (GPGS_METHOD_REQUEST_MY_ACHIEVEMENTS);
	}
}
