// Stand-in for Unity Ads (UnityEngine.Advertisements, an ad service): no ad is shown; Show answers with the result a host or test set.
using System;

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

		public ShowOptions()
		{
		}
	}

	public static class Advertisement
	{
		/// <summary>The result the next Show reports; Finished unless a host or test sets another.</summary>
		public static ShowResult NextResult = ShowResult.Finished;

		public static bool isSupported { get { return Application.platform == RuntimePlatform.Android; } }

		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
			Debug.LogFormat("Ads: initialized {0}{1}", gameId, testMode ? " (test mode)" : "");
		}

		public static bool IsReady(string zone)
		{
			return isInitialized;
		}

		public static void Show(string zone, ShowOptions options)
		{
			ShowResult result = ShowResult.Failed;
			if (IsReady(zone))
			{
				result = NextResult;
			}
			Debug.LogFormat("Ads: show {0}: {1}", zone, result);
			if (options != null && options.resultCallback != null)
			{
				options.resultCallback(result);
			}
		}

		/// <summary>Back to the start: not initialized, Finished next.</summary>
		public static void Reset()
		{
			NextResult = ShowResult.Finished;
			isInitialized = false;
		}
	}
}
