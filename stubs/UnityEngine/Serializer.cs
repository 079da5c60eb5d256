// Stand-in for the Unity engine (serialization): what Instantiate copies and what a new component
// starts with. Serialized fields are the public ones and those marked [SerializeField]; arrays and
// lists are copied; references to objects inside a copied tree point at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serializer
	{
		/// <summary>
		/// Nesting stops at this depth here; Unity's serializer stops at a depth of 10.
		/// </summary>
		private const int MaxDepth = 7;
		private static readonly Dictionary<Type, FieldInfo[]> fields_ = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (fields_.TryGetValue(type, out var found))
			{
				return found;
			}
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
					{
						continue;
					}
					if (IsSerializable(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			found = list.ToArray();
			fields_[type] = found;
			return found;
		}

		private static bool IsSerializable(Type type)
		{
			// Jagged arrays and lists of lists or arrays pass here through the recursion; Unity
			// does not serialize such nested containers and skips those fields.
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(type.GetGenericArguments()[0]);
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| IsPlainStruct(type) || IsCustom(type);
		}

		private static bool IsPlainStruct(Type type)
		{
			return type.IsValueType && type.Namespace == "UnityEngine";
		}

		private static bool IsCustom(Type type)
		{
			return !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(type) && !type.IsInterface;
		}

		//--------------------------------------------------------------------------------------------
		// New objects: serialized arrays and lists start empty, serialized classes exist.

		internal static void FillEmpty(object target, int depth = 0)
		{
			if (depth > MaxDepth)
			{
				return;
			}
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null)
				{
					continue;
				}
				var type = f.FieldType;
				if (type.IsArray)
				{
					f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type == typeof(string))
				{
					f.SetValue(target, "");
				}
				else if (type.IsGenericType)
				{
					f.SetValue(target, Activator.CreateInstance(type));
				}
				else if (IsCustom(type) && !type.IsValueType)
				{
					var value = Activator.CreateInstance(type, true);
					FillEmpty(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		//--------------------------------------------------------------------------------------------
		// Instantiate

		internal static Object Instantiate(Object original)
		{
			if (ReferenceEquals(original, null) || original.destroyed_)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (original is GameObject go)
			{
				return CloneTree(go);
			}
			if (original is Component component)
			{
				var copy = CloneTree(component.gameObject);
				int index = component.gameObject.components_.IndexOf(component);
				return copy.components_[index];
			}
			var clone = (Object)Activator.CreateInstance(original.GetType(), true);
			var map = new Dictionary<Object, Object> { { original, clone } };
			CopyFields(original, clone, map, 0);
			clone.name = original.name + "(Clone)";
			return clone;
		}

		private static GameObject CloneTree(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			var copy = CloneObject(original, null, map, pairs);
			foreach (var pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map, 0);
			}
			copy.name = original.name + "(Clone)";
			Engine.Place(copy);
			return copy;
		}

		private static GameObject CloneObject(GameObject original, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var copy = new GameObject(original.name, true);
			copy.activeSelf_ = original.activeSelf_;
			map[original] = copy;
			map[original.transform] = copy.transform;
			pairs.Add(new KeyValuePair<Component, Component>(original.transform, copy.transform));
			foreach (var c in original.components_)
			{
				if (c is Transform || c.destroyed_)
				{
					continue;
				}
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject_ = copy;
				copy.components_.Add(n);
				Engine.Register(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			if (parent != null)
			{
				copy.transform.parent_ = parent;
				parent.children_.Add(copy.transform);
			}
			foreach (var child in original.transform.children_)
			{
				if (!child.destroyed_)
				{
					CloneObject(child.gameObject, copy.transform, map, pairs);
				}
			}
			return copy;
		}

		private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in SerializedFields(from.GetType()))
			{
				f.SetValue(to, Copy(f.GetValue(from), map, depth));
			}
		}

		private static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			if (value is Object o)
			{
				return map.TryGetValue(o, out var mapped) ? mapped : o;
			}
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || IsPlainStruct(type))
			{
				return value;
			}
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), map, depth), i);
				}
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var item in list)
				{
					copy.Add(Copy(item, map, depth));
				}
				return copy;
			}
			if (depth >= MaxDepth)
			{
				return null;
			}
			var clone = type.IsValueType ? RuntimeCopy(value) : Activator.CreateInstance(type, true);
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}

		private static object RuntimeCopy(object boxed)
		{
			// A boxed struct copied into a new box, so setting its fields leaves the original alone.
			var method = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			return method.Invoke(boxed, null);
		}
	}
}
