namespace MIRAVIK
{
	/// <summary>
	/// Data of the race being played. RaceController creates it before loading and destroys it
	/// with the scene; Status is null until ReadyForStart and is replaced by a fresh one on every
	/// start, retries included.
	/// </summary>
	public class RaceData : Singleton<RaceData>
	{
		private RaceStatus status_ = null;

		// A continue was granted in this race.
		private bool continued_ = false;

		public RaceStatus Status { get { return status_; } }

		/// <summary>
		/// True once the race's one continue was used; the next game over goes to the result.
		/// </summary>
		public bool Continued { get { return continued_; } }

		/// <summary>
		/// Nothing to load: every table the race reads comes with the RaceSettingTable that
		/// RaceController loads itself.
		/// </summary>
		public void RequestLoadAsync(DataManager dataManager)
		{
		}

		/// <summary>
		/// Nothing to set up; the status is made by ReadyForStart.
		/// </summary>
		public void SetupData(DataManager dataManager)
		{
		}

		/// <summary>
		/// Starts a race (the first one or a retry) from the stage's setting: counters at 0, no
		/// continue used.
		/// </summary>
		public void ReadyForStart(RaceSettingTable setting)
		{
			status_ = new RaceStatus(setting, GetScoreBonusRate(), GetEarnedExperiencePointMax());
			continued_ = false;
		}

		/// <summary>
		/// Grants the race's one continue and lets the race run again. It is called twice for
		/// one continue (ContinueState checks it, then RaceController.StartContinue), so a call
		/// made before the race has finished again still succeeds. Once the race finished
		/// again after a continue, it is refused.
		/// </summary>
		public bool Continue()
		{
			if( continued_ && status_.IsIngameFinish )
			{
				return false;
			}

			continued_ = true;
			status_.IsIngameFinish = false;
			return true;
		}

		/// <summary>
		/// The player's rank bonus (e.g. 0.15 for +15%), from the experience points saved before
		/// this race. 0 when the managers are missing.
		/// </summary>
		private static float GetScoreBonusRate()
		{
			if( !SingletonMonoBehaviour<ApplicationManager>.ExistInstance() ||
				!SingletonMonoBehaviour<MasterTableObject>.ExistInstance() )
			{
				return 0.0f;
			}

			ApplicationData appData = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData;
			LittleRedTable table = SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed;
			if( appData == null || table == null )
			{
				return 0.0f;
			}

			return table.GetRankData(appData.ExperiencePoint).ScoreBonus;
		}

		private static int GetEarnedExperiencePointMax()
		{
			if( !SingletonMonoBehaviour<MasterTableObject>.ExistInstance() ||
				SingletonMonoBehaviour<MasterTableObject>.Instance.Race == null )
			{
				return Limit.EXPERIENCE_POINT_MAX;
			}

			return SingletonMonoBehaviour<MasterTableObject>.Instance.Race.EarnedExperiencePointMax;
		}

		/// <summary>
		/// State of one race. Distances are in mileage units, the same as BBAController's gap.
		/// </summary>
		public class RaceStatus
		{
			private double mileage_ = 0.0;
			private int coin_ = 0;

			// SetStartMileage has marked the start line.
			private bool started_ = false;

			private float scoreBonusRate_ = 0.0f;
			private int earnedExperiencePointMax_ = 0;

			public RaceStatus(RaceSettingTable setting, float scoreBonusRate, int earnedExperiencePointMax)
			{
				Level = setting.StartLevel;
				ToastTable = setting.ToastTable;
				PlayCheckTable = setting.PlayCheckTable;
				TimeSlot = TimeSlot.Daytime;

				// The pursuer starts at its full distance, which is also the first limit.
				BBATable bba = setting.BBATable;
				BBADistanceMax = bba.Distance;
				BBADistanceLimit = bba.Distance;
				BBADistance = bba.Distance;

				// AlertTransition is the share of the alert zone over which the alert grows; below
				// it the alert is at full strength. With 10 and 0.6 the alert starts at 10 and is
				// full under 4.
				AlertDistance = bba.AlertDistance;
				StrongAlertDistance = bba.AlertDistance * (1.0f - bba.AlertTransition);

				scoreBonusRate_ = scoreBonusRate;
				earnedExperiencePointMax_ = earnedExperiencePointMax;
			}

			public int Level { get; set; }
			public TimeSlot TimeSlot { get; set; }
			public ToastTable ToastTable { get; private set; }
			public PlayCheckTable PlayCheckTable { get; private set; }

			/// <summary>
			/// Distance run since the start line, kept within 0 and Limit.MILEAGE_MAX.
			/// </summary>
			public double Mileage
			{
				get { return mileage_; }
				set { mileage_ = Limit.ClampMileage(value); }
			}

			/// <summary>
			/// Seconds of play, counted by AdvanceTime.
			/// </summary>
			public float ElapsedTime { get; private set; }

			/// <summary>
			/// The ball's speed, written by BallController every frame.
			/// </summary>
			public float MoveSpeed { get; set; }

			// 鬼との距離.
			public float BBADistance { get; set; }
			public float BBADistanceLimit { get; set; }
			public float BBADistanceMax { get; private set; }
			public float AlertDistance { get; private set; }
			public float StrongAlertDistance { get; private set; }

			/// <summary>
			/// Mileage plus combo bonus plus rank bonus, made by CalcScore.
			/// </summary>
			public int Score { get; private set; }
			public int RankBonusScore { get; private set; }
			public int ComboBonusScore { get; set; }
			public int MaxCombo { get; set; }

			/// <summary>
			/// Coins picked up in this race, kept within 0 and Limit.RACE_COIN_NUM_MAX.
			/// </summary>
			public int Coin
			{
				get { return coin_; }
				set { coin_ = Limit.ClampRaceCoinNum(value); }
			}
			public int GoalBonusCoin { get; set; }

			// プレイチェック用のカウント.
			public int HitBarricadeNum { get; set; }
			public int ItemBoostNum { get; set; }
			public int AppleNum { get; set; }
			public int MeatNum { get; private set; }
			public int AcornNum { get; private set; }
			public int BossFinishNum { get; set; }

			/// <summary>
			/// Set when the race ends (game over or goal); mileage, score and pickups stop until a
			/// continue clears it.
			/// </summary>
			public bool IsIngameFinish { get; set; }
			public bool IsVisibleAds { get; set; }
			public bool IsSettledViewAds { get; set; }
			public bool IsHighScore { get; set; }

			/// <summary>
			/// Experience earned by this race: the metres run (stage select shows experience in
			/// metres), capped by RaceTable's maximum.
			/// </summary>
			public int EarningExperiencePoint
			{
				get { return Limit.ClampExperiencePoint(UnityEngine.Mathf.Min((int)Mileage, earnedExperiencePointMax_)); }
			}

			public void AdvanceTime()
			{
				ElapsedTime += TimeManager.DeltaTime;
			}

			/// <summary>
			/// The first call marks the start line, so what was run during the opening is not
			/// counted. Later calls, after a continue, keep the mileage.
			/// </summary>
			public void SetStartMileage()
			{
				if( started_ )
				{
					return;
				}
				started_ = true;

				Mileage = 0.0;
				CalcScore();
			}

			/// <summary>
			/// The rank bonus is a share of mileage plus combo bonus, e.g. 1000 with a bonus of
			/// 0.15 gives 150 and a score of 1150.
			/// </summary>
			public void CalcScore()
			{
				int baseScore = (int)Mileage + ComboBonusScore;
				RankBonusScore = (int)(baseScore * (double)scoreBonusRate_);
				Score = Limit.ClampScore(baseScore + RankBonusScore);
			}

			/// <summary>
			/// True while the pursuer is closer than the alert distance.
			/// </summary>
			public bool IsAlert()
			{
				return BBADistance < AlertDistance;
			}
		}
	}
}
