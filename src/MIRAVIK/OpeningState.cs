/*
 * Handles the opening of a race before Ready. On a first entry with the tutorial unfinished in
 * saved data, it starts the tutorial and pauses in-game time. Otherwise it shows the in-game
 * content, calls HideBitmapDigit(false), starts the content animation and fades it in. UpdateState
 * advances the animation, resumes time and records the tutorial as finished once its animation
 * ends, and otherwise lets the back key raise a pause. paused_, set by SetPauseState, makes the
 * next entry just resume time and re-enable the content.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class OpeningState : SceneState
    {
        /// <summary>
        /// Ingameに必要なオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject content_;
        ContentIngameController ingameController_;
        /// <summary>
        /// Set when leaving for Pause and cleared on the next entry, so a return skips both setup
        /// branches.
        /// </summary>
        bool paused_;

        /// <summary>
        /// 状態ID取得
        /// </summary>
        /// <returns>状態ID</returns>
        public override int GetId()
        {
            return (int)RaceController.StateId.Opening;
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
            else if (!SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.TutorialFinished)
            {
                // オブジェクト有効化
                content_.SetActive(true);

                // チュートリアル用リソースのロード
                ingameController_.ContentStartTutorial();

                // アニメーション開始
                ingameController_.ContentStart();
                // Time is paused after the tutorial starts; UpdateState resumes it once
                // TutorialAnimeFinish is set.
                ingameController_.StartTutorial();

                // ポーズに落としておく
                TimeManager.Pause(Pause.Ingame);
            }
            else
            {
                // オブジェクト有効化
                content_.SetActive(true);

                // チュートリアルが出ていないときは表示しない、出ている時はTimeManagerがポーズすると
                // 勝手にdtの計算をしてくれていたBitmapDigitが予約時間で動かなくなる
                ingameController_.HideBitmapDigit(false);

                // アニメーション開始
                ingameController_.ContentStart();

                // BBDをBBAの上に上げるアニメーション
                ingameController_.FadeIn();

                ingameController_.DisableContent();
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void UpdateState()
        {
            // アニメーション更新
            ingameController_.AnimationUpdate();

            ApplicationData appData = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData;
            // The back key is ignored while the tutorial is unfinished, and resuming happens only
            // on the frame the tutorial animation ends.
            if (!appData.TutorialFinished && ingameController_.TutorialAnimeFinish)
            {
                // ゲームを進める
                TimeManager.Resume(Pause.Ingame);

                // 最初に止めてたのを解除
                appData.FinishTutorial();
            }
            else if(appData.TutorialFinished && ApplicationManager.TrgBackKey)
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
        /// Sets the level display; the maximum is the current level plus the length of the stage's
        /// LevelUpDataArray, so level 1 with 4 entries shows 5.
        /// </summary>
        public void ReadyForStart()
        {
            // 途中　数値の更新
            ingameController_.SetNowLevel(Singleton<RaceData>.Instance.Status.Level, false);

            // 終了数値の更新
            ingameController_.SetMaxLevel(Singleton<RaceData>.Instance.Status.Level + RaceController.Instance.StageManager.StageDataObject.LevelUpDataArray.Length, false);
            ingameController_.SetLevelNumberKind(Singleton<RaceData>.Instance.Status.Level);

            //ゲーム開始まで、一時的に表示しない。
            ingameController_.HideBitmapDigit(true);
        }

        /// <summary>
        /// ポーズ状態に遷移する
        /// </summary>
        public void SetPauseState()
        {
            ingameController_.DisableContent();
            this.SetNextState<RaceController.StateId>(RaceController.StateId.Pause);
            // paused_ is read only on the next OnEnableState, so setting it after SetNextState
            // still takes effect.
            paused_ = true;
        }
    }
}
