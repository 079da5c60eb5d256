// Stand-in for the Unity engine (colliders, Rigidbody, contact messages): no gravity, forces or
// collision response. Each fixed step, colliders whose bounds start or stop overlapping a collider
// of a Rigidbody send OnTriggerEnter/Exit (either one a trigger) or OnCollisionEnter/Stay/Exit.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] private bool enabled_ = true;
		[SerializeField] private bool isTrigger_;
		[SerializeField] private Vector3 center_;

		public bool enabled
		{
			get { return enabled_; }
			set { enabled_ = value; }
		}

		public bool isTrigger
		{
			get { return isTrigger_; }
			set { isTrigger_ = value; }
		}

		public Vector3 center
		{
			get { return center_; }
			set { center_ = value; }
		}

		/// <summary>The Rigidbody on this object or a parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent_)
				{
					var body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		/// <summary>The local half size along each axis, before scale.</summary>
		internal virtual Vector3 LocalExtents
		{
			get { return Vector3.zero; }
		}

		/// <summary>The world axis-aligned box holding the collider.</summary>
		public Bounds bounds
		{
			get
			{
				var rot = transform.rotation;
				var e = Vector3.Scale(LocalExtents, Abs(transform.lossyScale));
				var x = Abs(rot * new Vector3(e.x, 0f, 0f));
				var y = Abs(rot * new Vector3(0f, e.y, 0f));
				var z = Abs(rot * new Vector3(0f, 0f, e.z));
				return new Bounds(transform.TransformPoint(center_), (x + y + z) * 2f);
			}
		}

		private static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] private float radius_ = 0.5f;

		public float radius
		{
			get { return radius_; }
			set { radius_ = value; }
		}

		internal override Vector3 LocalExtents
		{
			// The bounds scale these extents per axis, so a non-uniform scale stretches the sphere
			// into a longer box; Unity scales a sphere collider's radius by its largest scale
			// axis.
			get { return new Vector3(radius_, radius_, radius_); }
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] private Vector3 size_ = Vector3.one;

		public Vector3 size
		{
			get { return size_; }
			set { size_ = value; }
		}

		internal override Vector3 LocalExtents
		{
			get { return size_ / 2f; }
		}
	}

	public class Rigidbody : Component
	{
		[SerializeField] private bool useGravity_ = true;
		private bool sleeping_;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		public bool useGravity
		{
			get { return useGravity_; }
			set { useGravity_ = value; }
		}

		/// <summary>Only a velocity change has an effect, on velocity; nothing moves bodies here.</summary>
		public void AddForce(float x, float y, float z, ForceMode mode)
		{
			if (mode == ForceMode.VelocityChange)
			{
				velocity += new Vector3(x, y, z);
			}
			sleeping_ = false;
		}

		public void Sleep()
		{
			sleeping_ = true;
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		public void WakeUp()
		{
			sleeping_ = false;
		}

		public bool IsSleeping()
		{
			return sleeping_;
		}

		/// <summary>No geometry is swept here: nothing is hit.</summary>
		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		/// <summary>
		/// Always empty here, unlike Unity, which sweeps the body's colliders through the scene.
		/// </summary>
		public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance)
		{
			return new RaycastHit[0];
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 normal { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; internal set; }
		public Collider collider { get; internal set; }
	}

	internal static class Physics
	{
		private static Dictionary<(Collider, Collider), bool> touching_ = new Dictionary<(Collider, Collider), bool>();

		internal static void Reset()
		{
			touching_.Clear();
		}

		/// <summary>One fixed step of contact checks over the loaded scenes' objects.</summary>
		internal static void Step(List<GameObject> objects)
		{
			var colliders = new List<Collider>();
			foreach (var go in objects)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (var c in go.components_)
				{
					if (c is Collider collider && collider.enabled && !collider.destroyed_)
					{
						colliders.Add(collider);
					}
				}
			}
			var bodies = new Dictionary<Collider, Rigidbody>();
			foreach (var c in colliders)
			{
				bodies[c] = c.attachedRigidbody;
			}

			var now = new Dictionary<(Collider, Collider), bool>();
			foreach (var a in colliders)
			{
				if (bodies[a] == null)
				{
					continue;
				}
				var boundsA = a.bounds;
				foreach (var b in colliders)
				{
					if (a == b || bodies[a] == bodies[b] || (bodies[b] != null && b.GetInstanceID() < a.GetInstanceID()))
					{
						continue;
					}
					if (boundsA.Intersects(b.bounds))
					{
						now[(a, b)] = a.isTrigger || b.isTrigger;
					}
				}
			}

			var previous = touching_;
			touching_ = now;
			foreach (var pair in now)
			{
				bool was = previous.ContainsKey(pair.Key);
				Send(pair.Key.Item1, pair.Key.Item2, pair.Value, was ? "Stay" : "Enter");
			}
			foreach (var pair in previous)
			{
				if (!now.ContainsKey(pair.Key) && !pair.Key.Item1.destroyed_ && !pair.Key.Item2.destroyed_
					&& pair.Key.Item1.enabled && pair.Key.Item2.enabled)
				{
					Send(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
				}
			}
		}

		private static void Send(Collider a, Collider b, bool trigger, string phase)
		{
			if (trigger)
			{
				// OnTriggerStay is never sent here, unlike Unity, which sends it each fixed step
				// while a trigger overlap lasts.
				if (phase == "Stay")
				{
					return;
				}
				Message(a, "OnTrigger" + phase, b);
				Message(b, "OnTrigger" + phase, a);
			}
			else
			{
				Message(a, "OnCollision" + phase, Contact(b, a));
				Message(b, "OnCollision" + phase, Contact(a, b));
			}
		}

		private static Collision Contact(Collider other, Collider self)
		{
			// The point of the other collider's box nearest to this one's centre.
			var box = other.bounds;
			var c = self.bounds.center;
			var point = new Vector3(
				Mathf.Clamp(c.x, box.min.x, box.max.x),
				Mathf.Clamp(c.y, box.min.y, box.max.y),
				Mathf.Clamp(c.z, box.min.z, box.max.z));
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = point } } };
		}

		private static void Message(Collider target, string message, object arg)
		{
			if (target.destroyed_ || !target.gameObject.activeInHierarchy)
			{
				return;
			}
			// Only scripts on the collider's own object receive the message here; Unity also sends
			// it to the object holding the attached Rigidbody.
			foreach (var c in target.gameObject.components_.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed_)
				{
					Messages.Send(mb, message, arg);
				}
			}
		}
	}
}
