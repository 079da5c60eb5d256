/*
 * Asset holding the ordered rank rows that turn an experience total into its rank row.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu( menuName = "Table/LittleRedTable" )]
    public class LittleRedTable : ScriptableObject
    {
        [SerializeField]
        private LittleRedRankData[] rankDatas_;

        public LittleRedRankData[] RankDatas {
            get {
                return rankDatas_;
            }
        }

        /// <summary>
        /// Rows must be sorted by rising NextRankTotalExperiencePoint. The method returns the first
        /// row whose threshold is above expPoint: with thresholds 100 and 300, an expPoint of 150
        /// gives row 1. Totals past every threshold get the last row, and an empty array throws.
        /// </summary>
        public LittleRedRankData GetRankData( int expPoint )
        {                    
            for( int rank = 0; rank < rankDatas_.Length; ++rank ) {
                if( expPoint < rankDatas_[rank].NextRankTotalExperiencePoint ) {
                    return rankDatas_[rank];
                }
            }

            return rankDatas_[rankDatas_.Length - 1];
        }

        public bool IsRankMax( int expPoint )
        {
            // Checks against the second-to-last row's threshold, which is the point where
            // GetRankData starts returning the last row; the table needs at least two rows.
            return expPoint >= rankDatas_[rankDatas_.Length - 2].NextRankTotalExperiencePoint;
        }
    }

    [System.Serializable]
    public class LittleRedRankData
    {
        public int Rank;
        public int NextRankTotalExperiencePoint;
        public float ScoreBonus;
    }
}
