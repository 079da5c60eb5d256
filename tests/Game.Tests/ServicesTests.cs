/*
 * Covers the links to platform services: sign-in, leaderboards and achievements through
 * PlayGamesPlatform, ad rewards through Advertisement, and sharing through AndroidShare. Each test
 * reads back what those classes record (Scores, Achievements, NextResult, LastIntent), the log, or
 * the coin count saved to disk. RaceToResult marks story 0 read and runs a race to its result, so
 * the result's buttons are there to tap.
 */
using System;
using System.IO;
using System.Reflection;
using DRATERIA;
using GooglePlayGames;
using MIRAVIK;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Android;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ServicesTests : World
	{
		private static string SignInSprite
		{
			get { return Host.Game.Find("SignIn").GetComponent<Button>().image.sprite.name; }
		}

		[Fact]
		public void TheSettingsButtonSignsOutAndInAndTheTitleShowsTheServiceButtonsOnlyWhileSignedIn()
		{
			Boot();
			// Booting signs in; the settings button signs out, and back on the title Ranking and
			// Achievements are gone until signing in again restores them.
			Assert.True(SocialManager.Instance.IsSignin);
			Assert.NotNull(Host.Game.Find("Ranking"));
			Tap("Settings");
			Assert.Equal("signed_in", SignInSprite);

			Tap("SignIn");
			Assert.False(SocialManager.Instance.IsSignin);
			Assert.Equal("signed_out", SignInSprite);
			Tap("Back");
			Assert.Null(Host.Game.Find("Ranking"));
			Assert.Null(Host.Game.Find("Achievements"));

			Tap("Settings");
			Tap("SignIn");
			Assert.Equal("signed_in", SignInSprite);
			Tap("Back");
			Assert.NotNull(Host.Game.Find("Ranking"));
		}

		[Fact]
		public void TheTitleButtonsOpenThePlatformScreens()
		{
			string log = "";
			Boot();
			// Debug.Sink collects log lines, and the platform screens are recognised by what they
			// log.
			UnityEngine.Debug.Sink = line => log += line + "\n";

			Tap("Ranking");
			Tap("Achievements");

			Assert.Contains("leaderboard UI", log);
			Assert.Contains("achievements UI", log);
		}

		private static ApplicationData AppData
		{
			get { return ApplicationManager.Instance.AppData; }
		}

		private static int Saved
		{
			// Reloads the file, so the check covers coins that reached storage, not just memory.
			get { return ((ApplicationData)ApplicationData.Load()).CoinNum; }
		}

		/// <summary>A race with no coins for a continue and its story read, run to its result.</summary>
		private void RaceToResult(Action<ApplicationData> save = null)
		{
			StartRace(data =>
			{
				data.ReadStory(0);
				// The caller's own change runs after the story is marked read.
				save?.Invoke(data);
			});
			WaitFor("Result");
			Host.Game.Wait(1f);
		}

		[Fact]
		public void TheResultSubmitsTheHighScoreAndRewardsTheAchievementsTheSaveMeets()
		{
			RaceToResult();

			// The first run completes achievement_first_run, whose reward adds 200 to the coins
			// picked up; the 1000 achievement is not reached.
			Assert.Equal(AppData.GetHighScore(StageType.LittleRed), PlayGamesPlatform.Scores["leaderboard_little_red"]);
			Assert.Equal(100.0, PlayGamesPlatform.Achievements["achievement_first_run"]);
			Assert.False(PlayGamesPlatform.Achievements.ContainsKey("achievement_little_red_1000"));
			Assert.Equal(200 + Singleton<RaceData>.Instance.Status.Coin, AppData.CoinNum);
		}

		[Fact]
		public void AnAchievementAlreadyCompleteOnThePlatformIsNotRewardedAgain()
		{
			// Reported complete before the race, the achievement adds no 200 bonus, only the
			// race's coins.
			RaceToResult(save => PlayGamesPlatform.Instance.ReportProgress("achievement_first_run", 100.0, null));

			Assert.Equal(Singleton<RaceData>.Instance.Status.Coin, AppData.CoinNum);
		}

		[Fact]
		public void AWatchedAdAtTheContinueGivesItsCoinsAndOpensTheContinue()
		{
			StartRace(save => save.AddCoin(50));
			WaitFor("Continue");
			// 50 coins fall short of the continue's 100; the ad's 50 make 100, enable Continue and
			// remove the Ads button.
			Assert.False(Host.Game.Find("Continue").GetComponent<Button>().interactable);

			Tap("Ads");

			Assert.Equal(100, Saved);
			Assert.Null(Host.Game.Find("Ads"));
			Assert.True(Host.Game.Find("Continue").GetComponent<Button>().interactable);
		}

		[Theory]
		[InlineData(ShowResult.Finished, 50)]
		[InlineData(ShowResult.Skipped, 0)]
		[InlineData(ShowResult.Failed, 0)]
		public void AnAdAtTheResultGivesItsCoinsOnlyWhenWatchedToTheEnd(ShowResult result, int reward)
		{
			RaceToResult();
			int coins = AppData.CoinNum;
			// NextResult sets how the next ad ends, and only Finished pays the 50.
			Advertisement.NextResult = result;

			Tap("Ads");

			Assert.Equal(coins + reward, AppData.CoinNum);
		}

		[Fact]
		public void ShareSendsTheScreenshotAndGivesItsRewardOnceADay()
		{
			RaceToResult();
			Tap("Analysis");
			int coins = AppData.CoinNum;

			Tap("Share");
			Host.Game.Wait(1f);

			// Share sends a SEND intent whose stream names a file that exists; the 30-coin reward
			// is saved and the button is removed.
			Assert.Equal("android.intent.action.SEND", AndroidShare.LastIntent.Action);
			Assert.True(File.Exists(AndroidShare.LastIntent.Stream.ToString().Replace("file://", "")));
			Assert.Equal(coins + 30, Saved);
			Assert.Null(Host.Game.Find("Share"));

			// Moving dateShared_ back a day makes the next share fall on a new day, paying another
			// 30.
			typeof(ApplicationData).GetField("dateShared_", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AppData, DateTime.Now.AddDays(-1));
			Tap("Back");
			Tap("Analysis");
			Tap("Share");
			Host.Game.Wait(1f);
			Assert.Equal(coins + 60, Saved);
		}
	}
}
