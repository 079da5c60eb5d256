/*
 * Plays the game-over sequence. On enable it plays the death sound, shows the game-over panel,
 * sets the in-game BBA position to 0 and starts the panel's fade-in. UpdateState waits for the
 * blackout and then tells the race to apply the game-over state. When the game-over animation
 * ends, it fades out both the panel and the in-game UI and, once the panel finishes, picks the
 * next state. BranchNextState goes to Continue only if the run has not continued yet and the saved
 * coins plus any pending ad reward cover the continue cost; otherwise it goes to Result.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class GameOverState : SceneState
    {
        /// <summary>
        /// ゲームオーバー状態Object
        /// </summary>
        [SerializeField]
        GameObject content_;
        /// <summary>
        /// Taken from content_ in InitializeState.
        /// </summary>
        protected ContentGameOverController gameOverController_;

        /// <summary>
        /// Ingameのコンテンツ
        /// </summary>
        [SerializeField]
        GameObject contentIngame_;
        protected ContentIngameController ingameController_;

        /// <summary>
        /// 状態
        /// </summary>
        public enum SubState
        {
            WaitBlackOut,                       //BlackOutするのを待つ
            WaitFinishGameOverAnime,            //GameOverのアニメが終わるのを待つ
            WaitFinish,                         //動作終了待ち
        }

        /// <summary>
        /// 状態
        /// </summary>
        SubState subState_;

        /// <summary>
        /// IDの取得
        /// </summary>
        /// <returns>ID</returns>
        public override int GetId()
        {
            return (int)RaceController.StateId.GameOver;
        }

        /// <summary>
        /// 各状態独自の初期化処理
        /// </summary>
        protected override void InitializeState()
        {
            // 自分の内部に持っているオブジェクトのコンポーネントの取得には
            // GetComponentInChildren() ではなく 直接のGetComponent()を推奨する。
            gameOverController_ = this.content_.GetComponent<ContentGameOverController>();
            ingameController_ = contentIngame_.GetComponent<ContentIngameController>();
        }

        /// <summary>
        /// 有効時の処理
        /// </summary>
        protected override void OnEnableState()
        {
            //ゲームオーバー音の再生
            AudioManager.PlaySe(AudioIndex.Se.Dead, 0.0f, false);

            // コンテンツ有効化
            content_.SetActive(true);

            // ingameの終了処理
            if (ingameController_ != null)
            {
                // BBAを停止して現在のスコアに加算するための再計算の位置にいてもらう
                // ゲームオーバーになった瞬間にBBAは押しつぶされるので、位置は強制的に終端とする pos = 0.0f;
                ingameController_.UpdateBbaPosition(0.0f);
            }


            // そして継続演出
            // ゲームオーバーUIに傷がつく演出
            gameOverController_.FadeIn();
            gameOverController_.ContentStart();

            // サブステートの初期化
            subState_ = SubState.WaitBlackOut;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void UpdateState()
        {
            // サブステート遷移
            switch (subState_)
            {
                case SubState.WaitBlackOut:     //ブラックアウトするのを待つ
                    // ApplyGameOverState runs only once, on the first frame the panel reports
                    // BlackOut, because the sub-state advances right after it.
                    if (gameOverController_.BlackOut)
                    {
                        ApplyGameOverState();
                        //画面が暗くなったら、ゲームオーバー演出を開始する
                        subState_ = SubState.WaitFinishGameOverAnime;
                    }
                    break;
                case SubState.WaitFinishGameOverAnime:          //ゲームオーバー演出が終わるのを待つ
                    // The quiet sound and both fade-outs start together once the game-over
                    // animation reports it is done.
                    if (gameOverController_.FinishGameOver)
                    {
                        // サウンドの減衰
                        AudioManager.PlaySe(AudioIndex.Se.Quiet, 0.0f, false);
                        //ゲームオーバー演出が終わったら、フェードアウト
                        gameOverController_.FadeOut();
                        //Ingameの破壊
                        ingameController_.FadeOut();

                        subState_ = SubState.WaitFinish;
                    }
                    break;
                case SubState.WaitFinish:                       //動作完了待ち
                    // w8 terminate
                    if (gameOverController_.Finish)
                    {
                        // The next state is chosen on the frame the panel reports Finish, and the
                        // panel is hidden on that same frame.
                        BranchNextState();
                        content_.SetActive(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// 無効時の処理
        /// </summary>
        protected override void OnDisableState()
        {
            // 一応明示的に
            if (content_ != null)
            {
                // The in-game content is hidden as well, but only when content_ is set.
                content_.SetActive(false);
                contentIngame_.SetActive(false);
            }
        }

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        protected override void OnDestroyState()
        {
        }

        void ApplyGameOverState()
        {
            RaceController race = Controller as RaceController;
            race.RaceEventRaceiver.ApplyGameOverState();
        }

        void BranchNextState()
        {
            // Stays 0 unless the ad offer is visible, so an ad reward counts toward continuing
            // only when the player can still watch the ad.
            int adsValue = 0;
            if (Singleton<RaceData>.Instance.Status.IsVisibleAds)
            {
                // 広告再生可能
                ApplicationManager app = ApplicationManager.Instance;
                ApplicationData appData = app.AppData;
                MasterTableObject master = MasterTableObject.Instance;
                adsValue = appData.GetRewardValue(master.Race.MovieRewardId, master);
            }

            // For example, a cost of 100, 70 saved coins and a visible ad worth 50 give 120, which
            // covers the cost, so Continue is offered even though the coins alone fall short.
            bool canContinue = MasterTableObject.Instance.Race.ContinueCoin <= ApplicationManager.Instance.AppData.CoinNum + adsValue;
            // A run whose RaceData reports Continued goes to Result no matter how many coins are
            // held.
            if (!(Singleton<RaceData>.Instance.Continued) && canContinue)
            {
                // 継続可能なら継続に遷移
                this.SetNextState<RaceController.StateId>(RaceController.StateId.Continue);
            }
            else
            {
                // 継続不可能なのでリザルトに遷移
                this.SetNextState<RaceController.StateId>(RaceController.StateId.Result);
            }
        }
    }
}
