// Stand-in for the Unity engine (Application, Screen, Time, Input): an Android phone of 1080x1920
// on simulated time; what the game asks of the system is logged.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		/// <summary>Set by the host: where the game keeps its files.</summary>
		public static string persistentDataPath { get; set; } = "";

		/// <summary>Set by the host: where the build's StreamingAssets lie.</summary>
		public static string streamingAssetsPath { get; set; } = "";

		public static string version { get; set; } = "1.0.0";

		/// <summary>No store-signed package exists here whose integrity could be checked.</summary>
		public static bool genuineCheckAvailable
		{
			get { return false; }
		}

		public static bool genuine
		{
			get { return false; }
		}

		/// <summary>The last address OpenURL was asked for.</summary>
		public static string LastOpenedUrl { get; private set; }

		public static bool QuitRequested { get; private set; }

		public static void OpenURL(string url)
		{
			LastOpenedUrl = url;
			Debug.LogFormat("Application.OpenURL {0}", url);
		}

		public static void Quit()
		{
			QuitRequested = true;
			Debug.LogFormat("Application.Quit");
		}

		/// <summary>Writes a blank PNG (no renderer here) under persistentDataPath.</summary>
		public static void CaptureScreenshot(string filename)
		{
			var path = Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(path, BlankPng);
			Debug.LogFormat("Application.CaptureScreenshot {0}", filename);
		}

		// A 1x1 white PNG.
		private static readonly byte[] BlankPng =
		{
			0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
			0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
			0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x08, 0xD7, 0x63, 0xF8, 0xFF, 0xFF, 0x3F,
			0x00, 0x05, 0xFE, 0x02, 0xFE, 0xDC, 0xCC, 0x59, 0xE7, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
			0x44, 0xAE, 0x42, 0x60, 0x82,
		};

		internal static void Reset()
		{
			LastOpenedUrl = null;
			QuitRequested = false;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			width = w;
			height = h;
		}

		internal static void Reset()
		{
			width = 1080;
			height = 1920;
			Application.Reset();
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void BeginFrame(float dt)
		{
			deltaTime = dt;
			time += dt;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Input
	{
		internal static Touch[] touches_ = new Touch[0];
		internal static bool backKey_;

		public static Touch[] touches
		{
			get { return (Touch[])touches_.Clone(); }
		}

		public static int touchCount
		{
			get { return touches_.Length; }
		}

		/// <summary>Only the back key (Escape) exists on the phone.</summary>
		public static bool GetKeyUp(KeyCode key)
		{
			return key == KeyCode.Escape && backKey_;
		}

		internal static void EndFrame()
		{
			touches_ = new Touch[0];
			backKey_ = false;
		}

		internal static void Reset()
		{
			EndFrame();
		}
	}
}
