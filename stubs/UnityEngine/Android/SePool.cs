// Stand-in for the game's own Android sound-pool plugin (Java class inc.otwo.d2pplugin.SePool): reads the files, keeps per-id state, plays no sound.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Android
{
	public class SePool
	{
		/// <summary>State of one loaded sound id.</summary>
		public class Sound
		{
			public string Path { get; internal set; }
			public int Size { get; internal set; }
			/// <summary>Started and not stopped (no length is known, so a sound never ends).</summary>
			public bool Playing { get; internal set; }
			public bool Paused { get; internal set; }
			public bool Looping { get; internal set; }
			public int PlayCount { get; internal set; }
			// Paused by the application pause, to resume with it.
			internal bool PausedByApp;
		}

		private static readonly List<SePool> created_ = new List<SePool>();
		private static readonly List<int> played_ = new List<int>();
		private readonly Dictionary<int, Sound> sounds_ = new Dictionary<int, Sound>();

		/// <summary>Every pool made since the last Reset, oldest first.</summary>
		public static IReadOnlyList<SePool> Created { get { return created_; } }

		/// <summary>Every id played by any pool since the last Reset, in order.</summary>
		public static IReadOnlyList<int> Played { get { return played_; } }

		public static void Reset()
		{
			created_.Clear();
			played_.Clear();
		}

		/// <summary>The stream count bounds nothing here: no sound is mixed.</summary>
		public SePool(int maxStreams)
		{
			Volume = 1.0f;
			created_.Add(this);
		}

		public float Volume { get; private set; }
		public bool Disposed { get; private set; }

		/// <summary>The loaded ids and their state.</summary>
		public IReadOnlyDictionary<int, Sound> Sounds { get { return sounds_; } }

		public void Load(int id, string path)
		{
			byte[] data;
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (IOException e)
			{
				Debug.LogFormat("SePool error: cannot load {0}: {1}", id, e.Message);
				return;
			}
			sounds_[id] = new Sound { Path = path, Size = data.Length };
		}

		/// <summary>Loads are done at once, so this is always true.</summary>
		public bool IsLoaded()
		{
			return true;
		}

		public void Play(int id)
		{
			var sound = Find(id, "play");
			if (sound == null)
			{
				return;
			}
			sound.Playing = true;
			sound.Paused = false;
			sound.PausedByApp = false;
			++sound.PlayCount;
			played_.Add(id);
			Debug.LogFormat("SePool play {0}{1}", id, sound.Looping ? " (loop)" : "");
		}

		public void Stop(int id)
		{
			var sound = Find(id, "stop");
			if (sound != null)
			{
				sound.Playing = false;
				sound.Paused = false;
				sound.PausedByApp = false;
			}
		}

		public void Pause(int id)
		{
			var sound = Find(id, "pause");
			if (sound != null && sound.Playing)
			{
				sound.Paused = true;
			}
		}

		public void Resume(int id)
		{
			var sound = Find(id, "resume");
			if (sound != null && sound.Playing)
			{
				sound.Paused = false;
				sound.PausedByApp = false;
			}
		}

		public void SetLoop(int id, bool loop)
		{
			var sound = Find(id, "set loop of");
			if (sound != null)
			{
				sound.Looping = loop;
			}
		}

		/// <summary>Pool-wide volume.</summary>
		public void SetVolume(float volume)
		{
			Volume = volume;
		}

		/// <summary>Pausing the application pauses what plays; resuming it resumes those.</summary>
		public void OnApplicationPause(bool pause)
		{
			foreach (var sound in sounds_.Values)
			{
				if (pause && sound.Playing && !sound.Paused)
				{
					sound.Paused = true;
					sound.PausedByApp = true;
				}
				else if (!pause && sound.PausedByApp)
				{
					sound.Paused = false;
					sound.PausedByApp = false;
				}
			}
		}

		/// <summary>Releases every sound.</summary>
		public void Dispose()
		{
			sounds_.Clear();
			Disposed = true;
		}

		private Sound Find(int id, string what)
		{
			Sound sound;
			if (sounds_.TryGetValue(id, out sound))
			{
				return sound;
			}
			Debug.LogFormat("SePool: cannot {0} {1}, not loaded", what, id);
			return null;
		}
	}
}
