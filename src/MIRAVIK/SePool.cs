/*
 * Wraps a Java-side effect pool reached through AndroidJavaObject and keyed by effect index.
 * Initialize creates the native pool and applies the configured mute setting. Load registers each
 * effect natively and records one clip per index; GetClip hands that clip out, and its pool
 * back-reference lets players call Play, Stop, Pause, Resume and SetLoop here. While no native
 * pool exists, each platform call returns without effect. Dispose tears the pool down and forgets
 * every clip.
 */
using System.Collections.Generic;
using UnityEngine;


namespace MIRAVIK
{
    public class SePool
    {
        /// <summary>
        /// Null before Initialize and after Dispose; every platform method checks it first.
        /// </summary>
        private AndroidJavaObject nativePool_;

        /// <summary>
        /// Holds one clip per loaded effect index, so the same index is never loaded twice.
        /// </summary>
        private Dictionary<AudioIndex.Se, SePoolClip> clipMap_;


        public SePool() : base()
        {
            clipMap_ = new Dictionary<AudioIndex.Se, SePoolClip>();
        }


        private void InitializePlatform()
        {
            // Repeat calls reuse the existing pool, so the startup volume is applied only when the
            // pool is created.
            if (nativePool_ == null) {
                nativePool_ = new AndroidJavaObject("inc.otwo.d2pplugin.SePool", 8);


                // if disableSe is true, set volume to 0.0f
                SetVolumePlatform(null, null, SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Config.DisableSe ? 0.0f : 1.0f);

            }
        }

        private void LoadPlatform(AudioIndex.Se seIndex)
        {
            // Before Initialize the load is skipped entirely, so the index gets no clip and
            // GetClip returns null for it.
            if (nativePool_ == null) {
                return;
            }

            if (!clipMap_.ContainsKey(seIndex)) {
                var path = Path.CreateSeFilePath(seIndex);

                // The enum's integer value is the id stored on the native side, and every later
                // native call passes the same cast to address this sound.
                nativePool_.Call("Load", (int)seIndex, path);

                var clip = new SePoolClip(seIndex, this);
                clipMap_.Add(seIndex, clip);
            }
        }

        private bool IsLoadedPlatform()
        {
            if (nativePool_ == null) {
                // Without a native pool this reports true, so a caller polling it does not wait.
                return true;
            }
            return nativePool_.Call<bool>("IsLoaded");
        }

        private void PlayPlatform(SePlayer sePlayer, SePoolClip clip)
        {
            if (nativePool_ == null) {
                return;
            }
            // Only the index reaches the native side, so it cannot tell which player called when
            // several players share one effect index.
            nativePool_.Call("Play", (int)clip.Index);
        }

        private void StopPlatform(SePlayer sePlayer, SePoolClip clip)
        {
            if (nativePool_ == null) {
                return;
            }
            nativePool_.Call("Stop", (int)clip.Index);
        }

        private void PausePlatform(SePlayer sePlayer, SePoolClip clip)
        {
            if (nativePool_ == null) {
                return;
            }
            nativePool_.Call("Pause", (int)clip.Index);
        }

        private void ResumePlatform(SePlayer sePlayer, SePoolClip clip)
        {
            if (nativePool_ == null) {
                return;
            }
            nativePool_.Call("Resume", (int)clip.Index);
        }

        private void ReleaseClipPlatform(SePlayer sePlayer, SePoolClip clip)
        {
            if (nativePool_ == null) {
                return;
            }
            // Releasing only stops the sound; the clip stays in the map and stays loaded natively,
            // so it can play again without another Load.
            StopPlatform(sePlayer, clip);
        }

        private void DisposePlatform()
        {
            if (nativePool_ != null) {
                // The Java object's own Dispose runs before the JNI reference is released, because
                // no call can go through that reference afterwards.
                nativePool_.Call("Dispose");
                nativePool_.Dispose();
                // Cleared so later calls become no-ops and Initialize can build a fresh pool, into
                // which Load loads its effects again.
                nativePool_ = null;
                clipMap_.Clear();
            }
        }

        private void SetLoopPlatform(SePlayer sePlayer, SePoolClip clip, bool flag)
        {
            if (nativePool_ == null) {
                return;
            }
            nativePool_.Call("SetLoop", (int)clip.Index, flag);
        }

        private void OnApplicationPausePlatform(bool pause)
        {
            if (nativePool_ == null) {
                return;
            }
            nativePool_.Call("OnApplicationPause", pause);
        }

        private void SetVolumePlatform(SePlayer sePlayer, SePoolClip clip, float volume)
        {
            if (nativePool_ == null) {
                return;
            }
            // Volume applies to the whole pool; the player and clip arguments are ignored, and
            // InitializePlatform passes null for both.
            nativePool_.Call("SetVolume", volume);
        }


        public void Initialize()
        {
            InitializePlatform();
        }

        public void Load(AudioIndex.Se seIndex)
        {
            LoadPlatform(seIndex);
        }

        public bool IsLoaded()
        {
            return IsLoadedPlatform();
        }

        public SePoolClip GetClip(AudioIndex.Se seIndex)
        {
            if (clipMap_.ContainsKey(seIndex)) {
                return clipMap_[seIndex];
            }
            return null;
        }

        public void Play(SePlayer sePlayer, SePoolClip clip)
        {
            PlayPlatform(sePlayer, clip);
        }

        public void Stop(SePlayer sePlayer, SePoolClip clip)
        {
            StopPlatform(sePlayer, clip);
        }

        public void Pause(SePlayer sePlayer, SePoolClip clip)
        {
            PausePlatform(sePlayer, clip);
        }

        public void Resume(SePlayer sePlayer, SePoolClip clip)
        {
            ResumePlatform(sePlayer, clip);
        }

        public void ReleaseClip(SePlayer sePlayer, SePoolClip clip)
        {
            ReleaseClipPlatform(sePlayer, clip);
        }

        public void Dispose()
        {
            DisposePlatform();    
        }

        public void SetLoop(SePlayer sePlayer, SePoolClip clip, bool flag)
        {
            SetLoopPlatform(sePlayer, clip, flag);
        }

        public void OnApplicationPause(bool pause)
        {
            OnApplicationPausePlatform(pause);
        }

        public void SetVolume(SePlayer sePlayer, SePoolClip clip, float volume)
        {
            SetVolumePlatform(sePlayer, clip, volume);
        }
    }
}
