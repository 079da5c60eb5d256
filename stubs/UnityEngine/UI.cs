// Stand-in for the Unity engine (uGUI: UnityEngine.UI, EventSystems, Events, Canvas, CanvasGroup):
// the values the game sets and reads, and a finger's tap: pointer-down, pointer-up, then the
// Button's click if it is active, interactable and no CanvasGroup above it blocks.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Component
	{
		[SerializeField] private float alpha_ = 1f;
		[SerializeField] private bool interactable_ = true;
		[SerializeField] private bool blocksRaycasts_ = true;

		public float alpha
		{
			get { return alpha_; }
			set { alpha_ = value; }
		}

		public bool interactable
		{
			get { return interactable_; }
			set { interactable_ = value; }
		}

		public bool blocksRaycasts
		{
			get { return blocksRaycasts_; }
			set { blocksRaycasts_ = value; }
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public Object argument;
	}

	/// <summary>Runtime listeners, and persistent calls as a scene wires them (Instantiate copies those).</summary>
	[Serializable]
	public class UnityEvent
	{
		[SerializeField] private List<PersistentCall> calls_ = new List<PersistentCall>();
		private readonly List<UnityAction> listeners_ = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners_.Add(call);
		}

		/// <summary>What the scene editor stores: a public method of a component, by name, with an optional
		/// object argument. Not a runtime Unity call.</summary>
		public void AddPersistentListener(Object target, string methodName, Object argument = null)
		{
			calls_.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		public void Invoke()
		{
			foreach (var call in calls_.ToArray())
			{
				if (call.target)
				{
					var m = Array.Find(call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public),
						x => x.Name == call.methodName && x.GetParameters().Length == (call.argument != null ? 1 : 0));
					try
					{
						m.Invoke(call.target, call.argument != null ? new object[] { call.argument } : null);
					}
					catch (TargetInvocationException e)
					{
						Engine.ReportException(e.InnerException, call.target, call.methodName);
					}
				}
			}
			foreach (var listener in listeners_.ToArray())
			{
				try
				{
					listener();
				}
				catch (Exception e)
				{
					Engine.ReportException(e, null, "onClick listener");
				}
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		public void Clear()
		{
		}
	}

	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color color_ = Color.white;
		[SerializeField] private bool raycastTarget_ = true;

		public Color color
		{
			get { return color_; }
			set { color_ = value; }
		}

		public bool raycastTarget
		{
			get { return raycastTarget_; }
			set { raycastTarget_ = value; }
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
		}
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite sprite_;

		public Sprite sprite
		{
			get { return sprite_; }
			set { sprite_ = value; }
		}
	}

	public class Text : Graphic
	{
		[SerializeField] private string text_ = "";

		public string text
		{
			get { return text_; }
			set { text_ = value; }
		}
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool interactable_ = true;
		[SerializeField] private Image image_;

		public bool interactable
		{
			get { return interactable_; }
			set { interactable_ = value; }
		}

		public Image image
		{
			get { return image_; }
			set { image_ = value; }
		}

		protected override void Awake()
		{
			if (image_ == null)
			{
				image_ = GetComponent<Image>();
			}
		}

		/// <summary>
		/// Does nothing here; Unity's Selectable updates its pressed state and transition on press
		/// and release.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		/// <summary>Interactable, and every CanvasGroup above lets it be.</summary>
		public bool IsInteractable()
		{
			return interactable_ && AllowedByGroups(gameObject, g => g.interactable);
		}

		private static bool AllowedByGroups(GameObject go, Func<CanvasGroup, bool> allows)
		{
			// Walks every ancestor; Unity stops at a group with ignoreParentGroups set, a setting
			// this CanvasGroup lacks.
			for (var t = go.transform; t != null; t = t.parent_)
			{
				var group = t.gameObject.GetComponent<CanvasGroup>();
				if (group != null && !allows(group))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Whether a finger on the object reaches it: active, its graphic (if it has one) a raycast
		/// target, and no CanvasGroup above blocks raycasts.</summary>
		internal static bool Reachable(GameObject target)
		{
			var graphic = target != null ? target.GetComponent<Graphic>() : null;
			return target != null && target.activeInHierarchy && (graphic == null || graphic.raycastTarget)
				&& AllowedByGroups(target, g => g.blocksRaycasts);
		}

		internal static void PointerDown(GameObject target)
		{
			foreach (var s in target.GetComponents<Selectable>())
			{
				s.OnPointerDown(new PointerEventData());
			}
		}

		internal static void PointerUp(GameObject target)
		{
			foreach (var s in target.GetComponents<Selectable>())
			{
				s.OnPointerUp(new PointerEventData());
			}
		}

		internal static bool Tap(GameObject target)
		{
			if (!Reachable(target))
			{
				return false;
			}
			PointerDown(target);
			PointerUp(target);
			var button = target.GetComponent<Button>();
			if (button != null && button.enabled && button.IsInteractable() && target.activeInHierarchy)
			{
				button.onClick.Invoke();
				return true;
			}
			return false;
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] private ButtonClickedEvent onClick_ = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return onClick_; }
		}
	}

	public class Slider : Selectable
	{
		[SerializeField] private float value_;

		public float value
		{
			// Stored as given; Unity's Slider clamps to its min and max values and raises
			// onValueChanged.
			get { return value_; }
			set { value_ = value; }
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] private Vector2 referenceResolution_ = new Vector2(800f, 600f);

		public Vector2 referenceResolution
		{
			get { return referenceResolution_; }
			set { referenceResolution_ = value; }
		}
	}
}
