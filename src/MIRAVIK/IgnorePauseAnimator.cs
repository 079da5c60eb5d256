/*
 * Matches only the one Animator assigned in the inspector, by instance ID; with none assigned,
 * nothing matches.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class IgnorePauseAnimator : IgnorePause
    {
        [SerializeField]
        private Animator target_;

        protected override bool Evaluate(int instanceID)
        {
            if (!target_) {
                return false;
            }
            return (target_.GetInstanceID() == instanceID);
        }
    }
}
