/*
 * Holds one display string per StatusRank value; the array length defaults to the RankNum count,
 * which is five.
 */
using UnityEngine;

namespace MIRAVIK
{    
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckStatusRankTable")]
    public class PlayCheckStatusRankTable : ScriptableObject
    {
        public string[] Datas = new string[(int)PlayCheckDataTable.StatusRank.RankNum];
    }
}
