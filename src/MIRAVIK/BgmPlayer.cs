/*
 * Sets up an audio source for looping background music and plays the clip that the audio manager
 * holds for the serialized BGM index.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class BgmPlayer : AudioPlayer
    {
        [SerializeField] private AudioIndex.Bgm bgmIndex_;


        public BgmPlayer() : base() { }


        protected override void InitializeSource(AudioSource source)
        {
            base.InitializeSource(source);

            // A spatial blend of zero makes the source fully 2D, and looping keeps the track
            // repeating until it is stopped.
            source.spatialBlend = 0.0f;
            source.loop = true;

            var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
            // Without a manager, the source keeps its default output group.
            if (audioManager != null) {
                source.outputAudioMixerGroup = audioManager.GetBgmMixerGroup();
            }
        }

        public override void Play()
        {
            var audioManager = SingletonMonoBehaviour<AudioManager>.Instance;
            if (audioManager != null) {
                var clip = audioManager.GetBgmClip(bgmIndex_);
                Play(clip);
            }
        }

        public void SetBgmIndex(AudioIndex.Bgm index)
        {
            bgmIndex_ = index;
        }
    }
}
