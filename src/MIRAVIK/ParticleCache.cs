/*
 * Keeps the particle systems found under a component's Particles child, keyed by each direct
 * child's object name, and plays, stops, moves or changes the speed of them by that key. One-shot
 * plays clone a cached system into a separate list, which Pause, Resume, OneShotStop and AllStop
 * also walk. Update must be called regularly to destroy stopped clones and drop destroyed ones.
 * Initialize must run before any keyed call.
 */
using System.Collections.Generic;
using UnityEngine;
using MIRAVIK;

namespace MIRAVIK
{
    public class ParticleCache
    {
        /// <summary>
        /// Each value is the first ParticleSystem on that child or below it.
        /// </summary>
        private Dictionary<string, ParticleSystem> cache_ = new Dictionary<string, ParticleSystem>();

        private List<ParticleSystem> particleList_ = new List<ParticleSystem>();

        public void Initialize(Component component)
        {
            // Only the cache is cleared; one-shot clones made earlier stay in particleList_.
            cache_.Clear();

            // The component must have a Particles child: without one FindChild returns null and
            // reading gameObject throws.
            var particleObject = component.transform.FindChild("Particles").gameObject;
			for(int childCount = particleObject.transform.childCount, i = 0; i < childCount; ++i)
            {
                var tr = particleObject.transform.GetChild(i);
                if (tr == null) { continue; }

                var particle = tr.GetComponentInChildren<ParticleSystem>();
                if (particle == null) { continue; }

                // Dictionary.Add throws on a second child with the same name, so child names under
                // Particles must be unique.
                cache_.Add(tr.gameObject.name, particle);
            }
        }

        public void Release()
        {
            AllStop();

            cache_.Clear();
        }

        // particle 再生しているものを全て Pause
        public void Pause()
        {
            foreach (var item in cache_)
            {
                if (item.Value.isPlaying)
                {
                    item.Value.Pause();
                }
            }

            foreach (var particle in particleList_)
            {
                if (particle != null && particle.isPlaying)
                {
                    particle.Pause();
                }
            }
        }

        // particle 再生していたものを全て Resume
        public void Resume()
        {
            foreach (var item in cache_)
            {
                // Only paused systems are touched; Play on a paused system continues from where it
                // was paused.
                if (item.Value.isPaused)
                {
                    item.Value.Play();
                }
            }

            foreach (var particle in particleList_)
            {
                if (particle != null && particle.isPaused)
                {
                    particle.Play();
                }
            }
        }

        public void Play(string key, bool isForce = false)
        {
            ParticleSystem ps = null;
            if (cache_.TryGetValue(key, out ps))
            {
                // Unless forced, a system that is playing or paused is left alone; Clear first
                // removes leftover particles, so a forced replay starts empty.
                if (ps.isStopped || isForce)
                {
                    ps.Clear();
                    ps.Play();
                }
            }
        }

        public void Play(string key, bool isForce, Transform parent)
        {
            ParticleSystem ps = null;
            if (cache_.TryGetValue(key, out ps))
            {
                if (ps.isStopped || isForce)
                {
                    // Re-parents the particle's parent transform, not the particle itself, and
                    // there is no Clear here, unlike the two-argument Play.
                    ps.transform.parent.transform.parent = parent;
                    ps.Play();
                }
            }
        }

        public void SetPlaybackSpeed(string key, float speed)
        {
            ParticleSystem ps = null;
            if (cache_.TryGetValue(key, out ps))
            {
                ps.playbackSpeed = speed;

                // GetComponentsInChildren includes the system itself, so the cached system's speed
                // is set twice to the same value.
                var particles = ps.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i<particles.Length; ++i)
                {
                    particles[i].playbackSpeed = speed;
                }
            }
        }

        public void OneShotPlay(string key, Vector3 pos, Quaternion rot)
        {
            ParticleSystem ps = null;
            if (cache_.TryGetValue(key, out ps))
            {
                // Each call makes a new clone, so several one-shots of the same key can run at
                // once.
                var item = GameObject.Instantiate<ParticleSystem>(ps);
                item.transform.position = pos;
                item.transform.rotation = rot;
                item.Play();
                particleList_.Add(item);
            }
        }

        public void OneShotPlay(string key, Transform parent)
        {
            ParticleSystem ps = null;
            if (cache_.TryGetValue(key, out ps))
            {
                var item = GameObject.Instantiate<ParticleSystem>(ps);
                // Only this overload names the clone after the key, so only its clones can be
                // found by OneShotStop.
                item.name = key;
                // worldPositionStays false keeps the clone's local position, rotation and scale as
                // they are, now relative to the new parent.
                item.transform.SetParent(parent, false);
                item.Play();

                particleList_.Add(item);
            }
        }
        
        public void OneShotStop(string key)
        {
            foreach (var item in particleList_)
            {
                // A copy destroyed elsewhere may still be in the list until Update drops it.
                if (item != null && item.name == key)
                {
                    // Stop lets live particles finish; Update destroys the clone once it reports
                    // isStopped.
                    item.Stop();
                }
            }
        }

        public void Stop(string key)
        {
            ParticleSystem ps = null;
            if (cache_.TryGetValue(key, out ps))
            {
                if (ps != null)
                {
                    ps.Stop();
                    ps.Clear();
                }
            }
        }

        public void AllStop()
        {
            foreach (var item in cache_)
            {
                item.Value.Stop();
                item.Value.Clear();
            }
            foreach (var particle in particleList_)
            {
                if (particle != null)
                {
                    particle.Stop();
                    particle.Clear();
                    GameObject.Destroy(particle.gameObject);
                }
            }

            // The copies are destroyed above, as Update would do once they stop.
            particleList_.Clear();
        }

        public void SetPosition(string key, Vector3 pos)
        {
            ParticleSystem ps = null;
            if (cache_.TryGetValue(key, out ps))
            {
                if (ps != null)
                {
                    ps.transform.position = pos;
                }
            }
        }

        public void Update()
        {
            particleList_.RemoveAll
            (
                delegate (ParticleSystem particle)
                {
                    // The == null test also catches destroyed objects through Unity's overloaded
                    // equality.
                    if (particle == null)
                    {
                        return true;
                    }

                    // Destroy takes effect at the end of the frame, and the entry is removed in
                    // this same pass, so a stopped clone is never visited twice.
                    if (particle.isStopped)
                    {
                        GameObject.Destroy(particle.gameObject);
                        return true;
                    }
                    return false;
                }
            );
        }
    }
}
