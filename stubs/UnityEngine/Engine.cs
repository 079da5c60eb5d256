// Stand-in for the Unity engine (the player loop): not a Unity type. It is what a host program
// calls to play the Unity player's part: register scenes and Resources assets, load the first
// scene, run frames on simulated time, tap objects, set touches and press the back key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class SceneData
		{
			public int index;
			public string name;
			public bool loaded;
			public readonly List<GameObject> roots = new List<GameObject>();
		}

		private sealed class SceneEntry
		{
			public string name;
			public Action build;
		}

		private static readonly Dictionary<int, SceneEntry> registry_ = new Dictionary<int, SceneEntry>();
		private static readonly List<SceneData> scenes_ = new List<SceneData>();
		private static readonly List<GameObject> assets_ = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours_ = new List<MonoBehaviour>();
		private static readonly List<Object> pendingDestroy_ = new List<Object>();
		private static readonly List<AsyncOperation> operations_ = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Object> resources_ = new Dictionary<string, Object>();
		private static SceneData activeScene_;
		private static SceneData creationScene_;
		private static int assetDepth_;
		private static float fixedTimeAccumulator_;
		private static int frame_;

		/// <summary>Exceptions thrown by the game's scripts, as Unity would log them.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Empties the engine: no scenes, objects, assets, time or input.</summary>
		public static void Reset()
		{
			// The objects of the last run go as a quit would take them: OnDisable and OnDestroy
			// run, so the game's static singletons let go of them.
			foreach (var scene in scenes_.ToArray())
			{
				foreach (var root in scene.roots.ToArray())
				{
					DestroyNow(root);
				}
			}
			foreach (var asset in assets_.ToArray())
			{
				DestroyNow(asset);
			}
			registry_.Clear();
			scenes_.Clear();
			assets_.Clear();
			behaviours_.Clear();
			pendingDestroy_.Clear();
			operations_.Clear();
			resources_.Clear();
			Errors.Clear();
			activeScene_ = null;
			creationScene_ = null;
			assetDepth_ = 0;
			fixedTimeAccumulator_ = 0f;
			frame_ = 0;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Physics.Reset();
			RenderSettings.Reset();
			Advertisements.Advertisement.Reset();
			AndroidJavaRegistry.Reset();
			Social.Active = null;
		}

		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			registry_[buildIndex] = new SceneEntry { name = name, build = build };
		}

		/// <summary>What Resources.LoadAsync(path) serves.</summary>
		public static void RegisterResource(string path, Object asset)
		{
			resources_[path] = asset;
		}

		/// <summary>Objects created inside build are assets (prefabs): outside every scene, getting no messages.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build = null)
		{
			assetDepth_++;
			try
			{
				var go = new GameObject(name);
				build?.Invoke(go);
				return go;
			}
			finally
			{
				assetDepth_--;
			}
		}

		/// <summary>Loads a scene at once, as the player loads the first scene of the build.</summary>
		public static void LoadFirstScene(int buildIndex)
		{
			var scene = BuildScene(buildIndex);
			activeScene_ = scene;
		}

		public static string ActiveSceneName
		{
			get { return activeScene_ != null ? activeScene_.name : ""; }
		}

		public static int FrameCount
		{
			get { return frame_; }
		}

		/// <summary>Every object of the loaded scenes, parents before children.</summary>
		public static List<GameObject> SceneObjects()
		{
			var list = new List<GameObject>();
			foreach (var scene in scenes_.ToArray())
			{
				if (!scene.loaded)
				{
					continue;
				}
				foreach (var root in scene.roots.ToArray())
				{
					AddTree(root.transform, list);
				}
			}
			return list;
		}

		private static void AddTree(Transform t, List<GameObject> list)
		{
			if (t.gameObject.destroyed_)
			{
				return;
			}
			list.Add(t.gameObject);
			foreach (var child in t.children_.ToArray())
			{
				AddTree(child, list);
			}
		}

		/// <summary>Runs one frame of dt seconds of game time.</summary>
		public static void Frame(float dt)
		{
			frame_++;
			Time.BeginFrame(dt);
			UpdateOperations();

			fixedTimeAccumulator_ += dt;
			// Nothing caps the steps here. A dt of 1 with fixedDeltaTime 0.02 runs 50 fixed steps
			// in one frame, while Unity limits a frame's time to Time.maximumDeltaTime.
			while (fixedTimeAccumulator_ >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedTimeAccumulator_ -= Time.fixedDeltaTime;
				// Time.time keeps the whole frame's value during these steps, while Unity returns
				// Time.fixedTime when it is read from FixedUpdate.
				Time.deltaTime = Time.fixedDeltaTime;
				RunStarts();
				Broadcast("FixedUpdate");
				Physics.Step(SceneObjects());
			}
			Time.deltaTime = dt;

			RunStarts();
			Broadcast("Update");
			RunCoroutines();
			foreach (var go in SceneObjects())
			{
				foreach (var c in go.components_.ToArray())
				{
					if (c is Animator animator)
					{
						animator.Advance(dt);
					}
				}
			}
			Broadcast("LateUpdate");
			ProcessDestroys();
			Input.EndFrame();
		}

		/// <summary>A finger taps the object: pointer-down, pointer-up, then the Button's click.</summary>
		public static void Tap(GameObject target)
		{
			UnityEngine.UI.Selectable.Tap(target);
		}

		/// <summary>A finger goes down on the object (a drag starts there).</summary>
		public static void PointerDown(GameObject target)
		{
			if (UnityEngine.UI.Selectable.Reachable(target))
			{
				UnityEngine.UI.Selectable.PointerDown(target);
			}
		}

		public static void PointerUp(GameObject target)
		{
			UnityEngine.UI.Selectable.PointerUp(target);
		}

		/// <summary>
		/// These touches last one frame only, because Frame ends with Input.EndFrame, which empties
		/// them. Unity instead keeps a held finger's touch from frame to frame.
		/// </summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.touches_ = touches;
		}

		/// <summary>The Android back key, seen by Input.GetKeyUp(KeyCode.Escape) during the next frame.</summary>
		public static void PressBack()
		{
			Input.backKey_ = true;
		}

		//----------------------------------------------------------------------------------------
		// Scenes

		internal static SceneData SceneByName(string name)
		{
			return scenes_.FirstOrDefault(s => s.loaded && s.name == name);
		}

		internal static void SetActiveScene(SceneData scene)
		{
			activeScene_ = scene;
		}

		internal static AsyncOperation LoadSceneAsync(int buildIndex)
		{
			if (!registry_.ContainsKey(buildIndex))
			{
				Debug.LogFormat("Scene with build index {0} couldn't be loaded because it has not been added to the build", buildIndex);
				return null;
			}
			var op = new AsyncOperation();
			bool requested = false;
			op.update_ = () =>
			{
				if (!requested)
				{
					// The first frame reads the scene; it then waits for activation.
					requested = true;
					// In this stub the read always takes exactly one frame, while in Unity
					// progress climbs toward 0.9 over as many frames as the load needs.
					op.progress_ = 0.9f;
					return;
				}
				if (op.allowSceneActivation)
				{
					BuildScene(buildIndex);
					op.progress_ = 1f;
					op.isDone_ = true;
				}
			};
			operations_.Add(op);
			return op;
		}

		private static SceneData BuildScene(int buildIndex)
		{
			if (!registry_.TryGetValue(buildIndex, out var entry))
			{
				throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build");
			}
			var scene = new SceneData { index = buildIndex, name = entry.name };
			scenes_.Add(scene);
			var previous = creationScene_;
			creationScene_ = scene;
			try
			{
				entry.build();
			}
			finally
			{
				creationScene_ = previous;
			}
			scene.loaded = true;
			foreach (var root in scene.roots.ToArray())
			{
				Refresh(root);
			}
			return scene;
		}

		internal static bool UnloadScene(int buildIndex)
		{
			var scene = scenes_.FirstOrDefault(s => s.loaded && s.index == buildIndex);
			if (scene == null)
			{
				return false;
			}
			foreach (var root in scene.roots.ToArray())
			{
				DestroyNow(root);
			}
			scenes_.Remove(scene);
			if (activeScene_ == scene)
			{
				activeScene_ = scenes_.FirstOrDefault(s => s.loaded);
			}
			return true;
		}

		private static void UpdateOperations()
		{
			foreach (var op in operations_.ToArray())
			{
				op.update_?.Invoke();
				if (op.isDone)
				{
					operations_.Remove(op);
				}
			}
		}

		//----------------------------------------------------------------------------------------
		// Objects

		internal static GameObject RootOf(GameObject go)
		{
			var t = go.transform;
			while (t.parent_ != null)
			{
				t = t.parent_;
			}
			return t.gameObject;
		}

		internal static SceneData SceneOf(GameObject go)
		{
			return RootOf(go).scene_;
		}

		/// <summary>In a loaded scene: such objects get messages.</summary>
		internal static bool IsLive(GameObject go)
		{
			var root = RootOf(go);
			return !root.isAsset_ && root.scene_ != null && root.scene_.loaded && !go.destroyed_;
		}

		internal static void OnCreate(GameObject go)
		{
			if (assetDepth_ > 0)
			{
				go.isAsset_ = true;
				assets_.Add(go);
				return;
			}
			var scene = creationScene_ ?? activeScene_;
			if (scene == null)
			{
				// Objects made before any scene go into an empty loaded one, as in Unity's first scene.
				scene = new SceneData { index = -1, name = "Untitled", loaded = true };
				scenes_.Add(scene);
				activeScene_ = scene;
			}
			go.scene_ = scene;
			scene.roots.Add(go);
		}

		/// <summary>Places a copy made by Instantiate as a root of the active scene.</summary>
		internal static void Place(GameObject go)
		{
			OnCreate(go);
			Refresh(go);
		}

		internal static void AddRoot(GameObject go)
		{
			if (go.isAsset_)
			{
				assets_.Add(go);
			}
			else if (go.scene_ != null)
			{
				go.scene_.roots.Add(go);
			}
		}

		internal static void RemoveRoot(GameObject go)
		{
			if (go.scene_ != null)
			{
				go.scene_.roots.Remove(go);
			}
			assets_.Remove(go);
		}

		internal static void OnAddComponent(Component c)
		{
			Register(c);
			RefreshComponent(c);
		}

		/// <summary>Scripts get Start, Update and the other per-frame messages.</summary>
		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours_.Add(mb);
			}
		}

		/// <summary>Runs Awake, OnEnable and OnDisable where activation changed, children included.</summary>
		internal static void Refresh(GameObject go)
		{
			foreach (var c in go.components_.ToArray())
			{
				RefreshComponent(c);
			}
			foreach (var child in go.transform.children_.ToArray())
			{
				Refresh(child.gameObject);
			}
		}

		internal static void RefreshComponent(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed_)
			{
				return;
			}
			var go = mb.gameObject_;
			bool live = IsLive(go) && go.activeInHierarchy;
			if (live && !mb.awoken_)
			{
				mb.awoken_ = true;
				Messages.Send(mb, "Awake");
			}
			bool running = live && mb.awoken_ && mb.enabled && !mb.destroyed_ && IsLive(go) && go.activeInHierarchy;
			if (running && !mb.onEnabled_)
			{
				mb.onEnabled_ = true;
				Messages.Send(mb, "OnEnable");
			}
			else if (!running && mb.onEnabled_)
			{
				mb.onEnabled_ = false;
				Messages.Send(mb, "OnDisable");
			}
			if (!go.activeInHierarchy)
			{
				// Deactivating an object stops its coroutines; disabling a script does not.
				mb.coroutines_.Clear();
			}
		}

		internal static void DeferDestroy(Object o)
		{
			if (!ReferenceEquals(o, null) && !o.destroyed_ && !pendingDestroy_.Contains(o))
			{
				pendingDestroy_.Add(o);
			}
		}

		private static void ProcessDestroys()
		{
			while (pendingDestroy_.Count > 0)
			{
				var o = pendingDestroy_[0];
				pendingDestroy_.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed_)
			{
				return;
			}
			if (o is GameObject go)
			{
				var all = new List<GameObject>();
				AddTree(go.transform, all);
				foreach (var g in all)
				{
					foreach (var c in g.components_.ToArray())
					{
						Disable(c);
					}
				}
				foreach (var g in all)
				{
					foreach (var c in g.components_.ToArray())
					{
						Finish(c);
					}
				}
				var parent = go.transform.parent_;
				if (parent != null)
				{
					parent.children_.Remove(go.transform);
				}
				else
				{
					RemoveRoot(go);
				}
				foreach (var g in all)
				{
					g.destroyed_ = true;
					foreach (var c in g.components_)
					{
						c.destroyed_ = true;
					}
				}
			}
			else if (o is Component c)
			{
				// A Transform is left in place without a word here; Unity also refuses to destroy
				// it but logs an error.
				if (c is Transform)
				{
					return;
				}
				Disable(c);
				Finish(c);
				c.destroyed_ = true;
				c.gameObject_.components_.Remove(c);
			}
			else
			{
				o.destroyed_ = true;
			}
		}

		private static void Disable(Component c)
		{
			if (c is MonoBehaviour mb && mb.onEnabled_)
			{
				mb.onEnabled_ = false;
				Messages.Send(mb, "OnDisable");
			}
		}

		private static void Finish(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				mb.coroutines_.Clear();
				behaviours_.Remove(mb);
				if (mb.awoken_)
				{
					mb.awoken_ = false;
					Messages.Send(mb, "OnDestroy");
				}
			}
		}

		//----------------------------------------------------------------------------------------
		// The loop

		private static void RunStarts()
		{
			foreach (var mb in behaviours_.ToArray())
			{
				if (mb.started_ || !mb.onEnabled_ || mb.destroyed_)
				{
					continue;
				}
				mb.started_ = true;
				var m = Messages.Find(mb.GetType(), "Start");
				if (m != null && Messages.Invoke(mb, m, null) is IEnumerator routine)
				{
					mb.StartCoroutine(routine);
				}
			}
		}

		private static void Broadcast(string message)
		{
			foreach (var mb in behaviours_.ToArray())
			{
				if (mb.started_ && mb.onEnabled_ && !mb.destroyed_)
				{
					Messages.Send(mb, message);
				}
			}
		}

		private static void RunCoroutines()
		{
			foreach (var mb in behaviours_.ToArray())
			{
				foreach (var co in mb.coroutines_.ToArray())
				{
					if (co.frame_ == frame_ || mb.destroyed_ || !mb.coroutines_.Contains(co) || !Ready(co))
					{
						continue;
					}
					Step(mb, co);
				}
			}
		}

		private static bool Ready(Coroutine co)
		{
			switch (co.waitFor_)
			{
				case WaitForSeconds _:
					return Time.time >= co.waitUntil_ - 1e-5f;
				case AsyncOperation op:
					return op.isDone;
				case WWW www:
					return www.isDone;
				case Coroutine other:
					return other.done_;
				default:
					return true;
			}
		}

		/// <summary>Runs the coroutine to its next yield.</summary>
		internal static void Step(MonoBehaviour mb, Coroutine co)
		{
			co.frame_ = frame_;
			while (co.stack_.Count > 0)
			{
				var routine = co.stack_.Peek();
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception e)
				{
					ReportException(e, mb, "coroutine");
					co.stack_.Clear();
					break;
				}
				if (!more)
				{
					co.stack_.Pop();
					continue;
				}
				var current = routine.Current;
				if (current is IEnumerator nested)
				{
					co.stack_.Push(nested);
					continue;
				}
				co.waitFor_ = current;
				if (current is WaitForSeconds wait)
				{
					co.waitUntil_ = Time.time + wait.seconds_;
				}
				return;
			}
			co.done_ = true;
			mb.coroutines_.Remove(co);
		}

		internal static void ReportException(Exception e, Object context, string where)
		{
			Errors.Add(e);
			Debug.LogFormat("Exception in {0} of {1}: {2}", where, context != null ? context.GetType().Name : "?", e);
		}
	}
}
