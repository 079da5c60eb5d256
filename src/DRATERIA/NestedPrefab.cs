/*
 * Instantiates the serialized Prefab under this object on Start, in edit mode as well as play
 * mode. The instance is placed at the local origin and keeps the prefab's own rotation and scale.
 */
using UnityEngine;

namespace DRATERIA
{
    [ExecuteInEditMode]
    public class NestedPrefab : MonoBehaviour
    {
        [SerializeField]
        private GameObject Prefab;

        void Start()
        {
            // プレファブからオブジェクトを生成
            var obj = GameObject.Instantiate( Prefab );

            // 生成したオブジェクトの回転、スケールを取得
            Quaternion rotation = obj.transform.rotation;
            // Read before reparenting, because assigning transform.parent keeps world values and
            // would alter the local ones.
            Vector3 scale       = obj.transform.localScale;

            // 親を設定
            obj.transform.parent = transform;

            // 位置、回転、スケールを設定
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = rotation;
            obj.transform.localScale    = scale;
        }
    }
}
