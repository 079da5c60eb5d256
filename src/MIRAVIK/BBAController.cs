/*
 * Keeps a distance that is clamped to a shrinking limit and writes both values into the shared
 * RaceData status. The distance falls when this controller's speed is above the status MoveSpeed.
 * Setup hands over the BBATable, ReadyForStart resets every counter to the table's start distance,
 * and MoveOn picks an initial speed and enters Run; Update does work only in Run, BoostRun and
 * Goal. In each running frame the speed comes from the boss speed, a mileage-triggered boost or
 * the mileage-indexed base speeds, and the limit eases toward an approach distance. A RuleManager
 * Success result zeroes the speed and switches to Goal, where only the distance keeps updating.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class BBAController : MonoBehaviour
    {
        /// <summary>
        /// Uninitialize, Initialzed and Ready do nothing in Update; they only mark which setup call
        /// has run.
        /// </summary>
        private enum BBAState
        {
            Uninitialize,
            Initialzed,
            Ready,
            Run,
            BoostRun,
            Goal,
        }

        private State<BBAState> state_;

        /// <summary>
        /// Set by Setup and read on every update path, so Setup must come before ReadyForStart and
        /// MoveOn.
        /// </summary>
        private BBATable table_;

        /// <summary>
        /// Current gap, kept between 0 and maxDistance_ by ClampDistance and mirrored into the
        /// status BBADistance.
        /// </summary>
        [SerializeField]
        private float distance_ = 0f;
        public float Distance { get { return distance_; } }

        /// <summary>
        /// Upper bound on the gap. It starts at the table's Distance, is eased toward
        /// approachDistance_ in UpdateDistance and is mirrored into BBADistanceLimit.
        /// </summary>
        [SerializeField]
        private float maxDistance_ = 0f;

        /// <summary>
        /// Compared against the status MoveSpeed each frame; it is zero before MoveOn and after
        /// Goal.
        /// </summary>
        [SerializeField]
        private float speed_ = 0f;

        // 影が離れる速度補正の適用を検知するために持っておく.
        private double previousMileage_ = 0f;

        /// <summary>
        /// Mileage of the last boost fired, so each earlier table entry fires once and the last
        /// entry fires once per interval.
        /// </summary>
        private int overBoostMileage_ = 0;

        /// <summary>
        /// Seconds left in a running boost; while it is above zero CheckBoost fires nothing new.
        /// </summary>
        private float leftBoostSec_ = 0f;

        /// <summary>
        /// Target for maxDistance_; zero turns the easing off.
        /// </summary>
        private int approachDistance_ = 0;

        private void Start()
        {
            state_.SetState(BBAState.Uninitialize);
        }

        private void Update()
        {
            switch( state_.GetState() )
            {
            case BBAState.Uninitialize:
                break;
            case BBAState.Initialzed:
                break;
            case BBAState.Ready:
                break;
            case BBAState.Run:
                UpdateRun();
                break;
            case BBAState.BoostRun:
                UpdateBoostRun();
                break;
            case BBAState.Goal:
                UpdateGoal();
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// On Success the approach target becomes the status BBADistanceMax, so in Goal the limit
        /// keeps easing toward that value.
        /// </summary>
        private void UpdateRun()
        {
            // 障害物にぶつかった場合はゴール状態に移行.
            if( Singleton<RuleManager>.Instance.GetResult() == Rule.Result.Success )
            {
                speed_ = 0.0f;
                RaceData raceData = Singleton<RaceData>.Instance;
                approachDistance_ = (int)raceData.Status.BBADistanceMax;
                state_.SetState(BBAState.Goal);
                return;
            }

            // Distance moves with last frame's speed, and the speed picked here applies from the
            // next frame.
            UpdateDistance();
            UpdateSpeed();

        }
        
        private void UpdateBoostRun()
        {
            UpdateRun();

            // A boost that ends falls back to Run, and the next UpdateSpeed picks the base speed
            // again from the table, looking at every entry from mileage 0.
            leftBoostSec_ -= TimeManager.DeltaTime;
            if( leftBoostSec_ <= 0.0f )
            {
                previousMileage_ = 0.0;
                state_.SetState(BBAState.Run);
            }
        }
        
        /// <summary>
        /// speed_ is zero here, so the gap grows by MoveSpeed times delta each frame until it
        /// reaches the limit.
        /// </summary>
        private void UpdateGoal()
        {
            UpdateDistance();
        }

        private float ClampDistance(float distance)
        {
            if( distance < 0.0f )
            {
                return 0.0f;
            }
            if( maxDistance_ < distance )
            {
                return maxDistance_;
            }
            return distance;
        }

        private void ApplyDistance(float distance)
        {
            distance_ = ClampDistance(distance);

            RaceData raceData = Singleton<RaceData>.Instance;
            raceData.Status.BBADistance = distance_;
        }

        private void UpdateDistance()
        {
            RaceData raceData = Singleton<RaceData>.Instance;
            // Easing runs only when a nonzero target differs from the limit. Each frame the limit
            // drops by ApproachRate of the remaining difference and snaps once that difference is
            // under 1. For example, limit 100, target 40 and rate 0.1 give 94, then 88.6. A target
            // above the limit gives a negative diff and snaps at once.
            if( maxDistance_ != approachDistance_ && approachDistance_ != 0 )
            {
                float diff = maxDistance_ - approachDistance_;
                if( diff < 1.0f )
                {
                    maxDistance_ = approachDistance_;
                }
                else
                {
                    diff *= table_.ApproachRate;
                    maxDistance_ -= diff;
                }

                raceData.Status.BBADistanceLimit = maxDistance_;
            }

            // Example: speed_ 12, MoveSpeed 10 and delta 0.5 give addDistance 1, so a gap of 50
            // becomes 49; a lower speed_ widens the gap.
            float altSpeed = speed_ - raceData.Status.MoveSpeed;

            float addDistance = altSpeed * TimeManager.DeltaTime;

            float updateDistance = ClampDistance(distance_ - addDistance);

            ApplyDistance(updateDistance);
        }

        /// <summary>
        /// Boost entries come from the set the table returns for the current distance. The loop
        /// walks down from the highest entry and stops at the first one whose Mileage is below
        /// currentMileage, so only that entry is considered. An entry with zero TimeSec ends the
        /// search with no boost.
        /// </summary>
        private bool CheckBoost(double currentMileage)
        {
            if( 0.0f < leftBoostSec_ )
            {
                return false;
            }


            bool isChange = false;

            BBATable.BoostData boostData = table_.GetBoostData(distance_);
            if( boostData != null )
            {
                int lastIndex = boostData.boost_.datas_.Length - 1;

                for( int i = lastIndex; i >= 0; --i )
                {
                    BBASpeedBoostTable.Data boost = boostData.boost_.datas_[i];
                    if( boost.Mileage < currentMileage )
                    {
                        // 時間が0.0fの場合は下位データを参照する.
                        if( boost.TimeSec != 0.0f )
                        {
                            if( i == lastIndex )//最後のデータの場合
                            {
                                // Example: interval 500 and last fire at 1000. Mileage 1499 gives
                                // 2 and 2, so nothing fires; 1500 gives 3, so the boost fires and
                                // 1500 is recorded.
                                int prev = overBoostMileage_ / boostData.boost_.OutOfRangeOfDistanceInterval;
                                int current = (int)currentMileage / boostData.boost_.OutOfRangeOfDistanceInterval;
                                if(prev < current)
                                {
                                    isChange = true;
                                    overBoostMileage_ = (int)currentMileage;
                                }
                            }
                            else if( overBoostMileage_ < boost.Mileage )
                            {
                                // After firing, overBoostMileage_ equals this entry's Mileage, so
                                // the check fails and the entry never fires again.
                                isChange = true;
                                overBoostMileage_ = boost.Mileage;
                            }

                            if( isChange )
                            {
                                // The boost speed replaces speed_ until UpdateBoostRun counts
                                // leftBoostSec_ down to zero.
                                speed_ = boost.Speed;
                                leftBoostSec_ = boost.TimeSec;
                                state_.SetState(BBAState.BoostRun);
                            }
                        }
                        break;
                    }
                }
            }

            return isChange;
        }

        /// <summary>
        /// The boss speed returns before previousMileage_ is updated, so after a boss the scan
        /// window starts at the last mileage recorded before it.
        /// </summary>
        private void UpdateSpeed()
        {
            RaceData raceData = Singleton<RaceData>.Instance;
            double currentMileage = raceData.Status.Mileage;

            // ボス時はボススピードを適用.
            if(RaceController.Instance.BossManager.IsBoss)
            {
                speed_ = table_.BossAreaSpeed;
                return;
            }

            // A running boost keeps its speed until it ends.
            if( CheckBoost(currentMileage) == false && leftBoostSec_ <= 0.0f )
            {
                // An empty base speed table leaves speed_ unchanged.
                if( 0 < table_.baseSpeeds_.Length )
                {
                    BBATable.BaseSpeedData lastBaseSpeed = table_.baseSpeeds_[table_.baseSpeeds_.Length - 1];
                    // At or past the last entry's mileage, that entry's speed applies every frame.
                    if( lastBaseSpeed.Mileage <= currentMileage )
                    {
                        speed_ = lastBaseSpeed.Speed;
                        // 接近距離の補正が設定されている場合は更新.
                        if( 0 < lastBaseSpeed.ApproachDistance &&
                            approachDistance_ != lastBaseSpeed.ApproachDistance )
                        {
                            approachDistance_ = lastBaseSpeed.ApproachDistance;
                        }
                    }
                    else
                    {
                        BBATable.BaseSpeedData currentBaseSpeed = null;

                        // Only entries crossed since the previous frame count, those with mileage
                        // between previousMileage_ and currentMileage. The latest of them wins,
                        // and the scan stops at the first miss after a match. If none was crossed,
                        // speed_ keeps its value.
                        for( int i = 0; i < table_.baseSpeeds_.Length; ++i )
                        {
                            BBATable.BaseSpeedData baseSpeed = table_.baseSpeeds_[i];
                           
                            float mileage = (float)baseSpeed.Mileage;
                            if( previousMileage_ <= mileage && mileage <= currentMileage )
                            {
                                currentBaseSpeed = baseSpeed;
                            }
                            else if( currentBaseSpeed != null)
                            {
                                break;
                            }
                        }

                        if( currentBaseSpeed != null )
                        {
                            speed_ = currentBaseSpeed.Speed;
                            // 接近距離の補正が設定されている場合は更新.
                            if( 0 < currentBaseSpeed.ApproachDistance &&
                                approachDistance_ != currentBaseSpeed.ApproachDistance )
                            {
                                approachDistance_ = currentBaseSpeed.ApproachDistance;
                            }
                        }
                    }
                }
            }

            // Becomes the lower edge of the next frame's scan window.
            previousMileage_ = currentMileage;
        }

        public void Setup(BBATable table)
        {
            table_ = table;
            state_.SetState(BBAState.Initialzed);
        }

        /// <summary>
        /// Resets all run counters so that a retry starts again from the table's start distance
        /// with no boost or approach target.
        /// </summary>
        public void ReadyForStart()
        {
            RaceData raceData = Singleton<RaceData>.Instance;
            raceData.Status.BBADistance = distance_;

            //table_で初期の警戒距離をセット
            maxDistance_ = table_.Distance;

            ApplyDistance(maxDistance_);

            speed_ = 0.0f;

            previousMileage_ = 0.0f;
            overBoostMileage_ = 0;
            leftBoostSec_ = 0;


            approachDistance_ = 0;


            state_.SetState(BBAState.Ready);
        }

        /// <summary>
        /// Puts the gap back at the current limit, which may already have been eased below the
        /// start distance.
        /// </summary>
        public void Continue()
        {
            ApplyDistance(maxDistance_);
        }

        /// <summary>
        /// UpdateSpeed runs first, with previousMileage_ still zero, so speed_ is set before the
        /// first Run frame.
        /// </summary>
        public void MoveOn()
        {
            UpdateSpeed();

            state_.SetState(BBAState.Run);
        }

    }
}
