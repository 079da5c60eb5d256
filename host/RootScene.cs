// The Root scene (build index 0): the resident systems, as the scene file would hold them.
using System.Reflection;
using DRATERIA;
using MIRAVIK;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
	public static class RootScene
	{
		/// <summary>
		/// The transition object and the character master are built before ApplicationManager
		/// because they are passed in as its fields; the popup prefabs and the master table come
		/// after.
		/// </summary>
		public static void Build()
		{
			var app = Make.Object("ApplicationManager");
			var transition = Make.Object("Transition");
			transition.AddComponent<Canvas>();
			// The transition's Animator gets the shared Transition controller, and Make.Animator
			// also takes a false flag here.
			Make.Animator(transition, Controllers.Transition(), false);
			transition.AddComponent<Transition>();
			var master = CharacterMaster();
			Make.Add<ApplicationManager>(app, "transitionObject_", transition, "characterMasterObject_", master);
			// This AudioResources is given every sound effect and no music list.
			Make.Add<AudioResources>(app, "seDatas_", AllSe());

			Make.Object("DataManager").AddComponent<DataManager>();
			Make.Object("SequenceManager").AddComponent<SequenceManager>();
			Make.Object("TimeManager").AddComponent<TimeManager>();
			Make.Object("InputManager").AddComponent<InputManager>();
			Make.Object("EventSystem").AddComponent<InputTarget>();
			Make.Add<AudioManager>(Make.Object("AudioManager"),
				"mixer_", new AudioMixer(new[] { "BGMVolume", "BGMPitch", "SEVolume" }, new[] { "BGM", "SE" }));
			Make.Object("SocialManager").AddComponent<SocialManager>();
			Make.Add<UnityAdsManager>(Make.Object("UnityAdsManager"), "androidGameId_", "1000000");
			var popupCanvas = Make.Object("PopupCanvas").AddComponent<Canvas>();
			Make.Add<PopupManager>(Make.Object("PopupManager"), "canvas_", popupCanvas, "popupPrefab_", Popups.Prefabs());
			Tables.Master(Make.Object("MasterTableObject"));
		}

		/// <summary>Every sound effect, loaded through the sound pool at start.</summary>
		private static AudioResources.SeData[] AllSe()
		{
			// One entry per Se index from 0 to SeNum minus 1, so an SeNum of 3 gives Se 0, 1 and
			// 2; only the index is set.
			var datas = new AudioResources.SeData[AudioIndex.SeNum];
			for (int i = 0; i < datas.Length; i++)
			{
				datas[i] = new AudioResources.SeData { SeIndex = (AudioIndex.Se)i };
			}
			return datas;
		}

		/// <summary>The rider on the ball, as MasterController, FigureController and BallController look them up.</summary>
		private static GameObject CharacterMaster()
		{
			var master = Make.Object("CharacterMaster");
			var cameraPos = Make.Object("CameraPos", master);
			// The camera point sits 6 up and 12 behind the master's origin.
			cameraPos.transform.localPosition = new Vector3(0f, 6f, -12f);

			var ball = Make.Object("Ball", master);
			ball.AddComponent<Rigidbody>();
			// The ball's collider radius is 1, the same as Stages.BallHeight, and the child
			// PullItem is a trigger of radius 6 around it.
			ball.AddComponent<SphereCollider>().radius = 1f;
			var pullItem = Make.Add<SphereCollider>(Make.Object("PullItem", ball), "isTrigger_", true, "radius_", 6f);
			var bullet = Engine.Prefab("gimmick_bullet", go =>
			{
				go.AddComponent<Rigidbody>();
				Make.Add<SphereCollider>(go, "isTrigger_", true);
				go.AddComponent<GimmickBullet>();
			});
			Make.Add<BallController>(ball, "gimmickBullet", bullet);

			var character = Make.Object("Character", master);
			character.transform.localPosition = new Vector3(0f, 1.5f, 0f);
			var particles = Make.Object("Particles", character);
			// Reflection finds FigureController's non-public nested EffectKey type and makes one
			// ParticleSystem object per public static field, named by that field's string value.
			var keys = typeof(FigureController).GetNestedType("EffectKey", BindingFlags.NonPublic);
			foreach (var key in keys.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				Make.Object((string)key.GetValue(null), particles).AddComponent<ParticleSystem>();
			}
			// Its material takes the ambient colour MasterController gives it (a tunnel tints it).
			Make.Add<SkinnedMeshRenderer>(Make.Object("Body", character), "materials_", new[] { new Material { name = "body" } });
			character.AddComponent<FigureController>();
			// RideOnBall follows the ball's transform.
			Make.Add<RideOnBall>(character, "TargetBall", ball.transform);

			// MasterController is handed the character, the ball and the camera point's transform.
			Make.Add<MasterController>(master, "Character", character, "Ball", ball, "CameraPos", cameraPos.transform);
			// The race's pause stops the rider and its ball.
			Make.Add<CharacterPause>(master, "attribute_", Pause.Ingame);
			return master;
		}
	}
}
