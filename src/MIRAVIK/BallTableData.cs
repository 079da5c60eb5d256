/*
 * Describes one ball: the prefab to spawn, a display name, gameplay parameters and description
 * lines.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/BallTableData")]
    public class BallTableData : ScriptableObject
    {
        public string PrefabName;
        public string BallName;
        public MasterController.BallParameter Param;
        public string[] Description;
    }
}
