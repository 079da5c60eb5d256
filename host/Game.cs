// The host's side of the game: boots it as the Unity player would on a 1080x1920 Android phone,
// runs frames at 30 per second of game time, and acts as a finger and the back key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using DRATERIA;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Game
	{
		public const float FrameTime = 1f / 30f;

		private static string shownScene_;
		private static string shownState_;
		private static readonly HashSet<int> shownPopUps_ = new HashSet<int>();

		/// <summary>What changes of scene and state are told to; the console by default.</summary>
		public static Action<string> Out = Console.WriteLine;

		/// <summary>Starts the game on an emptied engine: registers the scenes and assets, loads Root.</summary>
		public static void Boot(string dataPath)
		{
			Engine.Reset();
			GooglePlayGames.PlayGamesPlatform.Reset();
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPath = dataPath;
			Application.streamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			shownScene_ = null;
			shownState_ = null;
			shownPopUps_.Clear();
			Engine.RegisterScene(SceneIndex.Root, SceneIndex.GetName(SceneIndex.Root), RootScene.Build);
			Engine.RegisterScene(SceneIndex.Menu, SceneIndex.GetName(SceneIndex.Menu), MenuScene.Build);
			Engine.RegisterScene(SceneIndex.Race, SceneIndex.GetName(SceneIndex.Race), RaceScene.Build);
			Tables.RegisterBallModels();
			Stages.Register();
			Engine.LoadFirstScene(SceneIndex.Root);
		}

		public static void Frame()
		{
			Engine.Frame(FrameTime);
			var scene = Engine.ActiveSceneName;
			var state = State;
			if (scene != shownScene_ || state != shownState_)
			{
				shownScene_ = scene;
				shownState_ = state;
				Out(string.Format("[{0} / {1}]", scene, state ?? "-"));
			}
			// A boss or a toast that comes up is told, the toast with what it shows.
			foreach (var go in Engine.SceneObjects())
			{
				bool toast = go.GetComponent<ToastControllerBase>() != null;
				if (go.activeInHierarchy && (toast || go.GetComponent<GimmickBossBase>() != null) && shownPopUps_.Add(go.GetInstanceID()))
				{
					var shows = toast ? ScreenText(go).Trim().Replace("\n  ", ", ") : "";
					Out(string.Format("[{0} appears{1}]", go.name.Replace("(Clone)", ""), shows.Length > 0 ? ": " + shows : ""));
				}
			}
		}

		public static void Wait(float seconds)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += FrameTime)
			{
				Frame();
			}
		}

		/// <summary>The state of the active scene's controller, by its state class.</summary>
		public static string State
		{
			get
			{
				SceneController controller = null;
				foreach (SceneController c in new SceneController[] { MenuController.GetInstance(), RaceController.Instance })
				{
					if (c != null && SceneIndex.GetName(c.SceneIndex) == Engine.ActiveSceneName)
					{
						controller = c;
					}
				}
				var current = controller != null ? controller.CurrentSceneState : null;
				if (current == null)
				{
					return null;
				}
				var name = current.GetType().Name;
				return name.EndsWith("State") ? name.Substring(0, name.Length - "State".Length) : name;
			}
		}

		/// <summary>Whether the UI takes input: the event system is on (InputManager switches it).</summary>
		public static bool InputEnabled
		{
			get { return InputManager.Enabled; }
		}

		public static GameObject Find(string name)
		{
			return GameObject.Find(name);
		}

		/// <summary>A finger taps the active object named name; false if there is none or input is off.</summary>
		public static bool Tap(string name)
		{
			var target = Find(name);
			if (target == null || !InputEnabled)
			{
				return false;
			}
			Engine.Tap(target);
			return true;
		}

		/// <summary>A finger goes down on the object, where its canvas shows it on the screen, moves dx,dy pixels over a few
		/// frames, and lifts. The press goes to the first button at or above the object, as a raycast's does.</summary>
		public static bool Swipe(string name, float dx, float dy)
		{
			var target = Find(name);
			if (target == null || !InputEnabled)
			{
				return false;
			}
			const int steps = 6;
			var scaler = target.transform.GetComponentInParent<CanvasScaler>();
			var scale = scaler != null ? Screen.width / scaler.referenceResolution.x : 1f;
			var start = new Vector2(Screen.width / 2f + target.transform.position.x * scale, Screen.height / 2f + target.transform.position.y * scale);
			while (target.GetComponent<Selectable>() == null && target.transform.parent != null)
			{
				target = target.transform.parent.gameObject;
			}
			var step = new Vector2(dx / steps, dy / steps);
			Engine.PointerDown(target);
			Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = start });
			Frame();
			for (int i = 1; i <= steps; i++)
			{
				Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = new Vector2(start.x + step.x * i, start.y + step.y * i), deltaPosition = step });
				Frame();
			}
			Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = new Vector2(start.x + dx, start.y + dy) });
			Engine.PointerUp(target);
			Frame();
			return true;
		}

		public static void Back()
		{
			Engine.PressBack();
		}

		/// <summary>What the player sees: scene and state, then each active button, text, number, boss and
		/// gauge not faded out.</summary>
		public static string ScreenText()
		{
			var sb = new StringBuilder();
			sb.AppendFormat("scene {0}, state {1}\n", Engine.ActiveSceneName, State ?? "-");
			sb.Append(ScreenText(null));
			return sb.ToString();
		}

		/// <summary>Each active button, text, number, boss and gauge not faded out, of the scenes or under root.</summary>
		private static string ScreenText(GameObject root)
		{
			var sb = new StringBuilder();
			foreach (var go in Engine.SceneObjects())
			{
				if (root != null && !go.transform.IsChildOf(root.transform))
				{
					continue;
				}
				if (!go.activeInHierarchy || FadedOut(go))
				{
					continue;
				}
				var button = go.GetComponent<Button>();
				if (button != null)
				{
					var sprite = button.image != null && button.image.sprite != null ? " " + button.image.sprite.name : "";
					sb.AppendFormat("  button {0}{1}{2}\n", go.name, button.IsInteractable() && !Blocked(go) ? "" : " (off)", sprite);
				}
				var text = go.GetComponent<Text>();
				if (text != null && !string.IsNullOrEmpty(text.text))
				{
					sb.AppendFormat("  text {0}: {1}\n", go.name, text.text.Replace("\n", " / ").TrimEnd(' ', '/'));
				}
				var digits = go.GetComponent<BitmapDigit>();
				if (digits != null)
				{
					sb.AppendFormat("  number {0}: {1}\n", go.name, digits.Value);
				}
				var sprites = go.GetComponent<SpriteNumber>();
				if (sprites != null)
				{
					sb.AppendFormat("  number {0}: {1}\n", go.name, sprites.Value);
				}
				if (go.GetComponent<GimmickBossBase>() != null)
				{
					sb.AppendFormat("  boss {0}\n", go.name.Replace("(Clone)", ""));
				}
				var gauge = go.GetComponent<Slider>();
				if (gauge != null)
				{
					sb.AppendFormat(CultureInfo.InvariantCulture, "  gauge {0}: {1:0.00}\n", go.name, gauge.value);
				}
			}
			return sb.ToString();
		}

		/// <summary>A CanvasGroup over the object takes input away (a panel's DisableContent).</summary>
		private static bool Blocked(GameObject go)
		{
			for (var t = go.transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && (!group.interactable || !group.blocksRaycasts))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Whether a panel at or above the object has played its fade-out to the end: still
		/// active, but not seen.</summary>
		private static bool FadedOut(GameObject go)
		{
			for (var t = go.transform; t != null; t = t.parent)
			{
				var animator = t.GetComponent<Animator>();
				if (animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName("FadeOut")
					&& animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					return true;
				}
			}
			return false;
		}
	}
}
