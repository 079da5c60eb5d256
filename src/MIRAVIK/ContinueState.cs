/*
 * Runs the continue screen that follows a game over. On enable it pauses in-game time and fills
 * the continue panel with the run's score, the gap to the stage high score and the run's coins. It
 * enables the continue button only when the saved coin total covers the continue cost, and it
 * shows the held-coin panel. UpdateState then drives a small sub-state machine that the button
 * handlers switch. PressContinueButton spends coins and waits for the coin counter before the race
 * restarts through Ready. PressResultButton fades the panel out and moves to Result, and the ad
 * button grants a reward before rechecking the continue button.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class ContinueState : SceneState
    {
        /// <summary>
        /// 継続可否状態Object
        /// </summary>
        [SerializeField]
        GameObject content_;
        /// <summary>
        /// Taken from content_ in InitializeState; OnEnableState only uses it when content_ is not
        /// null.
        /// </summary>
        ContentContinueController contentController_;

        /// <summary>
        /// 獲得コイン表示状態Object
        /// </summary>
        [SerializeField]
        GameObject totalCoinContent_;
        ContentTotalCoinController totalCoinController_;

        /// <summary>
        /// 状態
        /// </summary>
        enum SubState
        {
            /// <summary>
            /// Set by OnEnableState; UpdateState leaves it on the next frame after copying the coin
            /// total to the panel.
            /// </summary>
            ArrivalValue,           //初期値反映
            WaitTouch,              //ユーザー入力待ち
            /// <summary>
            /// Set by PressContinueButton after the coins are spent; waits for the held-coin
            /// counter to finish animating.
            /// </summary>
            WaitAnimContinue,       //継続アニメーション待ち
            /// <summary>
            /// Polls each frame until the race's master controller reports it is running again.
            /// </summary>
            WaitSetupContinue,      //継続準備待ち
            /// <summary>
            /// Set by PressResultButton; waits for the continue panel's Finish flag.
            /// </summary>
            WaitAnimResult,         //結果アニメーション待ち
        }

        /// <summary>
        /// 状態
        /// </summary>
        SubState subState_;

        /// <summary>
        /// 状態ID取得
        /// </summary>
        /// <returns>状態ID</returns>
        public override int GetId()
        {
            return (int)RaceController.StateId.Continue;
        }

        /// <summary>
        /// 各状態独自の初期化処理
        /// メモリリーク防止のためにControllerを明示的に指定する（Controllerが指定されていない場合に負荷有り）
        /// </summary>
        protected override void InitializeState()
        {
            // 自分の内部に持っているオブジェクトのコンポーネントの取得には
            // GetComponentInChildren() ではなく 直接のGetComponent()を推奨する。
            contentController_ = this.content_.GetComponent<ContentContinueController>();
            totalCoinController_ = this.totalCoinContent_.GetComponent<ContentTotalCoinController>();
        }

        /// <summary>
        /// 有効時の処理
        /// </summary>
        protected override void OnEnableState()
        {
            // ゲームを止める
            TimeManager.Pause(Pause.Ingame);

            // 音楽の調整
            AudioManager.Instance.SetBGMPitch(1f);

            // 継続コンテンツ
            if (content_ != null)
            {
                // コンテンツ有効化
                content_.SetActive(true);
                contentController_.FadeIn();
                contentController_.ContentStart();

                // 表示の反映
                contentController_.SetNowScoreText(Singleton<RaceData>.Instance.Status.Score);
                // Positive when the run is below the stored high score, so the panel shows how far
                // short it is; zero or negative means equal or beaten and shows the new-record
                // text. For example, a high score of 1200 and a score of 900 give 300 and the
                // "more playing" text.
                int scoreDiff = CalculateHighScoreDiff();
                if (scoreDiff > 0)
                {
                    contentController_.MorePlayingTextEdit(scoreDiff);
                }
                else
                {
                    contentController_.NewRecordTextEdit();
                }
                contentController_.SetNowCoin(Singleton<RaceData>.Instance.Status.Coin);          //現在のコイン数表示

                // コンティニューするには十分な量のコインを持っているかどうか
                bool canContinue = MasterTableObject.Instance.Race.ContinueCoin <= ApplicationManager.Instance.AppData.CoinNum;
                // Compares the master table's continue cost with the saved coin total, not with
                // the run's coins shown above; for example, a cost of 100 with 99 saved coins
                // disables the button.
                contentController_.ContinueButton.interactable = canContinue;
                contentController_.ButtonActive = canContinue;

                // とるとくButton
                RaceData raceData = Singleton<RaceData>.Instance;
                // The ad button shows only if the run flagged ads as visible; the flag is copied
                // to IsSettledViewAds and then cleared, so a later visit hides the button unless
                // something sets the flag again.
                contentController_.AdsButton.SetActive(raceData.Status.IsVisibleAds);
                raceData.Status.IsSettledViewAds = raceData.Status.IsVisibleAds;
                raceData.Status.IsVisibleAds = false;
            }

            // 保有コイン数表示
            if (totalCoinContent_ != null)
            {
                // コンテンツ有効化
                totalCoinContent_.SetActive(true);
                totalCoinController_.FadeIn();
                totalCoinController_.ContentStart();

                // 表示の反映
                totalCoinController_.ArrivalUI();
            }

            // サブステートの初期化
            subState_ = SubState.ArrivalValue;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void UpdateState()
        {
            // サブステート遷移
            switch (subState_)
            {
                // Runs once per entry: the saved coin total goes into the held-coin panel, then
                // the state idles in WaitTouch until a button handler changes subState_.
                case SubState.ArrivalValue:     // 数値の入った時の演出
                    // 値を即座に反映させる
                    ArrivalUI();

                    // 待機状態に遷移
                    subState_ = SubState.WaitTouch;
                    break;
                case SubState.WaitTouch:        // 入力待ち
                    break;

                case SubState.WaitAnimContinue: // コンテニュー時のアニメーション待ち
                    // AnimationFinish checks the held-coin counter, which PressContinueButton
                    // pointed at the reduced coin total through UpdateUI.
                    if (AnimationFinish())
                    {
                        // 演出が終わった後の処理
                        subState_ = SubState.WaitSetupContinue;         //一応、継続準備中に遷移させておく
                        // The sub-state changes before StartContinue is called, so the following
                        // frames poll for race setup instead of re-entering this branch and
                        // starting the continue twice.
                        RaceController race = Controller as RaceController;
                        race.RaceEventRaceiver.StartContinue();

                        // 演出処理
                        contentController_.FadeOut();
                        totalCoinController_.FadeOut();
                    }
                    break;

                case SubState.WaitSetupContinue: // 初期化完了させるBitmapDigit かつ 準備中Anime待ち
                    {
                        RaceController race = Controller as RaceController;
                        // FinishContinue and the move to Ready wait until the master controller
                        // runs; until then this branch does nothing each frame.
                        if (race.MasterController.IsRunning())
                        {
                            // すでにFadeOut開始しているので、非表示化のみ
                            if (totalCoinController_ != null)
                            {
                                totalCoinController_.TerminateUI();
                            }

                            // コンティニュー処理を実行し、継続準備完了
                            race.RaceEventRaceiver.FinishContinue();

                            // 状態遷移させる
                            this.SetNextState<RaceController.StateId>(RaceController.StateId.Ready);
                        }
                    }
                    break;

                case SubState.WaitAnimResult:   // 結果表示時のスライドアウト演出
                    // リザルトに遷移
                    if (contentController_.Finish)
                    {
                        SetNextState<RaceController.StateId>(RaceController.StateId.Result);
                    }
                    break;
            }
        }

        /// <summary>
        /// 無効時の処理
        /// </summary>
	    protected override void OnDisableState()
        {
            // Leaving the state undoes the Pause(Pause.Ingame) taken in OnEnableState.
            content_.SetActive(false);

            // ゲームを進める
            TimeManager.Resume(Pause.Ingame);
        }

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        protected override void OnDestroyState()
        {
        }

        /// <summary>
        /// Bound to the continue button. It does nothing if ExecuteContinue fails; otherwise it
        /// plays the sound, moves the coin counter to the new total and resumes in-game time so the
        /// continue animation can run.
        /// </summary>
        public void PressContinueButton()
        {
            if (ExecuteContinue())
            {
                AudioManager.PlaySe(AudioIndex.Se.Continue, 0.0f, false);

                // 継続ができるので、継続アニメーション待ちに遷移
                subState_ = SubState.WaitAnimContinue;
                UpdateUI();
                TimeManager.Resume(Pause.Ingame);
            }
        }

        public void PressResultButton()
        {
            AudioManager.PlaySe(AudioIndex.Se.Decision, 0.0f, false);

            // フェードアウト開始
            contentController_.FadeOut();

            subState_ = SubState.WaitAnimResult;
        }

        /// <summary>
        /// Returns true only when the race data accepts another continue and the coin charge
        /// succeeds; because of the short-circuit &amp;&amp;, no coins are charged if the race
        /// refuses.
        /// </summary>
        bool ExecuteContinue()
        {
            // コンティニューしていいかどうかチェック
            if (Singleton<RaceData>.Instance.Continue() &&
                ApplicationManager.Instance.AppData.ConsumeCoin(MasterTableObject.Instance.Race.ContinueCoin))
            {
                // コンティニューできるので継続可能フラグを立てる
                return true;
            }
            return false;
        }

        void ArrivalUI()
        {
            totalCoinController_.CoinValue = ApplicationManager.Instance.AppData.CoinNum;
        }

        /// <summary>
        /// 更新UI
        /// </summary>
        void UpdateUI()
        {
            totalCoinController_.CoinValue = ApplicationManager.Instance.AppData.CoinNum;
        }

        bool AnimationFinish()
        {
            return totalCoinController_.Coin.CheckAnimated();
        }

        /// <summary>
        /// Returns the stored high score for the selected stage minus the current score; for
        /// example, 1000 and 1250 give -250, a new record.
        /// </summary>
        int CalculateHighScoreDiff()
        {
            ApplicationManager app = ApplicationManager.Instance;
            ApplicationWork work = app.Work;
            ApplicationData data = app.AppData;

            int nowScore = Singleton<RaceData>.Instance.Status.Score;
            int highScore = data.GetHighScore(work.SelectedStageType);
            int scorediff = highScore - nowScore;

            return scorediff;
        }

        /// <summary>
        /// Bound to the ad button; OnFinishAds is passed as the callback the ad player runs.
        /// </summary>
        public void PressUnityAdsButton()
        {
            UnityAdsManager.Instance.Play(OnFinishAds);
        }

        void OnFinishAds()
        {
            // 報酬の付与
            ApplicationManager app = ApplicationManager.Instance;
            ApplicationData appData = app.AppData;
            MasterTableObject master = MasterTableObject.Instance;
            // Data is saved only when the reward was granted, but the coin sound and the display
            // refresh below run either way.
            if (appData.ObtainReward(master.Race.MovieRewardId, master))
            {
                appData.Save();
            }
            AudioManager.PlaySe(AudioIndex.Se.Coin, 0.0f, false);

            // テキスト編集
            totalCoinController_.CoinValue = appData.CoinNum;

            // Continueボタンのインタラクティブを変更
            contentController_.AdsButton.SetActive(false);
            // Same check as in OnEnableState, redone because the reward may have lifted the saved
            // coins to the continue cost; the ad button is hidden beforehand, so it cannot be used
            // again on this visit.
            bool canContinue = MasterTableObject.Instance.Race.ContinueCoin <= ApplicationManager.Instance.AppData.CoinNum;
            contentController_.ContinueButton.interactable = canContinue;
            contentController_.ButtonActive = canContinue;
        }
    }
}
