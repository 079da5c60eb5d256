// Stand-in for the Unity engine (UnityEngine.Object, ScriptableObject): identity, destroyed objects
// comparing equal to null, deferred Destroy, Instantiate as a deep copy of serialized state.
using System;

namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceId_;
		private readonly int instanceId_;
		private string name_ = "";
		internal bool destroyed_;

		public Object()
		{
			instanceId_ = ++nextInstanceId_;
		}

		public virtual string name
		{
			get { return name_; }
			set { name_ = value; }
		}

		public int GetInstanceID()
		{
			return instanceId_;
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return destroyed_;
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return instanceId_;
		}

		public override string ToString()
		{
			// Only the short type name is shown here, whereas Unity shows the full name with its
			// namespace, as in "Cube (UnityEngine.GameObject)".
			return name + " (" + GetType().Name + ")";
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed_;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object o)
		{
			Engine.DeferDestroy(o);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Serializer.Instantiate(original);
		}

		/// <summary>The first active object of a loaded scene of that type.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					return go;
				}
				foreach (var c in go.components_)
				{
					if (type.IsInstanceOfType(c))
					{
						return c;
					}
				}
			}
			return null;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			// The new object is named after its type here, whereas Unity leaves a new
			// ScriptableObject's name empty.
			so.name = type.Name;
			Serializer.FillEmpty(so);
			return so;
		}
	}
}
