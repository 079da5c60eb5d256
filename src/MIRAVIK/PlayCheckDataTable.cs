/*
 * Maps a measured play value to a rank row. Each asset stores a status name, a tie-break priority
 * and ordered Data rows, and each row holds a threshold, a status rank, a title rank and a title
 * name. GetData walks the rows in order and returns the first row whose threshold is above the
 * value.
 */
using UnityEngine;

namespace MIRAVIK
{    
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckDataTable")]
    public class PlayCheckDataTable : ScriptableObject
    {

        public enum PlayCheckType
        {
            PlayTime = 0,
            MaxSpeed,
            GetCoin,
            BoostNum,
            HitBarricade,
            AlertTime,
        }

        public enum StatusRank
        {
            D = 0,
            C,
            B,
            A,
            S,
            /// <summary>
            /// RankNum follows the real ranks, so its value is the count of ranks and is used to
            /// size arrays with one slot per rank.
            /// </summary>
            RankNum
        }

        public enum TitleRank
        {
            Rank1 = 0,
            Rank2,
            Rank3,
            Rank4,
            Rank5,
            RankNum
        }

        [System.Serializable]
        public class Data
        {
            [Tooltip("診断するパラメータのしきい値")]
            public int Threshold;
            [Tooltip("G(0)～SSS(9)の評価")]
            public StatusRank StatusRank;
            [Tooltip("称号としての評価(★)")]
            public TitleRank TitleRank;
            [Tooltip("称号名")]
            public string TitleName;
        }

        [SerializeField]
        [Tooltip("ステータス名")]
        private string statusName_ = string.Empty;

        [SerializeField]
        [Tooltip("評価が同じ場合の優先度(高いほど優先)")]
        private int priority_;

        public string StatusName {
            get {
                return statusName_;
            }
        }

        public int Priority {
            get {
                return priority_;
            }
        }


        [SerializeField]
        public Data[] Datas;

        /// <summary>
        /// Datas must be sorted by rising Threshold. With thresholds 10, 20 and 30, a value of 15
        /// gives the second row, and any value of 30 or more falls through to the last row. An
        /// empty array throws on that fallback.
        /// </summary>
        public Data GetData(int checkValue)
        {
            foreach( var data in Datas )
            {
                if( checkValue < data.Threshold )
                {
                    return data;
                }
            }

            return Datas[Datas.Length - 1];
        }

    }
}
