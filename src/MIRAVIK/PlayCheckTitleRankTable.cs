/*
 * Holds one display string per TitleRank value; the array length defaults to the RankNum count,
 * which is five.
 */
using UnityEngine;

namespace MIRAVIK
{    
    [CreateAssetMenu(menuName = "Table/PlayCheck/PlayCheckTitleRankTable")]
    public class PlayCheckTitleRankTable : ScriptableObject
    {
        public string[] Datas = new string[(int)PlayCheckDataTable.TitleRank.RankNum];
    }
}
