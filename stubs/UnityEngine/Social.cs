// Stand-in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): forwards to the active platform.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
		double percentCompleted { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; }
	}

	/// <summary>
	/// Declares only these members; Unity's ILocalUser also carries user details such as a name and
	/// friends.
	/// </summary>
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	/// <summary>What Social forwards to; a plugin sets itself as Social.Active.</summary>
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		/// <summary>
		/// Sign-in and reports always fail on this default; Unity falls back to its built-in local
		/// platform, which signs in a local user.
		/// </summary>
		private static readonly ISocialPlatform defaultPlatform_ = new DefaultPlatform();
		private static ISocialPlatform active_;

		/// <summary>The platform calls go to; null sets the default back (nobody signed in).</summary>
		public static ISocialPlatform Active
		{
			get { return active_ ?? defaultPlatform_; }
			set { active_ = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			Active.LoadAchievementDescriptions(callback);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Active.LoadAchievements(callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}

		// The platform before any plugin activates: no service, nobody signed in.
		private sealed class DefaultPlatform : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }

			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				Debug.LogFormat("Social: no platform, sign-in fails");
				if (callback != null)
				{
					callback(false);
				}
			}

			public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
			{
				if (callback != null)
				{
					callback(new IAchievementDescription[0]);
				}
			}

			public void LoadAchievements(Action<IAchievement[]> callback)
			{
				if (callback != null)
				{
					callback(new IAchievement[0]);
				}
			}

			public void ReportProgress(string achievementID, double progress, Action<bool> callback)
			{
				Debug.LogFormat("Social: no platform, progress {0} of {1} not reported", progress, achievementID);
				if (callback != null)
				{
					callback(false);
				}
			}

			public void ReportScore(long score, string board, Action<bool> callback)
			{
				Debug.LogFormat("Social: no platform, score {0} to {1} not reported", score, board);
				if (callback != null)
				{
					callback(false);
				}
			}

			public void ShowAchievementsUI()
			{
				Debug.LogFormat("Social: no platform, achievements UI not shown");
			}

			public void ShowLeaderboardUI()
			{
				Debug.LogFormat("Social: no platform, leaderboard UI not shown");
			}
		}
	}
}
