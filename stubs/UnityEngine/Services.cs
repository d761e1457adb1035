// Stand-in for the Unity engine's ad, analytics and social services: an ad finishes as watched
// unless a test's own call sets Advertisement.TestResult; the others print what would be sent via
// Debug.Log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Skipped,
		Finished,
	}

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		// What every shown ad answers; a test sets it and sets it back.
		public static ShowResult TestResult = ShowResult.Finished;

		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId) {
			isInitialized = true;
			Debug.Log("Advertisement.Initialize " + gameId);
		}

		public static bool IsReady(string placementId) {
			return isInitialized;
		}

		// The ad ends at once: the callback runs before Show returns.
		public static void Show(string placementId, ShowOptions showOptions) {
			Debug.Log("Advertisement.Show " + placementId + ": " + TestResult);
			showOptions.resultCallback(TestResult);
		}
	}
}

namespace UnityEngine.Analytics {
	public static class Analytics {
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			string strData = string.Join(", ", eventData.Select(x => x.Key + "=" + x.Value));
			Debug.Log("Analytics.CustomEvent " + customEventName + " {" + strData + "}");
		}
	}
}

namespace UnityEngine {
	public static class Social {
		public static void ReportScore(long score, string board, Action<bool> callback) {
			Debug.Log("Social.ReportScore " + board + ": " + score);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			Debug.Log("Social.ReportProgress " + achievementID + ": " + progress);
		}
	}
}
