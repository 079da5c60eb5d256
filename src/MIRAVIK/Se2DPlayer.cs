/*
 * A sound-effect player whose sources are made fully 2D after the shared effect setup.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class Se2DPlayer : SePlayer
    {
        public Se2DPlayer() : base() { }


        protected override void InitializeSource(AudioSource source)
        {
            base.InitializeSource(source);
            source.spatialBlend = 0.0f;
        }
    }
}
