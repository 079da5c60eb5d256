/*
 * Holds the gacha's coin costs, rarity thresholds and the ball IDs in each rarity. Lists are
 * indexed by the Rarity ordinal, so list position i corresponds to the rarity whose value is i.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MIRAVIK
{
    /// <summary>
    /// Gacha.
    /// </summary>
    [CreateAssetMenu(menuName = "Table/GachaTable")]
    public class GachaTable : ScriptableObject
    {
        [SerializeField]
        private int[] requiredCoins_;

        private int[] RequiredCoins { get { return requiredCoins_; } }
        /// <summary>
        /// Clamps the index to the last entry so later draws keep the final price. For example,
        /// with costs [100, 200, 300], num 5 uses index 2 and returns 300.
        /// </summary>
        public int GetRequiredCoin(int num) { 
            num = System.Math.Min( num, requiredCoins_.Length - 1 );
            return requiredCoins_[ num ]; 
        }

        [SerializeField]
        private int[] lotteryRateDatas_;
        public int[] LotteryRateDatas { get { return lotteryRateDatas_; } }

        /// <summary>
        /// Returns the first rarity whose threshold is above num, which works as cumulative bands
        /// when the thresholds ascend. For example, with [70, 95, 100], num 80 fails 80 &lt; 70,
        /// passes 80 &lt; 95, and returns rarity 1. If no threshold is above num, Normal is
        /// returned.
        /// </summary>
        public Rarity GetRarity( int num ) {
            for( int i = 0; i < lotteryRateDatas_.Length; i++ )
            {
                if (num < lotteryRateDatas_[i])
                {
                    return (Rarity)i;
                }
            }
            return Rarity.Normal;
        }

        [SerializeField]
        private List<GachaRarityBallIdList> lotteryBallIdList_;
        public List<GachaRarityBallIdList> LotteryBallIdList { get{ return lotteryBallIdList_; } }
        public GachaRarityBallIdList GetRarityBallIdList( Rarity rarity ){ return lotteryBallIdList_[ (int)rarity ]; }
        /// <summary>
        /// Returns the rarity of the first list containing ballId, so a ball listed twice takes the
        /// lower rarity. Rarity.Num is returned when no list contains the ball.
        /// </summary>
        public Rarity SearchRarity( int ballId )
        {
            for (int i = 0; i < lotteryBallIdList_.Count; i++)
            {
                List<int> list = lotteryBallIdList_[i].IdList;
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j] == ballId)
                    {
                        return (Rarity)i;
                    }
                }
            }
            return Rarity.Num;
        }
    }

    [System.Serializable]
    public class GachaRarityBallIdList
    {
        public List<int> IdList = new List<int>();
    }
}
