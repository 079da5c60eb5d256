/*
 * An asset of race constants: per-stage setting names, movie bonus incidences by play count, the
 * continue cost, two reward ids and the cap on earned experience.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu( menuName = "Table/RaceTable" )]
    public class RaceTable : ScriptableObject
    {
        [SerializeField]
        private string[] settingNames_;

        [SerializeField]
        private int[] movieBonusIncidences_;

        [SerializeField]
        private int continueCoin_ = 1000;
        
        [SerializeField]
        private int movieRewardId_ = 1;

        [SerializeField]
        private int earnedExperiencePointMax_ = 10000;

        [SerializeField]
        private int shareRewardId_ = 2;
        

        public string[] SettingNames {
            get {
                return settingNames_;
            }
        }

        public string GetSettingName( StageType stageType )
        {
            // Indexed by the StageType integer value, so settingNames_ must follow the enum's
            // declaration order and have an entry for every stage type that is looked up.
            return settingNames_[(int)stageType];
        }

        public int[] MovieBonusIncidences {
            get {
                return movieBonusIncidences_;
            }
        }

        /// <summary>
        /// Play counts past the end are clamped to the last entry: with three entries, a playNum of
        /// 5 reads index 2. A negative playNum is not clamped and throws.
        /// </summary>
        public int GetMovieBonusIncidence( int playNum)
        {
            if( playNum >= movieBonusIncidences_.Length ) {
                playNum = movieBonusIncidences_.Length - 1;
            }

            return movieBonusIncidences_[playNum];
        }

        public int ContinueCoin {
            get {
                return continueCoin_;
            }
        }

        public int MovieRewardId {
            get {
                return movieRewardId_;
            }
        }

        public int EarnedExperiencePointMax {
            get {
                return earnedExperiencePointMax_;
            }
        }

        public int ShareRewardId {
            get {
                return shareRewardId_;
            }
        }

    }
}
