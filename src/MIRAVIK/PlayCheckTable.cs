/*
 * An asset that gathers the play-check threshold tables and the status and title rank name tables
 * under one reference, each one read through a property. Each threshold table field has its own
 * PlayCheckDataTable subtype, so the inspector only accepts the matching kind of asset in each
 * field.
 */
using UnityEngine;

namespace MIRAVIK
{    
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckTable")]
    public class PlayCheckTable : ScriptableObject
    {
        [SerializeField]
        private PlayCheckPlayTimeTable playTimeTable_;        

        [SerializeField]
        private PlayCheckBoostNumTable boostNumTable_;

        [SerializeField]
        private PlayCheckHitBarricadeTable hitBarricadeTable_;

        [SerializeField]
        private PlayCheckCoinComboTable coinComboTable_;
                
        /// <summary>
        /// The two rank name tables are sized by the StatusRank and TitleRank counts, with one
        /// string for each rank value that a Data row can carry.
        /// </summary>
        [SerializeField]
        private PlayCheckStatusRankTable statusRankTable_;

        [SerializeField]
        private PlayCheckTitleRankTable titleRankTable_;

        [SerializeField]
        private PlayCheckMeatNumTable meatNumTable_;

        [SerializeField]
        private PlayCheckAcornNumTable acornNumTable_;


        public PlayCheckPlayTimeTable PlayTimeTable {
            get {
                return playTimeTable_;
            }
        }

        public PlayCheckBoostNumTable BoostNumTable {
            get {
                return boostNumTable_;
            }
        }

        public PlayCheckHitBarricadeTable HitBarricadeTable {
            get {
                return hitBarricadeTable_;
            }
        }

        public PlayCheckCoinComboTable CoinComboTable {
            get {
                return coinComboTable_;
            }
        }

        public PlayCheckStatusRankTable StatusRankTable {
            get {
                return statusRankTable_;
            }
        }

        public PlayCheckTitleRankTable TitleRankTable {
            get {
                return titleRankTable_;
            }
        }

        public PlayCheckMeatNumTable MeatNumTable {
            get {
                return meatNumTable_;
            }
        }

        
        public PlayCheckAcornNumTable AcornNumTable {
            get {
                return acornNumTable_;
            }
        }
    }
}
