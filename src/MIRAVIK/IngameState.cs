/*
 * Drives the running part of a race. Each frame it updates the rule manager and then does one of
 * three things: it moves to GameOver on a failed result, raises a pause on the back key, or else
 * advances the race clock. After that it refreshes the in-game UI from RaceData. The refresh maps
 * the BBA distance onto gauges, darkens the screen and raises BGM pitch inside the alert band, and
 * updates the mileage and score counters at most once per mileageUpdateInterval_. The using_ flag
 * separates a fresh start (StartState) from a return after Pause (ReturnState); SetGameOverState
 * clears it so the next run starts fresh.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class IngameState : SceneState
    {
        /// <summary>
        /// Ingameに必要なオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject content_;
        /// <summary>
        /// Taken from content_ in InitializeState, which also enables the component.
        /// </summary>
        private ContentIngameController ingameController_;

        /// <summary>
        /// 使われた回数を計測するBool（Ready -> Ingame, Pause -> Ingame）
        /// </summary>
        bool using_;

        /// <summary>
        /// アラートかどうかを判定するフラグ
        /// </summary>
        bool isAlert_;

        /// <summary>
        /// 何秒で処理を更新するか
        /// </summary>
        [SerializeField]
        [Tooltip("何秒で処理を更新するか")]
        private float mileageUpdateInterval_;

        /// <summary>
        /// mileageの更新に使う予定のカウント
        /// </summary>
        float waitTime_;

        /// <summary>
        /// pitchを上げるときの最大値
        /// </summary>
        [SerializeField]
        float pitchMax_ = 0.3f;

        /// <summary>
        /// 状態ID取得
        /// </summary>
        /// <returns>状態ID</returns>
        public override int GetId()
        {
            return (int)RaceController.StateId.Ingame;
        }

        /// <summary>
        /// 各状態独自の初期化処理
        /// </summary>
        protected override void InitializeState()
        {
            //Ingameのオブジェクト
            this.ingameController_ = content_.GetComponent<ContentIngameController>();
            ingameController_.enabled = true;
        }

        /// <summary>
        /// 有効時の処理
        /// </summary>
        protected override void OnEnableState()
        {
            // using_ is true only after an earlier entry that has not ended in game over, so a
            // return from Pause skips the counter and high-score setup.
            if (this.using_)            //ステージ開始時は処理（ただし、RestartStateから戻ってきた時の例外あり）
            {
                ReturnState();
            }
            else                        //ステート開始時は処理
            {
                StartState();
            }
            using_ = true;


            // Restarts the mileage throttle, so the first counter update after any entry waits a
            // full interval.
            waitTime_ = 0.0f;
        }

        protected override void UpdateState()
        {
            // ルールを更新
            Singleton<RuleManager>.Instance.Update();

            // if game now
            var ruleManager = Singleton<RuleManager>.Instance;
            // Once the rule has finished, the clock stops advancing and the back key is ignored; a
            // Success result leaves the state unchanged, and only Failed moves on.
            if (ruleManager.Finished)
            {
                switch (ruleManager.GetResult())
                {
                    case Rule.Result.Failed:
                        // トリガーを設定してゲームオーバーに遷移
                        SetGameOverState();
                        break;
                    case Rule.Result.Success:
                        break;
                }
            }
            else if (ApplicationManager.TrgBackKey)
            {
                // ポーズ
                RaceController.Instance.OnPauseEvent();
            }
            else
            {
                // 累積時間カウント関係
                RaceData.RaceStatus status = Singleton<RaceData>.Instance.Status;
                // Time advances only on frames that neither finish the rule nor take the back key.
                status.AdvanceTime();
            }
            //表示の更新
            UpdateUI();
        }

        /// <summary>
        /// 無効時の処理
        /// </summary>
        protected override void OnDisableState()
        {
            //最後にNaNになった値を削除するため、
            //ゲームオーバー状態に移る時とポーズ状態に移る時に演出を終了させる
            if (ingameController_.Mileage
                && ingameController_.Mileage.ValueSubState != BitmapDigit.SubState.Using)
            {
                // Each counter not in its Using sub-state is terminated here; the same test
                // repeats for score, high score, coin and combo.
                ingameController_.Mileage.Terminate();
            }
            if (ingameController_.Score
                && ingameController_.Score.ValueSubState != BitmapDigit.SubState.Using)
            {
                ingameController_.Score.Terminate();
            }
            if (ingameController_.HighScore
                && ingameController_.HighScore.ValueSubState != BitmapDigit.SubState.Using)
            {
                ingameController_.HighScore.Terminate();
            }
            if (ingameController_.Coin
                && ingameController_.Coin.ValueSubState != BitmapDigit.SubState.Using)
            {
                ingameController_.Coin.Terminate();
            }
            if (ingameController_.Combo
                && ingameController_.Combo.ValueSubState != BitmapDigit.SubState.Using)
            {
                ingameController_.Combo.Terminate();
            }
        }

        /// <summary>
        /// オブジェクトの開始処理
        /// </summary>
        private void StartState()
        {
            // Fresh start only: resets the alert visuals, enables the content and calls
            // ArrivalAgainValue on all five counters, before the start mileage and stored high
            // score are taken.
            ingameController_.AlertInitialize();
            ingameController_.EnableContent();

            //表示の更新を反映させる
            ingameController_.Mileage.ArrivalAgainValue();
            ingameController_.Score.ArrivalAgainValue();
            ingameController_.HighScore.ArrivalAgainValue();
            ingameController_.Coin.ArrivalAgainValue();
            ingameController_.Combo.ArrivalAgainValue();

            // スタート位置を記憶
            Singleton<RaceData>.Instance.Status.SetStartMileage();

            // ハイスコアの取得
            ingameController_.HighScore.Value = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.GetHighScore(SingletonMonoBehaviour<ApplicationManager>.Instance.Work.SelectedStageType);

            // うるさい間は、もう一度うるさくさせる
            isAlert_ = false;
        }

        /// <summary>
        /// ステートのリスタート処理
        /// </summary>
        private void ReturnState()
        {
            // ゲームを進める
            TimeManager.Resume(Pause.Ingame);

            // オブジェクト有効化
            ingameController_.EnableContent();
        }

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        protected override void OnDestroyState()
        {
            // TimeManager生成前に([1]ステート開始時にTimeManager生成に依存)
            // TimeManagerを参照してしまう可能性があり、
            // NullReferenceExceptionが発生する場合があるのでExistInstance()で存在チェック
            if (SingletonMonoBehaviour<TimeManager>.ExistInstance() && TimeManager.IsPause(Pause.Ingame))
            {
                // ゲームを進める
                TimeManager.Resume(Pause.Ingame);
            }
        }

        /// <summary>
        /// Hides in-game content before moving to Pause; using_ stays true, so re-entry takes the
        /// ReturnState path.
        /// </summary>
        public void SetPauseState()
        {
            ingameController_.DisableContent();
            this.SetNextState<RaceController.StateId>(RaceController.StateId.Pause);
        }

        /// <summary>
        /// Clearing using_ makes the next entry run StartState as for a new run;
        /// IngameFinish(false) is reported to the race before the state changes.
        /// </summary>
        public void SetGameOverState()
        {
            using_ = false;
            ingameController_.DisableContent();
            RaceController.Instance.RaceEventRaceiver.IngameFinish(false);
            this.SetNextState<RaceController.StateId>(RaceController.StateId.GameOver);
        }
        /// <summary>
        /// UIの更新
        /// </summary>
        void UpdateUI()
        {
            // ゲージ系
            ingameController_.Gauge = Singleton<RaceData>.Instance.Status.BBADistance / Singleton<RaceData>.Instance.Status.BBADistanceMax;
            // Gauge is BBADistance over BBADistanceMax, and DarkGauge is the share of the maximum
            // that lies beyond BBADistanceLimit.
            ingameController_.DarkGauge = 1.0f - (Singleton<RaceData>.Instance.Status.BBADistanceLimit / Singleton<RaceData>.Instance.Status.BBADistanceMax);
            if (!(Singleton<RuleManager>.Instance.Finished))
            {
                // The BBA marker follows 1 minus the gauge only while the rule is running; after
                // it finishes, GameOverState places the marker at 0.
                ingameController_.UpdateBbaPosition(1.0f - (Singleton<RaceData>.Instance.Status.BBADistance / Singleton<RaceData>.Instance.Status.BBADistanceMax));
            }

            // ２段階で画面が暗くなる
            if (Singleton<RaceData>.Instance.Status.IsAlert())
            {
                // 赤に近づいていることを表示（決められた演出）
                if (Singleton<RaceData>.Instance.Status.BBADistance < Singleton<RaceData>.Instance.Status.StrongAlertDistance)
                {
                    // Inside StrongAlertDistance the overlay and the pitch are held at their
                    // maximum values.
                    ingameController_.AlertCanvas = 1.0f;

                    // BGM早くしちゃう(ここにpitchMaxを足す)
                    AudioManager.Instance.SetBGMPitch(1 + pitchMax_);
                }
                else
                {
                    float dis = Singleton<RaceData>.Instance.Status.BBADistance - Singleton<RaceData>.Instance.Status.StrongAlertDistance;
                    float disMax = Singleton<RaceData>.Instance.Status.AlertDistance - Singleton<RaceData>.Instance.Status.StrongAlertDistance;

                    // 残りゲージの割合に合わせて暗くする
                    ingameController_.AlertCanvas = 1.0f - (dis / disMax);

                    // BGM早くする(ここにpitchMaxを足す)
                    AudioManager.Instance.SetBGMPitch(1 + pitchMax_ * (1.0f - (dis / disMax)));
                }

                // アラート演出への移行
                if (!isAlert_)
                {
                    // The alert sound plays once on entering the alert band; isAlert_ stays set
                    // until IsAlert turns false.
                    AudioManager.PlaySe(AudioIndex.Se.Alert, 0.0f, false);

                    isAlert_ = true;
                }
            }
            else
            {
                if (isAlert_)
                {
                    isAlert_ = false;

                    // The alert's dark overlay and fast music end with it.
                    ingameController_.AlertCanvas = 0.0f;
                    // Leaving the alert band clears the overlay and restores normal pitch, only on
                    // the frame isAlert_ switches off.
                    AudioManager.Instance.SetBGMPitch(1.0f);
                }
            }

            //更新間隔に指定した秒が経過したときに文字の演出を開始する
            waitTime_ += TimeManager.DeltaTime;
            // The interval is subtracted rather than reset, so leftover time carries over; for
            // example, an interval of 0.5 with waitTime_ at 0.6 leaves 0.1.
            if (waitTime_ > mileageUpdateInterval_)
            {
                waitTime_ -= mileageUpdateInterval_;

                ingameController_.Mileage.Value = (int)Singleton<RaceData>.Instance.Status.Mileage;
                ingameController_.Score.Value = Singleton<RaceData>.Instance.Status.Score;

                // スコアによるハイスコアの更新
                if (ingameController_.Score.Value > ingameController_.HighScore.Value)
                {
                    // The shown high score follows the score upward at each counter update; the
                    // saved high score is not changed here.
                    ingameController_.HighScore.Value = ingameController_.Score.Value;
                }
            }

            //常に表示が変化するのでnowCoin_を更新する
            ingameController_.Coin.Value = Singleton<RaceData>.Instance.Status.Coin;

            //狼がルール表示していたマイルならば、演出を始める
            RaceController.Instance.CheckTargetMileage();

            //剣で切った時に直ちに変更する
            ingameController_.SetNowLevel(Singleton<RaceData>.Instance.Status.Level, false);
            ingameController_.SetLevelNumberKind(Singleton<RaceData>.Instance.Status.Level);

            // ハイスコア確認
            CheckHighScore();

            //コインのダッシュゲージの更新
            ingameController_.UpdateCoinDashGauge(Singleton<RaceData>.Instance.Status.Coin);

            //コインの演出の更新
            ingameController_.UpdateCoinCombo(RaceController.Instance.nonLimitComboNum_, RaceController.Instance.IsKeepCombo);
        }

        /// <summary>
        /// ハイスコアの確認
        /// </summary>
        private void CheckHighScore()
        {
            RaceData.RaceStatus status = Singleton<RaceData>.Instance.Status;
            int highScore = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.GetHighScore(SingletonMonoBehaviour<ApplicationManager>.Instance.Work.SelectedStageType);

            // NewImage is set only once per run, and a stored high score of 0 never triggers it,
            // so a stage's first recorded score shows no new-record image.
            if (!(ingameController_.NewImage) && (highScore > 0) && (status.Score > highScore))
            {
                ingameController_.NewImage = true;
                status.IsHighScore = true;
            }
        }

        /// <summary>
        /// Unity calls this when the application pauses or resumes; only a pause while this state
        /// is enabled raises the race pause.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause && enabled)
            {
                RaceController.Instance.OnPauseEvent();
            }
        }
    }
}
