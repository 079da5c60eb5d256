/*
 * Runs races in the Race scene through the game's own flow. StartRace takes an optional callback
 * that edits the save or the stage's race setting first, and WaitFor waits for a named state and
 * returns the states passed through, starting with the current one. Tests read RaceData's Status,
 * the rider's MasterController, HUD BitmapDigit and Text labels, and private fields through
 * Host.Make, and follow the states Opening, Ready, Ingame, then GameOver, Continue or Result. With
 * no coins for a continue, a race left alone ends in GameOver then Result, so several tests reach
 * the result just by waiting.
 */
using System;
using System.Collections.Generic;
using DRATERIA;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class RaceTests : World
	{
		private static ApplicationData AppData
		{
			get { return ApplicationManager.Instance.AppData; }
		}

		private static RaceData.RaceStatus Status
		{
			get { return Singleton<RaceData>.Instance.Status; }
		}

		private static MasterController Rider
		{
			get { return ApplicationManager.Instance.CharacterMasterObject.GetComponent<MasterController>(); }
		}

		private static int Number(string name)
		{
			return Host.Game.Find(name).GetComponent<BitmapDigit>().Value;
		}

		private static string Shown(string name)
		{
			return Host.Game.Find(name).GetComponent<Text>().text;
		}

		/// <summary>The stage's race setting, as the race loads it.</summary>
		private static RaceSettingTable Setting(StageType stage)
		{
			// Edits to the returned asset reach the race, as the toast-table and boost tests rely
			// on.
			return (RaceSettingTable)Resources.LoadAsync(Path.CreateTablePath(MasterTableObject.Instance.Race.GetSettingName(stage))).asset;
		}

		private static float PursuerSpeed
		{
			// speed_ is private on the pursuer's controller, so it is read by reflection.
			get { return (float)Host.Make.Get(RaceController.Instance.BBAController, "speed_"); }
		}

		[Fact]
		public void TheChosenStageStartsWithTheTutorialThenTheOpeningFinishAndTheCountdownStartPlay()
		{
			Boot();
			Tap("Start");
			Assert.True(Host.Game.Tap("LittleRed"));
			WaitFor("Opening");

			Assert.Equal("Race", Engine.ActiveSceneName);
			Assert.Equal(RaceController.Instance.StageManager.FirstPosition, Rider.transform.position);
			Assert.Contains(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "bgm_littlered");
			// The first race ever: the tutorial holds the rider until its animation ends.
			Host.Game.Wait(1f);
			// Between the two samples one second apart the ball stays put and ingame time is
			// paused.
			var ball = Rider.BallPosition;
			Host.Game.Wait(1f);
			Assert.True(TimeManager.IsPause(Pause.Ingame));
			Assert.Equal(ball, Rider.BallPosition);
			Assert.Null(Host.Game.Find("RaceInput"));

			WaitFor("Ready");
			// Reaching Ready marks the tutorial done; the swipe area and a usable Dash button
			// appear only at Ingame.
			Assert.True(AppData.TutorialFinished);
			WaitFor("Ingame");
			Assert.NotNull(Host.Game.Find("RaceInput"));
			Assert.True(Host.Game.Find("Dash").GetComponent<Button>().IsInteractable());
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ASecondRaceControllerRemovesItselfAndTheRaceGoesOn()
		{
			StartRace();
			var race = RaceController.Instance;

			// The extra controller must leave the instance and the race data in place, and the
			// race still reaches Ingame.
			new GameObject("Race2").AddComponent<RaceController>();
			Host.Game.Frame();

			Assert.Same(race, RaceController.Instance);
			Assert.NotNull(Singleton<RaceData>.Instance);
			WaitFor("Ingame");
		}

		[Fact]
		public void ASwipeSteersTheBallSidewaysWithinItsHalfWidth()
		{
			StartRace();
			WaitFor("Ingame");

			// A 540 swipe puts the ball right, between 3 and 12; two full 1080 swipes more only
			// reach the edge at 12 (with float slack), and a leftward one brings it back.
			Assert.True(Host.Game.Swipe("RaceInput", 540f, 0f));
			Host.Game.Wait(1f);
			float right = Rider.BallPosition.x;
			Assert.InRange(right, 3f, 12f);
			Host.Game.Swipe("RaceInput", 1080f, 0f);
			Host.Game.Swipe("RaceInput", 1080f, 0f);
			Host.Game.Wait(1f);
			Assert.InRange(Rider.BallPosition.x, right, 12.001f);

			Host.Game.Swipe("RaceInput", -1080f, 0f);
			Host.Game.Wait(1f);
			Assert.True(Rider.BallPosition.x < right);
		}

		[Fact]
		public void TheBallRunsOnOverTheTilesAndTheHudShowsMileageScoreLevelAndToasts()
		{
			// A saved high score of 50 is soon beaten, so its toast shows as well as the 100 m
			// one.
			StartRace(save => save.SetHighScore(StageType.LittleRed, 50));
			WaitFor("Ingame");
			var stage = RaceController.Instance.StageManager;
			var first = stage.CurrentMaptip;

			var toasts = new HashSet<string>();
			// Every frame is checked so a toast shown only briefly is still collected.
			for (float t = 0f; t < 4f; t += Host.Game.FrameTime)
			{
				Host.Game.Frame();
				var toast = Host.Game.Find("Toast");
				if (toast != null)
				{
					toasts.Add(toast.GetComponent<Text>().text);
				}
			}

			Assert.NotEqual(first, stage.CurrentMaptip);
			Assert.True(Status.Mileage > 100);
			// The HUD may trail the status: mileage by up to 10, score by up to 20.
			Assert.InRange(Number("Mileage"), (int)Status.Mileage - 10, (int)Status.Mileage);
			Assert.InRange(Number("Score"), Status.Score - 20, Status.Score);
			Assert.Equal(1, Number("LevelAtMax"));
			Assert.Equal(new HashSet<string> { "High score 50 beaten!", "100 m reached!" }, toasts);
		}

		[Fact]
		public void CoinsCountAndRaiseTheComboAndItsBonus()
		{
			StartRace();
			WaitFor("Ingame");
			Host.Game.Wait(2f);

			int coins = Status.Coin;
			// Combo equals the coin count, so no coin was missed, and the bonus is the triangular
			// number: 4 coins give 1 + 2 + 3 + 4 = 10.
			Assert.True(coins >= 4);
			Assert.Equal(coins, Number("Coins"));
			Assert.Equal(coins, RaceController.Instance.nonLimitComboNum_);
			Assert.Equal(coins, Number("Combo"));
			Assert.Equal(coins, Status.MaxCombo);
			Assert.Equal(coins * (coins + 1) / 2, Status.ComboBonusScore);
		}

		[Fact]
		public void ThePursuerCatchesTheBallAndWithoutCoinsForAContinueTheResultFollows()
		{
			StartRace();
			WaitFor("Ingame");
			// The pursuer closes in each second; at game over the gap is 0, the swipe area is
			// gone, and Result follows GameOver with no Continue between.
			float gap = Status.BBADistance;
			Host.Game.Wait(1f);
			Assert.True(Status.BBADistance < gap);

			WaitFor("GameOver");
			Assert.Equal(0f, Status.BBADistance);
			Assert.True(Status.IsIngameFinish);
			Assert.Null(Host.Game.Find("RaceInput"));
			Assert.Equal(new[] { "GameOver", "Result" }, WaitFor("Result").ToArray());
		}

		[Fact]
		public void TheContinuePaysItsPriceAndRunsAgainWithThePursuerSetBack()
		{
			// 150 coins pay the continue price of 100, leaving 50, and the pursuer restarts within
			// 10 of its gap limit.
			StartRace(save => save.AddCoin(150));
			WaitFor("Continue");
			Assert.True(Host.Game.Find("Continue").GetComponent<Button>().IsInteractable());

			Assert.True(Host.Game.Tap("Continue"));
			WaitFor("Ready");
			Assert.Equal(50, AppData.CoinNum);
			Assert.True(Status.BBADistance > Status.BBADistanceLimit - 10f);
			WaitFor("Ingame");
			Assert.True(Rider.IsRunning());
			Assert.False(Status.IsIngameFinish);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void PauseHoldsTheRiderAndThePursuerUntilResumedAndItsMenuButtonLeavesForStageSelect()
		{
			StartRace();
			// The back key pauses the race just as the Pause button does.
			Host.Game.Back();
			WaitFor("Pause", 1f);
			Tap("Resume");
			WaitFor("Ingame");

			Assert.True(Host.Game.Tap("Pause"));
			WaitFor("Pause", 1f);
			// Half a second lets the pause settle; two more seconds then change neither the ball
			// nor the gap.
			Host.Game.Wait(0.5f);
			var ball = Rider.BallPosition;
			float gap = Status.BBADistance;
			Host.Game.Wait(2f);
			Assert.True(TimeManager.IsPause(Pause.Ingame));
			Assert.Equal(ball, Rider.BallPosition);
			Assert.Equal(gap, Status.BBADistance);
			Assert.Contains("Resume", Host.Game.ScreenText());
			Tap("Resume");
			Assert.Equal("Ingame", State);
			Assert.NotEqual(ball, Rider.BallPosition);

			Assert.True(Host.Game.Tap("Pause"));
			Host.Game.Wait(1f);
			// Menu from the pause screen leaves for stage select with the rider enabled again.
			Tap("Menu");
			Host.Game.Wait(2f);
			Assert.Equal("Menu", Engine.ActiveSceneName);
			Assert.Equal("StageSelect", State);
			Assert.True(Rider.enabled);
		}

		[Fact]
		public void TheResultSavesTheRaceShowsItTellsTheStoryOnceAndRetryAndMenuFollow()
		{
			StartRace();
			WaitFor("Result");
			var status = Status;
			// The rank gauge is sampled on entering Result and must have risen a second later.
			float gauge = Host.Game.Find("RankGauge").GetComponent<Slider>().value;
			Host.Game.Wait(1f);

			var saved = (ApplicationData)ApplicationData.Load();
			Assert.Equal(status.Score, saved.GetHighScore(StageType.LittleRed));
			Assert.Equal((int)status.Mileage, saved.GetHighMileage(StageType.LittleRed));
			Assert.Equal(status.MaxCombo, saved.GetHighCoinComboNum(StageType.LittleRed));
			Assert.Equal(status.ComboBonusScore, saved.GetHighCoinComboScore(StageType.LittleRed));
			Assert.Equal(status.EarningExperiencePoint, saved.ExperiencePoint);
			Assert.Equal(1, saved.TotalGameOverNum);
			Assert.Equal(status.Coin, saved.PickedUpCoinMax);
			Assert.Equal(status.Score, Number("Score"));
			// HighScore shows the best before this race, none for a first race, although the save
			// already holds this score.
			Assert.Equal(0, Number("HighScore"));
			Assert.Equal(status.Coin, Number("Coins"));
			Assert.True(Host.Game.Find("RankGauge").GetComponent<Slider>().value > gauge);

			// The story shows only on the first result: Retry stays hidden until Next is tapped.
			Assert.Equal("The wolf sets off.", Shown("StoryText"));
			Assert.Null(Host.Game.Find("Retry"));
			Tap("Next");
			Tap("Retry");
			Assert.Equal("Opening", State);
			// The first race's achievement paid for a continue: declined.
			WaitFor("Continue");
			// Results declines the continue, and the result does not tell the story again.
			Tap("Results");
			Assert.Equal("Result", State);
			Host.Game.Wait(1f);
			Assert.Null(Host.Game.Find("StoryText"));
			Tap("Menu");
			Host.Game.Wait(2f);
			Assert.Equal("StageSelect", State);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TheAnalysisRatesTheRaceByThePlayCheckTablesAndGoesBack()
		{
			// With story 0 already read the result skips the story, so Analysis and Retry are
			// there at once.
			StartRace(save => save.ReadStory(0));
			WaitFor("Result");
			Host.Game.Wait(1f);

			Tap("Analysis");
			Assert.Equal("ResultAnalysis", State);
			// The score uses thousands separators, so 12345 reads 12,345.
			Assert.Equal(string.Format("{0:#,0}", Status.Score), Shown("AnalysisScore"));
			Assert.Equal("Dodging", Shown("Status1"));
			Assert.Equal("S", Shown("Rank1"));
			Assert.Equal("★★★★★\nUntouchable", Shown("Title"));
			Tap("Back");
			Assert.Equal("Result", State);
			Assert.NotNull(Host.Game.Find("Retry"));
		}

		[Fact]
		public void ASecondGameOverGoesToTheResult()
		{
			// Coins remain after paying the first continue, yet a second game over goes straight
			// to Result.
			StartRace(save => save.AddCoin(300));
			WaitFor("Continue");
			Host.Game.Tap("Continue");
			WaitFor("Ingame");

			WaitFor("GameOver");
			Assert.Equal(new[] { "GameOver", "Result" }, WaitFor("Result").ToArray());
		}

		[Theory]
		[InlineData(49, "Result")]
		[InlineData(50, "Continue")]
		public void AContinueIsOfferedOnlyWhenTheCoinsAndTheAdCoverItsPrice(int coins, string next)
		{
			StartRace(save => save.AddCoin(coins));
			WaitFor("GameOver");

			Assert.Equal(next, WaitFor(next)[1]);
		}

		[Fact]
		public void TheComboLapsesAfterItsWaitWithoutCoinsWhileTheBestComboStays()
		{
			StartRace();
			WaitFor("Ingame");
			// Two full swipes hold the ball at the edge, where the coin count stays the same;
			// after 3.1 seconds without a coin the running combo drops to 0 while MaxCombo keeps
			// its peak.
			Host.Game.Swipe("RaceInput", 1080f, 0f);
			Host.Game.Swipe("RaceInput", 1080f, 0f);
			Host.Game.Wait(0.5f);
			int coins = Status.Coin;
			int best = Status.MaxCombo;
			Assert.True(RaceController.Instance.nonLimitComboNum_ > 0);

			Host.Game.Wait(3.1f);
			Assert.Equal(coins, Status.Coin);
			Assert.Equal(0, RaceController.Instance.nonLimitComboNum_);
			Assert.Equal(best, Status.MaxCombo);
			Assert.DoesNotContain("number Combo", Host.Game.ScreenText());
		}

		[Fact]
		public void ThePursuersGapStaysWithinItsLimitWhileTheBallOutrunsIt()
		{
			StartRace();
			WaitFor("Ingame");
			Host.Game.Wait(1.5f);
			Assert.True(Status.BBADistance < Status.BBADistanceLimit);

			// On a dash the gap is checked every frame: it never passes its limit, ends clamped
			// exactly at it, and that limit is below the maximum.
			Assert.True(Host.Game.Tap("Dash"));
			for (float t = 0f; t < 2f; t += Host.Game.FrameTime)
			{
				Host.Game.Frame();
				Assert.True(Status.BBADistance <= Status.BBADistanceLimit);
			}
			Assert.Equal(Status.BBADistanceLimit, Status.BBADistance);
			Assert.True(Status.BBADistanceLimit < Status.BBADistanceMax);
		}

		[Fact]
		public void AStageWithoutAToastTableRunsWithoutTargetToasts()
		{
			// With the stage's toast table cleared the race still passes 100 m, shows no target
			// toast and logs nothing.
			StartRace(save => Setting(StageType.LittleRed).toastTable_ = null);
			WaitFor("Ingame");
			Host.Game.Wait(4f);

			Assert.True(Status.Mileage > 100);
			Assert.Null(Host.Game.Find("ToastRaceTarget(Clone)"));
			Assert.Empty(Engine.Errors);
		}

		[Theory]
		[InlineData(StageType.LittleRed, Host.Stages.PursuerSpeed)]
		[InlineData(StageType.Alice, Host.Stages.StoryPursuerSpeed)]
		public void APursuerBoostHoldsItsSpeedForItsTimeThenTheBaseSpeedComesBack(StageType stage, float baseSpeed)
		{
			// A boost of 1.5 s at 30 m; the second entry is never reached.
			StartRace(save =>
			{
				// 3000 experience opens every stage, so Alice can be raced.
				save.AddExperiencePoint(3000);
				Setting(stage).BBATable.boostDatas_ = new[]
				{
					new BBATable.BoostData { boost_ = Host.Make.Asset<BBASpeedBoostTable>("boost", "datas_", new[]
					{
						new BBASpeedBoostTable.Data { Mileage = 30, TimeSec = 1.5f, Speed = 70f },
						new BBASpeedBoostTable.Data { Mileage = 100000, TimeSec = 1f },
					}) },
				};
			}, stage.ToString());
			WaitFor("Ingame");
			Assert.Equal(baseSpeed, PursuerSpeed);
			// Frames are stepped until the race passes 30 m, at most 100 of them.
			for (int i = 0; i < 100 && Status.Mileage <= 30; i++)
			{
				Host.Game.Frame();
			}

			// One second in, the 1.5 s boost still holds 70; one more second and the base speed is
			// back.
			Host.Game.Wait(1f);
			Assert.Equal(70f, PursuerSpeed);
			Host.Game.Wait(1f);
			Assert.Equal(baseSpeed, PursuerSpeed);
		}

		[Fact]
		public void WhenTheBallPullsAwayTheAlertsDarkScreenAndFastMusicEnd()
		{
			StartRace();
			WaitFor("Ingame");
			var alert = Host.Game.Find("Alert").GetComponent<CanvasGroup>();
			// Frames run until the gap falls below StrongAlertDistance, at most 300, and one more
			// lets the alert reach full alpha.
			for (int i = 0; i < 300 && Status.BBADistance >= Status.StrongAlertDistance; i++)
			{
				Host.Game.Frame();
			}
			Host.Game.Frame();
			Assert.Equal(1f, alert.alpha);

			// Pulling away clears the alert, fades its overlay to 0 and returns the BGM pitch to
			// 1.
			Assert.True(Host.Game.Tap("Dash"));
			Host.Game.Wait(2f);

			Assert.False(Status.IsAlert());
			Assert.Equal(0f, alert.alpha);
			AudioManager.Instance.Mixer.GetFloat("BGMPitch", out var pitch);
			Assert.Equal(1f, pitch);
		}

		[Fact]
		public void TheResultKeepsTheHighScoresWhenTheNewScoreIsLower()
		{
			// Saved bests above anything one race reaches: the result must keep them and show
			// neither the clear nor the new mileage mark.
			StartRace(save =>
			{
				save.SetHighScore(StageType.LittleRed, 99999);
				save.SetHighMileage(StageType.LittleRed, 99999);
				save.SetHighCoinComboNum(StageType.LittleRed, 900);
				save.SetHighCoinComboScore(StageType.LittleRed, 99999);
				save.SetHighLevel(StageType.LittleRed, 5);
			});
			WaitFor("Result");
			Host.Game.Wait(1f);

			var saved = (ApplicationData)ApplicationData.Load();
			Assert.Equal(99999, saved.GetHighScore(StageType.LittleRed));
			Assert.Equal(99999, saved.GetHighMileage(StageType.LittleRed));
			Assert.Equal(900, saved.GetHighCoinComboNum(StageType.LittleRed));
			Assert.Equal(99999, saved.GetHighCoinComboScore(StageType.LittleRed));
			Assert.Equal(5, saved.GetHighLevel(StageType.LittleRed));
			Assert.Equal(99999, Number("HighScore"));
			Assert.Null(Host.Game.Find("ContentResult_clear"));
			Assert.Null(Host.Game.Find("MileageNew"));
		}
	}
}
