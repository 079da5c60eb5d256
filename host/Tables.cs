// The game's master tables in their plainest working form, and the ball models they name.
using System.Collections.Generic;
using MIRAVIK;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds the master table object that the race and menus read, and registers a blank model for
	/// each ball; Master fills the tables, and RegisterBallModels supplies the prefabs that the
	/// ball table names.
	/// </summary>
	public static class Tables
	{
		/// <summary>Ball ids 1..6, contiguous in table order; 1 is the default, unlocked ball.</summary>
		public static readonly string[] BallNames = { "Gray", "Brown", "White", "Black", "Silver", "Gold" };

		public static readonly string[] SettingNames = { "RaceLittleRed", "RaceAlice", "RaceHanselAndGretel" };

		/// <summary>
		/// Each reward id is used twice, in the race table and as a reward table element id, so
		/// these constants keep both lookups in step.
		/// </summary>
		public const int MovieRewardId = 1;
		public const int ShareRewardId = 2;

		public static MasterTableObject Master(GameObject go)
		{
			// Little Red rank thresholds climb 1000, 3000, 100000 with score bonuses 0, 0.1, 0.2.
			// The gacha arrays have three entries each: coin costs, rates 70, 25 and 5 (summing to
			// 100), and ball id lists {2,3,4}, {5}, {6}. Id 1, the default ball, is in no list.
			// The last argument of the first two achievement records, 3 and 4, matches reward ids
			// 3 and 4, and reward 4 carries ball 6.
			return Make.Add<MasterTableObject>(go,
				"ball_", Balls(),
				"race_", Make.Asset<RaceTable>("RaceTable",
					"settingNames_", SettingNames,
					"movieBonusIncidences_", new[] { 100 },
					"continueCoin_", 100,
					"movieRewardId_", MovieRewardId,
					"earnedExperiencePointMax_", 10000,
					"shareRewardId_", ShareRewardId),
				"littleRed_", Make.Asset<LittleRedTable>("LittleRedTable",
					"rankDatas_", new[]
					{
						new LittleRedRankData { Rank = 1, NextRankTotalExperiencePoint = 1000, ScoreBonus = 0f },
						new LittleRedRankData { Rank = 2, NextRankTotalExperiencePoint = 3000, ScoreBonus = 0.1f },
						new LittleRedRankData { Rank = 3, NextRankTotalExperiencePoint = 100000, ScoreBonus = 0.2f },
					}),
				"gacha_", Make.Asset<GachaTable>("GachaTable",
					"requiredCoins_", new[] { 100, 200, 300 },
					"lotteryRateDatas_", new[] { 70, 25, 5 },
					"lotteryBallIdList_", new List<GachaRarityBallIdList>
					{
						new GachaRarityBallIdList { IdList = new List<int> { 2, 3, 4 } },
						new GachaRarityBallIdList { IdList = new List<int> { 5 } },
						new GachaRarityBallIdList { IdList = new List<int> { 6 } },
					}),
				"stageOpenData_", Make.Asset<StageOpenData>("StageOpenData",
					"openRankLittleRed_", 1,
					"openRankAlice_", 2,
					"openRankHandG_", 3),
				"reward_", Make.Asset<RewardTable>("RewardTable",
					"Elements", new[]
					{
						new RewardTable.Element { Id = MovieRewardId, Reward = new Reward(RewardType.Coin, true, 50) },
						new RewardTable.Element { Id = ShareRewardId, Reward = new Reward(RewardType.Coin, true, 30) },
						new RewardTable.Element { Id = 3, Reward = new Reward(RewardType.Coin, false, 200) },
						new RewardTable.Element { Id = 4, Reward = new Reward(RewardType.Ball, false, 6) },
					}),
				"achievement_", Make.Asset<AchievementTable>("AchievementTable",
					"records_", new[]
					{
						new AchievementTable.Record(AchievementTable.DataType.TotalPlay, "achievement_first_run", "", 1, 0, 0f, 0f, 3),
						new AchievementTable.Record(AchievementTable.DataType.StageMaxScore, "achievement_little_red_1000", "", (int)StageType.LittleRed, 1000, 0f, 0f, 4),
						new AchievementTable.Record(AchievementTable.DataType.TotalCoin, "achievement_coins_500", "", 500, 0, 0f, 0f, -1),
					}),
				"leaderboard_", Make.Asset<LeaderboardTable>("LeaderboardTable",
					"records_", new[]
					{
						Leaderboard(StageType.LittleRed, "leaderboard_little_red"),
						Leaderboard(StageType.Alice, "leaderboard_alice"),
						Leaderboard(StageType.HanselAndGretel, "leaderboard_hansel_and_gretel"),
					}),
				"story_", Make.Asset<StoryTable>("StoryTable",
					"Elements", new[]
					{
						new StoryTable.Element { Type = StoryTable.Type.TotalMileage, Value0 = 100, Texts = new[] { "The wolf sets off." } },
						new StoryTable.Element { Type = StoryTable.Type.Rank, Value0 = 2, Texts = new[] { "Rank 2: the forest opens." } },
						new StoryTable.Element { Type = StoryTable.Type.Mileage, Value0 = (int)StageType.LittleRed, Value1 = 1000, Texts = new[] { "1000 m in the woods." } },
					}));
		}

		/// <summary>
		/// Record fields are set by name through Make.Set, pairing stageType_ with the stage and
		/// androidKey_ with the key string.
		/// </summary>
		private static LeaderboardTable.Record Leaderboard(StageType stage, string key)
		{
			var record = new LeaderboardTable.Record();
			Make.Set(record, "stageType_", stage, "androidKey_", key);
			return record;
		}

		/// <summary>
		/// Ball ids are the index plus one, so Gray is 1 and Gold is 6, matching the gacha and
		/// reward ids; MaxSpeed rises by 2 per step, from 40 for Gray to 50 for Gold.
		/// </summary>
		private static BallTable Balls()
		{
			var elements = new BallTable.Element[BallNames.Length];
			for (int i = 0; i < BallNames.Length; i++)
			{
				var data = Make.Asset<BallTableData>("Ball" + BallNames[i]);
				// Must match the name RegisterBallModels builds, for example Gold gives ball_gold.
				data.PrefabName = "ball_" + BallNames[i].ToLowerInvariant();
				data.BallName = BallNames[i] + " wolf";
				data.Description = new[] { "A " + BallNames[i].ToLowerInvariant() + " wolf.", "It rolls." };
				data.Param = new MasterController.BallParameter { MaxSpeed = 40f + i * 2f };
				elements[i] = new BallTable.Element { Id = i + 1, Data = data };
			}
			// Only ball 1 starts unlocked, and it is also the default.
			return Make.Asset<BallTable>("BallTable", "Elements", elements, "DefaultBallId", 1, "DefaultUnlockedIds", new[] { 1 });
		}

		/// <summary>The ball models, blank placeholders, under Ball/Prefabs/name.</summary>
		public static void RegisterBallModels()
		{
			foreach (var name in BallNames)
			{
				var prefabName = "ball_" + name.ToLowerInvariant();
				// Each model is an empty object with only a MeshRenderer, registered under the
				// ball prefab path for the same name the ball table uses.
				var prefab = Engine.Prefab(prefabName, go => go.AddComponent<MeshRenderer>());
				Engine.RegisterResource(MIRAVIK.Path.CreateBallPrefabPath(prefabName), prefab);
			}
		}
	}
}
