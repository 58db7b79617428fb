// Stand-in for the Unity Ads service (UnityEngine.Advertisements), not Unity Ads: it reaches no network.
// An ad is ready and finishes unless the host or a test sets ready or result; shown lists each ad shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {

		public static bool ready = true;
		public static ShowResult result = ShowResult.Finished;
		public static List<string> shown = new ();

		public static bool IsReady (string placementId) => ready;

		public static void Show (string placementId) => Show (placementId, null);

		public static void Show (string placementId, ShowOptions options) {
			shown.Add (placementId);
			options?.resultCallback?.Invoke (result);
		}
	}
}
