/*
 * Boots the game through a state machine that Update advances once per frame. It waits for each
 * manager singleton to report that it is initialized. It then loads or rebuilds the save data and
 * starts loading the selected ball prefab. Once that load and the audio resources are finished, it
 * hands the ball model to the character master and requests the starting scene. Before any of
 * this, Awake creates the shared ApplicationWork singleton and caps the screen resolution. Static
 * helpers give other code the transition overlay, two shared random generators and the Android
 * back key, and each copes with a missing manager instance.
 */
using System;
using UnityEngine;

namespace MIRAVIK
{
    public class ApplicationManager : SingletonMonoBehaviour<ApplicationManager>, ISystem
    {
        /// <summary>
        /// Start sets InitializeChildSystem, and Update then moves on to LoadResidentResource and
        /// Running; Update does nothing in Uninitialize, Running, Unload or Quit.
        /// </summary>
        private enum State
        {
            Uninitialize,           //         非初期
            InitializeChildSystem,  // 子システム初期
            LoadResidentResource,   //         常駐リソースロード
            Running,                //         実行
            Unload,                 //         アンロード
            Quit                    //         終了
        }

        /// <summary>
        /// These values are passed as ints to SequenceManager.SetNextScene once resident loading
        /// has finished.
        /// </summary>
        private enum StartSceneBuildIndex
        {
            Menu = 1,
            Race = 2
        }
        [SerializeField]
        private StartSceneBuildIndex    startSceneBuildIndex_ = StartSceneBuildIndex.Menu;

        // ステート
        private State    state_;

        // Transitionオブジェクト
        [SerializeField]
        private GameObject    transitionObject_ = null;
        /// <summary>
        /// Taken from transitionObject_ in Start and set up there; the static transition helpers
        /// read it, so they expect Start to have run.
        /// </summary>
        private Transition    transition_ = null;

        // ゲームで保持するデータ
        [SerializeField]
        private ApplicationData    appData_ = null;
        /// <summary>
        /// Points at the ApplicationWork singleton created in Awake, and is cleared in OnDestroy
        /// before that singleton is destroyed.
        /// </summary>
        private ApplicationWork    work_ = null;

        // シーン遷移
        private SequenceManager    sequence_ = null;

        // データ制御
        private DataManager    data_ = null;

        // Timeマネージャー
        private TimeManager    time_ = null;

        // インプットマネージャー
        private InputManager    input_ = null;
        // アプリケーションサウンド
        private AudioManager    audio_ = null;
        /// <summary>
        /// Found on this same GameObject in Start; its IsLoaded result gates leaving
        /// LoadResidentResource.
        /// </summary>
        private AudioResources    audioResources_ = null;

        // ソーシャル
        private SocialManager    social_ = null;

        // 広告
        private UnityAdsManager    unityAds_ = null;

        // キャラクターマスター
        [SerializeField]
        private GameObject    characterMasterObject_ = null;

        // 乱数
        private DRATERIA.Random    random_ = new DRATERIA.Random();
        /// <summary>
        /// Kept separate from random_ so that callers of RandomReproduce draw from their own
        /// sequence.
        /// </summary>
        private DRATERIA.Random    randomReproduce_ = new DRATERIA.Random();

        //---------------------------------------------------------------
        // ロード中ロードデータ
        private AbstractData    loadBallData_ = null;


        /// <summary>
        /// Stays null until LoadSaveData runs, because Awake clears it.
        /// </summary>
        public ApplicationData AppData
        {
            get { return appData_; }
        }

        public ApplicationWork Work
        {
            get { return work_; }
        }

        public GameObject CharacterMasterObject
        {
            get { return characterMasterObject_; }
        }

        private State StateValue
        {
            set { state_ = value; }
        }


        void Awake()
        {
            base.Awake();

            // Created in Awake, so it exists before this component's Start and before the state
            // machine runs.
            Singleton<ApplicationWork>.CreateInstance();
            work_ = Singleton<ApplicationWork>.Instance;
            // Discards any value assigned in the inspector, so the null check in LoadSaveData
            // reflects only what was loaded or created there.
            appData_ = null;

            // The StreamingAssetsCopy component goes on a new, separate GameObject named Copy
            // rather than on this one.
            var copyObject = new GameObject( "Copy" );
            copyObject.AddComponent<StreamingAssetsCopy>();

            //不正な端末判定
            if( Application.genuineCheckAvailable && !Application.genuine )
            {
                // A disabled component gets no Start or Update calls from Unity, so state_ stays
                // Uninitialize and startup never goes further.
                enabled = false;
            }

            const int viewLength = 1280;
            // The factor that brings the longer screen side down to 1280; for example, a 1440x2560
            // screen gives 1280/2560 = 0.5.
            var viewRate = viewLength/(float)(Screen.width < Screen.height ? Screen.height : Screen.width);

            // Only ever scales down; a screen whose longer side is 1280 or less keeps its
            // resolution.
            if( viewRate < 1.0f )
            {
                // The shorter side is scaled by the same factor and truncated: 1440*0.5 = 720, so
                // the example becomes 720x1280.
                int width  = (int)(viewRate*(Screen.width  < Screen.height ? Screen.width  : Screen.height));
                int height = viewLength;

                // Keeps the orientation: the 1280 side becomes the height in portrait and the
                // width in landscape, and both cases use full screen.
                if( Screen.width < Screen.height )
                {
                    Screen.SetResolution( width, height, true );
                }
                else
                {
                    Screen.SetResolution( height, width, true );
                }
            }
        }

        void Start()
        {
            audioResources_ = GetComponent<AudioResources>();
            transition_ = transitionObject_.GetComponent<Transition>();
            transition_.Setup();
            StateValue = State.InitializeChildSystem;
        }

        void Update()
        {
            switch( state_ )
            {
                case State.Uninitialize:
                    break;
                case State.InitializeChildSystem:
                    // Polled every frame until every manager is ready; the save load and the ball
                    // request need data_ and AudioManager, so they come after it.
                    if( WaitInitializingChildSystem() )
                    {
                        LoadSaveData();

                        // 永続データ
                        RequestLoadResidentResource();

                        StateValue = State.LoadResidentResource;
                    }
                    break;
                case State.LoadResidentResource:
                    // 常駐データロード完了待ち
                    if( !data_.Loading &&
                        audioResources_.IsLoaded() )
                    {
                        // Runs once, when both DataManager loading and the audio resources are
                        // done; the start scene is requested only after the ball model has been
                        // applied.
                        SetupData();

                        SequenceManager.SetNextScene( (int)startSceneBuildIndex_ );
                        StateValue = State.Running;
                    }
                    break;
                case State.Running:
                    break;
                case State.Unload:
                    break;
                case State.Quit:
                    break;
            }
        }

        /// <summary>
        /// Releases the ApplicationWork singleton created in Awake before the base class teardown
        /// runs.
        /// </summary>
        void OnDestroy()
        {
            work_ = null;
            Singleton<ApplicationWork>.DestroyInstance();

            base.OnDestroy();
        }

        /// <summary>
        /// Caches a ready manager into system. It returns false while the singleton does not exist
        /// or has not finished initializing, and true once the manager is cached. After caching,
        /// later calls return true without checking initialization again.
        /// </summary>
        private static bool CheckInitializeAndGetChildSystem<TypeSystem>( ref TypeSystem system, TypeSystem singleton ) where TypeSystem : class, ISystem
        {
            if( singleton == null )
            {
                return false;
            }

            if( system == null )
            {
                if( singleton.IsInitialized() == false )
                {
                    return false;
                }
                system = singleton;
            }
            return true;
        }

        /// <summary>
        /// Checks the seven managers in a fixed order and stops at the first one not yet ready, so
        /// each later frame resumes with the fields already cached. Only when all seven are cached
        /// does it register the scene data id lists for Root, Menu and Race and make Root both the
        /// current and the root scene.
        /// </summary>
        private bool WaitInitializingChildSystem()
        {
            if( CheckInitializeAndGetChildSystem( ref data_, SingletonMonoBehaviour<DataManager>.Instance ) == false )
            {
                return false;
            }

            if( CheckInitializeAndGetChildSystem( ref sequence_, SingletonMonoBehaviour<SequenceManager>.Instance ) == false )
            {
                return false;
            }

            if( CheckInitializeAndGetChildSystem( ref time_, SingletonMonoBehaviour<TimeManager>.Instance ) == false )
            {
                return false;
            }

            if( CheckInitializeAndGetChildSystem( ref input_, SingletonMonoBehaviour<InputManager>.Instance) == false )
            {
                return false;
            }

            if( CheckInitializeAndGetChildSystem( ref audio_, SingletonMonoBehaviour<AudioManager>.Instance) == false )
            {
                return false;
            }
            
            if( CheckInitializeAndGetChildSystem( ref social_, SingletonMonoBehaviour<SocialManager>.Instance) == false )
            {
                return false;
            }

            if( CheckInitializeAndGetChildSystem(ref unityAds_, SingletonMonoBehaviour<UnityAdsManager>.Instance) == false )
            {
                return false;
            }

            data_.CreateSceneDataIdList((int)SceneIndex.Root);
            data_.CreateSceneDataIdList((int)SceneIndex.Menu);
            data_.CreateSceneDataIdList((int)SceneIndex.Race);

            sequence_.RootSceneIndex  = (int)SceneIndex.Root;

            data_.CurrentSceneIndex = (int)SceneIndex.Root;

            return true;
        }

        /// <summary>
        /// True from Start onward, not only after the child systems have finished initializing.
        /// </summary>
        public bool IsInitialized()
        {
            return state_ != State.Uninitialize;
        }

        /// <summary>
        /// Keeps the stored save only if it loads and passes CheckFormat against the master table;
        /// otherwise it builds new data from that table and saves it at once. In both cases the BGM
        /// and SE mute settings are then applied to AudioManager.
        /// </summary>
        private void LoadSaveData()
        {
            // 保存データ読み込み
            var data = ApplicationData.Load() as ApplicationData;

            var gameTable = SingletonMonoBehaviour<MasterTableObject>.Instance;

            // A save that fails CheckFormat is dropped, just like a missing one.
            if( data != null && data.CheckFormat( gameTable ) )
            {
                appData_ = data;
            }

            // データを読めなかったのでまっさらの状態から作る
            if( appData_ == null )
            {
                appData_ = new MIRAVIK.ApplicationData();
                appData_.Create( gameTable );

                // ここで書かれるのは予期せぬエラー時のみ
                // ファイル確認用
                appData_.Save();
            }

            // サウンド消音状態をセット
            SingletonMonoBehaviour<AudioManager>.Instance.SetBGMMute( AppData.Config.DisableBgm );
            SingletonMonoBehaviour<AudioManager>.Instance.SetSEMute( AppData.Config.DisableSe );
        }

        /// <summary>
        /// Looks up the master-table entry for the saved ball id and starts an async load of its
        /// prefab. The loadBallData_ check stops a second call from starting another load while one
        /// is held. It uses data_, so it must come after WaitInitializingChildSystem.
        /// </summary>
        private void RequestLoadResidentResource()
        {
            // 常駐データロードリクエスト
            var ballId = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.SelectedBallId;
            var table = SingletonMonoBehaviour<MasterTableObject>.Instance.Ball.Map[ballId];
            if( table != null && loadBallData_ == null )
            {
                loadBallData_ = data_.LoadAsyncResource( Path.CreateBallPrefabPath( table.PrefabName ) );
            }
        }

        /// <summary>
        /// If the ball prefab has finished loading, passes it to the MasterController on the
        /// character master object. TerminateData then releases the load handle whether or not that
        /// happened.
        /// </summary>
        private void SetupData()
        {
            // ロード完了したデータの適応
            if( loadBallData_ != null )
            {
                // ロード完了
                if( loadBallData_.IsLoaded() )
                {
                    var masterController = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
                    masterController.InitBallModel( loadBallData_.Object as GameObject );
                }
            }

            // ロード系の終了処理
            TerminateData();
        }

        /// <summary>
        /// Unloads through DataManager and clears the field, so a later RequestLoadResidentResource
        /// can start a new load.
        /// </summary>
        private void TerminateData()
        {
            if( loadBallData_ != null )
            {
                data_.UnloadAndClean( loadBallData_ );
                loadBallData_ = null;
            }
        }

        /// <summary>
        /// Does nothing when no ApplicationManager exists; otherwise it relies on transition_
        /// having been set in Start.
        /// </summary>
        public static void ShowTransition()
        {
            if( SingletonMonoBehaviour<ApplicationManager>.Instance )
            {
                SingletonMonoBehaviour<ApplicationManager>.Instance.transition_.Show();
            }
        }

        public static void HideTransition()
        {
            if( SingletonMonoBehaviour<ApplicationManager>.Instance )
            {
                SingletonMonoBehaviour<ApplicationManager>.Instance.transition_.Hide();
            }
        }

        /// <summary>
        /// Reports false when no ApplicationManager exists.
        /// </summary>
        public static bool IsTransitionAnimating()
        {
            bool    animating = false;

            if( SingletonMonoBehaviour<ApplicationManager>.Instance )
            {
                animating = SingletonMonoBehaviour<ApplicationManager>.Instance.transition_.Animating;
            }

            return animating;
        }

        /// <summary>
        /// Returns the manager's shared generator; without a manager, each call returns a fresh
        /// generator, so no sequence carries over between calls.
        /// </summary>
        public static DRATERIA.Random Random
        {
            get
            {
                DRATERIA.Random   random = null;

                if( SingletonMonoBehaviour<ApplicationManager>.Instance )
                {
                    random = SingletonMonoBehaviour<ApplicationManager>.Instance.random_;
                } else {
                    random = new DRATERIA.Random();
                }

                return  random;
            }
        }

        /// <summary>
        /// Works like Random but uses the separate randomReproduce_ generator.
        /// </summary>
        public static DRATERIA.Random RandomReproduce
        {
            get
            {
                DRATERIA.Random   random = null;

                if( SingletonMonoBehaviour<ApplicationManager>.Instance )
                {
                    random = SingletonMonoBehaviour<ApplicationManager>.Instance.randomReproduce_;
                } else {
                    random = new DRATERIA.Random();
                }

                return  random;
            }
        }

        /// <summary>
        /// True only on Android, and only in the frame the Escape key is released; always false on
        /// other platforms.
        /// </summary>
        public static bool TrgBackKey
        {
            get
            {
                // Android端末の戻るキーが押したか
                if( Application.platform == RuntimePlatform.Android &&
                    Input.GetKeyUp( KeyCode.Escape ) )
                {
                    return true;
                }
                return false;
            }
        }
    }
}
