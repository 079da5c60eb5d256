/*
 * Configures the chasing character's speeds: base speeds by mileage, boost tables chosen by
 * distance, and approach and alert settings. GetBoostData is the only lookup this file provides.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/BBATable")]
    public class BBATable : ScriptableObject
    {
        [System.Serializable]
        public class BaseSpeedData
        {
            public double Mileage;
            public int ApproachDistance;
            public float Speed = 30.0f;
        }

        [System.Serializable]
        public class BoostData
        {
            public int Distance;

            public BBASpeedBoostTable boost_;
        }

        [SerializeField]
        public BaseSpeedData[] baseSpeeds_;

        [SerializeField]
        public BoostData[] boostDatas_;

        [SerializeField]
        public int Distance = 100;

        [Range(0.0f, 1.0f)]
        [Tooltip("最大距離を詰めてくる時の移動量係数")]
        public float ApproachRate = 0.02f;

        [SerializeField]
        public int AlertDistance = 10;

        [SerializeField]
        [Range(0.0f, 1.0f)]
        public float AlertTransition = 1.0f;

        [SerializeField]
        public float BossAreaSpeed = 50.0f;

        public void Check(){
        }

        /// <summary>
        /// Picks the lower entry of the first adjacent pair that brackets the distance, which
        /// assumes boostDatas_ is sorted by ascending Distance. For example, with entries at 0, 500
        /// and 1000, a distance of 700 falls in (500, 1000] and returns the 500 entry. An empty
        /// array returns null.
        /// </summary>
        public BoostData GetBoostData(float distance)
        {
            BoostData data = null;

            if (boostDatas_.Length == 1)
            {
                data = boostDatas_[0];
            }
            else if (1 < boostDatas_.Length)
            {
                for (int i = 0; i < boostDatas_.Length - 1; ++i)
                {
                    var dA = boostDatas_[i];
                    var dB = boostDatas_[i + 1];

                    if ((dA.Distance < distance) && (distance <= dB.Distance))
                    {
                        data = dA;
                        break;
                    }
                }

                // No pair matched, either because the distance lies past the last entry or because
                // it does not exceed the first entry (0 in the example), so the last entry is
                // used.
                if (null == data)
                {
                    data = boostDatas_[boostDatas_.Length - 1];
                }
            }

            return data;
        }
    }
}
