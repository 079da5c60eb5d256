/*
 * Wraps Google Play Games behind two frame-driven queues so that social calls run one at a time.
 * Public calls such as SignIn, ReportScore or LoadAchievement enqueue a ProcessElement. Each
 * frame, Update starts the head process and does not start the next one until the platform
 * callback sets IsFinish. Higher-level jobs from UpdateScore and UpdateAchievement enqueue a
 * TaskBase, whose enumerator steps once per frame, enqueues processes and waits on their
 * callbacks. Activation happens in Awake and starts a silent sign-in right away. Report and load
 * processes skip the platform and reply false or null when no user is signed in.
 */
using UnityEngine;
using GooglePlayGames;

namespace MIRAVIK
{
    public class SocialManager : SingletonMonoBehaviour<SocialManager>, ISystem
    {
        /// <summary>
        /// Stays true for up to one frame after the current process finishes, because process_ is
        /// only cleared on the next UpdateProcessQueue call.
        /// </summary>
        public bool IsProcessing { get { return process_ != null; } }

        public bool IsActivate { get; private set; }

        /// <summary>
        /// This is always false before PlatformActivate succeeds, whatever Social.localUser
        /// reports.
        /// </summary>
        public bool IsSignin
        {
            get
            {
                return IsActivate && Social.localUser.authenticated;
            }
        }

        /// <summary>
        /// Processes are single platform calls that run strictly in order. The head process blocks
        /// the rest until its callback marks it finished.
        /// </summary>
        private System.Collections.Generic.Queue<ProcessElement> processQueue_ = new System.Collections.Generic.Queue<ProcessElement>();
        private ProcessElement process_;
        /// <summary>
        /// The task currently being stepped, or null. Only one task runs at a time, and it holds
        /// the task queue until its Update returns true.
        /// </summary>
        private TaskBase task_;
        private System.Collections.Generic.Queue<TaskBase> taskQueue_ = new System.Collections.Generic.Queue<TaskBase>();

        /// <summary>
        /// Execute starts the work, and the subclass must set IsFinish once its result is
        /// delivered, otherwise the process queue stalls forever.
        /// </summary>
        private abstract class ProcessElement
        {
            public ProcessElement(SocialManager manager)
            {
                Manager = manager;
                IsFinish = false;
            }

            public bool IsFinish { get; set; }

            public SocialManager Manager { get; set; }

            public abstract void Execute();
        }

        private class AutoSigninProcess : ProcessElement
        {
            /// <summary>
            /// The no-op initial handler lets Execute invoke the event without a null check. A null
            /// callback passed to the constructor is simply not added.
            /// </summary>
            private event System.Action<bool> Callback = (b) => { };

            public AutoSigninProcess(SocialManager manager, System.Action<bool> callback) : base(manager)
            {
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            /// <summary>
            /// Passing true requests the plugin's silent sign-in, so no sign-in UI is shown when
            /// this runs at startup.
            /// </summary>
            public override void Execute()
            {
                // 自動ログイン
                PlayGamesPlatform.Instance.Authenticate((isSuccess) =>
                {
                    Callback(isSuccess);
                    IsFinish = true;
                }, true);
            }
        }
        
        private class SignInProcess : ProcessElement
        {
            private event System.Action<bool> Callback = (b) => { };

            public SignInProcess(SocialManager manager, System.Action<bool> callback) : base(manager)
            {
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            /// <summary>
            /// When a user is already signed in, this reports success at once without contacting
            /// the platform.
            /// </summary>
            public override void Execute()
            {
                // 未ログイン時にログインしに行く
                if (Manager.IsSignin)
                {
                    Callback(true);
                    IsFinish = true;
                }
                else
                {
                    Social.localUser.Authenticate((isSuccess) =>
                    {
                        Callback(isSuccess);
                        IsFinish = true;
                    });
                }
            }
        }

        private class SignOutProcess : ProcessElement
        {
            private event System.Action Callback = () => { };

            public SignOutProcess(SocialManager manager, System.Action callback) : base(manager)
            {
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            /// <summary>
            /// The callback and IsFinish run synchronously, whether or not a sign-out was needed.
            /// </summary>
            public override void Execute()
            {
                // ログイン時はログアウトを求める
                if (Manager.IsSignin)
                {
                    Manager.PlatformSignOut();
                }

                Callback();

                IsFinish = true;
            }
        }

        private class ShowLeaderboardProcess : ProcessElement
        {
            private event System.Action Callback = () => { };

            public ShowLeaderboardProcess(SocialManager manager, System.Action callback) : base(manager)
            {
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            /// <summary>
            /// The callback fires right after the UI call returns, not when the leaderboard closes.
            /// Nothing is shown when no user is signed in.
            /// </summary>
            public override void Execute()
            {
                if (Manager.IsSignin)
                {
                    Social.ShowLeaderboardUI();
                }

                Callback();

                IsFinish = true;
            }
        }

        private class ShowAchievementProcess : ProcessElement
        {
            private event System.Action Callback = () => { };

            public ShowAchievementProcess(SocialManager manager, System.Action callback) : base(manager)
            {
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            public override void Execute()
            {
                if (Manager.IsSignin)
                {
                    Social.ShowAchievementsUI();
                }

                Callback();

                IsFinish = true;
            }
        }

        private class ReportScoreProcess : ProcessElement
        {
            private event System.Action<bool> Callback = (b) => { };

            private string id_;
            private long value_;

            public ReportScoreProcess(SocialManager manager, string id, long value, System.Action<bool> callback) : base(manager)
            {
                id_ = id;
                value_ = value;
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            /// <summary>
            /// Without a signed-in user, this reports false and finishes immediately so the queue
            /// keeps moving.
            /// </summary>
            public override void Execute()
            {
                if (!Manager.IsSignin)
                {
                    Callback(false);
                    IsFinish = true;

                    return;
                }

                Social.ReportScore(value_, id_, (isSuccess) =>
                {
                    Callback(isSuccess);
                    IsFinish = true;
                });
            }
        }

        private class ReportProgressProcess : ProcessElement
        {
            private event System.Action<bool> Callback = (b) => { };

            private string id_;
            private double value_;

            public ReportProgressProcess(SocialManager manager, string id, double value, System.Action<bool> callback) : base(manager)
            {
                id_ = id;
                value_ = value;
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            /// <summary>
            /// This uses the same signed-out short cut as score reporting.
            /// </summary>
            public override void Execute()
            {
                if (!Manager.IsSignin)
                {
                    Callback(false);
                    IsFinish = true;
                    return;
                }

                Social.ReportProgress(id_, value_, (isSuccess) =>
                {
                    Callback(isSuccess);
                    IsFinish = true;
                });
            }
        }

        private class LoadAchievementProcess : ProcessElement
        {
            private event System.Action<UnityEngine.SocialPlatforms.IAchievement[]> Callback = (b) => { };

            public LoadAchievementProcess(SocialManager manager, System.Action<UnityEngine.SocialPlatforms.IAchievement[]> callback) : base(manager)
            {
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            /// <summary>
            /// When signed out, the callback receives null rather than an empty array, and
            /// UpdateAchievementTask handles that case.
            /// </summary>
            public override void Execute()
            {
                if (!Manager.IsSignin)
                {
                    Callback(null);
                    IsFinish = true;
                    return;
                }

                Social.LoadAchievements((achievements) =>
                {
                    Callback(achievements);
                    IsFinish = true;
                });
            }
        }

        private class LoadAchievementDescriptionsProcess : ProcessElement
        {
            private event System.Action<UnityEngine.SocialPlatforms.IAchievementDescription[]> Callback = (b) => { };

            public LoadAchievementDescriptionsProcess(SocialManager manager, System.Action<UnityEngine.SocialPlatforms.IAchievementDescription[]> callback) : base(manager)
            {
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            public override void Execute()
            {
                if (!Manager.IsSignin)
                {
                    Callback(null);
                    IsFinish = true;
                    return;
                }

                Social.LoadAchievementDescriptions((descriptions) =>
                {
                    Callback(descriptions);
                    IsFinish = true;
                });
            }
        }

        private class ResetAchievementsProcess : ProcessElement
        {
            private event System.Action<bool> Callback = (b) => { };

            public ResetAchievementsProcess(SocialManager manager, System.Action<bool> callback) : base(manager)
            {
                if (null != callback)
                {
                    Callback += callback;
                }
            }

            /// <summary>
            /// No platform call is made. Every reset request reports false.
            /// </summary>
            public override void Execute()
            {
                // リセットはできない
                Callback(false);

                IsFinish = true;
            }
        }

        /// <summary>
        /// Update is polled once per frame and returns true when the task is done. The default does
        /// nothing and finishes on its first poll.
        /// </summary>
        private abstract class TaskBase
        {
            public TaskBase(SocialManager manager)
            {
                Manager = manager;
            }

            public SocialManager Manager { get; private set; }

            public virtual void Start() { }
            public virtual bool Update() { return true; }
        }

        private class UpdateScoreTask : TaskBase
        {
            /// <summary>
            /// The leaderboard key is resolved when the task is created. A stage with no
            /// leaderboard record leaves the key empty, and the task then ends on its first step.
            /// </summary>
            public UpdateScoreTask(SocialManager manager, StageType stage, long score) : base(manager) 
            {
                var dic = SingletonMonoBehaviour<MasterTableObject>.Instance.Leaderboard.Records;
                if (dic.ContainsKey(stage))
                {
                    key_ = dic[stage].Key;
                }

                score_ = score;
                updateEnumerator_ = OnUpdate();
            }

            /// <summary>
            /// MoveNext returns false when OnUpdate has finished, so this reports completion
            /// exactly then.
            /// </summary>
            public override bool Update()
            {
                return !updateEnumerator_.MoveNext();
            }

            private System.Collections.IEnumerator OnUpdate()
            {
                if (string.IsNullOrEmpty(key_))
                {
                    yield break;
                }

                // The task finishes once the report callback runs, whether the report succeeded or
                // failed.
                bool isWait = true;

                // Leaderboardへの送信
                Manager.ReportScore(key_, score_, (isSuccess) => { isWait = false; });
                while (isWait)
                {
                    yield return null;
                }
            }

            private long score_;
            private string key_ = string.Empty;
            private System.Collections.IEnumerator updateEnumerator_;
        }

        private class UpdateAchievementTask : TaskBase
        {
            public UpdateAchievementTask(SocialManager manager) : base(manager)
            {
                updateEnumerator_ = OnUpdate();
            }

            public override bool Update()
            {
                return !updateEnumerator_.MoveNext();
            }

            /// <summary>
            /// Loads the platform's achievements and keeps only those already completed. It then
            /// takes the locally completed records, drops the ones the platform already shows as
            /// completed, and reports the rest at full progress. Filtering this way skips a record
            /// on later runs once the platform lists it as completed, which keeps its reward from
            /// being granted again.
            /// </summary>
            private System.Collections.IEnumerator OnUpdate()
            {
                bool isWait = true;

                var achievements = new System.Collections.Generic.List<UnityEngine.SocialPlatforms.IAchievement>();

                // ローカルで取得済みになっている
                // 実績を一式保持する
                Manager.LoadAchievement((loaded) =>
                {
                    if (null != loaded)
                    {
                        foreach (var value in loaded)
                        {
                            // Entries that are not yet completed count as remote-incomplete, so
                            // matching local records are reported again.
                            if ((null != value) && value.completed)
                            {
                                achievements.Add(value);
                            }
                        }
                    }

                    isWait = false;
                });

                while (isWait)
                {
                    yield return null;
                }

                // 達成状況を取得
                var records = SingletonMonoBehaviour<MasterTableObject>.Instance.Achievement.GetCompleteRecords();
                // GetCompleteRecords returns null when nothing is complete, so this check guards
                // against that.
                if ((null != records) && (0 < records.Length))
                {
                    // リモートでまだ達成していない
                    // 項目を取得する
                    var targetRecords = new System.Collections.Generic.List<AchievementTable.Record>();

                    if (null == achievements)
                    {
                        targetRecords.AddRange(records);
                    }
                    else
                    {
                        foreach (var value in records)
                        {
                            bool isRemoteComplete = false;
                            foreach (var achievement in achievements)
                            {
                                // Records are matched by their Android key against the platform
                                // achievement ID.
                                if (value.Key == achievement.id)
                                {
                                    isRemoteComplete = true;
                                    break;
                                }
                            }

                            if (!isRemoteComplete)
                            {
                                targetRecords.Add(value);
                            }
                        }
                    }

                    if (0 < targetRecords.Count)
                    {
                        // Counts down once per report callback. Because each report is queued as a
                        // process, the reports run one after another over several frames.
                        int pendingReports = targetRecords.Count;

                        foreach (var record in targetRecords)
                        {
                            Manager.ReportProgress(record.Key, (isSuccess) =>
                            {
                                System.Threading.Interlocked.Decrement(ref pendingReports);

                                // リワードがあればだす
                                if (isSuccess)
                                {
                                    // The reward is granted only after a successful report, and
                                    // only for positive reward IDs. A failed report is retried on
                                    // a later run because the platform still lists it as
                                    // incomplete.
                                    if (0 < record.RewardID)
                                    {
                                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.ObtainReward(record.RewardID, SingletonMonoBehaviour<MasterTableObject>.Instance);
                                    }
                                }
                            });
                        }

                        // The task does not finish until every queued report has answered.
                        while(0 < pendingReports)
                        {
                            yield return null;
                        }
                    }
                }
            }

            private System.Collections.IEnumerator updateEnumerator_;
        }

        /// <summary>
        /// Disables plugin debug logging before activation. IsActivate is set only when Activate
        /// returns a platform.
        /// </summary>
        private void PlatformActivate()
        {
            PlayGamesPlatform.DebugLogEnabled = false;
            var pgmPlatform =  PlayGamesPlatform.Activate();
            if( null != pgmPlatform )
            {
                IsActivate = true;
            }

            if( IsActivate )
            {
                // 自動ログインを試みる
                processQueue_.Enqueue( new AutoSigninProcess( this, null ) );
                // Pumps the queue right away, so the silent sign-in starts during Awake instead of
                // on the first Update.
                UpdateProcessQueue();
            }
        }

        private void PlatformSignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        /// <summary>
        /// Advances the process queue. Because a finished process is only cleared here, at most one
        /// new process starts per call, even when processes finish synchronously.
        /// </summary>
        private void UpdateProcessQueue()
        {
            if ((null != process_) && !process_.IsFinish)
            {
                return;
            }

            process_ = null;

            if (0 < processQueue_.Count)
            {
                process_ = processQueue_.Dequeue();

                process_.Execute();
            }
        }

        /// <summary>
        /// A newly dequeued task gets Start now but its first Update only on the next frame. After
        /// a task finishes, the next one also starts a frame later.
        /// </summary>
        private void UpdateTaskQueue()
        {
            if (null != task_)
            {
                if (task_.Update())
                {
                    task_ = null;
                }
            }
            else
            {
                if (0 < taskQueue_.Count)
                {
                    task_ = taskQueue_.Dequeue();
                    task_.Start();
                }
            }
        }

        private void Awake()
        {
            base.Awake();
            Activate();
        }

        /// <summary>
        /// Processes are pumped before tasks, so a process a task enqueued on an earlier frame can
        /// start in the same frame as the task's next step.
        /// </summary>
        private void Update()
        {
            UpdateProcessQueue();

            UpdateTaskQueue();
        }

        #region [ <<<<<<< SingletonMonoBehaviour 用コードここから >>>>>>> ]
        public bool IsInitialized()
        {
            return true;
        }
        #endregion [ <<<<<<< SingletonMonoBehaviour 用コードここまで >>>>>>> ]

        #region [ <<<<<<< GooglePlayGames 共通コードここから >>>>>>> ]

        #region ["自動Social処理]
        /// <summary>
        /// Requests made while signed out are dropped rather than queued for later.
        /// </summary>
        public void UpdateAchievement()
        {
            if ( IsSignin )
            {
                taskQueue_.Enqueue(new UpdateAchievementTask(this));
            }
        }

        /// <summary>
        /// Like UpdateAchievement, this is ignored unless a user is signed in at call time.
        /// </summary>
        public void UpdateScore( StageType stage, long score )
        {
            if( IsSignin )
            {
                taskQueue_.Enqueue(new UpdateScoreTask(this, stage, score));
            }
        }
        #endregion ["自動Social処理]

        #region ["呼び出されるAPI"]
        public void Activate()
        {
            PlatformActivate();
        }

        public void SignIn(System.Action<bool> callback = null)
        {
            processQueue_.Enqueue(new SignInProcess(this, callback));
        }

        public void SignOut(System.Action callback = null)
        {
            processQueue_.Enqueue(new SignOutProcess(this, callback));
        }

        /// <summary>
        /// This bypasses the process queue and runs at once, even while another process is pending.
        /// </summary>
        public void ShowLeaderboard(System.Action callback = null)
        {
            var process = new ShowLeaderboardProcess(this, callback);

            // インタフェース非同期完了後に開くため待たずに開く
            process.Execute();
        }

        public void ShowAchievements(System.Action callback = null)
        {
            var process = new ShowAchievementProcess(this, callback);
            process.Execute();
        }

        public void ReportScore(string id, long value, System.Action<bool> callback = null)
        {
            processQueue_.Enqueue(new ReportScoreProcess(this, id, value, callback));
        }

        /// <summary>
        /// Always reports 100, which Unity's Social API treats as full completion, so this marks
        /// the achievement as unlocked.
        /// </summary>
        public void ReportProgress(string id, System.Action<bool> callback = null)
        {
            processQueue_.Enqueue(new ReportProgressProcess(this, id, 100.0, callback));
        }

        public void LoadAchievement(System.Action<UnityEngine.SocialPlatforms.IAchievement[]> callback = null)
        {
            processQueue_.Enqueue(new LoadAchievementProcess(this, callback));
        }

        public void LoadAchievementDescriptions(System.Action<UnityEngine.SocialPlatforms.IAchievementDescription[]> callback = null)
        {
            processQueue_.Enqueue(new LoadAchievementDescriptionsProcess(this, callback));
        }

        /// <summary>
        /// Queued like the other processes, but it always answers false.
        /// </summary>
        public void ResetAchievement(System.Action<bool> callback = null)
        {
            processQueue_.Enqueue(new ResetAchievementsProcess(this, callback));
        }
        #endregion ["呼び出されるAPI"]

        #endregion [ <<<<<<< GooglePlayGames 共通コードここまで >>>>>>> ]
    }
}
