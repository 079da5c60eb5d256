// Stand-in for the Google Play Games plugin (a sign-in service): a local player signs in at once; scores and achievements are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		private static PlayGamesPlatform instance_;
		private static readonly Dictionary<string, long> scores_ = new Dictionary<string, long>();
		private static readonly Dictionary<string, double> achievements_ = new Dictionary<string, double>();

		/// <summary>Lazily made, as the plugin does.</summary>
		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance_ == null)
				{
					instance_ = new PlayGamesPlatform();
				}
				return instance_;
			}
		}

		public static bool DebugLogEnabled { get; set; }


		/// <summary>Best score per leaderboard id.</summary>
		public static IReadOnlyDictionary<string, long> Scores { get { return scores_; } }

		/// <summary>Progress per achievement id, in percent (100 is completed).</summary>
		public static IReadOnlyDictionary<string, double> Achievements { get { return achievements_; } }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			Debug.LogFormat("PlayGames: activated");
			return Instance;
		}

		/// <summary>Empties the service: signed out, nothing reported, not active.</summary>
		public static void Reset()
		{
			if (instance_ != null && Social.Active == instance_)
			{
				Social.Active = null;
			}
			instance_ = null;
			scores_.Clear();
			achievements_.Clear();
			DebugLogEnabled = false;
		}

		public ILocalUser localUser { get { return this; } }

		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			Authenticate(callback, false);
		}

		/// <summary>
		/// Sign-in always succeeds at once here; the plugin signs in through the Play Games
		/// service, which can fail or be cancelled.
		/// </summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			authenticated = true;
			Debug.LogFormat("PlayGames: sign-in{0} succeeded", silent ? " (silent)" : "");
			if (callback != null)
			{
				callback(true);
			}
		}

		public void SignOut()
		{
			authenticated = false;
			Debug.LogFormat("PlayGames: signed out");
		}

		/// <summary>
		/// Keeps the higher score as the best and answers at once; the plugin sends the score to
		/// the service, where the board's sort order picks the best.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = authenticated;
			if (ok)
			{
				long best;
				if (!scores_.TryGetValue(board, out best) || best < score)
				{
					scores_[board] = score;
				}
				Debug.LogFormat("PlayGames: score {0} to {1} (best {2})", score, board, scores_[board]);
			}
			else
			{
				Debug.LogFormat("PlayGames: score {0} to {1} refused, not signed in", score, board);
			}
			if (callback != null)
			{
				callback(ok);
			}
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = authenticated;
			if (ok)
			{
				double old;
				if (!achievements_.TryGetValue(achievementID, out old) || old < progress)
				{
					achievements_[achievementID] = progress;
				}
				Debug.LogFormat("PlayGames: achievement {0} at {1}%{2}", achievementID, achievements_[achievementID], achievements_[achievementID] >= 100.0 ? " (unlocked)" : "");
			}
			else
			{
				Debug.LogFormat("PlayGames: achievement {0} refused, not signed in", achievementID);
			}
			if (callback != null)
			{
				callback(ok);
			}
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			// Signed out, the service gives nothing.
			var list = authenticated ? achievements_.Select(pair => (IAchievement)new Achievement(pair.Key, pair.Value)).ToArray() : new IAchievement[0];
			if (callback != null)
			{
				callback(list);
			}
		}

		/// <summary>One description per achievement id reported so far (none signed out).</summary>
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			var list = authenticated ? achievements_.Keys.Select(id => (IAchievementDescription)new Description(id)).ToArray() : new IAchievementDescription[0];
			if (callback != null)
			{
				callback(list);
			}
		}

		/// <summary>
		/// Only logs the unlocked count; the plugin opens the achievements screen.
		/// </summary>
		public void ShowAchievementsUI()
		{
			Debug.LogFormat("PlayGames: achievements UI ({0} unlocked)", achievements_.Values.Count(v => v >= 100.0));
		}

		/// <summary>
		/// Only logs each board's best; the plugin opens the leaderboard screen.
		/// </summary>
		public void ShowLeaderboardUI()
		{
			Debug.LogFormat("PlayGames: leaderboard UI ({0})", string.Join(", ", scores_.Select(pair => pair.Key + " " + pair.Value)));
		}

		private sealed class Achievement : IAchievement
		{
			public Achievement(string id, double percent)
			{
				this.id = id;
				percentCompleted = percent;
			}

			public string id { get; private set; }
			public double percentCompleted { get; private set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
		}

		private sealed class Description : IAchievementDescription
		{
			public Description(string id)
			{
				this.id = id;
			}

			public string id { get; private set; }
		}
	}
}
