/*
 * A sound-effect player that makes its sources fully 3D, positioned in the scene, after the shared
 * setup.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class Se3DPlayer : SePlayer
    {
        public Se3DPlayer() : base() { }


        protected override void InitializeSource(AudioSource source)
        {
            base.InitializeSource(source);
            source.spatialBlend = 1.0f;
        }
    }
}
