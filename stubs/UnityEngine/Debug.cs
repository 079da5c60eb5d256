// Stand-in for the Unity engine (UnityEngine.Debug): prints the game's log lines to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Where the log lines go; the host and tests may redirect them.</summary>
		public static Action<string> Sink = Console.WriteLine;

		public static void LogFormat(string format, params object[] args)
		{
			Sink(args == null || args.Length == 0 ? format : string.Format(format, args));
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Sink("warning: " + (args == null || args.Length == 0 ? format : string.Format(format, args)));
		}
	}
}
