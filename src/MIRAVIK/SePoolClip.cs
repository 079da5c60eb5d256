/*
 * Pairs an effect index with the pool that loaded it, so players can send calls back to that pool.
 */
using UnityEngine;


namespace MIRAVIK
{
    public class SePoolClip
    {
        public AudioIndex.Se Index { get; private set; }
        public SePool SePool { get; private set; }


        private SePoolClip() { }

        public SePoolClip(AudioIndex.Se seIndex, SePool sePool)
        {
            Index = seIndex;
            SePool = sePool;
        }
    }
}
