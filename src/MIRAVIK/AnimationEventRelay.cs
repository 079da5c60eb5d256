/*
 * Holds one callback and runs it when Invoke is called. Invoke does nothing until a callback is
 * set, and each SetEventFunction call replaces the previous callback.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MIRAVIK
{
    public class AnimationEventRelay : MonoBehaviour
    {
        private UnityAction eventFunction_;

        public void SetEventFunction(UnityAction eventFunc)
        {
            eventFunction_ = eventFunc;
        }

        public void Invoke()
        {
            if (eventFunction_ != null)
            {
                eventFunction_();
            }
        }
    }
}
