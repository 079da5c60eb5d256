/*
 * Drives a number display's fade-in and fade-out through Animator triggers, and waits to fire each
 * trigger until the Animator's object is active in the hierarchy. Enable and Disable only record a
 * pending request. AggregatedUpdate fires the pending trigger once and clears it; it runs through
 * the shared GenericUpdateList that Start joins and OnDestroy leaves. ProcessFinishCallback and
 * FinishCallback move NumberState on as the animation reports progress. A number still in Reserve
 * at the end of processing is sent to fade-out, and the finish callback returns it to Unused.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class AnimationBitmapNumber : BitmapNumber, UpdateAggregator.IUpdater
    {
        private enum AnimType
        {
            None,
            OnFadeIn,
            OnFadeOut
        }

        private Animator animator_ = null;
        /// <summary>
        /// Pending trigger request; None means there is nothing to fire. A request lasts through
        /// frames where the object is inactive, and a later Enable or Disable overwrites it.
        /// </summary>
        private AnimType reqAnim = AnimType.None;

        protected override void Start()
        {
            animator_ = GetComponent<Animator>();
            // Enable or Disable can run before Start; the state they left is kept.
            if (reqAnim == AnimType.None)
            {
                NumberState = SubState.Unused;
            }
            if (UpdateAggregator.GenericUpdateList<AnimationBitmapNumber>.ExistInstance())
            {
                UpdateAggregator.GenericUpdateList<AnimationBitmapNumber>.Instance.Add(this);
            }
        }

        public override void Enable()
        {
            NumberState = SubState.Process;

            if (animator_ == null)
            {
                animator_ = GetComponent<Animator>();
            }

            reqAnim = AnimType.OnFadeIn;
        }

        /// <summary>
        /// Runs once per aggregated tick. While the Animator's object is inactive, the request
        /// stays pending and is retried on the next tick instead of being dropped.
        /// </summary>
        public void AggregatedUpdate()
        {
            if (reqAnim == AnimType.OnFadeIn)
            {
                if (animator_.gameObject.activeInHierarchy)
                {
                    animator_.SetTrigger("OnFadeIn");
                    reqAnim = AnimType.None;
                }
            }
            else if (reqAnim == AnimType.OnFadeOut)
            {
                if (animator_.gameObject.activeInHierarchy)
                {
                    animator_.SetTrigger("OnFadeOut");
                    reqAnim = AnimType.None;
                }
            }
        }


        public override void Disable()
        {
            if (animator_ == null)
            {
                animator_ = GetComponent<Animator>();
            }

            reqAnim = AnimType.OnFadeOut;
        }

        /// <summary>
        /// When processing ends in the Reserve state, a fade-out is queued and the number does not
        /// settle at Used.
        /// </summary>
        public void ProcessFinishCallback()
        {
            if (NumberState == SubState.Reserve)
            {
                reqAnim = AnimType.OnFadeOut;
            }
            else
            {
                NumberState = SubState.Used;
            }
        }

        public void FinishCallback()
        {
            NumberState = SubState.Unused;
        }

        private void OnDestroy()
        {
            if (UpdateAggregator.GenericUpdateList<AnimationBitmapNumber>.ExistInstance())
            {
                UpdateAggregator.GenericUpdateList<AnimationBitmapNumber>.Instance.Remove(this);
            }
        }
    }
}
