/*
 * Drives one race scene. It creates the shared RaceData and RuleManager singletons, loads the
 * stage's settings table, and connects the stage, boss, BBA, camera and character controllers.
 * ReadyForStart resets all of them, both at scene start and on retry. It overrides the
 * SceneController hooks for initialization, loading, setup and per-frame updates; per frame it
 * ages the coin combo, and it also handles target toasts, day, night and boss music, and pausing.
 * The nested RaceEventReceiver takes stage and state events and forwards them to the controllers,
 * using the outer class's private fields.
 */
using System;
using UnityEngine;

namespace MIRAVIK
{
    public class RaceController : SceneController
    {
        /// <summary>
        /// Set by the first controller to initialize and cleared again in that controller's
        /// OnDestroyController.
        /// </summary>
        private static RaceController instance_ = null;

        public enum StateId
        {
            Opening,
            Ready,
            Ingame,
            Pause,
            GameOver,
            Continue,
            Result,
            ResultAnalysis,
        }




        public override int SceneIndex { get { return MIRAVIK.SceneIndex.Race; } }

        public static RaceController Instance { get { return RaceController.instance_; } }

        public StageManager StageManager { get; private set; }

        public RaceEventReceiver RaceEventRaceiver { get; private set; }

        public RaceCamera RaceCamera { get { return raceCamera_; } }
        public GameObject RaceInput { get { return raceInput_; } }

        public MasterController MasterController { get; private set; }
        public BBAController BBAController { get; private set; }

        /// <summary>
        /// Coin combo capped at Limit.COIN_COMBO_NUM_MAX; nonLimitComboNum_ counts the same coins
        /// without the cap.
        /// </summary>
        public int coinComboNum_ { get; private set; }
        public int nonLimitComboNum_ { get; private set; }

        public bool IsKeepCombo { get; private set; }
        public BossManager BossManager { get; private set; }

        /// <summary>
        /// State that was current when a pause was last requested, recorded even when that state
        /// could not pause.
        /// </summary>
        public StateId PauseBackStateId { get; private set; }

        /// <summary>
        /// Loading handle for the settings table; SetupData clears it once setting_ has been taken
        /// from it.
        /// </summary>
        private AbstractData settingData_;
        [SerializeField]
        private RaceSettingTable setting_;
        [SerializeField]
        private RaceCamera raceCamera_;
        [SerializeField]
        private GameObject raceInput_;

        private RaceData raceData_;

        [SerializeField]
        private GameObject bbaObject_;

        private RuleManager rule_;

        /// <summary>
        /// Next mileage that triggers a target toast.
        /// </summary>
        private int targetMileage_;
        /// <summary>
        /// High score at race start; it is set to zero once beaten, so its toast shows once.
        /// </summary>
        private int highScore_;

        /// <summary>
        /// Seconds left before the combo lapses; each coin resets it to coinComboWaitTime_.
        /// </summary>
        private float coinComboTimeCount_;
        [SerializeField]
        private float coinComboWaitTime_ = 3.0f;


        protected override void Initialize()
        {
            // A second controller removes only this component and leaves the existing instance in
            // place.
            if( instance_ != null )
            {
                Destroy(this);
                return;
            }
            instance_ = this;

            // ステージが作成するイベントを受け取る.
            RaceEventRaceiver = new RaceEventReceiver(this);

            StageManager = GetComponent<StageManager>();
            BossManager = GetComponent<BossManager>();
            // StageManager and BossManager must sit on this GameObject, and the BBAController on
            // bbaObject_.
            BBAController = bbaObject_.GetComponent<BBAController>();

            // RaceData exists from here on, before RequestLoadAsync asks it to load.
            Singleton<RaceData>.CreateInstance();
            raceData_ = Singleton<RaceData>.Instance;

            // ルールを管理.
            Singleton<RuleManager>.CreateInstance();
            rule_ = Singleton<RuleManager>.Instance;
            {
                Rule bba = new RuleBBA();
                // RuleBBA is the only rule, so RuleManager results such as the one BBAController
                // checks come from it.
                Rule[] rules =
                {
                    bba,
                };
                rule_.SetRules(rules);
            }


            // ステート登録.
            AddState<OpeningState>();
            AddState<ReadyState>();
            AddState<IngameState>();
            AddState<PauseState>();
            AddState<GameOverState>();
            AddState<ContinueState>();
            AddState<ResultState>();
            AddState<ResultAnalysisState>();
        }

        protected override void RequestLoadAsync(DataManager dataManager)
        {
            MasterTableObject mto = MasterTableObject.Instance;
            ApplicationWork work = Singleton<ApplicationWork>.Instance;
            // The settings table name depends on the selected stage type.
            settingData_ = dataManager.LoadAsyncResource(Path.CreateTablePath(mto.Race.GetSettingName(work.SelectedStageType)));

            // データのロードリクエスト.
            Singleton<RaceData>.Instance.RequestLoadAsync(dataManager);
        }

        protected override bool IsLoaded()
        {
            // setting_ is assigned as soon as the resource has loaded, so that later calls can
            // poll the table's own IsLoaded.
            if( settingData_.IsLoaded() == false )
            {
                return false;
            }
            setting_ = settingData_.Object as RaceSettingTable;
            if( setting_.IsLoaded() == false )
            {
                return false;
            }
            return true;
        }

        protected override void SetupData(DataManager dataManager)
        {
            setting_ = settingData_.Object as RaceSettingTable;
            // settingData_ is dropped after Setup; setting_ keeps the table until
            // OnDestroyController disposes it.
            setting_.Setup();
            settingData_ = null;

            Singleton<RaceData>.Instance.SetupData(dataManager);
            // The stage and boss managers share the stage data object from the settings.
            StageManager.Initialize(setting_.StageDataObject);
            BossManager.Initialize(setting_.StageDataObject);

            // トーストオブジェクトの共有化
            GetComponent<ToastManager>().RegistPrefab((int)ToastManager.ToastId.BossOpening, setting_.StageDataObject.BossOpeningToastPrefab);

            // BBA初期化.
            BBAController.Setup(setting_.BBATable);

            // MasterController comes from the application's character object; most uses below
            // check it for null.
            MasterController = ApplicationManager.Instance.CharacterMasterObject.GetComponent<MasterController>();

            Share.Create("share");
        }

        protected override void StartController()
        {
            ReadyForStart();
        }


        protected override void UpdateController()
        {
            UpdateCoinCombo();
        }

        protected override void OnDestroyController()
        {
            // A duplicate that removed itself in Initialize set nothing up, and leaves the first
            // controller, its reference and its race alone.
            if( instance_ != this )
            {
                return;
            }

            // Pitch and volume go back to 1 for the next scene; volume is left alone when BGM is
            // disabled.
            if( AudioManager.ExistInstance() )
            {
                AudioManager.Instance.SetBGMPitch(1.0f);
                if(!ApplicationManager.Instance.AppData.Config.DisableBgm)
                    AudioManager.Instance.SetBGMVolume(1.0f);
            }
            Singleton<RaceData>.DestroyInstance();
            Singleton<RuleManager>.DestroyInstance();
            if( setting_ != null )
            {
                setting_.Dispose();
            }

            instance_ = null;
        }

        private void ReadyForStart()
        {
            // RaceData is reset first, before BBAController writes its distance into the status
            // and the other managers start.
            raceData_.ReadyForStart(setting_);

            ApplicationManager mng = ApplicationManager.Instance;
            ApplicationData appData = mng.AppData;

            MasterTableObject mto = MasterTableObject.Instance;
            // Example: incidence 30 and a draw of 25 make ads visible if the ads service is also
            // ready; a draw of 31 hides them.
            int incidence = mto.Race.GetMovieBonusIncidence(appData.NoRewardAdsNum);
            int hitNum = ApplicationManager.RandomReproduce.Range(1, 100);

            raceData_.Status.IsVisibleAds = UnityAdsManager.Instance.IsReady() && hitNum <= incidence;

            Share.Instance.ImageDirty();

            BBAController.ReadyForStart();

            rule_.ReadyForStart();

            StageManager.ReadyForStart();

            BossManager.ReadyForStart();

            // The character and the camera start running here too, after the stage and boss are
            // ready.
            if( MasterController != null )
            {
                MasterController.InitializedRace(raceCamera_, StageManager, setting_);
                MasterController.StartRun();
            }
            if( raceCamera_ != null )
            {
                raceCamera_.StartRun();
            }

            // Target mileage and high score are read, and the toast queue is cleared, before the
            // opening state resets.
            InitTargetMileage();

            InitComboParam();
            PlayStageBgm();

            GetState<OpeningState>().ReadyForStart();
        }

        public void PlayStageBgm()
        {
            if(!ApplicationManager.Instance.AppData.Config.DisableBgm)
                AudioManager.Instance.SetBGMVolume(1.0f);
            // The daytime track is the one started, at the volume set above.
            AudioManager.PlayBgm(setting_.DaytimeBgmIndex, 0f);
        }

        public void StopStageBgm()
        {
            // Both stage tracks are stopped, since either one may be playing.
            AudioManager.StopBgm(setting_.DaytimeBgmIndex, 0f);
            AudioManager.StopBgm(setting_.NightBgmIndex, 0f);
        }

        public void CrossFadeStageBgm(bool nightFlag, float fadeOutSec, float fadeInSec)
        {
            // During a boss the stage tracks are not touched; ChangeTimeSlot still records the new
            // slot.
            if( BossManager.IsBoss )
            {
                return;
            }

            if( nightFlag )
            {
                AudioManager.StopBgm(setting_.DaytimeBgmIndex, fadeOutSec);
                AudioManager.PlayBgm(setting_.NightBgmIndex, fadeInSec);
            }
            else
            {
                AudioManager.StopBgm(setting_.NightBgmIndex, fadeOutSec);
                AudioManager.PlayBgm(setting_.DaytimeBgmIndex, fadeInSec);
            }
        }

        public void CrossFadeBossBgm(float fadeOutSec, float fadeInSec)
        {
            // Evening counts as daytime here, as in ChangeTimeSlot, which plays the night track
            // only for Night.
            if( raceData_.Status.TimeSlot == TimeSlot.Night )
            {
                AudioManager.StopBgm(setting_.NightBgmIndex, fadeOutSec);
                AudioManager.PlayBgm(setting_.BossBgmIndex, fadeInSec);
            }
            else
            {
                AudioManager.StopBgm(setting_.DaytimeBgmIndex, fadeOutSec);
                AudioManager.PlayBgm(setting_.BossBgmIndex, fadeInSec);
            }
        }

        /// <summary>
        /// Plays the current slot's track; the boss track is stopped separately by StopBossBgm.
        /// </summary>
        public void ResumeStageBgm(float fadeInSec)
        {
            if( raceData_.Status.TimeSlot == TimeSlot.Night )
            {
                AudioManager.PlayBgm(setting_.NightBgmIndex, fadeInSec);
            }
            else
            {
                AudioManager.PlayBgm(setting_.DaytimeBgmIndex, fadeInSec);
            }
        }

        public void StopBossBgm()
        {
            if( setting_.HasBossBgmIndex )
            {
                AudioManager.StopBgm(setting_.BossBgmIndex, 0f);
            }
        }


        public void InitTargetMileage()
        {

            // Without a ToastTable, targetMileage_ keeps its previous value.
            if(raceData_.Status.ToastTable)
                targetMileage_ = raceData_.Status.ToastTable.MileageData_[0];
                
            //入力されたハイスコアを記憶しておきます。
            highScore_ = ApplicationManager.Instance.AppData.GetHighScore(ApplicationManager.Instance.Work.SelectedStageType);
            ToastManager.Instance.Clear();
        }

        public void CheckTargetMileage()
        {
            ToastTable table = raceData_.Status.ToastTable;

            double currentMileage = raceData_.Status.Mileage;

            int currentScore = Singleton<RaceData>.Instance.Status.Score;

            //目標マイレージに到達したらトーストが表示されます。
            // Without a ToastTable there is no target, as in InitTargetMileage.
            if(table && currentMileage >= targetMileage_)
            {
                ToastManager.Instance.RequestToast((int)ToastManager.ToastId.RaceTarget, targetMileage_, null);

                //目標マイレージを再設定します。

                int next = Array.FindLastIndex<int>(table.MileageData_, data => currentMileage >= data) + 1;
                // Example: MileageData_ {100, 300, 600} with loop 500. At 320 the last entry
                // reached is 300, so the target becomes 600. At 610 no entry is left, so it
                // becomes 1100, then 1600, and so on. Each call shows at most one target toast,
                // even if several targets were passed.
                if(next >= table.MileageData_.Length)
                {
                    targetMileage_ += table.MileageLoopInterval;
                }
                else
                {
                    targetMileage_ = table.MileageData_[next];
                }

            }

            //目標ハイスコアも合わせて表示しています。
            if(highScore_ > 0 && currentScore > highScore_)
            {
                // Zeroing highScore_ allows one toast per race, and a stored high score of zero
                // never shows one.
                ToastManager.Instance.RequestToast((int)ToastManager.ToastId.HighScore, highScore_, this.CreateHiScoreToast);
                highScore_ = 0;
            }
        }

        /// <summary>
        /// Passed as the callback of the high score toast request.
        /// </summary>
        private void CreateHiScoreToast()
        {
            // ラジコン走行キャラのクラッカーエフェクトを起動。
            ApplicationManager.Instance.CharacterMasterObject.GetComponent<MasterController>().PlayCrackerEffect();

            // ハイスコア通知音
            AudioManager.PlaySe(AudioIndex.Se.HighScoreToast);
        }

        public void GetCoin(int coinNum)
        {

            if( Singleton<RaceData>.Instance == null )
            {
                return;
            }

            Singleton<RaceData>.Instance.Status.Coin += coinNum;

            AudioManager.PlaySe(AudioIndex.Se.Coin);

            // Example: with a cap of 10, the twelfth coin in a chain leaves coinComboNum_ at 10
            // and adds 10 to ComboBonusScore, while nonLimitComboNum_ reaches 12.
            if( Limit.COIN_COMBO_NUM_MAX > coinComboNum_ )
            {
                coinComboNum_ += 1;
            }
            nonLimitComboNum_ += 1;

            raceData_.Status.ComboBonusScore += coinComboNum_;

            coinComboTimeCount_ = coinComboWaitTime_;

            // MaxCombo records the capped count.
            if( raceData_.Status.MaxCombo < coinComboNum_ )
            {
                raceData_.Status.MaxCombo = coinComboNum_;
            }
        }

        private void UpdateCoinCombo()
        {
            // The countdown runs only while a combo is live and the scene is not paused.
            if( coinComboNum_ <= 0 ||
                CurrentSceneState.GetId() == (int)StateId.Pause )
            {
                return;
            }

            coinComboTimeCount_ -= TimeManager.DeltaTime;

            // キー入力に応じてコンボ維持時間を調整する。
            if( MasterController != null )
            {
                IsKeepCombo = MasterController.IsDash();

                if( IsKeepCombo )
                {
                    // ダッシュ入力中なら記憶していたコンボ維持時間を代入。
                    coinComboTimeCount_ = coinComboWaitTime_;
                }
                else if( MasterController.IsStop() )
                {
                    // 何も入力されていなければコンボタイムを0にしてコンボ終了にする。
                    coinComboTimeCount_ = 0;
                }
            }

            // The combo ends when the time runs out or stop input has zeroed it; dash input
            // refills it in the same frame and so keeps it going.
            if( coinComboTimeCount_ <= 0.0f )
            {
                coinComboTimeCount_ = 0;
                coinComboNum_ = 0;
                nonLimitComboNum_ = 0;
            }
        }

        private void InitComboParam()
        {
            coinComboNum_ = 0;
            nonLimitComboNum_ = 0;
            coinComboTimeCount_ = 0;
            IsKeepCombo = false;
        }

        public void OnPauseButton()
        {
            OnPauseEvent();
        }

        /// <summary>
        /// Does nothing while already paused. Only the Ready, Ingame and Opening states can pause;
        /// in any other state no sound plays and time keeps running.
        /// </summary>
        public void OnPauseEvent()
        {
            if( TimeManager.IsPause(Pause.Ingame) )
            {
                return;
            }

            SceneState state = CurrentSceneState;

            ReadyState readyState = state as ReadyState;
            IngameState ingameState = state as IngameState;
            OpeningState openingState = state as OpeningState;

            PauseBackStateId = (StateId)CurrentSceneStateId;

            bool isPause = false;
            if( readyState != null )
            {
                isPause = true;
                readyState.SetPauseState();
            }
            else if( ingameState != null )
            {
                isPause = true;
                ingameState.SetPauseState();
            }
            else if( openingState != null )
            {
                isPause = true;
                openingState.SetPauseState();
            }

            if( isPause )
            {
                AudioManager.PlaySe(AudioIndex.Se.Cancel);
                TimeManager.Pause(Pause.Ingame);
            }
        }

        /// <summary>
        /// Created in Initialize with the controller; because it is nested, it reaches raceData_,
        /// setting_ and rule_ directly.
        /// </summary>
        public class RaceEventReceiver
        {
            private RaceController raceController_;

            public RaceEventReceiver(RaceController instance)
            {
                raceController_ = instance;
            }

            public void HitMaptipCollisionStart(MaptipCollisionStart collision, Collider collider)
            {
                // The character gets the maptip only when StageManager accepts it as the next one.
                if( raceController_.StageManager.NextMaptip(collision.Maptip.gameObject) )
                {
                    raceController_.MasterController.SetMaptip(collision.Maptip);
                }
            }
            public void HitMaptipCollisionBushEnter(MaptipCollisionBush maptip, Collision collision)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnCollisionBushEnter(maptip, collision);
                }
            }
            public void HitMaptipCollisionBushExit(MaptipCollisionBush maptip, Collision collision)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnCollisionBushExit(maptip, collision);
                }
            }
            public void HitMaptipCollisionRouteWallEnter(MaptipCollisionRouteWall maptip, Collision collision)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnCollisionWallEnter(maptip, collision);
                }
            }
            public void HitMaptipCollisionRouteWallStay(MaptipCollisionRouteWall maptip, Collision collision)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnCollisionWallStay(maptip, collision);
                }
            }
            public void HitMaptipCollisionRouteWallExit(MaptipCollisionRouteWall maptip, Collision collision)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnCollisionWallExit(maptip, collision);
                }
            }

            public void HitMaptipCollisionLevelUp(MaptipCollisionLevelUp maptip, Collider collision)
            {
                // Level is raised before the toast, so the toast shows the new value.
                Singleton<RaceData>.Instance.Status.Level++;

                // レベルアップトーストを表示します。
                ToastManager.Instance.RequestToast((int)ToastManager.ToastId.RaceLevelUp, Singleton<RaceData>.Instance.Status.Level, null);

                if(raceController_.StageManager != null)
                    raceController_.StageManager.OnLevelUpEnter();
            }

            public void HitMaptipCollisionTunnelEnter(MaptipCollisionTunnel maptip, Collider collision)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnTunnelEnter();
                }
            }
            public void HitMaptipCollisionTunnelExit(MaptipCollisionTunnel maptip, Collider collision)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnTunnelExit();
                }
            }

            /// <summary>
            /// The BBA starts moving and input is enabled when the in-game state begins.
            /// </summary>
            public void StartIngameState()
            {
                // BBA移動開始
                raceController_.BBAController.MoveOn();

                if( raceController_.RaceInput != null )
                {
                    raceController_.RaceInput.SetActive(true);
                }
            }

            public void EnableRaceInput(bool enable)
            {
                if( raceController_.RaceInput != null )
                {
                    raceController_.RaceInput.SetActive(enable);
                }
            }

            public void OpeningFinish()
            {
                // Moves to Ready only from Opening, while the colour animation resumes in every
                // case.
                if( raceController_.CurrentSceneStateId == (int)StateId.Opening )
                {
                    raceController_.SetNextState((int)StateId.Ready);
                }

                raceController_.StageManager.ResumeColorAnimation();
            }

            public void InputTurn(float turn, bool touchEnded)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.SetTurnPowerY(turn, touchEnded);
                }
            }
            /// <summary>
            /// Clear and failure pick different character endings. Both disable input, set
            /// IsIngameFinish and pause the colour animation.
            /// </summary>
            public void IngameFinish(bool isClear)
            {
                if( raceController_.MasterController != null )
                {
                    if( isClear )
                    {
                        raceController_.MasterController.IngameFinish();
                    }
                    else
                    {
                        raceController_.MasterController.IngameFailedFinish();
                    }
                }
                if( raceController_.RaceInput != null )
                {
                    raceController_.RaceInput.SetActive(false);
                }

                raceController_.raceData_.Status.IsIngameFinish = true;

                raceController_.StageManager.PauseColorAnimation();
            }

            public void ApplyGameOverState()
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnGameover();
                }

                RaceCamera raceCamera = raceController_.RaceCamera;
                if( raceCamera != null )
                {
                    raceCamera.OnGameover();
                }
            }

            public void ApplyGameClearState()
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnGameClear();
                }
                //ゴールボーナス追加分
                raceController_.raceData_.Status.GoalBonusCoin =
                    raceController_.setting_.GoalBonusData.GetBonusCoinNum(raceController_.raceData_.Status.Mileage);
            }

            /// <summary>
            /// The camera holds still during a continue. RaceData resets before BBAController
            /// writes its restored distance into the status, and the rules continue last.
            /// </summary>
            public void StartContinue()
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.OnContinue();
                }

                RaceCamera raceCamera = raceController_.RaceCamera;
                if( raceCamera != null )
                {
                    raceCamera.StartContinue();
                }

                raceController_.raceData_.Continue();

                raceController_.BBAController.Continue();

                raceController_.rule_.Continue();

                raceController_.StageManager.PauseColorAnimation();
            }

            /// <summary>
            /// Camera following and colour animation resume once the continue ends.
            /// </summary>
            public void FinishContinue()
            {
                RaceCamera raceCamera = raceController_.RaceCamera;
                if( raceCamera != null )
                {
                    raceCamera.FinishContinue();
                }

                raceController_.StageManager.ResumeColorAnimation();
            }

            /// <summary>
            /// Moves the character and the camera by the same offset, so the camera keeps its place
            /// relative to its target.
            /// </summary>
            public void CorrectOrigin(ref Vector3 diff)
            {
                if( raceController_.MasterController != null )
                {
                    raceController_.MasterController.CorrectOrigin(ref diff);
                }
                if( raceController_.RaceCamera != null )
                {
                    raceController_.RaceCamera.CorrectOrigin(ref diff);
                }
            }

            /// <summary>
            /// Reruns the full ReadyForStart used at scene start.
            /// </summary>
            public void Retry()
            {
                raceController_.ReadyForStart();
            }

            public void ChangeTimeSlot(TimeSlot timeSlot, float fadeOutSec, float fadeInSec)
            {
                RaceData.RaceStatus status = raceController_.raceData_.Status;

                // Moving to the same slot changes neither music nor status.
                if( status.TimeSlot == timeSlot )
                {
                    return;
                }

                // Daytime or Evening to Night crossfades to the night track, and Night to any
                // other slot crossfades to daytime. A switch between Daytime and Evening keeps the
                // current music.
                switch( status.TimeSlot )
                {
                case TimeSlot.Daytime:
                    if( timeSlot == TimeSlot.Night )
                    {
                        raceController_.CrossFadeStageBgm(true, fadeOutSec, fadeInSec);
                    }
                    break;
                case TimeSlot.Evening:
                    if( timeSlot == TimeSlot.Night )
                    {
                        raceController_.CrossFadeStageBgm(true, fadeOutSec, fadeInSec);
                    }
                    break;
                case TimeSlot.Night:
                    raceController_.CrossFadeStageBgm(false, fadeOutSec, fadeInSec);
                    break;
                default:
                    break;
                }

                // The slot is recorded even when a boss blocked the crossfade.
                status.TimeSlot = timeSlot;
            }

            public void GetCoin(int coinNum)
            {
                raceController_.GetCoin(coinNum);
            }
        }
    }
}
