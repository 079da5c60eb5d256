// Stand-in for the Unity engine (script messages): finds Awake, Update, OnTriggerEnter and the other
// messages by name through reflection, private ones and base-class ones included, and runs the most
// derived declaration. An exception in a message is logged and the frame goes on, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<(Type, string), MethodInfo> cache_ = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache_.TryGetValue((type, name), out var found))
			{
				return found;
			}
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(Flags))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			cache_[(type, name)] = found;
			return found;
		}

		/// <summary>Runs the message if the script has it; true if it had it.</summary>
		internal static bool Send(MonoBehaviour target, string name, object arg = null)
		{
			var m = Find(target.GetType(), name);
			if (m == null)
			{
				return false;
			}
			Invoke(target, m, arg);
			return true;
		}

		internal static object Invoke(MonoBehaviour target, MethodInfo m, object arg)
		{
			try
			{
				var parameters = m.GetParameters();
				return m.Invoke(target, parameters.Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Engine.ReportException(e.InnerException ?? e, target, m.Name);
			}
			catch (ArgumentException e)
			{
				Engine.ReportException(e, target, m.Name);
			}
			return null;
		}
	}
}
