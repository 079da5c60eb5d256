/*
 * Maps ball IDs to their data assets and holds the default ball and the IDs unlocked from the
 * start. CreateMap must run before Map is read, because the dictionary is not serialized.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/BallTable")]
    public class BallTable : ScriptableObject
    {
        [System.Serializable]
        public class Element
        {
            public BallTableData Data;
            public int Id = -1;
        }

        [SerializeField]
        public Element[] Elements;

        [SerializeField]
        public int DefaultBallId = 1;

        public int[] DefaultUnlockedIds = new[] { 1 };

        public System.Collections.Generic.Dictionary<int, BallTableData> Map { get { return map_; } }

        private System.Collections.Generic.Dictionary<int, BallTableData> map_ = new System.Collections.Generic.Dictionary<int, BallTableData>();

        public void CreateMap()
        {
            map_.Clear();

            if (null != Elements)
            {
                for (int i = 0; i < Elements.Length; ++i)
                {
                    // Dictionary.Add throws on a repeated Id, so each element needs a distinct Id.
                    map_.Add(Elements[i].Id, Elements[i].Data);
                }
            }
        }
    }
}
