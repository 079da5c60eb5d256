// Stand-in for the Unity engine (AudioSource, AudioClip, AudioListener, AudioMixer): no sound comes
// out; what is playing, its volume and the mixer's exposed parameters are kept.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioDataLoadState loadState
		{
			get { return AudioDataLoadState.Loaded; }
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip clip_;
		[SerializeField] private float volume_ = 1f;
		[SerializeField] private bool loop_;
		[SerializeField] private float spatialBlend_;
		[SerializeField] private AudioMixerGroup outputAudioMixerGroup_;
		private bool playing_;
		private bool paused_;

		public AudioClip clip
		{
			get { return clip_; }
			set { clip_ = value; }
		}

		public float volume
		{
			get { return volume_; }
			set { volume_ = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			get { return loop_; }
			set { loop_ = value; }
		}

		public float spatialBlend
		{
			get { return spatialBlend_; }
			set { spatialBlend_ = value; }
		}

		public AudioMixerGroup outputAudioMixerGroup
		{
			get { return outputAudioMixerGroup_; }
			set { outputAudioMixerGroup_ = value; }
		}

		/// <summary>A clip has no length here: it plays until stopped.</summary>
		public bool isPlaying
		{
			get { return playing_ && !paused_; }
		}

		public void Play()
		{
			playing_ = clip_ != null;
			paused_ = false;
			if (clip_ != null)
			{
				Debug.LogFormat("AudioSource play {0}{1}", clip_.name, loop_ ? " (loop)" : "");
			}
		}

		public void Stop()
		{
			playing_ = false;
			paused_ = false;
		}

		public void Pause()
		{
			paused_ = playing_;
		}

		public void UnPause()
		{
			paused_ = false;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}

	/// <summary>Exposed float parameters by name, and groups by name.</summary>
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> parameters_ = new Dictionary<string, float>();
		private readonly List<AudioMixerGroup> groups_ = new List<AudioMixerGroup>();

		/// <summary>What the mixer asset holds. Not a Unity call.</summary>
		public AudioMixer(string[] exposedParameters, string[] groups)
		{
			foreach (var p in exposedParameters)
			{
				parameters_[p] = 0f;
			}
			foreach (var g in groups)
			{
				groups_.Add(new AudioMixerGroup { name = g });
			}
		}

		public bool SetFloat(string name, float value)
		{
			if (!parameters_.ContainsKey(name))
			{
				return false;
			}
			parameters_[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return parameters_.TryGetValue(name, out value);
		}

		/// <summary>Groups whose name holds the path.</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			return groups_.FindAll(g => g.name.Contains(subPath)).ToArray();
		}
	}
}
