/*
 * Serializable reward record made of a type, a repeat flag and one int value; the private fields
 * are set in the inspector or by the constructor and read through get-only properties.
 */
using UnityEngine;

namespace MIRAVIK
{
    [System.Serializable]
    public class Reward
    {
        [SerializeField]
        private RewardType type_;

        [SerializeField]
        private bool repeatable_;

        [SerializeField]
        private int value0_;

        public Reward()
        {
        }

        public Reward(RewardType type, bool repeat, int value)
        {
            type_ = type;
            repeatable_ = repeat;
            value0_ = value;
        }

        public RewardType Type
        {
            get { return type_; }
        }

        public bool Repeatable
        {
            get { return repeatable_; }
        }

        public int Value0
        {
            get { return value0_; }
        }
    }
}
