using System;
using System.Linq;
using DRATERIA;
using Host;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StageTests : World
	{
		private static RaceData.RaceStatus Status
		{
			get { return Singleton<RaceData>.Instance.Status; }
		}

		private static MasterController Rider
		{
			get { return ApplicationManager.Instance.CharacterMasterObject.GetComponent<MasterController>(); }
		}

		private static StageManager Stage
		{
			get { return RaceController.Instance.StageManager; }
		}

		/// <summary>Boots with the experience that opens every stage, starts the stage and, in its opening,
		/// shapes the stage data into the test's world; returns once play has begun.</summary>
		private void StartRace(string stage, Action<StageDataObject> world = null)
		{
			StartRace(save => save.AddExperiencePoint(3000), stage);
			world?.Invoke(Stage.StageDataObject);
			WaitFor("Ingame", 10f);
		}

		/// <summary>Runs frames until the condition holds.</summary>
		private static void WaitUntil(Func<bool> condition, float seconds)
		{
			for (float t = 0f; t < seconds && !condition(); t += Host.Game.FrameTime)
			{
				Host.Game.Frame();
			}
			Assert.True(condition(), "not within " + seconds + " s");
		}

		/// <summary>The road tiles lay only their level-1 coins, whatever the level.</summary>
		private static void PlainRoad(StageDataObject data)
		{
			foreach (var tile in data.Maptips)
			{
				var script = tile.GetComponent<MaptipScriptBase>();
				var list = (GameObject[])Make.Get(script, "PlacementDataList_");
				if (list.Length > 2)
				{
					Make.Set(script, "PlacementDataList_", list.Select(_ => list[0]).ToArray());
				}
			}
		}

		/// <summary>A plain road with no level-ups and no boss: the gimmicks come only where a test puts them.</summary>
		private static void Quiet(StageDataObject data)
		{
			PlainRoad(data);
			Make.Set(data, "levelUpDataArray_", new StageDataObject.LevelUpData_[0], "bossDataArray_", new StageDataObject.BossData_[0]);
		}

		/// <summary>Puts a gimmick layout of the stages on the road ahead of the ball, as a tile holds it.</summary>
		private static GameObject Place(string layout, float ahead = 0f)
		{
			var placed = UnityEngine.Object.Instantiate(Gimmicks.Layouts().First(p => p.name == layout));
			placed.transform.SetParent(Stage.CurrentMaptip.transform.parent, false);
			placed.transform.position = new Vector3(0f, 0f, Rider.BallPosition.z + ahead);
			return placed;
		}

		private static float Ahead(GameObject go)
		{
			return go.transform.position.z - Rider.BallPosition.z;
		}

		private static bool Playing(string clip)
		{
			return AudioManager.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);
		}

		/// <summary>The number of the toast, once it comes up.</summary>
		private static int Toast(string toast)
		{
			WaitUntil(() => Host.Game.Find(toast + "(Clone)") != null, 3f);
			return Host.Game.Find(toast + "(Clone)").GetComponentInChildren<SpriteNumber>().Value;
		}

		[Fact]
		public void LevelUpMarksBringTheLevelUpAndTunnelTilesWithTheirToastsAndTurnTheTimeOfDay()
		{
			StartRace("HanselAndGretel", data =>
			{
				PlainRoad(data);
				// After the last mark, the time of day turns every 200 m.
				Make.Set(data, "levelUpDataArray_", Stages.LevelUps().Take(2).ToArray(), "changeTimeMilageStep_", 200.0);
			});

			// The first mark: the level-up tile, its toast, the evening, and the bush that slows the ball.
			WaitUntil(() => Status.Level == 2, 10f);
			Assert.Equal(Stages.LevelUpId, Stage.CurrentMaptip.ID);
			Assert.Equal(TimeSlot.Evening, Status.TimeSlot);
			WaitUntil(() => Rider.BallPosition.z - Stage.CurrentMaptip.transform.position.z > Stages.BushZ, 3f);
			Assert.InRange(Status.MoveSpeed, 1f, Gimmicks.BushMaxSpeed);
			Assert.Equal(2, Toast("ToastLevelUp"));

			// The second: a tunnel, which tints the rider until the ball is out.
			WaitUntil(() => Status.Level == 3, 10f);
			Assert.Equal(Stages.TunnelId, Stage.CurrentMaptip.ID);
			var body = Rider.GetComponentInChildren<SkinnedMeshRenderer>().materials[0];
			Assert.Equal((Color)Make.Get(Rider, "tunnelColor"), body.GetColor(Shader.PropertyToID("_AmbientColor")));
			Assert.True(Status.MoveSpeed > Gimmicks.BushMaxSpeed);
			WaitUntil(() => Stage.CurrentMaptip.ID != Stages.TunnelId, 3f);
			Assert.Equal(Color.white, body.GetColor(Shader.PropertyToID("_AmbientColor")));

			// Past the last mark, the night comes 200 m on, with its music.
			Assert.Equal(TimeSlot.Evening, Status.TimeSlot);
			WaitUntil(() => Status.TimeSlot == TimeSlot.Night, 10f);
			Assert.InRange(Status.Mileage, 400, 420);
			Host.Game.Wait(1.5f);
			Assert.True(Playing("bgm_night"));
			Assert.False(Playing("bgm_hanselandgretel"));
			Assert.Equal(3, Status.Level);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void EachLevelUpMarkBringsOneLevelUpTileAndOneLevelHoweverManyTilesComeAfterIt()
		{
			// Two marks, both passed before the first level-up tile is reached.
			StartRace("HanselAndGretel", data =>
			{
				PlainRoad(data);
				Make.Set(data, "levelUpDataArray_", new[]
				{
					new StageDataObject.LevelUpData_ { Mileage = 20 },
					new StageDataObject.LevelUpData_ { Mileage = 40 },
				});
			});
			WaitUntil(() => Status.Mileage > 600, 20f);

			Assert.Equal(3, Status.Level);
			Assert.Equal(2, Stage.MaptipLevel);
			Assert.Equal(2, Stage.MaptipPassedCount(Stages.LevelUpId));
			Assert.Equal(0, Stage.MaptipPassedCount(Stages.TunnelId));
		}

		[Fact]
		public void ApplesDashOrPoisonTheBallAndTheSwingingAppleDropsOneTheDashButtonServesOnce()
		{
			StartRace("HanselAndGretel", Quiet);
			Assert.Equal(40f, Status.MoveSpeed);

			// A poison apple: the top speed is cut for its time.
			Place("poison_apple");
			WaitUntil(() => Status.AppleNum == 1, 2f);
			Host.Game.Wait(0.5f);
			Assert.Equal(20f, Status.MoveSpeed);
			WaitUntil(() => Status.MoveSpeed == 40f, 5f);

			// A dash apple: a dash, invincible, pulling in the coins beside the lane.
			int coins = Status.Coin;
			var dash = Place("dash_apple");
			WaitUntil(() => Status.AppleNum == 2, 2f);
			Assert.True(Rider.IsDash());
			Assert.True(Rider.IsInvincible());
			Assert.True(Rider.IsPullItem());
			Assert.Equal(1, Status.ItemBoostNum);
			WaitUntil(() => dash.GetComponentsInChildren<GimmickCoin>().Length == 0, 3f);
			Assert.True(Status.Coin >= coins + 3);
			WaitUntil(() => !Rider.IsDash(), 4f);

			// The swinging apple drops to the road when the ball comes near, and the ball takes it.
			var swing = Place("swing_apple");
			WaitUntil(() => Host.Game.Find("apple_dash(Clone)") != null, 3f);
			var apple = Host.Game.Find("apple_dash(Clone)");
			Assert.True(Ahead(apple) > 0f);
			WaitUntil(() => apple == null || apple.transform.position.y == 0f, 1f);
			WaitUntil(() => Status.ItemBoostNum == 2, 3f);
			Assert.Equal(3, Status.AppleNum);
			Assert.False(swing.GetComponentsInChildren<GimmickSwingApple>(true)[0].gameObject.activeSelf);
			WaitUntil(() => !Rider.IsDash(), 4f);

			// The dash button dashes once a run.
			var button = Host.Game.Find("Dash").GetComponent<Button>();
			Assert.True(Host.Game.Tap("Dash"));
			Host.Game.Frame();
			Assert.True(Rider.IsDash());
			Assert.False(button.IsInteractable());
			Assert.Equal(2, Status.ItemBoostNum);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void StopObstaclesStopTheBallKnockItBackCountAHitAndLeaveItInvincible()
		{
			StartRace("HanselAndGretel", Quiet);
			var body = Rider.GetComponentInChildren<BallController>().GetComponent<Rigidbody>();
			int hits = 0;
			foreach (var layout in new[] { "stop", "fallen_tree", "side_trump", "scaling_obstacle", "move_obstacle", "up_down" })
			{
				var placed = Place(layout);
				WaitUntil(() => Rider.IsStop(), 3f);
				Assert.Equal(++hits, Status.HitBarricadeNum);
				Assert.Equal(0f, Status.MoveSpeed);
				Host.Game.Frame();
				Assert.True(body.velocity.y > 0f && body.velocity.z < 0f, layout + " knocks the ball back");
				WaitUntil(() => !Rider.IsStop(), 2f);
				Assert.True(Rider.IsInvincible());
				// The obstacle is knocked away.
				WaitUntil(() => placed.transform.childCount == 0 || placed.GetComponentInChildren<Collider>() == null, 2f);
				WaitUntil(() => !Rider.IsInvincible(), 3f);
			}
			Assert.NotNull(Host.Game.Find("ef_hit_ground(Clone)"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void AStopObstacleIsIgnoredWhileTheBallIsInvincible()
		{
			StartRace("HanselAndGretel", Quiet);
			// Two obstacles: the ball still runs invincible from the first when it reaches the second.
			Place("stop");
			Place("stop", 10f);
			int stops = 0;
			bool stopped = false;
			for (float t = 0f; t < 5f; t += Host.Game.FrameTime)
			{
				Host.Game.Frame();
				if (Rider.IsStop() && !stopped)
				{
					stops++;
				}
				stopped = Rider.IsStop();
			}
			Assert.Equal(1, stops);
			Assert.Equal(40f, Status.MoveSpeed);
		}

		[Fact]
		public void TheSlowAreaTheMoveRangeLimitWithItsWallsAndTheCrossWindSteerTheBall()
		{
			StartRace("HanselAndGretel", Quiet);

			// The slow area holds the speed down while the ball is inside, and counts as a hit.
			var slow = Place("slow_area");
			WaitUntil(() => Status.HitBarricadeNum == 1, 2f);
			Host.Game.Wait(0.3f);
			Assert.InRange(Status.MoveSpeed, 1f, Gimmicks.BushMaxSpeed);
			WaitUntil(() => Ahead(slow) < -42f, 3f);
			WaitUntil(() => Status.MoveSpeed == 40f, 2f);

			// Between the walls the ball steers no further than the limit, and touching a wall counts.
			var narrow = Place("narrow", -5f);
			Host.Game.Wait(0.2f);
			Host.Game.Swipe("RaceInput", 1080f, 0f);
			Host.Game.Swipe("RaceInput", 1080f, 0f);
			Host.Game.Wait(0.3f);
			Assert.InRange(Rider.BallPosition.x, 6f, 7f);
			Assert.Equal(2, Status.HitBarricadeNum);
			WaitUntil(() => !narrow.transform.FindChild("restrict").gameObject.activeSelf, 3f);
			Host.Game.Swipe("RaceInput", 1080f, 0f);
			Host.Game.Wait(0.5f);
			Assert.True(Rider.BallPosition.x > 8f);

			// The cross wind blows once its hit animation has played, and the ball drifts.
			Host.Game.Swipe("RaceInput", -1080f, 0f);
			Host.Game.Wait(1f);
			float x = Rider.BallPosition.x;
			Place("cross_wind", -20f);
			Host.Game.Wait(3f);
			Assert.True(Rider.BallPosition.x > x + 1f);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ThePoisonMistAndTheCauldronSplashShowTheirScreensForTheirTime()
		{
			StartRace("HanselAndGretel", Quiet);

			// The mist shows its screen; hitting its obstacle clears the mist.
			var mist = Place("poison_mist");
			WaitUntil(() => Host.Game.Find("PoisonScreen") != null, 2f);
			Assert.Contains("text Message: Poison mist!", Host.Game.ScreenText());
			WaitUntil(() => Rider.IsStop(), 2f);
			Host.Game.Frame();
			Assert.False(mist.GetComponentInChildren<GimmickPoisonMist>().GetComponent<Collider>().enabled);
			WaitUntil(() => Host.Game.Find("PoisonScreen") == null, 6f);

			// The cauldron's swamp splashes the screen.
			Place("cauldron");
			WaitUntil(() => Host.Game.Find("SplashScreen") != null, 2f);
			Assert.Contains("text Message: Splash!", Host.Game.ScreenText());
			Assert.False(Rider.IsStop());
			WaitUntil(() => Host.Game.Find("SplashScreen") == null, 6f);
			Assert.Empty(Engine.Errors);
		}

		/// <summary>A road with nothing on it and the stage's boss at once, with no attacks.</summary>
		private static void BossAtOnce(StageDataObject data)
		{
			Quiet(data);
			foreach (var tile in data.Maptips)
			{
				var script = tile.GetComponent<MaptipScriptBase>();
				var list = (GameObject[])Make.Get(script, "PlacementDataList_");
				if (tile.ID == Stages.BossId)
				{
					Make.Set(script, "PlacementDataList_", new[] { list[0], Engine.Prefab("nothing") });
				}
				else if (tile.ID != Stages.StartId)
				{
					Make.Set(script, "PlacementDataList_", new GameObject[0]);
				}
			}
			Make.Set(data, "bossDataArray_", new[]
			{
				new StageDataObject.BossData_ { Mileage = 0, Bonus = Stages.BossBonus, AttackCount = 0, Attack = new[] { Gimmicks.BossAttack(StageType.Alice) } },
			});
		}

		[Fact]
		public void TheWitchComesAtTheBossTileAttacksWhileTheBallShootsBackAndEndsWithHerBonus()
		{
			StartRace("HanselAndGretel", data =>
			{
				Quiet(data);
				Make.Set(data, "bossDataArray_", new[]
				{
					new StageDataObject.BossData_ { Mileage = 0, Bonus = Stages.BossBonus, AttackCount = Stages.BossAttacks, Attack = new[] { Gimmicks.BossAttack(StageType.HanselAndGretel) } },
				});
			});
			var bosses = RaceController.Instance.BossManager;

			// The switch of the first boss tile: the opening toast, the witch ahead of the ball, the boss music.
			WaitUntil(() => bosses.IsBoss, 10f);
			Assert.Equal(Stages.BossId, Stage.CurrentMaptip.ID);
			Assert.NotNull(Host.Game.Find("ToastBossOpening(Clone)"));
			var witch = Host.Game.Find("witch(Clone)");
			Assert.Contains("boss witch", Host.Game.ScreenText());
			Host.Game.Wait(1.5f);
			Assert.InRange(Ahead(witch), 55f, 65f);
			Assert.True(Playing("bgm_bosshanselandgretel"));
			Assert.False(Playing("bgm_hanselandgretel"));
			Assert.Equal(Stages.BossAreaSpeed, (float)Make.Get(RaceController.Instance.BBAController, "speed_"));

			// She attacks every 100 m, throwing poison apples; each attack the ball answers with a shot, and
			// three hits beat her. Meanwhile the boss tile keeps coming.
			int coins = Status.Coin;
			WaitUntil(() => Status.BossFinishNum == 1, 20f);
			Assert.True(Status.AppleNum >= 2);
			Assert.Equal(Stages.BossId, Stage.CurrentMaptip.ID);
			Assert.Equal(Stages.BossBonus, Toast("ToastBossBonus"));
			Assert.True(Status.Coin >= coins + Stages.BossBonus);
			Host.Game.Frame();
			Assert.Null(Host.Game.Find("witch(Clone)"));
			Assert.False(bosses.IsBoss);
			Host.Game.Wait(1.5f);
			Assert.True(Playing("bgm_hanselandgretel"));
			Assert.False(Playing("bgm_bosshanselandgretel"));

			// Then the road comes again.
			WaitUntil(() => Stage.CurrentMaptip.ID == Stages.RoadLeftId, 8f);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void AShotThatReachesTheWitchAsSheEscapesLetsHerGo()
		{
			// One attack, then at once the escape; the ball's shot back, with 20 m to fly, reaches her during
			// it, and one hit would beat her.
			StartRace("HanselAndGretel", data =>
			{
				Quiet(data);
				Make.Set(data, "bossDataArray_", new[]
				{
					new StageDataObject.BossData_ { Mileage = 0, Bonus = Stages.BossBonus, AttackCount = 1, Attack = new[] { Gimmicks.BossAttack(StageType.HanselAndGretel) } },
				});
				Make.Set(data.GimmickBossPrefab.GetComponent<GimmickBossWitch>(), "hitPoint_", 1, "length_", 20f, "attackMileageInterval_", 10.0);
			});
			var bosses = RaceController.Instance.BossManager;
			WaitUntil(() => bosses.IsBoss, 10f);
			WaitUntil(() => !bosses.IsBoss, 10f);

			Assert.Contains((int)AudioIndex.Se.JingleBossGameOver, UnityEngine.Android.SePool.Played);
			Assert.Equal(0, Status.BossFinishNum);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TheBossEndsOnceThoughItsEndIsCalledEveryFrame()
		{
			// The Red Queen with no attacks finishes at her first attack's mark.
			StartRace("Alice", BossAtOnce);
			var bosses = RaceController.Instance.BossManager;
			WaitUntil(() => bosses.IsBoss, 10f);
			int coins = Status.Coin;
			WaitUntil(() => Status.BossFinishNum == 1, 10f);
			Assert.Equal(coins + Stages.BossBonus, Status.Coin);

			for (int i = 0; i < 30; i++)
			{
				bosses.OnFinish();
				Host.Game.Frame();
			}
			Assert.Equal(1, Status.BossFinishNum);
			Assert.Equal(coins + Stages.BossBonus, Status.Coin);
			Assert.Single(Engine.SceneObjects(), go => go.name == "ToastBossBonus(Clone)");
			Assert.True(Playing("bgm_alice"));
		}

		[Fact]
		public void ToastsComeOneAtATimeOnlyInPlayAndGoWhenTheirAnimationEnds()
		{
			// A high score of 60 beaten before 100 m: two toasts asked for within a second.
			Boot();
			ApplicationManager.Instance.AppData.FinishTutorial();
			ApplicationManager.Instance.AppData.SetHighScore(StageType.LittleRed, 60);
			Tap("Start");
			Assert.True(Host.Game.Tap("LittleRed"));
			WaitUntil(() => State == "Ingame", 10f);

			Func<string[]> toasts = () => Engine.SceneObjects().Where(go => go.GetComponent<ToastControllerBase>() != null).Select(go => go.name).ToArray();
			WaitUntil(() => toasts().Length == 1, 3f);
			Assert.Equal("ToastHighScore(Clone)", toasts()[0]);
			WaitUntil(() => Status.Mileage >= 100, 3f);
			Assert.Equal("ToastHighScore(Clone)", Assert.Single(toasts()));

			// The next waits while the game is paused, and comes when play goes on.
			Assert.True(Host.Game.Tap("Pause"));
			Host.Game.Wait(RaceScene.ToastTime);
			Assert.Equal("Pause", State);
			Assert.DoesNotContain("ToastRaceTarget(Clone)", toasts());
			Tap("Resume");
			Assert.Equal("ToastRaceTarget(Clone)", Assert.Single(toasts()));
			Host.Game.Wait(RaceScene.ToastTime);
			Assert.Empty(toasts());
		}
	}
}
