/*
 * Turns a goal progress value into a bonus coin count using a list of progress thresholds.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/GoalBonusCoinData")]
    public class GoalBonusCoinData : ScriptableObject
    {
        [System.Serializable]
        public class Element
        {
            public double Progress;
            public int BonusCoin;
        }

        [SerializeField]
        public Element[] Elements;

        /// <summary>
        /// Scanning from the end returns the last element whose Progress does not exceed progress,
        /// which assumes Elements ascend. For example, with 0.5→10, 0.8→30 and 1.0→50, a progress
        /// of 0.9 gives 30. A progress below every threshold gives 0.
        /// </summary>
        public int GetBonusCoinNum(double progress)
        {
            for (int i = Elements.Length - 1; i >= 0; --i)
            {
                if (Elements[i].Progress <= progress)
                {
                    return Elements[i].BonusCoin;
                }
            }

            return 0;
        }

    }
}
