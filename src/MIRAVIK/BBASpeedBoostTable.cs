/*
 * A serialized table of speed-boost entries, each giving a mileage, a duration in seconds and a
 * speed, plus an out-of-range distance interval.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/BBASpeedBoostTable")]
    public class BBASpeedBoostTable : ScriptableObject
    {
        [System.Serializable]
        public class Data
        {
            public int Mileage;
            public float TimeSec;
            public float Speed = 60.0f;
        }

        [SerializeField]
        public Data[] datas_;

        public int OutOfRangeOfDistanceInterval = 1000;

        public void Check(){
        }
    }
}
