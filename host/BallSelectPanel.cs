// The ball-select panel of the Menu scene: the skin carousel (SelectCanvas) with its slots, skins and
// lock sprites, the preview ball and background touch areas, the gacha with its spotlight and
// confetti, and the decide and return buttons.
using System;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class BallSelectPanel
	{
		/// <summary>Where the skins sit, in canvas units: the middle slot is the selection.</summary>
		public static readonly float[] SlotX = { -600f, -300f, 0f, 300f, 600f };
		public const float SlotY = -600f;
		public const int SelectionSlot = 2;

		/// <summary>The canvas's reference size: the phone's screen, so canvas units are pixels.</summary>
		public static readonly Vector2 Reference = new Vector2(1080f, 1920f);

		public static GameObject Build(GameObject canvas, BallSelectState state)
		{
			var scaler = canvas.AddComponent<CanvasScaler>();
			scaler.referenceResolution = Reference;
			var panel = Make.Panel<ContentBallSelectController>("BallSelect", canvas);
			var go = panel.gameObject;

			// The background: one layer the carousel drags along, one the finger scrolls.
			var farBg = ScrollBg(Make.Object("FarBg", go), 1f);
			ScrollBg(Make.Object("Bg", Target<MenuInputTargetScrollBg>("ScrollBg", go).gameObject), Reference.x);
			Target<MenuInputTargetBall>("PreviewBall", go);

			var selectCanvas = Target<MenuInputTargetSelectCanvas>("SelectCanvas", go).gameObject;
			var slots = new RectTransform[SlotX.Length];
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i] = (RectTransform)Make.Object("Slot" + i, selectCanvas).transform;
				slots[i].localPosition = new Vector3(SlotX[i], SlotY, 0f);
				slots[i].localScale = Vector3.one * (1f - 0.2f * Math.Abs(i - SelectionSlot));
			}
			var spotlight = Make.Object("Spotlight", go);
			Make.Animator(spotlight, new AnimatorController()
				.State("Hidden", 1f)
				.State("FadeIn", Controllers.Fade, next: "Shown")
				.State("Shown", 1f)
				.State("FadeOut", Controllers.Fade, evt: "Invoke", next: "Hidden")
				.Trigger("OnFadeIn", "FadeIn")
				.Trigger("OnFadeOut", "FadeOut"));
			var cracker = Make.Object("Cracker", go);
			Make.Object("ConfettiLeft", cracker).AddComponent<ParticleSystem>();
			Make.Object("ConfettiRight", cracker).AddComponent<ParticleSystem>();
			var canvasComponent = Make.Add<SelectCanvas>(selectCanvas,
				"object_", Skin(),
				"positions_", slots,
				"selectionPosition_", SelectionSlot,
				"scrollBg_", farBg,
				"skinTable_", SkinTable(),
				"canvasScaler_", scaler,
				"movementMagnification_", 2f,
				"skinChangeSecond_", 0.3f,
				"moveDecrement_", 0.8f,
				"inertiaDecrement_", 0.8f,
				"tapThreshol_", 0.02f,
				"lockedSkinIds_", new[] { 0, 1, 2 },
				"spotLightEffect_", spotlight.GetComponent<Animator>(),
				"menuEffect_", Make.Add<MenuEffect>(Make.Object("MenuEffect", go), "cracker_", cracker.transform),
				"gachaLightAnimFinishEventRelay_", spotlight.AddComponent<AnimationEventRelay>());

			var decide = Make.Button("Decide", go, state, "OnDecideButton");
			Make.Animator(decide.gameObject, new AnimatorController()
				.State("Enabled", 1f)
				.State("Disabled", 1f)
				.Trigger("OnEnable", "Enabled")
				.Trigger("OnDisable", "Disabled"));
			Make.Add<BallDisideButton>(decide.gameObject, "selectCanvas_", canvasComponent, "enableButton_", decide);
			Make.Button("Return", go, state, "OnReturnButton");

			var gacha = Make.Button("Gacha", go);
			var gachaButton = Make.Add<GachaButton>(gacha.gameObject,
				"selectCanvas_", canvasComponent,
				"image_", gacha.image,
				"gachaTexture_", Make.Sprite("gacha"),
				"disableTexture_", Make.Sprite("gacha_disabled"),
				"completeTexture_", Make.Sprite("gacha_complete"),
				"gachaCoin_", Make.Digits("GachaPrice", gacha.gameObject, 4).gameObject);
			gacha.onClick.AddPersistentListener(gachaButton, "Gacha");

			Make.Set(panel,
				"nameText_", Make.Text("Name", go),
				"descriptionText_", Make.Text("Description", go),
				"selectCanvas_", canvasComponent);
			return go;
		}

		/// <summary>A full-size touch area: an image with the input target button on it.</summary>
		private static T Target<T>(string name, GameObject parent) where T : Selectable
		{
			var go = Make.Object(name, parent);
			var image = go.AddComponent<Image>();
			var target = go.AddComponent<T>();
			target.image = image;
			((RectTransform)go.transform).sizeDelta = Reference;
			return target;
		}

		/// <summary>A scrolling background of page copies of a blank image as wide as the canvas.</summary>
		private static ScrollBG ScrollBg(GameObject go, float movementScale)
		{
			var page = Engine.Prefab("bg_page", p =>
			{
				p.AddComponent<Image>().sprite = Make.Sprite("bg");
				((RectTransform)p.transform).sizeDelta = Reference;
			});
			return Make.Add<ScrollBG>(go, "scrollBg_", page, "movementScale_", movementScale,
				"inertiaDecrement_", 0.8f, "stopInterval_", 0.001f);
		}

		/// <summary>One carousel skin: the wolf picture (its rect is what a tap hits), the "new" marker
		/// and the reveal effect.</summary>
		private static GameObject Skin()
		{
			return Engine.Prefab("Skin", go =>
			{
				var wolf = Make.Object("wolf", go);
				var rect = (RectTransform)wolf.transform;
				rect.offsetMin = new Vector2(-120f, -120f);
				rect.offsetMax = new Vector2(120f, 120f);
				Make.Animator(Make.Object("wolf_ef", go), new AnimatorController()
					.State("Idle", 1f)
					.State("Effect", 1f, next: "Idle")
					.Trigger("OnEffect", "Effect"));
				Make.Add<BallSelectWolf>(go, "skin_", wolf.AddComponent<Image>(), "new_", Make.Object("New", go));
			});
		}

		/// <summary>The lock sprites by rarity (entries 0..2, the lockedSkinIds_), then a skin per ball.</summary>
		private static Array SkinTable()
		{
			var type = typeof(SelectCanvas).GetNestedType("SkinTable", System.Reflection.BindingFlags.NonPublic);
			var locks = new[] { "lock_normal", "lock_rare", "lock_super_rare" };
			var table = Array.CreateInstance(type, locks.Length + Tables.BallNames.Length);
			for (int i = 0; i < table.Length; i++)
			{
				var entry = Activator.CreateInstance(type);
				bool isLock = i < locks.Length;
				Make.Set(entry,
					"skin", Make.Sprite(isLock ? locks[i] : "skin_" + Tables.BallNames[i - locks.Length].ToLowerInvariant()),
					"id", isLock ? 0 : i - locks.Length + 1);
				table.SetValue(entry, i);
			}
			return table;
		}
	}
}
