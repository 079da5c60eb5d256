// Stand-in for the Unity engine (GameObject, Component, Behaviour, MonoBehaviour): objects with
// components, activation with Awake/OnEnable/OnDisable, lookups, SendMessage and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components_ = new List<Component>();
		internal bool activeSelf_ = true;
		/// <summary>Set on root objects only: the scene holding them (null for assets).</summary>
		internal Engine.SceneData scene_;
		internal bool isAsset_;
		private readonly Transform transform_;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform in this stub, unlike Unity, where a new GameObject
			// gets a plain Transform.
			transform_ = new RectTransform();
			transform_.gameObject_ = this;
			components_.Add(transform_);
			Engine.OnCreate(this);
		}

		/// <summary>An object outside every scene, for Instantiate to fill before it places it.</summary>
		internal GameObject(string name, bool unplaced)
		{
			this.name = name;
			transform_ = new RectTransform();
			transform_.gameObject_ = this;
			components_.Add(transform_);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return transform_; }
		}

		public bool activeSelf
		{
			get { return activeSelf_; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (var t = transform_; t != null; t = t.parent_)
				{
					if (!t.gameObject_.activeSelf_)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelf_ == value)
			{
				return;
			}
			activeSelf_ = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				// Every object here already has a RectTransform.
				return transform_;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject_ = this;
			Serializer.FillEmpty(c);
			components_.Add(c);
			Engine.OnAddComponent(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components_)
			{
				if (c is T t && !c.destroyed_)
				{
					return t;
				}
			}
			return default(T);
		}

		internal T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components_.ToArray())
			{
				if (c is T t && !c.destroyed_)
				{
					list.Add(t);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return transform_.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return transform_.GetComponentsInChildren<T>(includeInactive);
		}

		/// <summary>An active object by name, or by a path "/root/child" or "a/b".</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				var parts = name.Trim('/').Split('/');
				foreach (var go in Engine.SceneObjects())
				{
					if (go.name != parts[0] || (rooted && go.transform_.parent_ != null) || !go.activeInHierarchy)
					{
						continue;
					}
					var t = go.transform_;
					for (int i = 1; i < parts.Length && t != null; i++)
					{
						t = t.FindChild(parts[i]);
					}
					if (t != null && t.gameObject.activeInHierarchy)
					{
						return t.gameObject;
					}
				}
				return null;
			}
			foreach (var go in Engine.SceneObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (var c in components_.ToArray())
			{
				if (c is MonoBehaviour mb && !c.destroyed_)
				{
					received |= Messages.Send(mb, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				// A missing receiver only writes a plain log line here, whereas Unity reports it
				// as an error.
				Debug.LogFormat("SendMessage {0} has no receiver on {1}", methodName, name);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject gameObject_;

		public GameObject gameObject
		{
			get { return gameObject_; }
		}

		public Transform transform
		{
			get { return gameObject_.transform; }
		}

		public override string name
		{
			get { return gameObject_ != null ? gameObject_.name : base.name; }
			set
			{
				if (gameObject_ != null)
				{
					gameObject_.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public T GetComponent<T>()
		{
			return gameObject_.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			foreach (var c in GetComponentsInChildren<T>(false))
			{
				return c;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}

		private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (var c in t.gameObject.components_)
			{
				if (c is T item && !c.destroyed_)
				{
					list.Add(item);
				}
			}
			foreach (var child in t.children_)
			{
				Collect(child, includeInactive, list);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent_)
			{
				if (!t.gameObject.activeInHierarchy)
				{
					continue;
				}
				var c = t.gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			gameObject_.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool enabled_ = true;

		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (enabled_ == value)
				{
					return;
				}
				enabled_ = value;
				if (gameObject_ != null)
				{
					Engine.RefreshComponent(this);
				}
			}
		}

		/// <summary>Enabled and on an active object.</summary>
		internal bool IsActiveAndEnabled
		{
			get { return enabled_ && !destroyed_ && gameObject_ != null && gameObject_.activeInHierarchy; }
		}
	}

	public sealed class Coroutine
	{
		internal readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
		internal object waitFor_;
		internal float waitUntil_;
		internal int frame_ = -1;
		internal bool done_;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken_;
		internal bool onEnabled_;
		internal bool started_;
		internal readonly List<Coroutine> coroutines_ = new List<Coroutine>();

		/// <summary>Runs the routine at once up to its first yield, then once a frame after Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (gameObject_ == null || !gameObject_.activeInHierarchy)
			{
				// This is only a warning here, whereas Unity logs an inactive object's failed
				// coroutine start as an error.
				Debug.LogWarningFormat("Coroutine couldn't be started because the game object '{0}' is inactive", name);
				return null;
			}
			var co = new Coroutine();
			co.stack_.Push(routine);
			coroutines_.Add(co);
			Engine.Step(this, co);
			return co;
		}
	}
}
