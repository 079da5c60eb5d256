/*
 * Runs the result-analysis panel and its share flow. On enable it finds the result controller
 * under one of two canvas paths, chosen by whether this run set a high score, fades the panel in
 * and refreshes the share button. The sub-state goes from FadeIn to Idle. From Idle it either
 * returns to Result through PressResultButton and FadeOut, or, when the share button starts a
 * screen capture, passes through Capturing and Sharing. After a share, a share reward is granted
 * if the saved data allows it, the share is recorded, the data is saved and the panel goes back to
 * Idle.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class ResultAnalysisState : SceneState
    {
        #region SerializeField
        /// <summary>
        /// リザルト分析状態Object
        /// </summary>
        [SerializeField]
        protected GameObject content_;

        [SerializeField]
        private GameObject contentTotalCoin_;
        #endregion

        /// <summary>
        /// Set by PressResultButton; both Idle and FadeOut move to it once the panel reports
        /// Finish.
        /// </summary>
        protected RaceController.StateId nextState_;
        protected ContentPlayCheckController contentController_;

        /// <summary>
        /// リザルト表示を操作するコントローラ
        /// </summary>
        protected ContentResultController resultController_;

        /// <summary>
        /// 状態
        /// </summary>
        enum SubState
        {
            FadeIn,
            Idle,
            Capturing,
            Sharing,
            FadeOut,
        }

        /// <summary>
        /// 状態
        /// </summary>
        SubState subState_;

        /// <summary>
        /// シェアで使用する文字列
        /// </summary>
        [SerializeField]
        [Multiline]
        string shareString_ = "【コロコロオオカミと赤ずきん】\n絵本の世界を逃げ回るカンタン爽快ランゲーム！\n一緒にプレイして、ハイスコアを競おう！\nhttp://www.studio.example/korokami/\n#コロカミ";

        ContentTotalCoinController totalCoinController_;

        /// <summary>
        /// 状態ID取得
        /// </summary>
        /// <returns>状態ID</returns>
        public override int GetId()
        {
            return (int)RaceController.StateId.ResultAnalysis;
        }

        /// <summary>
        /// 各状態独自の初期化処理
        /// メモリリーク防止のためにControllerを明示的に指定する（Controllerが指定されていない場合に負荷有り）
        /// </summary>
        protected override void InitializeState()
        {
            // 自分の内部に持っているオブジェクトのコンポーネントの取得には
            // GetComponentInChildren() ではなく GetComponent()を推奨する。
            this.contentController_ = this.content_.GetComponent<ContentPlayCheckController>();
            this.totalCoinController_ = this.contentTotalCoin_.GetComponent<ContentTotalCoinController>();
        }

        /// <summary>
        /// 有効時の処理
        /// </summary>
        protected override void OnEnableState()
        {
            // リザルトコンテンツ
            if (content_ != null)
            {
                // クリアした時のコンテンツを取得するため、
                string findName = Singleton<RaceData>.Instance.Status.IsHighScore ? "/Canvas/ContentResult_clear" : "/Canvas/ContentResult";
                // A path starting with "/" makes GameObject.Find look from a root object; the
                // clear variant is chosen when IsHighScore is set.
                resultController_ = GameObject.Find(findName).GetComponent<ContentResultController>();

                // コンテンツ有効化
                content_.SetActive(true);
                contentController_.FadeIn();
                contentController_.ContentPlayCheckStart();
            }

            // Shows the share button only if the saved data currently allows a share reward.
            UpdateShareRewardDisplay();

            // サブステートの初期化
            subState_ = SubState.FadeIn;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void UpdateState()
        {
            switch (subState_)
            {
                case SubState.FadeIn:
                    // Input and the Finish check wait until the fade-in stops.
                    if (!contentController_.IsFade)
                    {
                        subState_ = SubState.Idle;
                    }
                    break;

                case SubState.Idle:
                    if (contentController_.Finish)
                    {
                        this.SetNextState<RaceController.StateId>(nextState_);
                    }
                    else if (ApplicationManager.TrgBackKey)
                    {
                        // The back key acts like the result button while the panel is idle.
                        PressResultButton();
                    }
                    break;

                case SubState.Capturing:
                    UpdateCapturing();
                    break;

                case SubState.Sharing:
                    UpdateSharing();
                    break;

                case SubState.FadeOut:
                    if (contentController_.Finish)
                    {
                        this.SetNextState<RaceController.StateId>(nextState_);
                    }
                    break;
            }
        }

        void UpdateCapturing()
        {
            Share share = SingletonMonoBehaviour<Share>.Instance;

            // Polled each frame until the capture leaves Processing; a failed capture returns to
            // Idle without sharing.
            switch (share.GetCaptureResult())
            {
                case Share.CaptureResult.Processing:
                    break;

                case Share.CaptureResult.Success:
                    // シェア実行
                    share.Execute(shareString_);
                    // 終了待ち
                    subState_ = SubState.Sharing;
                    break;

                case Share.CaptureResult.Failed:
                    // なんかキャプチャ失敗してもうた…
                    // 終了待ち
                    subState_ = SubState.Idle;
                    break;
            }
        }

        void UpdateSharing()
        {
            // Waits while the share runs; the reward check comes before Shared() is recorded, so
            // an eligible share is paid before the data marks it.
            if (!(SingletonMonoBehaviour<Share>.Instance.Executing))
            {
                ApplicationData data = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData;

                // シェア報酬が受け取り可能になったか
                if (data.CanObtainRewardByShare())
                {
                    // 報酬を受け取る
                    MasterTableObject master = MasterTableObject.Instance;
                    data.ObtainReward(master.Race.ShareRewardId, master);
                    AudioManager.PlaySe(AudioIndex.Se.Coin, 0.0f, false);

                    // コイン表示更新
                    if (totalCoinController_ != null)
                    {
                        totalCoinController_.CoinValue = ApplicationManager.Instance.AppData.CoinNum;
                    }
                }
                // Recording the share and saving happen after every finished share, rewarded or
                // not.
                data.Shared();
                data.Save();

                // Refreshed after recording the share, so the button reflects whether a reward is
                // still available.
                UpdateShareRewardDisplay();

                subState_ = SubState.Idle;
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
        /// 普通のリザルト画面に戻る
        /// </summary>
        public void PressResultButton()
        {
            AudioManager.PlaySe(AudioIndex.Se.Back, 0.0f, false);

            // UIを急速に下げる
            contentController_.FadeOut();

            // リザルト画面を表示する
            resultController_.ResultAnalysisOut();

            // 普通のリザルト画面に戻る
            nextState_ = RaceController.StateId.Result;

            subState_ = SubState.FadeOut;
        }

        public void PressExternalContentButton()
        {
            AudioManager.PlaySe(AudioIndex.Se.Share, 0.0f, false);

            Share share = SingletonMonoBehaviour<Share>.Instance;
            // Only starts the capture; UpdateCapturing picks up the result on later frames.
            share.Capture();

            subState_ = SubState.Capturing;
        }

        /// <summary>
        /// シェア報酬の受け取り可能状況の表示を更新する
        /// </summary>
        private void UpdateShareRewardDisplay()
        {
            ApplicationData data = ApplicationManager.Instance.AppData;
            // Both branches write the button flag, so it always matches the current reward
            // eligibility.
            if (data.CanObtainRewardByShare())
            {
                contentController_.ShareButton = true;
            }
            else
            {
                contentController_.ShareButton = false;
            }
        }
    }
}
