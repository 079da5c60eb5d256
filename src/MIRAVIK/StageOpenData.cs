/*
 * An asset holding the rank at which each stage opens. Two of the stages default to 15 and 30, and
 * openRankLittleRed_ has no initializer, so it starts at 0.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu( menuName = "Table/StageOpenData" )]
    public class StageOpenData : ScriptableObject
    {
        [SerializeField]
        private int openRankLittleRed_;

        [SerializeField]
        private int openRankAlice_ = 15;

        [SerializeField]
        private int openRankHandG_ = 30;

        public int OpenRankLittleRed {
            get {
                return openRankLittleRed_;
            }
        }

        public int OpenRankAlice {
            get {
                return openRankAlice_;
            }
        }

        public int OpenRankHandG {
            get {
                return openRankHandG_;
            }
        }
    }
}
