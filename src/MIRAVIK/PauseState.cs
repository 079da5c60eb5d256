/*
 * Shows the pause panel over the race. On enable it activates and fades in the panel and calls
 * DisableContent on the panel's controller. UpdateState waits for the controller's Finish and then
 * moves to nextState_. PressIngameButton fades the panel out and sets nextState_ to the race's
 * PauseBackStateId, while PressMenuSceneButton requests the menu scene starting at stage select.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class PauseState : SceneState
    {
        #region SerializeField
        /// <summary>
        /// ポーズ状態Object
        /// </summary>
        [SerializeField]
        protected GameObject content_;
        #endregion
        /// <summary>
        /// Set by PressIngameButton; UpdateState moves to it as soon as the panel reports Finish.
        /// </summary>
        protected RaceController.StateId nextState_;
        protected ContentController contentController_;

        /// <summary>
        /// 状態ID取得
        /// </summary>
        /// <returns>状態ID</returns>
        public override int GetId()
        {
            return (int)RaceController.StateId.Pause;
        }

        /// <summary>
        /// 各状態独自の初期化処理
        /// メモリリーク防止のためにControllerを明示的に指定する（Controllerが指定されていない場合に負荷有り）
        /// </summary>
        protected override void InitializeState()
        {
            // 自分の内部に持っているオブジェクトのコンポーネントの取得には
            // GetComponentInChildren() ではなく 直接のGetComponent()を推奨する。
            contentController_ = this.content_.GetComponent<ContentController>();
        }

        /// <summary>
        /// 有効時の処理
        /// </summary>
        protected override void OnEnableState()
        {
            // ポーズコンテンツ
            if (content_ != null)
            {
                // コンテンツ有効化
                content_.SetActive(true);

                contentController_.FadeIn();
                contentController_.ContentStart();

                // Ingameを止める
                contentController_.DisableContent();
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void UpdateState()
        {
            // Checked every frame; the move happens only once the fade-out started by a button
            // ends in Finish.
            if (contentController_.Finish)
            {
                SetNextState<RaceController.StateId>(nextState_);
            }
        }

        /// <summary>
        /// 無効時の処理
        /// </summary>
	    protected override void OnDisableState()
        {
            if (content_ != null)
            {
                content_.SetActive(false);
            }
        }

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        protected override void OnDestroyState()
        {
        }

        /// <summary>
        /// IngameにもどるボタンをTouchしたら呼ばれる
        /// </summary>
        public void PressIngameButton()
        {
            AudioManager.PlaySe(AudioIndex.Se.Decision, 0.0f, false);

            contentController_.FadeOut();
            // The destination comes from the race controller, not from this state.
            nextState_ = RaceController.Instance.PauseBackStateId;
        }

        /// <summary>
        /// メニューシーンに戻るボタンをTouchしたら呼ばれる
        /// </summary>
        public void PressMenuSceneButton()
        {
            ApplicationManager.Instance.Work.MenuStartState = MenuController.StateId.StageSelect;
            // No state change is made here: the menu's starting state is set before the scene
            // change is requested, and the panel controller is disabled if present.
            Controller.SetNextScene(SceneIndex.Menu/*HomeSceneIndex*/);

            if (contentController_ != null)
            {
                contentController_.DisableContent();
            }

            AudioManager.PlaySe(AudioIndex.Se.Retire, 0.0f, false);
        }
    }
}
