/*
 * Keeps one global input on/off state and applies it to registered InputTarget components. Targets
 * add themselves on Start and remove themselves on destroy. SetEnabled, also reachable through the
 * static Enabled property, calls Enable or Disable on every registered target when the state
 * actually changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRATERIA
{
    public class InputManager
        : SingletonMonoBehaviour<InputManager>, ISystem
    {
        /// <summary>
        /// 入力制御
        /// </summary>
        private bool disabled_ = false;

        /// <summary>
        /// 入力制御対象リスト
        /// </summary>
        private List<InputTarget> targets_ = new List<InputTarget>( 4 );

        /// <summary>
        /// 初期化しているか
        /// </summary>
        /// <returns>true: 初期化済み</returns>
        public bool IsInitialized()
        {
            return CheckInstance();
        }

        /// <summary>
        /// 有効、無効設定
        /// </summary>
        public void SetEnabled( bool flag )
        {
            // Returns when the stored state already matches. For example, disabled_ false with
            // flag true means input is already enabled, so nothing is re-applied.
            if ( disabled_ != flag ) {
                return;
            }

            if ( flag == true ) {
                foreach ( var target in targets_ ) {
                    target.Enable();
                }
            } else {
                foreach ( var target in targets_ ) {
                    target.Disable();
                }
            }

            disabled_ = !flag;
        }

        /// <summary>
        /// 有効、無効値設定
        /// </summary>
        public static bool Enabled
        {
            get
            {
                if ( SingletonMonoBehaviour<InputManager>.Instance ) {
                    return !SingletonMonoBehaviour<InputManager>.Instance.disabled_;
                }

                // With no instance, input counts as enabled and the setter below does nothing.
                return true;
            }

            set
            {
                if ( SingletonMonoBehaviour<InputManager>.Instance ) {
                    SingletonMonoBehaviour<InputManager>.Instance.SetEnabled( value );
                }
            }
        }

        /// <summary>
        /// ターゲットを追加
        /// </summary>
        public void AddTarget( InputTarget target )
        {
            targets_.Add( target );
        }

        /// <summary>
        /// ターゲットを除去
        /// </summary>
        public void RemoveTarget( InputTarget target )
        {
            targets_.Remove( target );
        }
    }
}
