// Stand-in for the Android classes the game's Share reaches (android.os.Environment, java.io.File, UnityPlayer's activity, Intent, Uri): records the share sent.
using System.Collections.Generic;

namespace UnityEngine.Android
{
	/// <summary>What a host or test sets and reads.</summary>
	public static class AndroidShare
	{
		/// <summary>The last intent an activity was started with.</summary>
		public static Intent LastIntent { get; internal set; }

		/// <summary>The external storage: a folder under persistentDataPath.</summary>
		public static string ExternalStorageDirectory
		{
			get { return string.Format("{0}/external", (Application.persistentDataPath ?? "").TrimEnd('/')); }
		}

		public static void Reset()
		{
			LastIntent = null;
		}
	}

	/// <summary>android.os.Environment</summary>
	public static class AndroidEnvironment
	{
		public const string MEDIA_MOUNTED = "mounted";

		/// <summary>The phone's storage is mounted.</summary>
		public static string GetExternalStorageState()
		{
			// Always gives mounted here; Android reports the storage's current state, which can be
			// unmounted or removed.
			return MEDIA_MOUNTED;
		}

		public static JavaFile GetExternalStorageDirectory()
		{
			return new JavaFile(AndroidShare.ExternalStorageDirectory);
		}
	}

	/// <summary>java.io.File: a path.</summary>
	public class JavaFile
	{
		private readonly string path_;

		public JavaFile(string path)
		{
			path_ = path;
		}

		public override string ToString()
		{
			return path_;
		}
	}

	/// <summary>com.unity3d.player.UnityPlayer</summary>
	public static class UnityPlayer
	{
		public static readonly UnityActivity currentActivity = new UnityActivity();
	}

	/// <summary>android.app.Activity: the game's activity.</summary>
	public class UnityActivity
	{
		/// <summary>
		/// Only records and logs the intent; Android starts the activity the intent resolves to and
		/// throws when none can handle it.
		/// </summary>
		public void StartActivity(Intent intent)
		{
			AndroidShare.LastIntent = intent;
			Debug.LogFormat("Android: start activity {0} {1}, text \"{2}\", stream {3}", intent.Action, intent.Type, intent.Text, intent.Stream);
		}
	}

	/// <summary>android.content.Intent</summary>
	public class Intent
	{
		public const string ACTION_SEND = "android.intent.action.SEND";
		public const string EXTRA_TEXT = "android.intent.extra.TEXT";
		public const string EXTRA_STREAM = "android.intent.extra.STREAM";

		private readonly Dictionary<string, object> extras_ = new Dictionary<string, object>();

		public string Action { get; private set; }
		public string Type { get; private set; }
		public string Text { get { return GetExtra(EXTRA_TEXT) as string; } }
		public AndroidUri Stream { get { return GetExtra(EXTRA_STREAM) as AndroidUri; } }

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			extras_[name] = value;
			return this;
		}

		public Intent PutExtra(string name, AndroidUri value)
		{
			extras_[name] = value;
			return this;
		}

		private object GetExtra(string name)
		{
			object value;
			return extras_.TryGetValue(name, out value) ? value : null;
		}
	}

	/// <summary>android.net.Uri</summary>
	public class AndroidUri
	{
		private readonly string text_;

		private AndroidUri(string text)
		{
			text_ = text;
		}

		public static AndroidUri Parse(string text)
		{
			return new AndroidUri(text);
		}

		public override string ToString()
		{
			return text_;
		}
	}
}
