/*
 * Defers pause and resume requests to LateUpdate. TimeManager.Pause and Resume enqueue a
 * PauseRequest here, and LateUpdate drains the queue in arrival order, applying each through
 * TimeManager.PauseLateUpdate or ResumeLateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRATERIA
{
    /// <summary>
    /// 遅いタイミングでの一時停止、再開用
    /// </summary>
    public class LateTimeUpdater : MonoBehaviour
    {
        /// <summary>
        /// ポーズ要求
        /// </summary>
        public struct PauseRequest
        {
            /// <summary>
            /// ポーズ要求
            /// </summary>
            public bool Pause { get; set; }

            /// <summary>
            /// ポーズしたい属性
            /// </summary>
            public TimeManager.PauseAttribute Attribute { get; set; }
        }

        /// <summary>
        /// 更新後処理
        /// </summary>
        private void LateUpdate()
        {
            // Requests made during this frame's Update calls are applied here, after those
            // updates, and the queue is emptied in one pass.
            while ( 0 < pauseRequests_.Count ) {
                PauseRequest request = pauseRequests_.Dequeue();
                if ( request.Pause ) {
                    TimeManager.PauseLateUpdate( request.Attribute );
                } else {
                    TimeManager.ResumeLateUpdate( request.Attribute );
                }
            }
        }

        /// <summary>
        /// ポーズ要求を積む
        /// </summary>
        public void EnqueuePause( PauseRequest request )
        {
            pauseRequests_.Enqueue( request );
        }

        /// <summary>
        /// ポーズ要求キュー
        /// </summary>
        private Queue<PauseRequest> pauseRequests_ = new Queue<PauseRequest>();
    }
}
