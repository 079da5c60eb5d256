// The race's gimmicks, as the stages' placement layouts hold them, and the bosses with their
// attacks: the colliders the physics stand-in sends triggers from, the serialized values the
// gimmick classes read, and Animators with the states and events they wait on.
using MIRAVIK;
using UnityEngine;

namespace Host
{
	public static class Gimmicks
	{
		/// <summary>How long a hit obstacle's fall, a rise, a swing and a boss's moves play.</summary>
		public const float Move = 0.5f;

		public const float BushMaxSpeed = 25f;

		/// <summary>The gimmick layouts, one family each, in the order the levels bring them.</summary>
		public static GameObject[] Layouts()
		{
			return new[]
			{
				Layout("dash_apple", go =>
				{
					Apple<GimmickDash>(go, new Vector3(0f, 0f, 10f), "pullItem_", true);
					// Off the ball's lane: only the pull of the dash brings them.
					for (int i = 0; i < 3; i++)
					{
						Stages.Coin(go, new Vector3(6f, 0f, 30f + 8f * i));
					}
				}),
				Layout("poison_apple", go => Apple<GimmickPoison>(go, new Vector3(0f, 0f, 20f))),
				Layout("slow_area", go =>
				{
					var area = Box("slow", go, new Vector3(0f, Stages.BallHeight, 30f), new Vector3(30f, 6f, 20f), true);
					Make.Add<GimmickSlow>(area, "bushData_", Bush("Slow"));
				}),
				Layout("stop", go => Stop<GimmickStop>(Obstacle("stop", go, 30f))),
				Layout("fallen_tree", go =>
				{
					// The trunk lies across the road where the tree falls.
					var tree = Box("fallen_tree", go, new Vector3(0f, Stages.BallHeight, 30f), new Vector3(16f, 3f, 2f), true);
					Make.Animator(tree, new AnimatorController()
						.State("idle", 1f)
						.State("left_down", Move, evt: "CreateEffectHitGround")
						.State("right_down", Move, evt: "CreateEffectHitGround")
						.State("gimmick_fall", Move));
					var shadow = Make.Object("shadow", tree);
					Make.Animator(shadow, new AnimatorController().State("left_down", Move).State("right_down", Move), false);
					var effect = Engine.Prefab("ef_hit_ground", e => Make.Object("particle", e).AddComponent<ParticleSystem>());
					Make.Add<GimmickFallenTree>(tree, "shadow", shadow, "effectHitGround", effect);
				}),
				Layout("side_trump", go => Trump(go, new Vector3(0f, 0f, 30f))),
				Layout("scaling_obstacle", go => Stop<GimmickScalingObstacle>(Obstacle("scaling_obstacle", go, 30f))),
				Layout("move_obstacle", go =>
				{
					var obstacle = Obstacle("move_obstacle", go, 30f);
					Make.Animator(obstacle, new AnimatorController()
						.State("left", Move).State("left_rev", Move).State("right", Move).State("right_rev", Move)
						.State("gimmick_fall", Move));
					obstacle.AddComponent<GimmickMoveObstacle>();
				}),
				Layout("up_down", go =>
				{
					// GimmickUpDown moves itself from its parent's place up and down.
					var at = Make.Object("up_down_at", go);
					at.transform.localPosition = new Vector3(0f, 0f, 30f);
					var block = Box("up_down", at, Vector3.zero, new Vector3(4f, 3f, 2f), true);
					block.GetComponent<BoxCollider>().center = new Vector3(0f, Stages.BallHeight, 0f);
					Make.Animator(block, Fall().State("gimmick_bound", Move), false);
					var shadow = Make.Object("shadow", at);
					Make.Add<GimmickUpDown>(block, "shadowTransform_", shadow.transform);
				}),
				Layout("cross_wind", go =>
				{
					var wind = Stages.Trigger("cross_wind", go, 30f).gameObject;
					var animator = Make.Animator(wind, new AnimatorController()
						.State("idle", 1f)
						.State("hit", Move, evt: "ExecuteEffect", next: "idle")
						.Trigger("hit", "hit"));
					Make.Add<GimmickCrossWind>(wind, "animator_", animator);
				}),
				Layout("poison_mist", go =>
				{
					var mist = Box("poison_mist", go, new Vector3(0f, Stages.BallHeight, 20f), new Vector3(30f, 6f, 20f), true);
					Make.Object("particle", mist).AddComponent<ParticleSystem>();
					mist.AddComponent<GimmickPoisonMist>();
					Stop<GimmickPoisonMistObstacle>(Obstacle("poison_mist_obstacle", go, 40f), "poisonMistCol_", mist);
				}),
				Layout("cauldron", go =>
				{
					Box("swamp", go, new Vector3(0f, Stages.BallHeight, 25f), new Vector3(8f, 6f, 6f), true).AddComponent<GimmickCouldronSwamp>();
					var cauldron = Obstacle("cauldron", go, 40f);
					cauldron.transform.localPosition = new Vector3(6f, Stages.BallHeight, 40f);
					Stop<GimmickCouldron>(cauldron);
				}),
				Layout("narrow", go =>
				{
					Box("restrict", go, new Vector3(0f, Stages.BallHeight, 30f), new Vector3(30f, 6f, 40f), true).AddComponent<GimmickRestrictMoveRange>();
					foreach (var x in new[] { -7.5f, 7.5f })
					{
						Box("wall", go, new Vector3(x, Stages.BallHeight, 30f), new Vector3(1f, 6f, 40f), false).AddComponent<MaptipCollisionRouteWall>();
					}
				}),
				Layout("swing_apple", go =>
				{
					// A tree beside the road; its apple hangs over the road and drops when the ball comes near.
					var apple = Engine.Prefab("swing_apple", a =>
					{
						Make.Animator(a, new AnimatorController().State("swing", Move), false);
						Make.Add<GimmickSwingApple>(a, "length_", 40f, "apple_", Engine.Prefab("apple_dash", d => AppleBody<GimmickDash>(d)));
					});
					var layout = Make.Object("swing_layout", go);
					layout.transform.localPosition = new Vector3(0f, 0f, 50f);
					Make.Add<GimmickSwingAppleLayout>(layout, "param", new[]
					{
						new GimmickSwingAppleLayout.Param { apple = apple, offset = new Vector3(-8f, 0f, 0f) },
					});
					var tree = Box("tree", layout, new Vector3(8f, 4f, 0f), new Vector3(2f, 8f, 2f), true);
					var apples = Make.Object("apples", tree);
					apples.transform.localPosition = new Vector3(0f, 1f, 0f);
					Stop<GimmickSwingTree>(tree, "apple_", apples);
				}),
			};
		}

		/// <summary>How a bush or a slow area holds the ball's speed down.</summary>
		public static BushDataObject Bush(string name)
		{
			return Make.Asset<BushDataObject>(name, "declineRate_", 20f, "maxSpeedBushInside_", BushMaxSpeed, "minSpeedBushInside_", 15f);
		}

		/// <summary>The boss tile's first placement: the switch that brings the boss.</summary>
		public static GameObject BossSwitch()
		{
			return Layout("boss_switch", go => Stages.Trigger("boss_switch", go, 30f).gameObject.AddComponent<GimmickSwitchBossStart>());
		}

		/// <summary>The Red Queen, who finishes when her attacks are used up and escapes if the ball stops,
		/// or the witch, whom the ball's shots beat.</summary>
		public static GameObject Boss(StageType stage)
		{
			if (stage == StageType.Alice)
			{
				return Engine.Prefab("red_queen", go =>
				{
					Make.Animator(go, new AnimatorController()
						.State("enter", Move).State("attack", Move).State("finish", Move).State("escape", Move));
					Make.Add<GimmickBossRedQueen>(go, "attackMileageInterval_", 100.0);
				});
			}
			return Engine.Prefab("witch", go =>
			{
				Make.Animator(go, new AnimatorController()
					.State("enter", Move).State("attack", Move, evt: "CreateAttackObject")
					.State("damage", Move).State("dead", Move).State("escape", Move));
				// Her body, where the ball's shots hit her.
				Make.Add<BoxCollider>(go, "isTrigger_", true, "center_", new Vector3(0f, 4f, 0f), "size_", new Vector3(6f, 6f, 6f));
				Make.Add<GimmickBossWitch>(go, "attackMileageInterval_", 100.0);
				var point = Make.Object("attack_point", go);
				point.transform.localPosition = new Vector3(0f, 4f, 0f);
				point.AddComponent<GimmickAttackPoint>();
			});
		}

		/// <summary>What the boss throws: the Red Queen her trumps, the witch poison apples.</summary>
		public static GameObject BossAttack(StageType stage)
		{
			if (stage == StageType.Alice)
			{
				return Engine.Prefab("trump_attack", go => Trump(go, Vector3.zero));
			}
			return Engine.Prefab("apple_poison", go => AppleBody<GimmickPoison>(go));
		}

		private static GameObject Layout(string name, System.Action<GameObject> build)
		{
			return Engine.Prefab(name, build);
		}

		private static GameObject Box(string name, GameObject parent, Vector3 at, Vector3 size, bool trigger)
		{
			var go = Make.Object(name, parent);
			go.transform.localPosition = at;
			Make.Add<BoxCollider>(go, "isTrigger_", trigger, "size_", size);
			return go;
		}

		/// <summary>An apple: the object the apple scripts destroy when taken, with the trigger at the ball's
		/// height.</summary>
		private static void Apple<T>(GameObject parent, Vector3 at, params object[] fields) where T : GimmickAppleBase
		{
			var apple = Make.Object(typeof(T).Name, parent);
			apple.transform.localPosition = at;
			AppleBody<T>(apple, fields);
		}

		private static void AppleBody<T>(GameObject apple, params object[] fields) where T : GimmickAppleBase
		{
			var body = Make.Object("apple", apple);
			body.transform.localPosition = new Vector3(0f, Stages.BallHeight, 0f);
			Make.Add<SphereCollider>(body, "isTrigger_", true, "radius_", 1.5f);
			Make.Add<T>(body, fields);
		}

		/// <summary>An obstacle in the ball's lane at z.</summary>
		private static GameObject Obstacle(string name, GameObject parent, float z)
		{
			return Box(name, parent, new Vector3(0f, Stages.BallHeight, z), new Vector3(4f, 3f, 2f), true);
		}

		/// <summary>A stop obstacle: its Animator, switched on when it is hit, plays its fall.</summary>
		private static void Stop<T>(GameObject go, params object[] fields) where T : GimmickStop
		{
			Make.Animator(go, Fall(), false);
			Make.Add<T>(go, fields);
		}

		private static AnimatorController Fall()
		{
			return new AnimatorController().State("gimmick_fall", Move);
		}

		/// <summary>A trump that rises in the ball's lane when the ball comes near.</summary>
		private static void Trump(GameObject parent, Vector3 at)
		{
			var trump = Obstacle("side_trump", parent, at.z);
			Make.Animator(trump, Fall().State("rise", Move), false);
			trump.AddComponent<GimmickSideTrump>();
		}
	}
}
