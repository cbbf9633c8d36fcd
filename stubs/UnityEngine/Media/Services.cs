// Stands in for UnityEngine.Analytics (events are only logged), UnityEngine.Advertisements (an ad stand-in: no picture is ever shown;
// IsReady reports the static `ready` setting, false unless a host or test sets it; a shown ad plays for a second, then calls the
// resultCallback with Finished), UnityEngine.SocialPlatforms (the interfaces src names) and UnityEngine.Profiling (no-ops).
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
			Debug.Log("Analytics.CustomEvent: " + customEventName + (eventData != null ? " (" + eventData.Count + " values)" : string.Empty));
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
		public string gamerSid;
	}

	public static class Advertisement
	{
		public static bool ready;

		// A shown ad plays for one second of unscaled time, then reports Finished.
		static float showingUntil;
		static Action<ShowResult> finished;

		static Advertisement()
		{
			EngineHost.Resetting += () => { ready = false; showingUntil = 0; finished = null; };
			EngineHost.FrameEnded += () =>
			{
				if (isShowing || finished == null)
					return;
				Action<ShowResult> callback = finished;
				finished = null;
				callback(ShowResult.Finished);
			};
		}

		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }
		public static bool isShowing { get { return Time.unscaledTime < showingUntil; } }

		public static void Initialize(string gameId, bool testMode = false) { isInitialized = true; }
		public static bool IsReady() { return ready; }
		public static bool IsReady(string placementId) { return ready; }
		public static void Show() { Show(null, null); }
		public static void Show(ShowOptions showOptions) { Show(null, showOptions); }

		public static void Show(string placementId, ShowOptions showOptions = null)
		{
			Debug.Log("Advertisement.Show " + placementId);
			showingUntil = Time.unscaledTime + 1f;
			finished = showOptions != null ? showOptions.resultCallback : null;
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
	}
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static void BeginSample(string name) { }
		public static void BeginSample(string name, Object targetObject) { }
		public static void EndSample() { }
	}
}
