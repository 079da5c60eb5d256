/*
 * Switches input handling for its GameObject off and back on for InputManager. Disable deactivates
 * the object, then disables and remembers the components returned by the overridable
 * GetComponents. Enable reactivates the object and re-enables exactly those components. On Start
 * the target registers with an existing manager and adopts its current state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DRATERIA
{
    public class InputTarget : MonoBehaviour
    {
        /// <summary>
        /// 制御するコンポーネント
        /// </summary>
        MonoBehaviour[] behaviours_ = null;

        /// <summary>
        /// 開始
        /// </summary>
        void Start()
        {
            var manager = SingletonMonoBehaviour<InputManager>.Instance;
            if ( manager ) {
                manager.AddTarget( this );

                if ( InputManager.Enabled ) {
                    Enable();
                } else {
                    Disable();
                }
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        void OnDestroy()
        {
            if ( SingletonMonoBehaviour<InputManager>.ExistInstance() ) {
                SingletonMonoBehaviour<InputManager>.Instance.RemoveTarget( this );
            }
        }

        /// <summary>
        /// 操作を無効にする
        /// </summary>
        public void Disable()
        {
            // activeSelf serves as the state flag. An object already deactivated elsewhere is
            // treated as disabled, and Enable will then activate it.
            if ( !gameObject.activeSelf ) {
                return;
            }

            // 非アクティブ
            gameObject.SetActive( false );

            // 制御対象のコンポーネント取得
            behaviours_ = GetComponents();

            // コンポーネント取得
            if ( behaviours_ != null ) {
                // 操作を無効に
                foreach ( var behaviour in behaviours_ ) {
                    behaviour.enabled = false;
                }
            }
        }

        /// <summary>
        /// 操作開始する
        /// </summary>
        public void Enable()
        {
            if ( gameObject.activeSelf ) {
                return;
            }

            // アクティブ
            gameObject.SetActive( true );

            // 制御するコンポーネントがあれば
            if ( behaviours_ != null ) {
                // 操作開始する
                foreach ( var behaviour in behaviours_ ) {
                    behaviour.enabled = true;
                }

                // 配列破棄
                behaviours_ = null;
            }
        }

        /// <summary>
        /// 操作をコントロールするコンポーネントを取得する処理
        /// </summary>
        /// <returns>
        /// 操作コンポーネント
        /// </returns>
        public virtual MonoBehaviour[] GetComponents()
        {
            // The base version returns null, so only the GameObject is toggled. Derived classes
            // return the components to switch.
            return null;
        }
    }
}
