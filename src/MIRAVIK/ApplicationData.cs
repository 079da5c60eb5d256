using System.Collections.ObjectModel;
using UnityEngine;
using System;

namespace MIRAVIK
{
	[Serializable]
	public class ApplicationData : SaveData
	{
		/// <summary>
		/// Raising this makes CheckFormat reject every save written with the older value.
		/// </summary>
		[NonSerialized]
		public const int CURRENT_VERSION = 1;

		[NonSerialized]
		private static readonly String PASSWORD = "PASSWORD_HERE_16";

		[NonSerialized]
		private static readonly String KEY = "KEY_PLACEHOLDER_OF_32_CHARACTERS";

		/// <summary>
		/// A newly built object starts at the current version; a loaded one keeps the version it
		/// was saved with.
		/// </summary>
		[SerializeField]
		private int version_ = CURRENT_VERSION;

		private static string FILE_PATH
		{
			// This is a single save slot under the app's persistent data folder, so Save
			// overwrites the file and Load reads it back.
			get { return Application.persistentDataPath + "/save0.dat"; }
		}

		public int Version { get { return version_; } }

		[SerializeField]
		private bool tutorialFinished_ = false;

		/// <summary>
		/// The flag of whether tutorial has been already finished or not.
		/// </summary>
		public bool TutorialFinished
		{
			get { return tutorialFinished_; }
			private set { tutorialFinished_ = value; }
		}

		/// <summary>
		/// Finishes the tutorial.
		/// </summary>
		public void FinishTutorial()
		{
			TutorialFinished = true;
		}

		public void UnFinishTutorial()
		{
		}

		/// <summary>
		/// The number of high score ever gained (for all stageTypes).
		/// </summary>
		[SerializeField]
		private int totalScore_ = 0;

		/// <summary> The high score of all stageTypes ever gotten. </summary>
		public int TotalScore
		{
			get { return totalScore_; }
			private set { totalScore_ = Limit.ClampScore(value); }
		}

		/// <summary>
		/// Adds the score.
		/// </summary>
		/// <param name="score">Score.</param>
		public void AddScore(int score)
		{
			TotalScore += score;
		}

		/// <summary> The run for a long time using all stages. </summary>
		[SerializeField]
		private int totalMileageMeter_ = 0;

		/// <summary> The run for a long time using all stages. (read only) </summary>
		public int TotalMileageMeter
		{
			get { return totalMileageMeter_; }
			private set { totalMileageMeter_ = (int)Limit.ClampMileage(value); }
		}

		/// <summary>
		/// Adds the total mileage
		/// </summary>
		/// <param name="mileage">Mileage.</param>
		public void AddMileage(double mileage)
		{
			// The sum is truncated toward zero, so 120 + 3.7 gives 123 and the fraction of every
			// run is lost.
			TotalMileageMeter = (int)(TotalMileageMeter + mileage);
		}

		[SerializeField]
		private int totalGameOverNum_ = 0;

		/// <summary> The total game over num </summary>
		public int TotalGameOverNum
		{
			get { return totalGameOverNum_; }
			private set { totalGameOverNum_ = Limit.ClampGameOver(value); }
		}

		/// <summary>
		/// Counts up game over number.
		/// </summary>
		public void CountUpGameOverNum()
		{
			TotalGameOverNum++;
		}

		[SerializeField]
		private int[] HighScores = new int[3];

		/// <summary>
		/// Gets the high score.
		/// </summary>
		/// <returns>The high score.</returns>
		/// <param name="stageType">Stage type.</param>
		public int GetHighScore(StageType stageType)
		{
			// The stageType value is used directly as an index into an array of length 3. Any
			// value outside 0 to 2 throws IndexOutOfRangeException; the other per-stage getters
			// and setters follow the same rule.
			var index = (int)stageType;
			return HighScores[index];
		}

		/// <summary>
		/// Set the high score by highest score. updating is judged by comparison between given score and existing high score.
		/// If given score is above existing high score, it's renewed.
		/// </summary>
		/// <param name="stageType">Stage type.</param>
		/// <param name="score">Score.</param>
		public void SetHighScore(StageType stageType, int score)
		{
			var highScore = GetHighScore(stageType);

			if (highScore < score) {
				var index = (int)stageType;
				HighScores[index] = score;
			}
		}

		[SerializeField]
		private int[] highMileages_ = new int[3];


		/// <summary>
		/// Gets the high mileage.
		/// </summary>
		/// <returns>The high mileage.</returns>
		/// <param name="stageType">Stage type.</param>
		public int GetHighMileage(StageType stageType)
		{
			var index = (int)stageType;
			return highMileages_[index];
		}


		/// <summary>
		/// Set the high mileage by highest mileage in each stageType. updating is judged by comparison between given mileage and existing high mileage.
		/// If given mileage is above existing high mileage, it's renewed.
		/// </summary>
		/// <param name="stageType">Stage type.</param>
		public void SetHighMileage(StageType stageType, double mileage)
		{
			var highMileage = GetHighMileage(stageType);

			// The stored value is truncated, so after recording 150.9 the field holds 150. A later
			// 150.5 then counts as a new best and is stored as 150 again.
			if (highMileage < mileage) {
				var index = (int)stageType;
				highMileages_[index] = (int)mileage;
			}
		}

		/// <summary> Highest combo score list </summary>
		[SerializeField]
		private int[] highCoinComboScores_ = new int[3];

		/// <summary>
		/// Gets the high coin combo score.
		/// </summary>
		/// <returns>The high coin combo score.</returns>
		/// <param name="stageType">Stage type.</param>
		public int GetHighCoinComboScore(StageType stageType)
		{
			var index = (int)stageType;
			return highCoinComboScores_[index];
		}

		/// <summary>
		/// Set the high combo score. updating is judged by comparison between given score and existing high combo score.
		/// If given score is above existing high combo score, it's renewed.
		/// </summary>
		/// <param name="stageType">Stage type.</param>
		/// <param name="score">Score.</param>
		public void SetHighCoinComboScore(StageType stageType, int score)
		{
			var highScore = GetHighCoinComboScore(stageType);

			if (highScore < score) {
				var index = (int)stageType;
				// The comparison uses the unclamped score, but the value stored is the clamped
				// one.
				highCoinComboScores_[index] = Limit.ClampScore(score);
			}
		}

		/// <summary> Highest combo coin </summary>
		[SerializeField]
		private int[] highCoinComboNums_ = new int[3];

		/// <summary>
		/// Gets the high coin combo number.
		/// </summary>
		/// <returns>The high coin combo number.</returns>
		/// <param name="stageType">Stage type.</param>
		public int GetHighCoinComboNum(StageType stageType)
		{
			var index = (int)stageType;
			return highCoinComboNums_[index];
		}

		/// <summary>
		/// Record the best number of consecutive acquisition of coins.
		/// </summary>
		/// <param name="stageType">Stage type.</param>
		/// <param name="num">Number.</param>
		public void SetHighCoinComboNum(StageType stageType, int num)
		{
			var highNum = GetHighCoinComboNum(stageType);

			if (highNum < num) {
				var index = (int)stageType;
				highCoinComboNums_[index] = Limit.ClampCoinComboNum(num);
			}
		}

		[SerializeField]
		private int totalCoinNum_ = 0;

		/// <summary> The total coin num that you got before. </summary>
		public int TotalCoinNum
		{
			get { return totalCoinNum_; }
			private set { totalCoinNum_ = Limit.ClampCoinNum(value); }
		}

		[SerializeField]
		private int pickedUpCoinMax_ = 0;

		/// <summary> The coin MAX count that you got in 1 run before. </summary>
		public int PickedUpCoinMax
		{
			get { return pickedUpCoinMax_; }
			private set { pickedUpCoinMax_ = Limit.ClampRaceCoinNum(value); }
		}

		/// <summary>
		/// Set picked up coin max.
		/// </summary>
		/// <param name="num">Number.</param>
		public void SetPickedUpCoinMax(int num)
		{
			// The comparison uses the unclamped count; the setter clamps on store.
			if (PickedUpCoinMax < num) {
				PickedUpCoinMax = num;
			}
		}

		[SerializeField]
		private int totalAppleNum_ = 0;

		/// <summary>
		/// The total apple num.
		/// </summary>
		public int TotalAppleNum
		{
			get { return totalAppleNum_; }
			private set { totalAppleNum_ = Limit.ClampAppleNum(value); }
		}

		/// <summary>
		/// Adds the apple number.
		/// </summary>
		/// <param name="appleNum">Apple number.</param>
		public void AddAppleNum(int appleNum)
		{
			TotalAppleNum += appleNum;
		}

		[SerializeField]
		private int totalMeatNum_ = 0;

		/// <summary>
		/// The total meat num.
		/// </summary>
		public int TotalMeatNum
		{
			get { return totalMeatNum_; }
			private set { totalMeatNum_ = Limit.ClampMeatNum(value); }
		}

		/// <summary>
		/// Adds the meat number.
		/// </summary>
		/// <param name="meatNum">The number of Meat.</param>
		public void AddMeatNum(int meatNum)
		{
			TotalMeatNum += meatNum;
		}

		[SerializeField]
		private int totalAcornNum_ = 0;

		/// <summary>
		/// The total Acorn num.
		/// </summary>
		public int TotalAcornNum
		{
			get { return totalAcornNum_; }
			private set { totalAcornNum_ = Limit.ClampAcornNum(value); }
		}

		/// <summary>
		/// Adds the Acorn number.
		/// </summary>
		/// <param name="acornNum">Number of acorn.</param>
		public void AddAcornNum(int acornNum)
		{
			TotalAcornNum += acornNum;
		}


		[SerializeField]
		private int[] totalBossFinishNum_ = new int[3];

		public int GetTotalBossFinishNum(StageType stageType)
		{
			var index = (int)stageType;
			return totalBossFinishNum_[index];
		}

		public void AddBossFinishNum(StageType stageType, int num)
		{
			var index = (int)stageType;
			totalBossFinishNum_[index] += num;
		}

		[SerializeField]
		private int coinNum_ = 0;

		/// <summary>
		/// The number of Coin user owned.
		/// </summary>
		public int CoinNum
		{
			get { return coinNum_; }
			private set { coinNum_ = Limit.ClampCoinNum(value); }
		}

		/// <summary>
		/// Consumes the coin.
		/// </summary>
		/// <returns><c>true</c>, if consuming coin was successful, otherwise <c>false</c>.</returns>
		/// <param name="coin">Coin.</param>
		public bool ConsumeCoin(int coin)
		{
			// If coin is more than the balance, the balance is left unchanged and false is
			// returned.
			if (coin <= CoinNum) {
				CoinNum -= coin;
				return true;
			} else {
				return false;
			}
		}

		/// <summary> Add the coin number. By giving minus number, coin number can be decreased. </summary>
		/// <param name="coin">Number of Coins.</param>
		public void AddCoin(int coin)
		{
			// A negative amount lowers both the lifetime total and the balance, and each is
			// clamped separately.
			TotalCoinNum += coin;
			CoinNum += coin;
		}

		/// <summary>
		/// The experience point.
		/// </summary>
		[SerializeField]
		private int experiencePoint_ = 0;

		/// <summary>
		/// rank value defines the numeric representation of the player's rank. more higher rank player is, more higher is value.
		/// </summary>
		public int ExperiencePoint
		{
			get { return experiencePoint_; }
			private set { experiencePoint_ = Limit.ClampExperiencePoint(value); }
		}

		/// <summary>
		/// Adds the exp.
		/// </summary>
		/// <param name="expPoint">Exp point.</param>
		public void AddExperiencePoint(int expPoint)
		{
			ExperiencePoint += expPoint;
		}

		/// <summary>
		/// Calculates the player's rank.
		/// </summary>
		/// <returns>The rank.</returns>
		/// <param name="masterTable">Master table.</param>
		public int CalculateRank(MasterTableObject masterTable)
		{
			// The rank comes from the master table's rank data for the current experience points,
			// so it is never stored in the save.
			var rankData = masterTable.LittleRed.GetRankData(ExperiencePoint);
			return rankData.Rank;
		}

		[SerializeField]
		private int[] highLevels_ = new int[3];

		/// <summary>
		/// Gets the high level.
		/// </summary>
		/// <returns>The high level.</returns>
		public int GetHighLevel(StageType stageType)
		{
			var index = (int)stageType;
			return highLevels_[index];
		}


		/// <summary>
		/// Sets the high level.
		/// </summary>
		/// <param name="num">Number.</param>
		public void SetHighLevel(StageType stageType, int num)
		{
			var highLevel = GetHighLevel(stageType);
			if (highLevel < num) {
				var index = (int)stageType;
				highLevels_[index] = num;
			}
		}


		/// <summary>
		/// Rewarded Video Fatigue Effect Resolved Parameters
		///
		/// Reset when user decided not to see ad.
		/// Count up when user watched ad, but He died before achieving short mileage.
		/// </summary>
		[SerializeField]
		private int noRewardAdsNum_ = 0;

		public int NoRewardAdsNum
		{
			get { return noRewardAdsNum_; }
			// This setter is public and applies no clamping, unlike the counters above.
			set { noRewardAdsNum_ = value; }
		}

		public void CountUpNoRewardAdsNum()
		{
			NoRewardAdsNum++;
		}

		public void ResetNoRewardAdsNum()
		{
			NoRewardAdsNum = 0;
		}

		/// <summary>
		/// Ball info about which one is selected, unlocked, and more.
		/// </summary>
		[Serializable]
		public class Ball
		{
			public bool Unlocked = false;
			public bool Selected = false;
			public int Id = -1;
		}

		/// <summary>
		/// The selected ball identifier.
		/// </summary>
		[SerializeField]
		private int selectedBallId_ = -1;

		/// <summary>
		/// The selected ball ID.
		/// </summary>
		public int SelectedBallId
		{
			get { return selectedBallId_; }
			private set { selectedBallId_ = value; }
		}

		/// <summary>
		/// Sets the selected ball identifier.
		/// </summary>
		/// <param name="ballId">Ball identifier.</param>
		public void SetSelectedBallId(int ballId)
		{
			SelectedBallId = ballId;
			// ballId must be in balls_, because GetBall returns null for an unknown id and the
			// next line would throw. SelectedBallId is already changed by then.
			var ballData = GetBall(ballId);
			ballData.Selected = true;
		}

		/// <summary>
		/// The balls.
		/// </summary>
		[SerializeField]
		private Ball[] balls_;

		public ReadOnlyCollection<Ball> Balls
		{
			// The wrapper stops elements from being replaced, but Ball is a class, so callers can
			// still change Unlocked and Selected. It throws ArgumentNullException while balls_ is
			// null.
			get { return Array.AsReadOnly(balls_); }
		}

        /// <summary>
        /// Unlocks the ball.
        /// </summary>
        /// <param name="id">Identifier.</param>
		public void UnlockBall(int id)
		{
			// An unknown id is ignored. balls_ must already exist, from Create or from a load.
			foreach (var ball in balls_) {
				if (ball.Id == id) {
					ball.Unlocked = true;
					break;
				}
			}
		}

		/// <summary>
		/// 球の初期情報を生成する
		/// </summary>
		private void CreateBallInfo(BallTable table)
		{
			// The selected id is set even when the default ball is not in DefaultUnlockedIds. In
			// that case no Ball gets Selected = true.
			selectedBallId_ = table.DefaultBallId;

			// マスタデータより配列を生成する
			balls_ = new Ball[table.Elements.Length];
			for (int i = 0; i < table.Elements.Length; ++i) {
				balls_[i] = new Ball();
				balls_[i].Id = table.Elements[i].Id;

				// テーブルの値をデフォルトの解放状態にする
				for (int j = 0; j < table.DefaultUnlockedIds.Length; ++j) {
					if (table.DefaultUnlockedIds[j] == balls_[i].Id) {
						balls_[i].Unlocked = true;
						// Selected is only ever set for a ball that is also unlocked by default.
						balls_[i].Selected = balls_[i].Id == table.DefaultBallId;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Gets the ball.
		/// </summary>
		/// <returns>The ball.</returns>
		/// <param name="id">Identifier.</param> 
		public Ball GetBall(int id)
		{
			Ball ball = null;

			if (balls_ != null) {
				for (int i = 0; i < balls_.Length; ++i) {
					if (balls_[i].Id == id) {
						ball = balls_[i];
						break;
					}
				}
			}

			return ball;
		}

		/// <summary>
		/// 解放済みの数を返す
		/// </summary>
		public int GetUnlockedBallNum()
		{
			int unlockedNum = 0;

			if (balls_ != null) {
				foreach (var ball in balls_) {
					if (ball.Unlocked) {
						unlockedNum += 1;
					}
				}
			}

			return unlockedNum;
		}

		/// <summary>
		/// 球の最大値を返す
		/// </summary>
		public int GetBallMax()
		{
			int max = 0;

			if (balls_ != null) {
				max = balls_.Length;
			}

			return max;
		}

		/// <summary>
		/// コンフィグの情報
		/// </summary>
		[Serializable]
		public class Configuration
		{
			public bool DisableBgm = false;
			public bool DisableSe = false;
		}

		/// <summary>
		/// The configuration.
		/// </summary>
		private Configuration configuration_ = new Configuration();

		/// <summary>
		/// The configuration.
		/// </summary>
		public Configuration Config
		{
			get { return configuration_; }
			private set { configuration_ = value; }
		}

		/// <summary>
		/// リワード
		/// </summary>
		[Serializable]
		public class RewardInfo
		{
			/// <summary>
			/// The 受け取り状況
			/// </summary>
			public bool Obtained = false;

			/// <summary>
			/// The identifier.
			/// </summary>
			public int Id = -1;
		}

		/// <summary>
		/// リワードの配列
		/// </summary>
		[SerializeField]
		private RewardInfo[] rewardInfos_;

		/// <summary>
		/// リワード情報を生成します。
		/// </summary>
		/// <param name="table">リワードテーブル。</param>
		private void CreateRewardInfo(RewardTable table)
		{
			// マスタデータより配列を生成する
			rewardInfos_ = new RewardInfo[table.Elements.Length];
			for (int i = 0; i < table.Elements.Length; ++i) {
				rewardInfos_[i] = new RewardInfo();
				rewardInfos_[i].Id = table.Elements[i].Id;
				rewardInfos_[i].Obtained = false;
			}
		}

		/// <summary>
		/// Share date
		/// </summary>
		[SerializeField]
		private DateTime dateShared_;

		/// <summary>
		/// Obtains the reward.
		/// </summary>
		/// <returns><c>true</c>, if reward was obtained, <c>false</c> otherwise.</returns>
		/// <param name="rewardId">リワード ID.</param>
		/// <param name="masterTable">マスターテーブル.</param>
		public bool ObtainReward(int rewardId, MasterTableObject masterTable)
		{
			var obtained = false;
			var rewardMap = masterTable.Reward;
			// The reward id must be both in the master map and in rewardInfos_; if either lookup
			// misses, nothing is granted.
			if (rewardMap.Map.ContainsKey(rewardId)) {
				var reward = rewardMap.Map[rewardId];

				// リワードデータ情報を参照
				RewardInfo rewardInfo = null;
				for (int i = 0; i < rewardInfos_.Length; ++i) {
					if (rewardInfos_[i].Id == rewardId) {
						rewardInfo = rewardInfos_[i];
						break;
					}
				}

				if (rewardInfo != null) {
					// A repeatable reward can be claimed any number of times; any other reward is
					// claimed only once.
					if (reward.Repeatable || (rewardInfo.Obtained == false)) {

						switch (reward.Type) {
						case RewardType.Coin:
							// コインを付与する
							AddCoin(reward.Value0);
							obtained = true;
							break;
						case RewardType.Ball:
							// A ball id that is not in balls_ is ignored, but the reward is still
							// marked obtained.
							UnlockBall(reward.Value0);
							obtained = true;
							break;
						}

						// 受け取った
						if (obtained) {
							rewardInfo.Obtained = true;
						}
					}
				}
			}
			return obtained;
		}

		/// <summary>
		/// リワードを得る
		/// </summary>
		/// <returns>リワードを得る</returns>
		/// <param name="rewardId">リワード ID.</param>
		/// <param name="masterTable">マスターテーブル.</param>
		public int GetRewardValue(int rewardId, MasterTableObject masterTable)
		{
			var rewardMap = masterTable.Reward;
			if (rewardMap.Map.ContainsKey(rewardId)) {
				var reward = rewardMap.Map[rewardId];

				// リワードデータ情報を参照
				RewardInfo rewardInfo = null;
				for (int i = 0; i < rewardInfos_.Length; ++i) {
					if (rewardInfos_[i].Id == rewardId) {
						rewardInfo = rewardInfos_[i];
						break;
					}
				}

				if (rewardInfo != null) {
					// This uses the same claimable test as ObtainReward, so it returns 0 once a
					// non-repeatable reward is taken. For a Ball reward, Value0 is the ball id
					// rather than an amount.
					if (reward.Repeatable || (rewardInfo.Obtained == false)) {
						return reward.Value0;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Check if user has share on today.
		/// </summary>
		/// <returns><c>true</c>, if has not share yet, <c>false</c> otherwise.</returns>
		public bool CanObtainRewardByShare()
		{
			var now = System.DateTime.Now;
			// The date parts are compared in local time, so sharing at 23:50 allows another share
			// at 00:10 the next day. The default date before the first share is the earliest
			// possible date, so that first check passes.
			if ((now.Year != dateShared_.Year) || (now.Month != dateShared_.Month) || (now.Day != dateShared_.Day)) {
				// A different calendar day is not enough on its own: if the device clock now reads
				// earlier than the stored share, this returns false until the clock passes it
				// again.
				if (dateShared_ < now) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Record share date
		/// </summary>
		public void Shared()
		{
			dateShared_ = System.DateTime.Now;
		}

		/// <summary>
		/// ストーリーの状態
		/// </summary>
		[Serializable]
		public class StoryInfo
		{

			/// <summary>
			/// 既読
			/// </summary>
			public bool AlreadyReaded = false;

			/// <summary>
			/// The identifier.
			/// </summary>
			public int Id = -1;
		}

		/// <summary>
		/// ストーリーの配列
		/// </summary>
		[SerializeField]
		private StoryInfo[] storyInfos_;

		/// <summary>
		/// ストーリー情報を生成します。
		/// </summary>
		/// <param name="table">ストーリーテーブル。</param>
		private void CreateStoryInfo(StoryTable table)
		{
			// マスタデータより配列を生成する
			storyInfos_ = new StoryInfo[table.Elements.Length];
			for (int i = 0; i < table.Elements.Length; ++i) {
				storyInfos_[i] = new StoryInfo();
				// Story ids are array positions 0 to n-1, not ids from the table. ReadStory and
				// IsReadedStory index by them directly, so id must be in that range.
				storyInfos_[i].Id = i;
				storyInfos_[i].AlreadyReaded = false;
			}
		}

		/// <summary>
		/// Reads the story.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void ReadStory(int id)
		{
			storyInfos_[id].AlreadyReaded = true;
		}

		/// <summary>
		/// Determines whether this instance is readed story the specified id.
		/// </summary>
		/// <returns><c>true</c> if this instance is readed story the specified id; otherwise, <c>false</c>.</returns>
		/// <param name="id">Identifier.</param>
		public bool IsReadedStory(int id)
		{
			return storyInfos_[id].AlreadyReaded;
		}

		/// <summary>
		/// プレイしたガチャの数
		/// </summary>
		[SerializeField]
		private int playedGachaNum_;

		/// <summary>
		/// プレイしたガチャの数 (読み込み専用)
		/// </summary>
		public int PlayedGachaNum
		{
			// This counter has no clamp.
			get { return playedGachaNum_; }
			private set { playedGachaNum_ = value; }
		}

		/// <summary>
		/// ガチャをプレイする.
		/// </summary>
		public void PlayGacha()
		{
			PlayedGachaNum++;
		}

		/// <summary> コインコンボ最高数 </summary>
		public int CoinComboMax
		{
			get {
				int max = 0;
				for (int i = 0; i < highCoinComboNums_.Length; i++) {
					// The result is the largest combo count over all stages, and 0 when every
					// entry is 0.
					max = Mathf.Max(max, highCoinComboNums_[i]);
				}
				return max;
			}
		}

		/// <summary> レビュー制御用パラメータ。捨て解放されているレビュー要素（個数はreviewNum_）。初回アクセス時にfalseが帰る仕様。 </summary>
		/// <remarks>見やすくなるので、enumとかでやりたかったけど、c#3.0だからなのか、シリアライズ不可だったので、インデックスでアクセスする。</remarks>
		[SerializeField]
		private bool[] reviewAlreadyRead_ = new bool[2];

		/// <summary>
		/// レビュー制御用パラメータ。捨て解放されているレビュー要素（個数はreviewNum_）。初回アクセス時にfalseが帰る仕様。
		/// </summary>
		/// <param name="index">index。基本はデータベースのIdと合致する。</param>
		public bool IsReviewAlreadyRead(int index)
		{
			// Reading has a side effect. The first call for an index returns false and marks it
			// read, so every later call returns true. An index outside the array counts as already
			// read, which means no prompt is shown for it.
			if (index < 0 || index >= reviewAlreadyRead_.Length) {
				return true;
			}
			var alreadyRead = reviewAlreadyRead_[index];
			reviewAlreadyRead_[index] = true;
			return alreadyRead;
		}

		private bool isReviewSelect_;

		/// <summary> レビューを選択した場合はtrue </summary>
		public bool IsReviewSelect { get { return isReviewSelect_; } set { isReviewSelect_ = value; } }

		/// <summary>
		/// 初期生成します
		/// </summary>
		public void Create(MasterTableObject masterTable)
		{
			// Run this on a new object before CheckFormat or Clear, which read these arrays. The
			// three steps are independent of each other.
			CreateBallInfo(masterTable.Ball);
			CreateRewardInfo(masterTable.Reward);
			CreateStoryInfo(masterTable.Story);
		}

		/// <summary>
		/// フォーマットのチェックします
		/// </summary>
		public bool CheckFormat(MasterTableObject masterTable)
		{
			// Checking continues after a failure, and any failed test leaves the result false. A
			// false result means the saved layout does not match the current tables.
			var valid = true;

			if (Version != CURRENT_VERSION) {
				// バージョンが異なる場合はエラー
				valid = false;
			}

			var ballTable = masterTable.Ball;
			// balls_ is dereferenced here without a null test, so it must already exist.
			if (ballTable.Elements.Length != balls_.Length) {
				// チェックする球の数が異なる場合もエラー
				valid = false;
			} else {
				// The count is equal and every table id is found, so the sets match when the ids
				// are unique.
				for (int i = 0; i < ballTable.Elements.Length; ++i) {
					bool bValid = false;
					for (int j = 0; j < balls_.Length; ++j) {
						if (ballTable.Elements[i].Id == balls_[j].Id) {
							bValid = true;
							break;
						}
					}
					if (!bValid) {
						valid = false;
						break;
					}
				}
			}

			var rewardTable = masterTable.Reward;
			if (rewardInfos_ == null) {
				valid = false;
			} else if (rewardTable.Elements.Length != rewardInfos_.Length) {
				// チェックするリワード数が異なる場合エラー
				valid = false;
			} else {
				for (int i = 0; i < rewardTable.Elements.Length; ++i) {
					bool bValid = false;
					for (int j = 0; j < rewardInfos_.Length; ++j) {
						if (rewardTable.Elements[i].Id == rewardInfos_[j].Id) {
							bValid = true;
							break;
						}
					}
					if (!bValid) {
						valid = false;
						break;
					}
				}
			}

			var storyTable = masterTable.Story;
			if (storyInfos_ == null) {
				valid = false;
			} else if (storyTable.Elements.Length != storyInfos_.Length) {
				// チェックするストーリー数が異なる場合エラー
				valid = false;
			} else {
				for (int i = 0; i < storyTable.Elements.Length; ++i) {
					bool bValid = false;
					for (int j = 0; j < storyInfos_.Length; ++j) {
						// This matches the position-based ids assigned in CreateStoryInfo.
						if (i == storyInfos_[j].Id) {
							bValid = true;
							break;
						}
					}
					if (!bValid) {
						valid = false;
						break;
					}
				}
			}

			return valid;
		}

		/// <summary>
		/// すべて初期化します
		/// </summary>
		public void Clear()
		{
			tutorialFinished_ = false;
			totalScore_ = 0;
			totalMileageMeter_ = 0;
			totalGameOverNum_ = 0;

			for (int i = 0; i < HighScores.Length; ++i) {
				HighScores[i] = 0;
			}

			for (int i = 0; i < highMileages_.Length; ++i) {
				highMileages_[i] = 0;
			}

			for (int i = 0; i < highCoinComboNums_.Length; ++i) {
				highCoinComboNums_[i] = 0;
			}

			for (int i = 0; i < highCoinComboScores_.Length; ++i) {
				highCoinComboScores_[i] = 0;
			}

			for (int i = 0; i < highLevels_.Length; ++i) {
				highLevels_[i] = 0;
			}

			totalCoinNum_ = 0;
			pickedUpCoinMax_ = 0;
			totalAppleNum_ = 0;
			totalMeatNum_ = 0;
			totalAcornNum_ = 0;

			for (int i = 0; i < totalBossFinishNum_.Length; ++i) {
				totalBossFinishNum_[i] = 0;
			}

			coinNum_ = 0;
			experiencePoint_ = 0;

			noRewardAdsNum_ = 0;

			// 球データの初期化
			var masterTable = MasterTableObject.Instance;
			var ballTable = masterTable.Ball;
			selectedBallId_ = ballTable.DefaultBallId;

			Func<int, bool> checkUnlockedId = (id) =>
			{
				foreach (var unlockId in ballTable.DefaultUnlockedIds) {
					if (unlockId == id) {
						return true;
					}
				}
				return false;
			};
			for (int i = 0; i < balls_.Length; ++i) {
				balls_[i].Unlocked = checkUnlockedId(balls_[i].Id);
				// Here Selected follows DefaultBallId alone, whether or not that ball is unlocked
				// by default.
				balls_[i].Selected = (selectedBallId_ == balls_[i].Id);
			}

			// 設定を初期化
			configuration_.DisableBgm = false;
			configuration_.DisableSe = false;

			// リワードの初期化
			for (int i = 0; i < rewardInfos_.Length; ++i) {
				rewardInfos_[i].Obtained = false;
			}

			// ストーリーの初期化
			for (int i = 0; i < storyInfos_.Length; ++i) {
				storyInfos_[i].AlreadyReaded = false;
			}

			// ガチャをプレイした数
			PlayedGachaNum = 0;

			// レビュー制御用パラメータ
			for (int i = 0; i < reviewAlreadyRead_.Length; ++i) {
				reviewAlreadyRead_[i] = false;
			}
		}

		/// <summary>
		/// Save to the save file.
		/// </summary>
		public override bool Save()
		{
			return base.Save(FILE_PATH, PASSWORD, KEY);
		}

		/// <summary>
		/// Load from the save file.
		/// </summary>
		public static object Load()
		{
			// The result is an untyped object, so the caller must cast it and then run
			// CheckFormat.
			return SaveData.Load(FILE_PATH, PASSWORD, KEY);
		}
	}
}
