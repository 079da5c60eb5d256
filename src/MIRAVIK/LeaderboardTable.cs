/*
 * An editor-made asset that maps each StageType to a record of leaderboard keys. CreateMap turns
 * the serialized array into a dictionary and must run before Records is read, because the
 * dictionary stays empty until then.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MIRAVIK
{
    [CreateAssetMenu( menuName = "Table/LeaderboardTable" )]
    public class LeaderboardTable : ScriptableObject
    {
        [System.Serializable]
        public class Record
        {
            [SerializeField]
            private StageType stageType_;

            [SerializeField]
            private string androidKey_ = string.Empty;

            [SerializeField]
            private string iOSKey_ = string.Empty;

            public Record() {
            }

            public Record( StageType type, string androidKey, string iosKey )
            {
                stageType_ = type;
                androidKey_ = androidKey;
                iOSKey_ = iosKey;
            }

            public StageType Type
            {
                get
                {
                    return stageType_;
                }
            }

            public string Key
            {
                get
                {
                    return androidKey_;
                }
            }
        }

        [SerializeField]
        private Record[] records_;

        private IDictionary<StageType, Record> recordDictionary_ = 
            new Dictionary<StageType, Record>();

        public IDictionary<StageType, Record> Records
        {
            get
            {
                return recordDictionary_;
            }
        }

        public void CreateMap()
        {
            // Clearing first lets repeated calls rebuild the map instead of failing on keys left
            // from the previous build.
            recordDictionary_.Clear();

            if( records_ == null ) {
                return;
            }            

            foreach( var record in records_ ) {
                // Dictionary.Add throws ArgumentException when two records share a StageType, so
                // each stage type may appear only once in the array.
                recordDictionary_.Add( record.Type, record );
            }
        }

        
    }
}
