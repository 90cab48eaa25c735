// Stand-in for Unity's Social API, working like Unity's local platform on the players file: the
// local player signs in at once, leaderboards rank the scores held.
using System;
using System.Linq;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms {
	public interface IUserProfile {
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile {
		bool authenticated { get; }
		void Authenticate (Action<bool> callback);
	}

	public interface IScore {
		string userID { get; }
		long value { get; }
		string formattedValue { get; }
		int rank { get; }
	}

	public struct Range {
		public int from;
		public int count;

		public Range (int fromValue, int valueCount) {
			from = fromValue;
			count = valueCount;
		}
	}

	public interface ILeaderboard {
		string id { get; set; }
		Range range { get; set; }
		IScore[] scores { get; }
		IScore localUserScore { get; }
		void LoadScores (Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.Impl {
	public class UserProfile : IUserProfile {
		internal Player player;

		public string userName { get { return player.name; } }

		public string id { get { return player.id; } }

		public Texture2D image { get { return player.icon != null ? new Texture2D (64, 64) : null; } }
	}

	public class LocalUser : UserProfile, ILocalUser {
		public LocalUser () {
			player = Players.me;
		}

		public bool authenticated { get; private set; }

		public void Authenticate (Action<bool> callback) {
			authenticated = true;
			callback (true);
		}
	}

	public class Score : IScore {
		internal Player player;

		public string userID { get { return player.id; } }

		public long value { get { return player.score ?? 0; } }

		public string formattedValue { get { return string.Empty + value; } }

		public int rank { get { return Players.rankOf (player); } }
	}

	public class Leaderboard : ILeaderboard {
		public string id { get; set; }

		public Range range { get; set; }

		public IScore[] scores { get; private set; }

		public IScore localUserScore { get; private set; }

		public Leaderboard () {
			range = new Range (1, 10);
			scores = new IScore[0];
		}

		/// <summary>Gives the ranks asked for by range, best first, and the local player's own score.</summary>
		public void LoadScores (Action<bool> callback) {
			// This stub ignores id and ranks the same held scores for every board, unlike Unity,
			// which loads the board of that id.
			scores = Players.ranked.Skip (range.from - 1).Take (range.count).Select (p => (IScore)new Score { player = p }).ToArray ();
			localUserScore = new Score { player = Players.me };
			callback (true);
		}
	}
}

namespace UnityEngine {
	public static class Social {
		static LocalUser user;

		public static ILocalUser localUser {
			get { return user ?? (user = new LocalUser ()); }
		}

		internal static void reset () {
			user = null;
		}

		public static ILeaderboard CreateLeaderboard () {
			return new Leaderboard ();
		}

		public static void LoadUsers (string[] userIds, Action<IUserProfile[]> callback) {
			callback (userIds.Select (Players.byId).Where (p => p != null).Select (p => (IUserProfile)new UserProfile { player = p }).ToArray ());
		}

		/// <summary>
		/// board is ignored here, unlike Unity, which reports to the leaderboard of that id.
		/// </summary>
		public static void ReportScore (long score, string board, Action<bool> callback) {
			Players.report (score);
			callback (true);
		}

		public static void ShowLeaderboardUI () {
			Players.print ();
		}
	}
}
