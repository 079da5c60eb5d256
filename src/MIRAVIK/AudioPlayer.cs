/*
 * Wraps one AudioSource that Awake adds, and fades its volume linearly in or out over fadeSec_
 * seconds. The component stays disabled, so Update does no work, until Play or StopSource starts a
 * fade. Update then steps the volume by the frame time and disables itself when the fade ends, and
 * after a fade-out it also stops the source. Subclasses supply Play and can adjust the new source
 * through InitializeSource.
 */
using UnityEngine;

namespace MIRAVIK
{
	[System.Serializable]
	public abstract class AudioPlayer : MonoBehaviour
	{
		private enum FadeType
		{
			None,
			In,
			Out
		}

		[SerializeField]
		private AudioSource source_;

		[SerializeField]
		private float fadeSec_;

		private FadeType fadeType_;

		public abstract void Play();

		private void Awake()
		{
			source_ = gameObject.AddComponent<AudioSource>();
			InitializeSource(source_);

			// Disabled so that Update runs only while a fade is in progress.
			enabled = false;
		}

		private void Update()
		{
			var dt = TimeManager.DeltaTime;
			switch (fadeType_)
			{
			case FadeType.None:
				break;

			case FadeType.In:
				if (FadeIn(dt))
				{
					fadeType_ = FadeType.None;
					enabled = false;
				}
				break;

			case FadeType.Out:
				if (FadeOut(dt))
				{
					source_.Stop();
					fadeType_ = FadeType.None;
					enabled = false;
				}
				break;
			}
		}

		protected virtual void InitializeSource(AudioSource source)
		{
		}

		public void Play(AudioClip clip)
		{
			source_.clip = clip;
			source_.Play();

			// With no fade the volume is reset to full, because an earlier fade-out may have left
			// it at zero, and a fade-out still running is ended so it cannot stop the new sound.
			if (fadeSec_ == 0.0f)
			{
				source_.volume = 1.0f;
				fadeType_ = FadeType.None;
				enabled = false;
			}
			else
			{
				source_.volume = 0.0f;
				fadeType_ = FadeType.In;
				enabled = true;
			}
		}

		/// <summary>
		/// Adds deltaTime / fadeSec_ on each call, so a full rise from 0 to 1 takes fadeSec_
		/// seconds. For example, with fadeSec_ at 2 and 0.02 s frames, volume rises 0.01 per frame
		/// and the fade ends after 100 frames.
		/// </summary>
		public bool FadeIn(float deltaTime)
		{
			float vol = source_.volume;
			float rate = deltaTime / fadeSec_;

			vol += rate;
			vol = Mathf.Clamp01(vol);
			source_.volume = vol;

			return 1.0f <= vol;
		}

		/// <summary>
		/// Starts from the current volume, so a fade-out that begins at half volume ends in half of
		/// fadeSec_.
		/// </summary>
		public bool FadeOut(float deltaTime)
		{
			float vol = source_.volume;
			float rate = deltaTime / fadeSec_;

			vol -= rate;
			vol = Mathf.Clamp01(vol);
			source_.volume = vol;

			return vol <= 0.0f;
		}

		public virtual void Stop()
		{
			StopSource();
		}

		/// <summary>
		/// With a fade set, the source keeps playing until Update drives the volume to zero and
		/// stops it.
		/// </summary>
		public void StopSource()
		{
			if (fadeSec_ == 0.0f)
			{
				source_.Stop();
			}
			else
			{
				fadeType_ = FadeType.Out;
				enabled = true;
			}
		}

		public virtual void Pause()
		{
			PauseSource();
		}

		public void PauseSource()
		{
			source_.Pause();
		}

		public virtual void Resume()
		{
			ResumeSource();
		}

		public void ResumeSource()
		{
			source_.UnPause();
		}

		/// <summary>
		/// リソース解放
		/// </summary>
		public virtual void ReleaseClip()
		{
			ReleaseClipSource();
		}

		public void ReleaseClipSource()
		{
			source_.Stop();
			source_.clip = null;
		}

		public virtual void SetLoop(bool flag)
		{
			SetLoopSource(flag);
		}

		public void SetLoopSource(bool flag)
		{
			source_.loop = flag;
		}

		public void SetFadeSec(float sec)
		{
			fadeSec_ = sec;
		}
	}
}
