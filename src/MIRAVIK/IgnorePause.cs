/*
 * Base for components that decide, by instance ID, whether a given component keeps running during
 * a pause; a null or destroyed component always gives false.
 */
using UnityEngine;
using MIRAVIK;

namespace MIRAVIK
{
    public abstract class IgnorePause : MonoBehaviour
    {
        protected abstract bool Evaluate(int instanceID);

        public bool Evaluate(Component component)
        {
            if (!component) {
                return false;
            }

            return Evaluate(component.GetInstanceID());
        }
    }
}
