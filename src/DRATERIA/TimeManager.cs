/*
 * Central timing and pause control. Update and FixedUpdate cache Unity's delta times for the
 * static DeltaTime and FixedDeltaTime. PauseTarget components register in a list, and the static
 * Pause and Resume queue requests on the LateTimeUpdater added in Awake. That component later
 * calls PauseLateUpdate or ResumeLateUpdate, which forward the request to every registered target
 * and update the accumulated attribute bits that IsPause checks. The static members fall back to
 * defaults when no instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRATERIA
{
    /// <summary>
    /// 時間管理クラス
    /// </summary>
    public class TimeManager : SingletonMonoBehaviour<TimeManager>, ISystem
    {
        /// <summary>
        /// ポーズする属性、複数のポーズが重なる時はビットフィールドを利用して複数ONにする
        /// </summary>
        public enum PauseAttribute
        {
            /// <summary>
            /// Each value is a separate bit, so several pause reasons can be combined with | and
            /// cleared one at a time.
            /// </summary>
            None        = 0,                        // 通常更新
            System      = 1 << 0,                   // システム用
            Reserve1    = 1 << 1,                   // 予備1
            Reserve2    = 1 << 2,                   // 予備2
            Reserve3    = 1 << 3,                   // 予備3
            User1       = 1 << 4,                   // ユーザー1
            User2       = 1 << 5,                   // ユーザー2
            User3       = 1 << 6,                   // ユーザー3
            User4       = 1 << 7,                   // ユーザー4
        };

        /// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            // This Awake does not run the base one by itself, so base.Awake is called first. The
            // LateTimeUpdater added next is the queue that Pause and Resume enqueue into.
            base.Awake();
            
            // 更新後処理アタッチ用
            lateUpdater_ = gameObject.AddComponent<LateTimeUpdater>();
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            // A plain copy of Unity's deltaTime, so pausing does not change the value DeltaTime
            // reports.
            deltaTime_ = UnityEngine.Time.deltaTime;
        }

        /// <summary>
        /// 固定間隔更新
        /// </summary>
        void FixedUpdate()
        {
            fixedDeltaTime_ = UnityEngine.Time.fixedDeltaTime;
        }

        /// <summary>
        /// 初期化しているか
        /// </summary>
        /// <returns>true: 初期化済み</returns>
        public bool IsInitialized()
        {
            return CheckInstance();
        }

        /// <summary>
        /// 一時停止対象登録
        /// </summary>
        public void AddPauseTarget( PauseTarget target )
        {
            // The order of registration is the order in which PauseLateUpdate and ResumeLateUpdate
            // visit targets.
            pauseTargets_.Add( target );
        }

        /// <summary>
        /// 一時停止対象破棄
        /// </summary>
        public void RemovePauseTarget( PauseTarget target )
        {
            pauseTargets_.Remove( target );
        }

        /// <summary>
        /// ポーズ処理用、主にリジットボディーの制御のため
        /// </summary>
        public static void PauseLateUpdate( PauseAttribute attribute )
        {
            if ( SingletonMonoBehaviour<TimeManager>.Instance ) {
                // ポーズ
                for ( int ii = 0; ii < SingletonMonoBehaviour<TimeManager>.Instance.pauseTargets_.Count; ++ii ) {
                    // Every registered target receives the request, and each one compares it with
                    // its own attribute and ignores non-matching ones.
                    SingletonMonoBehaviour<TimeManager>.Instance.pauseTargets_[ii].Pause( attribute );
                }

                // 属性追加
                int src = (int)attribute;
                int dst = (int)SingletonMonoBehaviour<TimeManager>.Instance.pauseAttribute_;
                // Example: with System (1) already set, pausing User1 (16) stores 1 | 16 = 17.
                SingletonMonoBehaviour<TimeManager>.Instance.pauseAttribute_ = (PauseAttribute)( src | dst );
            }
        }

        /// <summary>
        /// リジュームの処理用
        /// </summary>
        public static void ResumeLateUpdate( PauseAttribute attribute )
        {
            if ( SingletonMonoBehaviour<TimeManager>.Instance ) {
                // ポーズ
                for ( int ii = 0; ii < SingletonMonoBehaviour<TimeManager>.Instance.pauseTargets_.Count; ++ii ) {
                    SingletonMonoBehaviour<TimeManager>.Instance.pauseTargets_[ii].Resume( attribute );
                }

                // 属性を除外
                int src = (int)attribute;
                int dst = (int)SingletonMonoBehaviour<TimeManager>.Instance.pauseAttribute_;
                // Example: resuming System from 17 stores ~1 & 17 = 16, leaving User1 paused.
                SingletonMonoBehaviour<TimeManager>.Instance.pauseAttribute_ = (PauseAttribute)( ~src & dst );
            }
        }

        /// <summary>
        /// ポーズ(外部から利用用)
        /// </summary>
        public static void Pause( PauseAttribute attribute )
        {
                if ( SingletonMonoBehaviour<TimeManager>.Instance ) {
            	// Queued rather than applied, so the pause takes effect in LateUpdate after this
            	// frame's Update calls.
            	LateTimeUpdater.PauseRequest request = new LateTimeUpdater.PauseRequest();
                request.Pause       = true;
                request.Attribute   = attribute;
                SingletonMonoBehaviour<TimeManager>.Instance.lateUpdater_.EnqueuePause( request );
                }
        }

        /// <summary>
        /// リジューム(外部から利用用)
        /// </summary>
        public static void Resume( PauseAttribute attribute )
        {
                if ( SingletonMonoBehaviour<TimeManager>.Instance ) {
            	LateTimeUpdater.PauseRequest request = new LateTimeUpdater.PauseRequest();
                request.Pause       = false;
                request.Attribute   = attribute;
                SingletonMonoBehaviour<TimeManager>.Instance.lateUpdater_.EnqueuePause( request );
                }
        }

        /// <summary>
        /// リジューム(全ポーズ対象)
        /// ポーズしているものを動き始めさせたいときに利用する
        /// </summary>
        public static void Resume()
        {
            if ( SingletonMonoBehaviour<TimeManager>.Instance ) {
                // Passes every bit currently set, so all paused attributes resume in the next
                // LateUpdate. A pause queued earlier in the same frame is not yet in these bits.
                Resume( SingletonMonoBehaviour<TimeManager>.Instance.pauseAttribute_ );
            }
        }

        /// <summary>
        /// ポーズ中か
        /// </summary>
        /// <param name="attribute">調べたい属性</param>
        /// <returns>ポーズ中ならtrue</returns>
        public static bool IsPause( PauseAttribute attribute )
        {
            if ( SingletonMonoBehaviour<TimeManager>.Instance ) {
                int src = (int)attribute;
                int dst = (int)SingletonMonoBehaviour<TimeManager>.Instance.pauseAttribute_;

                // True if any requested bit is set: IsPause(System | User1) with stored 16 is
                // true, and IsPause(None) is false.
                return ( ( src & dst ) == 0 ) ? false : true;
            }

            return false;
        }

        /// <summary>
        /// 経過時間
        /// </summary>
        public static float DeltaTime
        {
            get
            {
                float delta = 0.0f;
                // Without an instance the value comes straight from Unity, so callers still get a
                // delta before the manager exists.
                if ( SingletonMonoBehaviour<TimeManager>.ExistInstance() ) {
                    delta = SingletonMonoBehaviour<TimeManager>.Instance.deltaTime_;
                } else {
                    delta = UnityEngine.Time.deltaTime;
                }

                return delta;
            }
        }

        /// <summary>
        /// 一定間隔経過時間
        /// </summary>
        public static float FixedDeltaTime
        {
            get
            {
                float delta = 0.0f;
                if ( SingletonMonoBehaviour<TimeManager>.ExistInstance() ) {
                    delta = SingletonMonoBehaviour<TimeManager>.Instance.fixedDeltaTime_;
                } else {
                    delta = UnityEngine.Time.fixedDeltaTime;
                }

                return delta;
            }
        }

        /// <summary>
        /// 現在の時間
        /// </summary>
        public static float Time
        {
            get
            {
                // Not cached and not affected by pauses.
                return UnityEngine.Time.time;
            }
        }

        /// <summary>
        /// 経過時間
        /// </summary>
        private float deltaTime_ = 0.0f;
        /// <summary>
        /// 一定間隔経過時間
        /// </summary>
        private float fixedDeltaTime_ = 0.0f;
        /// <summary>
        /// ポーズする属性、複数のポーズが重なるときは
        /// ビットフィールドを利用して1追加
        /// </summary>
        private PauseAttribute pauseAttribute_ = PauseAttribute.None;
        /// <summary>
        /// Update後に限って一時停止するために使う
        /// </summary>
        private LateTimeUpdater lateUpdater_ = null;
        /// <summary>
        /// 時間制御可能なオブジェクトリスト
        /// </summary>
        private List<PauseTarget> pauseTargets_ = new List<PauseTarget>( 64 );
    }
}
