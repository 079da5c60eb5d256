// Stand-in for the Unity engine (Animator): no clips. The host describes each controller as
// states with a length in seconds, an optional animation event sent when the state ends, and the
// state that follows; triggers and Play switch states.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>What the host describes in place of an animator controller asset. Not a Unity type.</summary>
	public sealed class AnimatorController : Object
	{
		internal sealed class StateInfo
		{
			public string name;
			public float length;
			public string evt;
			public object evtArg;
			public string next;
			public bool loop;
		}

		internal readonly List<StateInfo> states_ = new List<StateInfo>();
		internal readonly List<(string from, string trigger, string to)> transitions_ = new List<(string, string, string)>();

		/// <summary>Adds a state; the first one added is the default state. At its end it sends evt (with arg, if any)
		/// and moves to next; without next it stays, or starts again when loop is set.</summary>
		public AnimatorController State(string name, float length, string evt = null, string next = null, bool loop = false, object arg = null)
		{
			states_.Add(new StateInfo { name = name, length = length, evt = evt, evtArg = arg, next = next, loop = loop });
			return this;
		}

		/// <summary>The trigger moves from the state named from (any state when null) to the state to.</summary>
		public AnimatorController Trigger(string trigger, string to, string from = null)
		{
			transitions_.Add((from, trigger, to));
			return this;
		}

		internal StateInfo Find(string name)
		{
			if (name.StartsWith("Base Layer."))
			{
				name = name.Substring("Base Layer.".Length);
			}
			return states_.Find(s => s.name == name);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name_;
		internal float normalizedTime_;

		public bool IsName(string name)
		{
			return name_ != null && (name == name_ || name == "Base Layer." + name_);
		}

		public float normalizedTime
		{
			get { return normalizedTime_; }
		}

		public int fullPathHash
		{
			get { return Animator.StringToHash("Base Layer." + name_); }
		}
	}

	public class Animator : Behaviour
	{
		[SerializeField] private AnimatorController controller_;
		private AnimatorController.StateInfo state_;
		private float time_;
		private int cycles_;
		private readonly HashSet<string> triggers_ = new HashSet<string>();
		private readonly Dictionary<string, bool> bools_ = new Dictionary<string, bool>();
		private readonly Dictionary<string, float> floats_ = new Dictionary<string, float>();

		public float speed { get; set; } = 1f;

		public AnimatorController controller
		{
			get { return controller_; }
			set
			{
				controller_ = value;
				state_ = null;
			}
		}

		public bool isInitialized
		{
			get { return controller_ != null && gameObject.activeInHierarchy; }
		}

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char ch in name)
				{
					hash = (hash ^ ch) * 16777619;
				}
				return hash;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Init();
			if (state_ == null)
			{
				return new AnimatorStateInfo();
			}
			return new AnimatorStateInfo { name_ = state_.name, normalizedTime_ = state_.length > 0f ? time_ / state_.length : 1f };
		}

		public void SetTrigger(string name)
		{
			triggers_.Add(name);
		}

		public void ResetTrigger(string name)
		{
			triggers_.Remove(name);
		}

		public void SetBool(string name, bool value)
		{
			bools_[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			floats_[name] = value;
		}

		public void Play(string stateName)
		{
			Play(stateName, 0, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (controller_ == null)
			{
				return;
			}
			var next = controller_.Find(stateName);
			if (next == null)
			{
				Debug.LogWarningFormat("Animator.Play: state {0} not found on {1}", stateName, name);
				return;
			}
			Enter(next, normalizedTime * next.length);
		}

		/// <summary>Playback of recorded frames does not exist here; the state machine goes on.</summary>
		public void Stop()
		{
		}

		private void Init()
		{
			if (state_ == null && controller_ != null && controller_.states_.Count > 0)
			{
				Enter(controller_.states_[0], 0f);
			}
		}

		private void Enter(AnimatorController.StateInfo next, float time)
		{
			state_ = next;
			time_ = time;
			cycles_ = 0;
		}

		/// <summary>One frame: trigger transitions, then time, then the end of the state.</summary>
		internal void Advance(float dt)
		{
			if (!IsActiveAndEnabled || controller_ == null)
			{
				return;
			}
			Init();
			if (state_ == null)
			{
				return;
			}
			foreach (var t in controller_.transitions_)
			{
				if (triggers_.Contains(t.trigger) && (t.from == null || t.from == state_.name))
				{
					triggers_.Remove(t.trigger);
					var target = controller_.Find(t.to);
					if (target != null)
					{
						Enter(target, 0f);
					}
					break;
				}
			}
			time_ += dt * speed;
			while (state_.length >= 0f && time_ >= state_.length * (cycles_ + 1) && (cycles_ == 0 || state_.loop))
			{
				cycles_++;
				var ended = state_;
				if (ended.evt != null)
				{
					gameObject.SendMessage(ended.evt, ended.evtArg, SendMessageOptions.RequireReceiver);
				}
				if (destroyed_ || state_ != ended)
				{
					return;
				}
				if (ended.next != null)
				{
					var next = controller_.Find(ended.next);
					if (next != null)
					{
						Enter(next, time_ - ended.length);
					}
				}
				if (state_.length <= 0f && state_ == ended)
				{
					break;
				}
			}
		}
	}
}
