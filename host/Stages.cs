// The race stages: for each stage a RaceSettingTable under Table/<setting name>, with its stage
// data (road, tunnel, level-up and boss tiles, their placements, time of day, level-up marks and
// boss), pursuer, play-check, toast and goal-bonus tables, in their plainest working form. The
// three stages share one layout and the gimmicks; Little Red's has no level-ups and no boss.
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

		/// <summary>The tiles' ids in the stage data.</summary>
		public const int StartId = 0, RoadLeftId = 1, RoadRightId = 2, TunnelId = 3, LevelUpId = 4, BossId = 5;

		/// <summary>Where a level-up or tunnel tile has its level-up gate, and the bush area of a level-up tile.</summary>
		public const float GateZ = 10f, BushZ = 35f;

		/// <summary>The story stages' pursuer: slow until the boss is behind, then faster than the ball.</summary>
		public const int StoryPursuerDistance = 60;
		public const float StoryPursuerSpeed = 10f, StoryPursuerLateSpeed = 50f, StoryPursuerLateMileage = 1200f, BossAreaSpeed = 20f;

		/// <summary>The story stages' level-up marks (every one a level, some a tunnel or a change of the time of
		/// day) and their boss.</summary>
		public static StageDataObject.LevelUpData_[] LevelUps()
		{
			return new[]
			{
				new StageDataObject.LevelUpData_ { Mileage = 50, TimeChange = true },
				new StageDataObject.LevelUpData_ { Mileage = 200, Tunnel = true },
				new StageDataObject.LevelUpData_ { Mileage = 350, TimeChange = true },
				new StageDataObject.LevelUpData_ { Mileage = 500 },
				new StageDataObject.LevelUpData_ { Mileage = 650, Tunnel = true, TimeChange = true },
				new StageDataObject.LevelUpData_ { Mileage = 800 },
				new StageDataObject.LevelUpData_ { Mileage = 950 },
				new StageDataObject.LevelUpData_ { Mileage = 1100, TimeChange = true },
			};
		}

		public const double BossMileage = 500;
		public const int BossBonus = 100, BossAttacks = 4;

		public static void Register()
		{
			var layouts = Gimmicks.Layouts();
			for (int i = 0; i < Tables.SettingNames.Length; i++)
			{
				var name = Tables.SettingNames[i];
				Engine.RegisterResource(Path.CreateTablePath(name), Setting(name, (StageType)i, layouts));
			}
		}

		private static RaceSettingTable Setting(string name, StageType stage, GameObject[] layouts)
		{
			bool story = stage != StageType.LittleRed;
			// The stage's music: its day track first (DaytimeBgmIndex), then the night and result tracks,
			// and the boss track fourth (BossBgmIndex).
			var music = Music[(int)stage];
			var tracks = new List<AudioResources.BgmData>
			{
				new AudioResources.BgmData { BgmIndex = music, Clip = Make.Clip("bgm_" + music.ToString().ToLowerInvariant()) },
				new AudioResources.BgmData { BgmIndex = AudioIndex.Bgm.Night, Clip = Make.Clip("bgm_night") },
				new AudioResources.BgmData { BgmIndex = AudioIndex.Bgm.RaceResult, Clip = Make.Clip("bgm_race_result") },
			};
			if (story)
			{
				var boss = stage == StageType.Alice ? AudioIndex.Bgm.BossAlice : AudioIndex.Bgm.BossHanselAndGretel;
				tracks.Add(new AudioResources.BgmData { BgmIndex = boss, Clip = Make.Clip("bgm_" + boss.ToString().ToLowerInvariant()) });
			}
			AudioResources bgm = null;
			Engine.Prefab(name + "Bgm", go => bgm = Make.Add<AudioResources>(go,
				"seDatas_", new AudioResources.SeData[0],
				"bgmDatas_", tracks.ToArray()));
			var speeds = story
				? new[]
				{
					new BBATable.BaseSpeedData { Mileage = 0, Speed = StoryPursuerSpeed },
					new BBATable.BaseSpeedData { Mileage = StoryPursuerLateMileage, ApproachDistance = 40, Speed = StoryPursuerLateSpeed },
				}
				: new[] { new BBATable.BaseSpeedData { Mileage = 0, ApproachDistance = PursuerApproach, Speed = PursuerSpeed } };
			return Make.Asset<RaceSettingTable>(name,
				"bgmResources_", bgm,
				"stageDataObject_", StageData(name, stage, layouts),
				"bba_", Make.Asset<BBATable>(name + "BBA",
					"baseSpeeds_", speeds,
					"boostDatas_", new BBATable.BoostData[0],
					"Distance", story ? StoryPursuerDistance : PursuerDistance,
					"AlertDistance", 20,
					"AlertTransition", 0.5f,
					"BossAreaSpeed", BossAreaSpeed),
				"playCheckTable_", PlayCheck(),
				"toastTable_", Make.Asset<ToastTable>(name + "Toast", "MileageData_", new[] { 100, 300, 500, 1000 }, "MileageLoopInterval", 1000),
				"goalBonusDataTable_", Make.Asset<GoalBonusCoinData>(name + "GoalBonus", "Elements", new[]
				{
					// RaceController hands the mileage over, so the thresholds are mileages.
					new GoalBonusCoinData.Element { Progress = 1000, BonusCoin = 10 },
					new GoalBonusCoinData.Element { Progress = 3000, BonusCoin = 30 },
				}));
		}

		/// <summary>A straight road of tiles: the first with the start point and the opening finish, road tiles
		/// with coins at level 1 and gimmicks above it, the tunnel and level-up tiles the level-up marks call
		/// for, and the boss tile that repeats until its boss is finished. Little Red's stage has no marks and
		/// no boss.</summary>
		private static StageDataObject StageData(string name, StageType stage, GameObject[] layouts)
		{
			bool story = stage != StageType.LittleRed;
			var opening = Engine.Prefab(name + "_opening", go =>
			{
				Make.Object("start_point", go).transform.localPosition = new Vector3(0f, BallHeight, 5f);
				var finish = Trigger("opening_finish", go, OpeningFinishZ);
				finish.gameObject.AddComponent<GimmickOpeningFinish>();
			});
			var line = Coins(name + "_coins_line", new Vector3(0f, 0f, 12f), new Vector3(0f, 0f, 24f), new Vector3(0f, 0f, 36f), new Vector3(0f, 0f, 48f));
			var zigzag = Coins(name + "_coins_zigzag", new Vector3(0f, 0f, 12f), new Vector3(0f, 0f, 24f), new Vector3(6f, 0f, 36f), new Vector3(6f, 0f, 48f));

			var first = Tile<HandG_curve_l_big_Script>(name + "_start", StartId, null, opening, opening);
			// The tile scripts pick from 19 (left) and 18 (right) placements, two a level: coins at level 1,
			// the gimmick layouts in turn above it.
			var left = Tile<HandG_curve_l_big_Script>(name + "_road_l", RoadLeftId, null, Placements(19, line, zigzag, layouts));
			var right = Tile<HandG_curve_r_big_Script>(name + "_road_r", RoadRightId, null, Placements(18, zigzag, line, layouts));
			var tunnel = Tile<HandG_curve_l_big_Script>(name + "_tunnel", TunnelId, go =>
			{
				Trigger("level_up", go, GateZ).gameObject.AddComponent<MaptipCollisionLevelUp>();
				var inside = Trigger("tunnel", go, TileLength / 2f);
				inside.size = new Vector3(30f, 6f, TileLength - 10f);
				inside.gameObject.AddComponent<MaptipCollisionTunnel>();
				foreach (var x in new[] { -12.5f, 12.5f })
				{
					var wall = Make.Object("wall", go);
					wall.transform.localPosition = new Vector3(x, BallHeight, TileLength / 2f);
					Make.Add<BoxCollider>(wall, "size_", new Vector3(1f, 6f, TileLength - 10f));
					wall.AddComponent<MaptipCollisionRouteWall>();
				}
			});
			var levelUp = Tile<HandG_curve_l_big_Script>(name + "_level_up", LevelUpId, go =>
			{
				Trigger("level_up", go, GateZ).gameObject.AddComponent<MaptipCollisionLevelUp>();
				var bush = Make.Object("bush", go);
				bush.transform.localPosition = new Vector3(0f, BallHeight, BushZ);
				Make.Add<BoxCollider>(bush, "size_", new Vector3(30f, 6f, 20f));
				Make.Add<MaptipCollisionBush>(bush, "bushData_", Gimmicks.Bush("Bush"));
			});
			var boss = Tile<HandG_boss_Script>(name + "_boss", BossId, null, Gimmicks.BossSwitch(), line);

			// The road scripts draw from nine next sets: straight ahead either way, then the tunnel, the
			// level-up and the boss tile.
			var next = new MaptipScriptBase.MaptipList[9];
			for (int i = 0; i < 6; i++)
			{
				next[i] = new MaptipScriptBase.MaptipList { Maptips = new[] { i % 2 == 0 ? left : right } };
			}
			next[6] = new MaptipScriptBase.MaptipList { Maptips = new[] { tunnel } };
			next[7] = new MaptipScriptBase.MaptipList { Maptips = new[] { levelUp } };
			next[8] = new MaptipScriptBase.MaptipList { Maptips = new[] { boss } };
			foreach (var tile in new[] { first, left, right, tunnel, levelUp })
			{
				Make.Set(tile.GetComponent<MaptipScriptBase>(), "NextMaptipSet_", next);
			}
			// The boss tile follows itself until the boss is finished, then the road.
			Make.Set(boss.GetComponent<MaptipScriptBase>(), "NextMaptipSet_", new[]
			{
				new MaptipScriptBase.MaptipList { Maptips = new[] { boss } },
				new MaptipScriptBase.MaptipList { Maptips = new[] { left } },
			});

			var data = Make.Asset<StageDataObject>(name + "Stage",
				"skybox_", new Material { name = "skybox_" + name },
				"skyboxColorAnimation_", ColorAnimation(name + "_sky"),
				"maptipColorAnimation_", ColorAnimation(name + "_light"),
				"firstMaptip_", 0,
				"maps_", new[] { first, left, right, tunnel, levelUp, boss },
				"goalMilageArray_", new double[0],
				"levelUpDataArray_", story ? LevelUps() : new StageDataObject.LevelUpData_[0],
				"bossDataArray_", story
					? new[] { new StageDataObject.BossData_ { Mileage = BossMileage, Bonus = BossBonus, AttackCount = BossAttacks, Attack = new[] { Gimmicks.BossAttack(stage) } } }
					: new StageDataObject.BossData_[0]);
			if (story)
			{
				data.GimmickBossPrefab = Gimmicks.Boss(stage);
				data.BossOpeningToastPrefab = RaceScene.Toast("ToastBossOpening", stage == StageType.Alice ? "The Red Queen is coming!" : "The witch is coming!");
			}
			return data;
		}

		/// <summary>count placements: the two coin layouts, then the gimmick layouts in turn.</summary>
		private static GameObject[] Placements(int count, GameObject coins1, GameObject coins2, GameObject[] layouts)
		{
			var list = new GameObject[count];
			list[0] = coins1;
			list[1] = coins2;
			for (int i = 2; i < count; i++)
			{
				list[i] = layouts[(i - 2) % layouts.Length];
			}
			return list;
		}

		/// <summary>The time of day: the animations StageColorAnimation plays for day, evening and night, and the
		/// time slot each one announces. Its colour stays white: no clip animates it here.</summary>
		private static StageColorAnimation ColorAnimation(string name)
		{
			StageColorAnimation animation = null;
			Engine.Prefab(name, go =>
			{
				Make.Animator(go, new AnimatorController()
					.State("PopUp", 1f)
					.State("Noon", 1f)
					.State("Dusk2", 1f));
				animation = Make.Add<StageColorAnimation>(go, "attribute_", Pause.Ingame, "timeSlotDataArray_", new[]
				{
					new StageColorAnimation.TimeSlotData { TimeSlot = TimeSlot.Daytime, FadeOutTime = 1f, FadeInTime = 1f },
					new StageColorAnimation.TimeSlotData { TimeSlot = TimeSlot.Evening, FadeOutTime = 1f, FadeInTime = 1f },
					new StageColorAnimation.TimeSlotData { TimeSlot = TimeSlot.Night, FadeOutTime = 1f, FadeInTime = 1f },
				});
				animation.Color = Color.white;
			});
			return animation;
		}

		/// <summary>A straight tile: its route along local z to the exit node, its entry trigger, what else it
		/// holds, and its placement layouts.</summary>
		private static MaptipCommon Tile<TScript>(string name, int id, System.Action<GameObject> build, params GameObject[] placements) where TScript : MaptipScriptBase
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
				build?.Invoke(go);
			});
			return tile;
		}

		/// <summary>A trigger across the road at z, as wide as the ball can steer.</summary>
		public static BoxCollider Trigger(string name, GameObject parent, float z)
		{
			var go = Make.Object(name, parent);
			go.transform.localPosition = new Vector3(0f, BallHeight, z);
			return Make.Add<BoxCollider>(go, "isTrigger_", true, "size_", new Vector3(30f, 6f, 4f));
		}

		private static GameObject Coins(string name, params Vector3[] places)
		{
			return Engine.Prefab(name, go =>
			{
				foreach (var place in places)
				{
					Coin(go, place);
				}
			});
		}

		public static void Coin(GameObject parent, Vector3 place)
		{
			var coin = Make.Object("Coin", parent);
			coin.transform.localPosition = place + new Vector3(0f, BallHeight, 0f);
			Make.Add<SphereCollider>(coin, "isTrigger_", true, "radius_", 1.5f);
			coin.AddComponent<GimmickCoin>();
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
