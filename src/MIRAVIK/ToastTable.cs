/*
 * An asset holding mileage values and a loop interval that defaults to 10000; both are public
 * fields that callers read directly.
 */
using UnityEngine;

namespace MIRAVIK
{    
    [CreateAssetMenu(menuName = "Table/ToastTable")]
    public class ToastTable : ScriptableObject
    {
        [SerializeField]
        public int[] MileageData_;

        [SerializeField]
        public int MileageLoopInterval = 10000;
    }
}
