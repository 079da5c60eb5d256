/*
 * A scene singleton that holds references to the master data tables and exposes each one through a
 * read-only property. Awake builds the lookup maps of the ball, reward, achievement and
 * leaderboard tables, so those maps are filled once this object has awoken.
 */
using UnityEngine;
namespace MIRAVIK
{        
    public class MasterTableObject : SingletonMonoBehaviour<MasterTableObject>
    {
        [SerializeField]
        private BallTable ball_;
        
        [SerializeField]
        private RaceTable race_;

        [SerializeField]
        private LittleRedTable littleRed_;

        [SerializeField]
        private GachaTable gacha_;

        [SerializeField]
        private StageOpenData stageOpenData_;

        [SerializeField]
        private RewardTable reward_;

        [SerializeField]
        private AchievementTable achievement_;

        [SerializeField]
        private LeaderboardTable leaderboard_;

        [SerializeField]
        private StoryTable story_;
                
        public BallTable Ball {
            get {
                return ball_;
            }
        }

        public RaceTable Race {
            get {
                return race_;
            }
        }

        public LittleRedTable LittleRed {
            get {
                return littleRed_;
            }
        }

        public GachaTable Gacha {
            get {
                return gacha_;
            }
        }

        public StageOpenData StageOpenData {
            get {
                return stageOpenData_;
            }
        }

        public RewardTable Reward {
            get {
                return reward_;
            }
        }

        public AchievementTable Achievement {
            get {
                return achievement_;
            }
        }

        public LeaderboardTable Leaderboard {
            get {
                return leaderboard_;
            }
        }

        public StoryTable Story {
            get {
                return story_;
            }
        }
               
        protected override void Awake()
        {
            // The base Awake sets up the singleton first. The four tables below must be assigned
            // in the inspector, because CreateMap is called on each of them with no null check.
            base.Awake();

            ball_.CreateMap();
            reward_.CreateMap();
            achievement_.CreateMap();
            leaderboard_.CreateMap();
        }

    }

}
