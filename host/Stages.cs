// The race stages: for each stage a RaceSettingTable under Table/<setting name>, with its stage
// data (road tiles and their placements), pursuer, play-check, toast and goal-bonus tables, in
// their plainest working form. The three stages share one layout and differ in their music.
using System.Collections.Generic;
using MIRAVIK;
using MIRAVIK.Maptip;
using UnityEngine;

namespace Host
{
	public static class Stages
	{
		/// <summary>A tile's length along its route, from its entry to its exit node.</summary>
		public const float TileLength = 60f;

		/// <summary>The height of the ball's centre over the road.</summary>
		public const float BallHeight = 1f;

		/// <summary>Where the opening finish trigger stands on the first tile.</summary>
		public const float OpeningFinishZ = 20f;

		/// <summary>The pursuer's gap at the start, the limit it closes to, and its speed.</summary>
		public const int PursuerDistance = 40;
		public const int PursuerApproach = 30;
		public const float PursuerSpeed = 46f;

		private static readonly AudioIndex.Bgm[] Music = { AudioIndex.Bgm.LittleRed, AudioIndex.Bgm.Alice, AudioIndex.Bgm.HanselAndGretel };

		public static void Register()
		{
			for (int i = 0; i < Tables.SettingNames.Length; i++)
			{
				var name = Tables.SettingNames[i];
				Engine.RegisterResource(Path.CreateTablePath(name), Setting(name, Music[i]));
			}
		}

		private static RaceSettingTable Setting(string name, AudioIndex.Bgm music)
		{
			// The stage's music: its day track first (DaytimeBgmIndex), then the night and result tracks.
			AudioResources bgm = null;
			Engine.Prefab(name + "Bgm", go => bgm = Make.Add<AudioResources>(go,
				"seDatas_", new AudioResources.SeData[0],
				"bgmDatas_", new[]
				{
					new AudioResources.BgmData { BgmIndex = music, Clip = Make.Clip("bgm_" + music.ToString().ToLowerInvariant()) },
					new AudioResources.BgmData { BgmIndex = AudioIndex.Bgm.Night, Clip = Make.Clip("bgm_night") },
					new AudioResources.BgmData { BgmIndex = AudioIndex.Bgm.RaceResult, Clip = Make.Clip("bgm_race_result") },
				}));
			return Make.Asset<RaceSettingTable>(name,
				"bgmResources_", bgm,
				"stageDataObject_", StageData(name),
				"bba_", Make.Asset<BBATable>(name + "BBA",
					"baseSpeeds_", new[] { new BBATable.BaseSpeedData { Mileage = 0, ApproachDistance = PursuerApproach, Speed = PursuerSpeed } },
					"boostDatas_", new BBATable.BoostData[0],
					"Distance", PursuerDistance,
					"AlertDistance", 20,
					"AlertTransition", 0.5f),
				"playCheckTable_", PlayCheck(),
				"toastTable_", Make.Asset<ToastTable>(name + "Toast", "MileageData_", new[] { 100, 300, 500, 1000 }, "MileageLoopInterval", 1000),
				"goalBonusDataTable_", Make.Asset<GoalBonusCoinData>(name + "GoalBonus", "Elements", new[]
				{
					// RaceController hands the mileage over, so the thresholds are mileages.
					new GoalBonusCoinData.Element { Progress = 1000, BonusCoin = 10 },
					new GoalBonusCoinData.Element { Progress = 3000, BonusCoin = 30 },
				}));
		}

		/// <summary>Three tiles in a straight road: the first with the start point and the opening finish,
		/// then two road tiles with coins, each followed by either of them.</summary>
		private static StageDataObject StageData(string name)
		{
			var opening = Engine.Prefab(name + "_opening", go =>
			{
				Make.Object("start_point", go).transform.localPosition = new Vector3(0f, BallHeight, 5f);
				var finish = Trigger("opening_finish", go, OpeningFinishZ);
				finish.gameObject.AddComponent<GimmickOpeningFinish>();
			});
			var line = Coins(name + "_coins_line", new Vector3(0f, 0f, 12f), new Vector3(0f, 0f, 24f), new Vector3(0f, 0f, 36f), new Vector3(0f, 0f, 48f));
			var zigzag = Coins(name + "_coins_zigzag", new Vector3(0f, 0f, 12f), new Vector3(0f, 0f, 24f), new Vector3(6f, 0f, 36f), new Vector3(6f, 0f, 48f));

			var first = Tile<HandG_curve_l_big_Script>(name + "_start", 0, opening, opening);
			var left = Tile<HandG_curve_l_big_Script>(name + "_road_l", 1, line, zigzag);
			var right = Tile<HandG_curve_r_big_Script>(name + "_road_r", 2, zigzag, line);
			// The tile scripts draw from nine next sets at level 1: straight ahead either way.
			var next = new MaptipScriptBase.MaptipList[9];
			for (int i = 0; i < next.Length; i++)
			{
				next[i] = new MaptipScriptBase.MaptipList { Maptips = new[] { i % 2 == 0 ? left : right } };
			}
			foreach (var tile in new[] { first, left, right })
			{
				Make.Set(tile.GetComponent<MaptipScriptBase>(), "NextMaptipSet_", next);
			}

			return Make.Asset<StageDataObject>(name + "Stage",
				"skybox_", new Material { name = "skybox_" + name },
				"firstMaptip_", 0,
				"maps_", new[] { first, left, right },
				"goalMilageArray_", new double[0],
				"levelUpDataArray_", new StageDataObject.LevelUpData_[0],
				"bossDataArray_", new StageDataObject.BossData_[0]);
		}

		/// <summary>A straight tile: its route along local z to the exit node, its entry trigger, and its
		/// placement layouts (the script picks one of the two at level 1).</summary>
		private static MaptipCommon Tile<TScript>(string name, int id, params GameObject[] placements) where TScript : MaptipScriptBase
		{
			MaptipCommon tile = null;
			Engine.Prefab(name, go =>
			{
				var route = new List<GameObject>();
				for (int i = 0; i < 3; i++)
				{
					var point = Make.Object("route_" + i, go);
					point.transform.localPosition = new Vector3(0f, 0f, TileLength * i / 2f);
					route.Add(point);
				}
				var exit = Make.Object("connect", go);
				exit.transform.localPosition = new Vector3(0f, 0f, TileLength);
				tile = Make.Add<MaptipCommon>(go, "id_", id,
					"route_", new[] { new MaptipCommon.RouteInfo { Route = route, ConnectNode = exit } });
				Make.Add<TScript>(go, "PlacementDataList_", placements);
				Trigger("collision_start", go, 1f).gameObject.AddComponent<MaptipCollisionStart>();
			});
			return tile;
		}

		/// <summary>A trigger across the road at z, as wide as the ball can steer.</summary>
		private static BoxCollider Trigger(string name, GameObject tile, float z)
		{
			var go = Make.Object(name, tile);
			go.transform.localPosition = new Vector3(0f, BallHeight, z);
			return Make.Add<BoxCollider>(go, "isTrigger_", true, "size_", new Vector3(30f, 6f, 4f));
		}

		private static GameObject Coins(string name, params Vector3[] places)
		{
			return Engine.Prefab(name, go =>
			{
				foreach (var place in places)
				{
					var coin = Make.Object("Coin", go);
					coin.transform.localPosition = place + new Vector3(0f, BallHeight, 0f);
					Make.Add<SphereCollider>(coin, "isTrigger_", true, "radius_", 1.5f);
					coin.AddComponent<GimmickCoin>();
				}
			});
		}

		/// <summary>Six categories rated D to S by thresholds on the race's counts.</summary>
		private static PlayCheckTable PlayCheck()
		{
			return Make.Asset<PlayCheckTable>("PlayCheck",
				"playTimeTable_", Category<PlayCheckPlayTimeTable>("Play time", 6, 10, 30, 60, 120,
					"Quick Quitter", "Jogger", "Runner", "Marathoner", "Endless Runner"),
				"coinComboTable_", Category<PlayCheckCoinComboTable>("Coin combo", 5, 5, 10, 20, 40,
					"Coin Dropper", "Coin Picker", "Coin Chainer", "Coin Collector", "Coin King"),
				"boostNumTable_", Category<PlayCheckBoostNumTable>("Dashes", 4, 1, 3, 5, 10,
					"Steady Roller", "Sprinter", "Dasher", "Rocket", "Comet"),
				"hitBarricadeTable_", Descending<PlayCheckHitBarricadeTable>("Dodging", 3, 1, 3, 5, 10,
					"Bumper Car", "Clumsy", "Careful", "Nimble", "Untouchable"),
				"meatNumTable_", Category<PlayCheckMeatNumTable>("Meat", 2, 1, 3, 5, 10,
					"Vegetarian", "Snacker", "Eater", "Glutton", "Big Bad Wolf"),
				"acornNumTable_", Category<PlayCheckAcornNumTable>("Acorns", 1, 1, 3, 5, 10,
					"Passer-by", "Gatherer", "Squirrel", "Hoarder", "Acorn Lord"),
				"statusRankTable_", Make.Asset<PlayCheckStatusRankTable>("PlayCheckStatusRank", "Datas", new[] { "D", "C", "B", "A", "S" }),
				"titleRankTable_", Make.Asset<PlayCheckTitleRankTable>("PlayCheckTitleRank", "Datas", new[] { "★", "★★", "★★★", "★★★★", "★★★★★" }));
		}

		/// <summary>Counts under the four thresholds rate D, C, B, A; above them S. Titles go from D to S.</summary>
		private static T Category<T>(string status, int priority, int t1, int t2, int t3, int t4, params string[] titles) where T : PlayCheckDataTable
		{
			return Rated<T>(status, priority, new[] { t1, t2, t3, t4, int.MaxValue }, false, titles);
		}

		/// <summary>The fewer the better: counts under the first threshold rate S, above the last D.</summary>
		private static T Descending<T>(string status, int priority, int t1, int t2, int t3, int t4, params string[] titles) where T : PlayCheckDataTable
		{
			return Rated<T>(status, priority, new[] { t1, t2, t3, t4, int.MaxValue }, true, titles);
		}

		private static T Rated<T>(string status, int priority, int[] thresholds, bool descending, string[] titles) where T : PlayCheckDataTable
		{
			var datas = new PlayCheckDataTable.Data[thresholds.Length];
			for (int i = 0; i < datas.Length; i++)
			{
				int rank = descending ? datas.Length - 1 - i : i;
				datas[i] = new PlayCheckDataTable.Data
				{
					Threshold = thresholds[i],
					StatusRank = (PlayCheckDataTable.StatusRank)rank,
					TitleRank = (PlayCheckDataTable.TitleRank)rank,
					TitleName = titles[rank],
				};
			}
			return Make.Asset<T>(typeof(T).Name, "statusName_", status, "priority_", priority, "Datas", datas);
		}
	}
}
