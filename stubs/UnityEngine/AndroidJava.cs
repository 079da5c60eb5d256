// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass): calls go by Java class name to C# replacements in Android/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	/// <summary>What the Java side throws: an unknown class, method or field.</summary>
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Java class name to the C# class standing in for it. Constructors, methods and static
	/// fields of that class are found by name (case ignored, so getFoo finds GetFoo).
	/// </summary>
	public static class AndroidJavaRegistry
	{
		private static readonly Dictionary<string, Type> builtIn_ = new Dictionary<string, Type>
		{
			{ "inc.otwo.d2pplugin.SePool", typeof(Android.SePool) },
			{ "android.os.Environment", typeof(Android.AndroidEnvironment) },
			{ "java.io.File", typeof(Android.JavaFile) },
			{ "com.unity3d.player.UnityPlayer", typeof(Android.UnityPlayer) },
			{ "android.app.Activity", typeof(Android.UnityActivity) },
			{ "android.content.Intent", typeof(Android.Intent) },
			{ "android.net.Uri", typeof(Android.AndroidUri) },
		};

		public static Type Find(string javaName)
		{
			string name = javaName == null ? "" : javaName.Replace('/', '.');
			Type type;
			if (builtIn_.TryGetValue(name, out type))
			{
				return type;
			}
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
		}

		public static string NameOf(Type type)
		{
			foreach (var pair in builtIn_)
			{
				if (pair.Value == type)
				{
					return pair.Key;
				}
			}
			return type.FullName;
		}

		/// <summary>Empties the replacements' state.</summary>
		public static void Reset()
		{
			Android.SePool.Reset();
			Android.AndroidShare.Reset();
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		private readonly Type type_;
		private readonly string className_;
		// The C# replacement object; null for a class.
		private readonly object instance_;

		public AndroidJavaObject(string className, params object[] args)
		{
			type_ = AndroidJavaRegistry.Find(className);
			className_ = AndroidJavaRegistry.NameOf(type_);
			args = Unwrap(args);
			var ctor = (ConstructorInfo)Pick(type_.GetConstructors(), "<init>", args);
			instance_ = Invoke(ctor, null, args);
		}

		// A class (instance null) or a replacement object a call returned.
		internal AndroidJavaObject(Type type, object instance)
		{
			type_ = type;
			className_ = AndroidJavaRegistry.NameOf(type);
			instance_ = instance;
		}

		public void Call(string methodName, params object[] args)
		{
			CallInstance(methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Convert<ReturnType>(CallInstance(methodName, args));
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			args = Unwrap(args);
			var method = Pick(Methods(BindingFlags.Static, methodName), methodName, args);
			return Convert<ReturnType>(Invoke(method, null, args));
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
			var field = type_.GetField(fieldName, flags);
			if (field != null)
			{
				return Convert<FieldType>(field.GetValue(null));
			}
			var property = type_.GetProperty(fieldName, flags);
			if (property != null)
			{
				return Convert<FieldType>(property.GetValue(null));
			}
			throw new AndroidJavaException(string.Format("java.lang.NoSuchFieldError: no static field {0} in class {1}", fieldName, className_));
		}

		public void Dispose()
		{
			// No JNI reference to release here.
		}

		private object CallInstance(string methodName, object[] args)
		{
			if (instance_ == null)
			{
				throw new AndroidJavaException(string.Format("java.lang.NoSuchMethodError: {0} called on class {1}, not an object", methodName, className_));
			}
			args = Unwrap(args);
			var method = Pick(Methods(BindingFlags.Instance, methodName), methodName, args);
			return Invoke(method, instance_, args);
		}

		private MethodBase[] Methods(BindingFlags kind, string name)
		{
			return type_.GetMethods(BindingFlags.Public | kind)
				.Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))
				.ToArray();
		}

		// The first candidate whose parameters take the arguments as they are.
		private MethodBase Pick(MethodBase[] candidates, string name, object[] args)
		{
			foreach (var candidate in candidates)
			{
				var parameters = candidate.GetParameters();
				if (parameters.Length != args.Length)
				{
					continue;
				}
				bool fits = true;
				for (int i = 0; i < args.Length && fits; ++i)
				{
					Type p = parameters[i].ParameterType;
					fits = args[i] == null ? !p.IsValueType : p.IsInstanceOfType(args[i]);
				}
				if (fits)
				{
					return candidate;
				}
			}
			string signature = string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name));
			throw new AndroidJavaException(string.Format("java.lang.NoSuchMethodError: no method {0}({1}) in class {2}", name, signature, className_));
		}

		private static object Invoke(MethodBase method, object target, object[] args)
		{
			try
			{
				var ctor = method as ConstructorInfo;
				return ctor != null ? ctor.Invoke(args) : method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		// Wrapped objects go to the replacement as the objects they wrap.
		private static object[] Unwrap(object[] args)
		{
			if (args == null)
			{
				return new object[0];
			}
			return args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).instance_ : a).ToArray();
		}

		// Replacement objects come back wrapped when the caller asks for an AndroidJavaObject.
		private static T Convert<T>(object value)
		{
			if (value == null)
			{
				return default(T);
			}
			if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(value.GetType(), value);
			}
			if (value is T)
			{
				return (T)value;
			}
			return (T)System.Convert.ChangeType(value, typeof(T));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(AndroidJavaRegistry.Find(className), null)
		{
		}
	}
}
