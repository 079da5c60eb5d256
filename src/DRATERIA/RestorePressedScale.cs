using UnityEngine;

namespace DRATERIA
{
    /// <summary>
    /// 親のスケールを還元する
    /// </summary>
    public class RestorePressedScale : MonoBehaviour
    {
        private Vector3 defaultScale = Vector3.zero;

        private void Start()
        {
            // The world scale at start is the target that LateUpdate keeps.
            defaultScale = transform.lossyScale;
        }
       
        private void LateUpdate()
        {
            Vector3 parentScale = transform.lossyScale;
            Vector3 myScale = transform.localScale;
            // Divides out the current world scale to cancel a parent's scaling, e.g. a press; a
            // zero axis keeps its local scale to avoid division by zero.
            float scaleX = parentScale.x == 0 ? myScale.x : myScale.x / parentScale.x * defaultScale.x;
            float scaleY = parentScale.y == 0 ? myScale.y : myScale.y / parentScale.y * defaultScale.y;
            float scaleZ = parentScale.z == 0 ? myScale.z : myScale.z / parentScale.z * defaultScale.z;
            transform.localScale = new Vector3(scaleX, scaleY, scaleZ);
        } 
    }
}
