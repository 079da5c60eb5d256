/*
 * Base for sound-effect players that send every playback call through a shared pool instead of
 * their own source. Each control method asks the audio manager for the clip tied to the serialized
 * effect index. It then passes itself and that clip to the clip's pool. When the manager, the clip
 * or its pool is missing, the call does nothing.
 */
using UnityEngine;

namespace MIRAVIK
{
    public abstract class SePlayer : AudioPlayer
    {
        [SerializeField] private AudioIndex.Se seIndex_;


        protected SePlayer() : base() { }


        protected override void InitializeSource(AudioSource source)
        {
            base.InitializeSource(source);

            // Effects start as one-shot sounds; SetLoop changes looping later through the pool,
            // not through this source.
            source.loop = false;

            var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
            if (audioManager != null) {
                source.outputAudioMixerGroup = audioManager.GetSeMixerGroup();
            }
        }

        public override void Play()
        {
            var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
            if (audioManager != null) {
                // The clip is looked up again on every call, so after SetSeIndex a Stop, Pause or
                // Resume targets the new index rather than the effect played before.
                var clip = audioManager.GetSeClip(seIndex_);
                if ((clip != null) && (clip.SePool != null)) {
                    clip.SePool.Play(this, clip);
                }
            }
        }

        public override void Stop()
        {
            var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
            if (audioManager != null) {
                var clip = audioManager.GetSeClip(seIndex_);
                if ((clip != null) && (clip.SePool != null)) {
                    clip.SePool.Stop(this, clip);
                }
            }
        }

        public override void Pause()
        {
            var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
            if (audioManager != null) {
                var clip = audioManager.GetSeClip(seIndex_);
                if ((clip != null) && (clip.SePool != null)) {
                    clip.SePool.Pause(this, clip);
                }
            }
        }

        public override void Resume()
        {
            var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
            if (audioManager != null) {
                var clip = audioManager.GetSeClip(seIndex_);
                if ((clip != null) && (clip.SePool != null)) {
                    clip.SePool.Resume(this, clip);
                }
            }
        }

        public override void ReleaseClip()
        {
            // Only this method checks ExistInstance before reading Instance, so it does nothing
            // when no manager exists.
            if (SingletonMonoBehaviour<AudioManager>.ExistInstance()) {
                var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
                if (audioManager != null) {
                    var clip = audioManager.GetSeClip(seIndex_);
                    if ((clip != null) && (clip.SePool != null)) {
                        clip.SePool.ReleaseClip(this, clip);
                    }
                }
            }
        }

        public override void SetLoop(bool flag)
        {
            var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
            if (audioManager != null) {
                var clip = audioManager.GetSeClip(seIndex_);
                if ((clip != null) && (clip.SePool != null)) {
                    clip.SePool.SetLoop(this, clip, flag);
                }
            }
        }

        /// <summary>
        /// Changes which pooled effect all later calls address; nothing already playing is stopped
        /// by this.
        /// </summary>
        public void SetSeIndex(AudioIndex.Se index)
        {
            seIndex_ = index;
        }
    }
}
