/*
 * Plays the ready animation that leads into in-game play. On a return from Pause, entry resumes
 * time and re-enables the content. If the in-game controller already reports Finish, it restarts
 * the content and plays ContinueAnimation; otherwise it plays the normal start animation. Each
 * frame it advances the animation, and once StartAnimeFinish is set it moves to Ingame, tells the
 * race ingame has started and enables the dash button.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class ReadyState : SceneState
    {
        /// <summary>
        /// Ingameに必要なオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject content_;
        ContentIngameController ingameController_;
        /// <summary>
        /// Set by SetPauseState and cleared on the next entry, so the return skips the animation
        /// setup.
        /// </summary>
        bool paused_;

        /// <summary>
        /// 状態ID取得
        /// </summary>
        /// <returns>状態ID</returns>
        public override int GetId()
        {
            return (int)RaceController.StateId.Ready;
        }

        /// <summary>
        /// 各状態独自の初期化処理
        /// </summary>
        protected override void InitializeState()
        {
            ingameController_ = content_.GetComponent<ContentIngameController>();
        }

        /// <summary>
        /// 有効時の処理
        /// </summary>
        protected override void OnEnableState()
        {
            if (paused_)
            {
                // ゲームを進める
                TimeManager.Resume(Pause.Ingame);
                ingameController_.EnableContent();

                paused_ = false;
            }
            else if (ingameController_.Finish)
            {
                // オブジェクト有効化
                content_.SetActive(true);

                // もし、コンティニュー画面裏から戻ってきた場合は
                // まだ止めてたコンテンツを動かしてリセット演出から始める
                ingameController_.DisableContent();

                // アニメーション開始
                ingameController_.ContentStart();
                ingameController_.ContinueAnimation();
            }
            else
            {
                ingameController_.StartAnimation();
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void UpdateState()
        {
            ingameController_.AnimationUpdate();

            // もし、演出が終わっているなら、
            if (ingameController_.StartAnimeFinish)
            {
                // The next state is set first, and StartIngameState and EnableDashButton follow on
                // the same frame.
                this.SetNextState<RaceController.StateId>(RaceController.StateId.Ingame);

                RaceController race = Controller as RaceController;
                race.RaceEventRaceiver.StartIngameState();
                ingameController_.EnableDashButton();
            }
            // 演出がまだ終わっていない状態でやめようとした時
            else if (ApplicationManager.TrgBackKey)
            {
                RaceController.Instance.OnPauseEvent();
            }
        }

        /// <summary>
        /// 無効時の処理
        /// </summary>
        protected override void OnDisableState()
        {
        }

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        protected override void OnDestroyState()
        {
        }

        /// <summary>
        /// ポーズ状態に遷移する
        /// </summary>
        public void SetPauseState()
        {
            ingameController_.DisableContent();
            this.SetNextState<RaceController.StateId>(RaceController.StateId.Pause);
            // paused_ is read only on the next OnEnableState, after Pause hands control back.
            paused_ = true;
        }
    }
}
