/*
 * Lets a GameObject hierarchy be frozen and restored by TimeManager for matching pause attributes.
 * A target registers on Start. On Pause, if its serialized attribute shares a bit with the
 * request, it disables the enabled Behaviours in its hierarchy, except UI graphics, cameras, audio
 * listeners, canvas groups, projectors and anything CheckComponentEx accepts. It also saves the
 * velocities of awake rigidbodies and puts them to sleep. Resume reverses this from the saved
 * arrays and clears them; a non-null behaviours_ marks the paused state.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DRATERIA
{
    /// <summary>
    /// 一時停止対象に継承させる
    /// </summary>
    public class PauseTarget : MonoBehaviour
    {
        /// <summary>
        /// RigidBody用の格納用
        /// </summary>
        private struct RigidbodyData
        {
            /// <summary>
            /// Saved because Sleep stops the body; Resume writes these back.
            /// </summary>
            public Vector3 Velocity { get; set; }
            public Vector3 AngularVelocity { get; set; }
        }

        /// <summary>
        /// 開始
        /// </summary>
        void Start()
        {
            TimeManager manager = SingletonMonoBehaviour<TimeManager>.Instance;
            if ( manager ) {
                manager.AddPauseTarget( this );
            }
        }
        
        /// <summary>
        /// コンポーネントのチェック
        /// </summary>
        /// <returns>続行する場合はtrue</returns>
        protected bool CheckComponent<TypeComponent>( Component component )
            where TypeComponent : Component
        {
            var derivedComponent = component as TypeComponent;

            // True when the component is TypeComponent or derives from it.
            return ( derivedComponent != null );
        }
        
        /// <summary>
        /// コンポーネントのチェック拡張用
        /// </summary>
        protected virtual bool CheckComponentEx( Component component )
        {
            // Override to return true for further component types that should stay enabled during
            // a pause.
            return false;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        void OnDestroy()
        {
            if ( SingletonMonoBehaviour<TimeManager>.ExistInstance() ) {
                var manager = SingletonMonoBehaviour<TimeManager>.Instance;
                manager.RemovePauseTarget( this );
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Pause( TimeManager.PauseAttribute attribute )
        {
            // 既にポーズ状態なら停止しない
            if ( behaviours_ != null ) {
                // A second Pause while paused is ignored, so the first snapshot of components and
                // velocities is kept.
                return;
            }

            // 自身の属性がポーズ属性に一致していなければここで終了
            if ( CheckAttribute( attribute ) == false ) {
                return;
            }

            // 無効にする対象のコンポーネントを取得
            behaviours_ = GetComponentsInChildren<Behaviour>();
            // 無効コンポーネントを選別
            var selected = new List<Behaviour>( behaviours_.Length );
            // GetComponentsInChildren skips inactive children by default, so their components are
            // not captured. This PauseTarget is itself an enabled Behaviour and is disabled too.
            // TimeManager still reaches Resume because it calls it directly.
            for ( int ii = 0; ii < behaviours_.Length; ++ii ) {
                var component = behaviours_[ii];

                // 有効状態になっているオブジェクトのみ
                if ( component.enabled == false ) {
                    // Components already off are left out, so Resume does not turn on something
                    // that was disabled before the pause.
                    continue;
                }

                // UI系なら戻る
                if ( CheckComponent<Graphic>( component ) ) {
                    continue;
                }

                // カメラ
                if ( CheckComponent<Camera>( component ) ) {
                    continue;
                }

                // オーディオリ
                if ( CheckComponent<AudioListener>( component ) ) {
                    continue;
                }

                // CanvasGroup
                if ( CheckComponent<CanvasGroup>( component ) ) {
                    continue;
                }

                // Projector
                if ( CheckComponent<Projector>( component ) ) {
                    continue;
                }

                // チェックの拡張用
                if ( CheckComponentEx( component ) ) {
                    continue;
                }

                selected.Add( component );
            }
            behaviours_ = selected.ToArray();

            // すべての処理を無効にする
            foreach ( Behaviour beh in behaviours_ ) {
                beh.enabled = false;
            }

            // 停止する対象のリギッドボディを取得
            rigidbodies_ =
            Array.FindAll( GetComponentsInChildren<Rigidbody>(), obj => obj.IsSleeping() == false );
            // Only awake bodies are captured, so sleeping ones stay asleep after Resume. Indexes
            // in rigidbodies_ and rigidbodieDatas_ correspond.
            rigidbodieDatas_ = new RigidbodyData[rigidbodies_.Length];
            for ( int ii = 0; ii < rigidbodies_.Length; ++ii ) {
                rigidbodieDatas_[ii].Velocity = rigidbodies_[ii].velocity;
                rigidbodieDatas_[ii].AngularVelocity = rigidbodies_[ii].angularVelocity;
                rigidbodies_[ii].Sleep();
            }

            // 拡張用
            PauseEx();
        }

        /// <summary>
        /// ポーズ拡張用
        /// </summary>
        protected virtual void PauseEx()
        {

        }

        /// <summary>
        /// 再開
        /// </summary>
        public void Resume( TimeManager.PauseAttribute attribute )
        {
            // ポーズ状態でないなら再開しない
            if ( behaviours_ == null ) {
                return;
            }

            // 自身の属性がポーズ属性に一致していなければここで終了
            if ( CheckAttribute( attribute ) == false ) {
                return;
            }

            // Runs before anything is re-enabled, mirroring PauseEx, which runs after everything
            // has been stopped.
            ResumeEx();

            foreach ( Behaviour beh in behaviours_ ) {
                // Components destroyed while paused compare equal to null through Unity's
                // overloaded operator and are skipped.
                if ( beh != null ) {
                    beh.enabled = true;
                }
            }

            for ( int ii = 0; ii < rigidbodies_.Length; ++ii ) {
                if ( !rigidbodies_[ii] ) {
                    continue;
                }

                // The body is woken before its saved velocity and angular velocity are restored,
                // so it carries on moving as before the pause.
                rigidbodies_[ii].WakeUp();
                rigidbodies_[ii].velocity = rigidbodieDatas_[ii].Velocity;
                rigidbodies_[ii].angularVelocity = rigidbodieDatas_[ii].AngularVelocity;
            }

            // Clearing behaviours_ marks the target as not paused, which allows the next Pause.
            behaviours_         = null;
            rigidbodies_        = null;
            rigidbodieDatas_    = null;
        }

        /// <summary>
        /// 再開拡張用
        /// </summary>
        protected virtual void ResumeEx()
        {

        }

        /// <summary>
        /// 属性の一致確認、自分の持つ属性がattributeとmatchし、属性に引っかかるか
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns>true ; 一致</returns>
        private bool CheckAttribute( TimeManager.PauseAttribute attribute )
        {
            int src = (int)attribute;
            int dst = (int)this.attribute_;

            // Example: attribute_ User1 (16) and a request of System|User1 (17) give 17 & 16 = 16,
            // a match. The default None (0) matches no request, so such a target does not pause.
            if ( ( src & dst ) == 0 ) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 一時停止属性
        /// </summary>
        [SerializeField]
        private TimeManager.PauseAttribute attribute_ = TimeManager.PauseAttribute.None;

        /// <summary>
        /// ポーズしているとき、ポーズを解除するオブジェクト
        /// </summary>
        Behaviour[] behaviours_ = null;
        /// <summary>
        /// ポーズしているとき、ポーズを解除するRigidbody
        /// </summary>
        Rigidbody[] rigidbodies_ = null;
        /// <summary>
        /// ポーズしているとき、ポーズを解除するrigidbodyのデータ、解除に必要
        /// </summary>
        private RigidbodyData[] rigidbodieDatas_ = null;
    }
}
