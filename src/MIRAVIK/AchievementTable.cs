/*
 * Holds a serialized list of achievement records and checks each one against the player's saved
 * progress. Each record pairs a condition kind with integer thresholds, platform achievement keys
 * and a reward ID. The key lookup starts empty, so CreateMap must run before Records is read.
 * IsComplete reads the current counters from ApplicationManager's AppData and compares them with a
 * record's threshold. GetCompleteRecords runs that check over the whole array, and SocialManager
 * uses the result to choose which achievements to report and which rewards to grant.
 */
using UnityEngine;

namespace MIRAVIK
{
    [CreateAssetMenu(menuName = "Table/AchivementTable")]
    public class AchievementTable : ScriptableObject
    {
        /// <summary>
        /// Each value selects one branch in IsComplete. Unity stores enum fields in assets as their
        /// integer value, so inserting or reordering values changes what records already saved in
        /// the asset mean.
        /// </summary>
        public enum DataType
        {
            StageMaxScore, // ステージごとのHighScoreに到達
            TotalScore, // 全ステージ合計HighScore
            SkinNum, // スキンを開放
            MaxPlayCoin, // 1プレイでとれるコイン数の最大
            TotalCoin, // 累計コイン
            Rank, // 到達Rank
            TotalPlay, // 総プレイ回数
            TotalApple, // 総取得りんご数
            MaxCoinCombo, // 最大コインコンボ数
            RedQueenFinish, // RedQueenを倒す
            WitchFinish, // 魔女を倒す
            TotalMeat, // 肉の総取得数
            TotalAcorn, // どんぐりの総取得数
        }

        [System.Serializable]
        public class Record
        {
            public Record() { }

            /// <summary>
            /// The parameters follow the field order: the condition kind, both platform keys, two
            /// integer parameters, two float parameters and the reward ID.
            /// </summary>
            public Record(DataType type, string androidKey, string iosKey, int iparam1, int iparam2, float fparam1, float fparam2, int reward)
            {
                dataType_ = type;
                androidKey_ = androidKey;
                iOSKey_ = iosKey;
                intParam1_ = iparam1;
                intParam2_ = iparam2;
                floatParam1_ = fparam1;
                floatParam2_ = fparam2;
                rewardID_ = reward;
            }

            public DataType Type { get { return dataType_; } }
            /// <summary>
            /// Only the Android key is exposed, and it serves as both the lookup key in Records and
            /// the achievement ID that SocialManager reports and compares against the platform's
            /// list.
            /// </summary>
            public string Key { get { return androidKey_; } }
            public int IntParam1 { get { return intParam1_; } }
            public int IntParam2 { get { return intParam2_; } }
            public float FloatParam1 { get { return floatParam1_; } }
            public float FloatParam2 { get { return floatParam2_; } }
            public int RewardID { get { return rewardID_; } }

            [SerializeField] private DataType dataType_;
            [SerializeField] private int intParam1_;
            [SerializeField] private int intParam2_;
            [SerializeField] private float floatParam1_;
            [SerializeField] private float floatParam2_;
            [SerializeField] private string androidKey_ = string.Empty;
            [SerializeField] private string iOSKey_ = string.Empty;
            /// <summary>
            /// A value of -1 means no reward, because SocialManager grants a reward only when
            /// RewardID is greater than zero.
            /// </summary>
            [SerializeField] private int rewardID_ = -1;
        }

        /// <summary>
        /// This stays empty until CreateMap fills it from records_.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, Record> Records { get { return recordDictionary_; } }

        /// <summary>
        /// Rebuilds the key lookup from the serialized array. Clearing comes first, so a null array
        /// leaves an empty map rather than stale entries.
        /// </summary>
        public void CreateMap()
        {
            recordDictionary_.Clear();

            if (null == records_)
            {
                return;
            }

            foreach (var value in records_)
            {
                // When two records share a key, the first one in the array wins and later
                // duplicates are skipped instead of throwing.
                if (!recordDictionary_.ContainsKey(value.Key))
                {
                    recordDictionary_.Add(value.Key, value);
                }
            }
        }

        // データを取得してきて条件達成しているか調べる（サーバーへの送信はここでは行わない）
        public bool IsComplete(Record record)
        {
            // A null record is treated as not achieved, so callers can pass lookup results without
            // checking them first.
            if (null == record)
            {
                return false;
            }

            // All counters come from the application's live save data, so the answer reflects
            // progress at the moment of the call.
            var data = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData;

            bool complete = false;

            switch (record.Type)
            {
                // Here IntParam1 is the stage ordinal and IntParam2 the target score. For example,
                // IntParam1 2 and IntParam2 5000 complete once stage 2's high score reaches 5000
                // or more. Every other branch uses IntParam1 alone as its threshold.
                case DataType.StageMaxScore:
                    {
                        var stage = (StageType)record.IntParam1;
                        int targetScore = record.IntParam2;
                        int maxScore = data.GetHighScore(stage);
                        complete = maxScore >= targetScore;
                    }
                    break;

                case DataType.TotalScore:
                    {
                        int targetScore = record.IntParam1;
                        int score = data.TotalScore;
                        complete = score >= targetScore;
                    }
                    break;

                case DataType.SkinNum:
                    {
                        int targetNum = record.IntParam1;
                        int nowNum = data.GetUnlockedBallNum();
                        complete = nowNum >= targetNum;
                    }
                    break;

                case DataType.MaxPlayCoin:
                    {
                        int targetMax = record.IntParam1;

                        // プレイ中の最大所持コイン数
                        int max = data.PickedUpCoinMax;

                        complete = max >= targetMax;
                    }
                    break;

                case DataType.TotalCoin:
                    {
                        int targetNum = record.IntParam1;

                        // 累計でとったコインの数
                        int num = data.TotalCoinNum;

                        complete = num >= targetNum;
                    }
                    break;

                case DataType.Rank:
                    {
                        int targetRank = record.IntParam1;
                        int rank = data.CalculateRank(SingletonMonoBehaviour<MasterTableObject>.Instance);
                        complete = rank >= targetRank;
                    }
                    break;

                // The play count is taken from the number of game overs.
                case DataType.TotalPlay:
                    {
                        int targetNum = record.IntParam1;
                        int num = data.TotalGameOverNum;
                        complete = num >= targetNum;
                    }
                    break;

                case DataType.TotalApple:
                    {
                        int targetNum = record.IntParam1;
                        int num = data.TotalAppleNum;
                        complete = num >= targetNum;
                    }
                    break;

                case DataType.MaxCoinCombo:
                    {
                        int targetCombo = record.IntParam1;
                        int num = data.CoinComboMax;
                        complete = num >= targetCombo;
                    }
                    break;

                // Defeating the Red Queen is counted through the Alice stage's boss finish total,
                // and the witch case below uses the HanselAndGretel stage.
                case DataType.RedQueenFinish:
                    {
                        int targetNum = record.IntParam1;
                        int num = data.GetTotalBossFinishNum(StageType.Alice);
                        complete = num >= targetNum;
                    }
                    break;

                case DataType.WitchFinish:
                    {
                        int targetNum = record.IntParam1;
                        int num = data.GetTotalBossFinishNum(StageType.HanselAndGretel);
                        complete = num >= targetNum;
                    }
                    break;

                case DataType.TotalMeat:
                    {
                        int targetNum = record.IntParam1;
                        int num = data.TotalMeatNum;
                        complete = num >= targetNum;
                    }
                    break;

                case DataType.TotalAcorn:
                    {
                        int targetNum = record.IntParam1;
                        int num = data.TotalAcornNum;
                        complete = num >= targetNum;
                    }
                    break;
            }

            // A type without a matching case leaves complete false.
            return complete;
        }

        /// <summary>
        /// Returns null rather than an empty array when nothing is complete, so callers must check
        /// for null. SocialManager's achievement task does this.
        /// </summary>
        public Record[] GetCompleteRecords()
        {
            var list = new System.Collections.Generic.List<Record>();

            foreach (var value in records_)
            {
                if (IsComplete(value))
                {
                    list.Add(value);
                }
            }

            if (0 < list.Count)
            {
                return list.ToArray();
            }

            return null;
        }

        [SerializeField]
        private Record[] records_;

        /// <summary>
        /// This field is private and has no SerializeField, so Unity does not save it, and
        /// CreateMap has to rebuild it after each load.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, Record> recordDictionary_ = new System.Collections.Generic.Dictionary<string, Record>();
    }
}
