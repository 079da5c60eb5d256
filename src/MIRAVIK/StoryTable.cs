/*
 * An asset of story entries. Each entry has a Type, two integer values and a list of multiline
 * texts, and Texts starts as an empty array rather than null.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu( menuName = "Table/StoryTable" )]
    public class StoryTable : ScriptableObject
    {
        public enum Type
        {
            Rank,
            Mileage,
            TotalMileage
        }

        [System.Serializable]
        public class Element
        {
            public Type Type;
            public int Value0;
            public int Value1;
            [Multiline]
            public string[] Texts = new string[0];
        }

        [SerializeField]
        public Element[] Elements;
    }

}
