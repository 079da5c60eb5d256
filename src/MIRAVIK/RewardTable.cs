/*
 * Serialized id-and-reward pairs that CreateMap turns into a dictionary keyed by Id. CreateMap
 * must run before Map is read.
 */
using System.Collections.Generic;
using UnityEngine;
namespace MIRAVIK
{
    [CreateAssetMenu( menuName = "Table/RewardTable" )]
    public class RewardTable : ScriptableObject
    {
        [System.Serializable]
        public class Element
        {
            public Reward Reward;
            public int Id = -1;
        }

        [SerializeField]
        public Element[] Elements;

        private Dictionary<int, Reward> map_ = new Dictionary<int, Reward>();
        
        public Dictionary<int, Reward> Map {
            get {
                return map_;
            }
        }

        public void CreateMap()
        {            
            map_.Clear();

            if( Elements != null ) {
                for( int i = 0; i < Elements.Length; ++i ) {
                    // Duplicate Ids make Add throw ArgumentException, and this includes two
                    // elements both left at the default of -1.
                    map_.Add( Elements[i].Id, Elements[i].Reward );
                }
            }
        }
    }
}
