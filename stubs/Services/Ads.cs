// Stand-in for Unity Ads: a rewarded video is always ready and is watched to the end.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static bool IsReady (string placementId) {
			return true;
		}

		public static void Show (string placementId, ShowOptions options) {
			Runtime.screen.WriteLine ("[ad] " + placementId + " plays to the end");
			options.resultCallback (ShowResult.Finished);
		}
	}
}
