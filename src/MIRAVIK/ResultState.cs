/*
 * Runs the race result screen as a SceneState. On entry it pauses in-game time and picks the
 * high-score or normal content. On the first visit it also snapshots the race, commits it to saved
 * app data, and shows it. UpdateState then steps a SubState machine: values appear, a coroutine
 * animates the rank gauge, an unread story may play, and the buttons wait for input. The using_
 * flag keeps the screen alive across a trip to result analysis, so re-entry only re-enables the
 * content. Retry and menu clear using_, so leaving hides every content and resumes time.
 */
using UnityEngine;
using System.Collections;

namespace MIRAVIK
{
	/// <summary>
	/// リザルト状態.
	/// </summary>
	public class ResultState : SceneState
	{
		/// <summary>
		/// Chosen over normalContent when RaceData reports a high score; FinishEarnExp also
		/// compares content_ against it to skip stories.
		/// </summary>
		[SerializeField]
		private GameObject highScoreContent;
		[SerializeField]
		private GameObject normalContent;

		/// <summary>
		/// Whichever content OnEnableState picked. Identity checks against highScoreContent decide
		/// the high-score fade, sound and story skipping.
		/// </summary>
		private GameObject content_;
		private ContentResultController contentController_;
		/// <summary>
		/// True from the first OnEnableState until retry or menu. While it is true, re-entry skips
		/// MakeData and OnDisableState leaves everything shown and paused.
		/// </summary>
		private bool using_;

		[SerializeField]
		private GameObject contentStory_;
		private ContentResultStoryController storyController_;

		[SerializeField]
		private GameObject totalCoinContent_;
		private ContentTotalCoinController totalCoinController_;

		[SerializeField]
		private GameObject contentIngame_;
		private ContentIngameController ingameController_;

		private SubState subState_;
		/// <summary>
		/// Filled by MakeData before saved data is updated, so the High* fields hold previous
		/// records and ExperiencePoint the pre-race total.
		/// </summary>
		private Data data_;

		/// <summary>
		/// Applied as the BGM volume when the result starts, unless BGM is disabled in config.
		/// </summary>
		[SerializeField]
		private float resultBgmVolumeRate_ = 0.316227f;

		/// <summary>
		/// 内部データ.
		/// </summary>
		private struct Data
		{
			public int Rank{ get; set;}
			public int ExperiencePoint{ get; set;}
			public int EarnedExperiencePoint{ get; set;}

			public int HighScore{ get; set;}
			public int Score{ get; set;}

			public int EarnedCoinNum{ get; set;}

			public int RankBonusScore{ get; set;}

			public int HighComboBonus{ get; set;}
			public int ComboBonus{ get; set;}

			public bool VisibleAds{ get; set;}

			public int HighCoinComboMax{ get; set;}
			public int CoinComboMax{ get; set;}

			public int Mileage{ get; set;}
			public int HighMileage{ get; set;}

			public int Level{ get; set;}
			public int HighLevel{ get; set;}
		}

		/// <summary>
		/// 状態ID取得.
		/// </summary>
		public override int GetId()
		{
			return (int)RaceController.StateId.Result;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		protected override void InitializeState()
		{
			storyController_ = contentStory_.GetComponent<ContentResultStoryController>();
			// The story component's own updates are turned off; this state drives it through
			// Reset, Show, Hide and its Finished flag.
			storyController_.enabled = false;

			totalCoinController_ = totalCoinContent_.GetComponent<ContentTotalCoinController> ();
			ingameController_ = contentIngame_.GetComponent<ContentIngameController>();
		}

		/// <summary>
		/// 開始処理.
		/// </summary>
		protected override void OnEnableState()
		{
			// Time stays paused for the whole result screen; only OnDisableState with using_ false
			// resumes it.
			TimeManager.Pause(Pause.Ingame);

			if(Singleton<RaceData>.Instance.Status.IsHighScore)
			{
				content_ = highScoreContent;
			} 
			else
			{
				content_ = normalContent;
			}

			contentController_ = content_.GetComponent<ContentResultController>();

			// Coming back from another state, such as result analysis, keeps the computed data and
			// goes straight to waiting for input.
			if(using_)
			{
				ReturnState();
				subState_ = SubState.WaitTouch;
			}
			else
			{
				StartState();
				// The next update pushes values into the UI and starts the rank gauge coroutine.
				subState_ = SubState.ArrivalValue;
			}
			using_ = true;
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		protected override void UpdateState()
		{
			switch(subState_)
			{
			case SubState.ArrivalValue:
				ArrivalUI();
				// EarnExp idles while the RankUp coroutine runs; FinishEarnExp then moves to Story
				// or WaitTouch.
				subState_ = SubState.EarnExp;
				break;
			case SubState.EarnExp:
				// なにもしない
				break;
				
			case SubState.Story:
				// Once the story reports Finished it is hidden and the buttons are enabled.
				if(storyController_.Finished)
				{
					storyController_.Hide();
					SetWaitTouch();
				}
				break;
			case SubState.WaitTouch:
				// なにもしない
				break;
				
			case SubState.WaitRetry:
				// Fade-outs start only after the transition shown by PressRetryButton stops
				// animating.
				if(!ApplicationManager.IsTransitionAnimating())
				{
					contentController_.FadeOut ();
					totalCoinController_.FadeOut ();
					subState_ = SubState.WaitAnimationFinish;
				}
				break;
			case SubState.WaitAnimationFinish:
				// Both fades must finish before the race is reset. using_ is false again here, so
				// OnDisableState hides every content and resumes time as Opening takes over.
				if (contentController_.Finish && totalCoinController_.Finish) 
				{
					using_ = false;
					ingameController_.DarkGauge = 0;
					RaceController racecont = Controller as RaceController;
					racecont.RaceEventRaceiver.Retry();
					SetNextState (RaceController.StateId.Opening);
					ApplicationManager.HideTransition();
				}
				break;
			}
		}

		/// <summary>
		/// 終了処理.
		/// </summary>
		protected override void OnDisableState()
		{
			// 放置死防止
			if(!using_)
			{
				// Runs only when the screen is truly left through retry or menu, not on the way to
				// result analysis. Each assigned content is deactivated and its UI terminated.
				if (highScoreContent != null)
				{
					highScoreContent.SetActive(false);
					highScoreContent.GetComponent<ContentResultController>().TerminateUI();
				}

				if (normalContent != null)
				{
					normalContent.SetActive(false);
					normalContent.GetComponent<ContentResultController>().TerminateUI();
				}

				if (contentStory_ != null)
				{
					contentStory_.SetActive(false);
				}

				if (totalCoinContent_ != null)
				{
					totalCoinContent_.SetActive(false);
					totalCoinContent_.GetComponent<ContentTotalCoinController> ().TerminateUI();
				}
				TimeManager.Resume (Pause.Ingame);
			}
		}

		/// <summary>
		/// 破棄処理.
		/// </summary>
		protected override void OnDestroyState()
		{

		}
		
		/// <summary>
		/// 開始処理.
		/// </summary>
		private void StartState()
		{
			// MakeData must come first: it fills data_ and saves the race before anything is
			// displayed.
			MakeData();

			if (content_ != null)
			{
				content_.SetActive(true);
				// The high-score content gets its own fade-in and sound; the normal content uses
				// the plain fade.
				if(content_ == highScoreContent)
				{
					contentController_.FadeInHighScore();
					AudioManager.PlaySe(AudioIndex.Se.HighScoreResult);
				}
				else
				{
					contentController_.FadeIn();
				}
				contentController_.ContentStart();
				contentController_.ArrivalUI();
				InitializeUI();
			}

			// The total coin panel is restarted only while its controller reports Finish.
			if(totalCoinContent_ != null && totalCoinController_.Finish)
			{
				totalCoinContent_.SetActive(true);
				totalCoinController_.FadeIn();
				totalCoinController_.ContentStart ();
				totalCoinController_.ArrivalUI();
			}

			RaceController racecontroller = Controller as RaceController;
			racecontroller.StopBossBgm();
			racecontroller.StopStageBgm();
			// Stage and boss BGM stop before the result BGM starts. Pitch is forced back to 1 so
			// no race-time pitch carries over.
			AudioManager.PlayBgm(AudioIndex.Bgm.RaceResult, 0f);
			SingletonMonoBehaviour<AudioManager>.Instance.SetBGMPitch(1f);
			if(!SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Config.DisableBgm)
			{
				SingletonMonoBehaviour<AudioManager>.Instance.SetBGMVolume(resultBgmVolumeRate_);
			}

			SingletonMonoBehaviour<SocialManager>.Instance.UpdateAchievement();
			ApplicationWork work = Singleton<ApplicationWork>.Instance;
			// data_.HighScore is the record from before this race, so only a beaten record is
			// submitted; a tie is not.
			if (data_.HighScore < data_.Score)
			{
				SingletonMonoBehaviour<SocialManager>.Instance.UpdateScore(work.SelectedStageType, data_.Score);
			}
		}

		/// <summary>
		/// UI初期化.
		/// </summary>
		private void InitializeUI()
		{
			storyController_.Reset();

			// Buttons stay hidden until SetWaitTouch shows them after the gauge and any story.
			contentController_.SetVisibleButton(false, false);

			// Each icon compares against the previous record and needs a strictly larger value.
			// For example, mileage 500 against a best of 500 shows no icon.
			contentController_.MileageNewRecordIcon.SetActive(data_.Mileage > data_.HighMileage);
			contentController_.ComboBonusNewRecordIcon.SetActive(data_.ComboBonus > data_.HighComboBonus);
			contentController_.MaxComboNewRecordIcon.SetActive(data_.CoinComboMax > data_.HighCoinComboMax);

			// Both rank icons start hidden; RankUp turns them on as the gauge crosses rank
			// boundaries.
			contentController_.RankUpIcon.SetActive(false);
			contentController_.RankUpBonusIcon.SetActive(false);
		}

		/// <summary>
		/// 表示後処理.
		/// </summary>
		private void ArrivalUI()
		{
			contentController_.BitmapNowScore = data_.Score;
			contentController_.BitmapHighScore = data_.HighScore;

			contentController_.BitmapCurrentMileage = data_.Mileage;
			contentController_.BitmapBestMileage = data_.HighMileage;
			contentController_.BitmapComboBonus = data_.ComboBonus;
			contentController_.BitmapBestComboBonus = data_.HighComboBonus;
			contentController_.BitmapRankBonus = data_.RankBonusScore;
			contentController_.BitmapCurrentMaxCombo = data_.CoinComboMax;
			contentController_.BitmapBestMaxCombo = data_.HighCoinComboMax;
			contentController_.BitmapGetCoin = data_.EarnedCoinNum;
			contentController_.BitmapNowLevel = data_.Level;
			contentController_.BitmapMaxLevel = data_.HighLevel;

			// The pre-race rank's bonus as a whole percent rounded up. For example, a ScoreBonus
			// of 0.125 gives 12.5, which becomes 13.
			float before_bonus_rate_float = SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.RankDatas[CalculateRankIndex(data_.Rank)].ScoreBonus * 100.0f;
			before_bonus_rate_float = Mathf.Ceil(before_bonus_rate_float);
			contentController_.TextLittleRedBonusRate = (int)before_bonus_rate_float;
			// Saved coins already include this race's coins, since MakeData added them.
			totalCoinController_.CoinValue = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.CoinNum;
			StartCoroutine(RankUp());
		}

		/// <summary>
		/// Scans from index 0 for the first RankDatas entry whose Rank is not below data_.Rank. For
		/// example, ranks 1, 2, 3 with data_.Rank 2 give index 1.
		/// </summary>
		private int CalculateRankIndex(int rank)
		{
			int index = 0;
			while (SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.RankDatas[index].Rank < data_.Rank)
			{
				index++;
			}
			
			return index;
		}

		//経験値から現在ランクの進捗率を計算
		private float CalculateRankGaugeRate(int experiencePoint, int rankIndex)
		{
			// Fraction of the way through the rank at rankIndex: experience past the previous
			// threshold, divided by this rank's width. For example, thresholds 100 and 250 with
			// experience 160 at index 1 give 60 / 150 = 0.4. At index 0 it is experience over the
			// first threshold.
			float numerator = 0.0f;
			float denominator = 0.0f;
			if(rankIndex > 0)
			{
				numerator = experiencePoint - SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.RankDatas[rankIndex - 1].NextRankTotalExperiencePoint;
				denominator = SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.RankDatas[rankIndex].NextRankTotalExperiencePoint -
					SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.RankDatas[rankIndex - 1].NextRankTotalExperiencePoint; 
			}
			else
			{
				numerator = experiencePoint;
				denominator = SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.RankDatas[rankIndex].NextRankTotalExperiencePoint;
			}
			
			return numerator / denominator;
		}

		/// <summary>
		/// Gauge fill before the race, from the pre-race total at the pre-race rank's index.
		/// </summary>
		private float CalculateBeforeRankRate()
		{
			int beforeTotal = data_.ExperiencePoint;
			int rankIndex = CalculateRankIndex(data_.Rank);
			
			float rate = CalculateRankGaugeRate(beforeTotal, rankIndex);
			return rate;
		}

		/// <summary>
		/// Gauge fill after the race. The index moves ahead by the ranks gained, which come from
		/// looking up the new total's rank in the table.
		/// </summary>
		private float CalculateCurrentRankRate()
		{
			int currentTotal = data_.ExperiencePoint + data_.EarnedExperiencePoint;
			int rankIndex = CalculateRankIndex(data_.Rank);
			int addCount = SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.GetRankData(currentTotal).Rank - data_.Rank;
			float rate = CalculateRankGaugeRate(currentTotal, rankIndex + addCount);
			return rate;
		}

		/// <summary>
		/// Total gauge distance to animate, in whole bars. With gains it is the rest of the old
		/// bar, one full bar per intermediate rank, plus the new fill. For example, 0.4 before, two
		/// ranks gained and 0.3 after give 0.6 + 1 + 0.3 = 1.9. Without gains it is after minus
		/// before.
		/// </summary>
		private float CalculateRankUpCount()
		{
			int currentTotal = data_.ExperiencePoint + data_.EarnedExperiencePoint;
			int addCount = SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.GetRankData(currentTotal).Rank - data_.Rank;
			float rateCount = 0.0f;
			if(addCount > 0)
			{
				rateCount = 1.0f - CalculateBeforeRankRate();
				rateCount += addCount - 1.0f;
				rateCount += CalculateCurrentRankRate();
			}
			else
			{
				rateCount = CalculateCurrentRankRate() - CalculateBeforeRankRate();
			}
			
			return rateCount;
		}

		/// <summary>
		/// Moves the gauge each frame by RankUpRate times TimeManager.DeltaTime until the distance
		/// from CalculateRankUpCount is used up.
		/// </summary>
		private IEnumerator RankUp()
		{
			int rank = data_.Rank;
			int totalExperiencePoint = data_.ExperiencePoint + data_.EarnedExperiencePoint;
			float rate = CalculateBeforeRankRate();
			float riseValue = CalculateRankUpCount();

			contentController_.SetRank(rank);
			contentController_.RankSlider = rate;
			AudioManager.PlaySe(AudioIndex.Se.Change);
			// With a distance of zero or less the loop never runs, and only the final snap below
			// happens.
			while (riseValue > 0.0f)
			{
				rate += contentController_.RankUpRate * TimeManager.DeltaTime;
				riseValue -= contentController_.RankUpRate * TimeManager.DeltaTime;

				// Crossing 1.0 wraps the gauge and advances one rank. Table entries rank - 1 and
				// rank are compared, and the bonus icon shows only if their percent bonuses
				// differ.
				if(rate > 1.0f)
				{
					LittleRedTable lrTable = SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed;

					AudioManager.PlaySe(AudioIndex.Se.RankUp);
					AudioManager.PlaySe(AudioIndex.Se.Change);
					float nowRankBonus = lrTable.RankDatas[rank - 1].ScoreBonus * 100.0f;
					float nextRankBonus = lrTable.RankDatas[rank].ScoreBonus * 100.0f;
					if(nowRankBonus != nextRankBonus)
					{
						contentController_.RankUpBonusIcon.SetActive(true);
					}
					rate -= 1.0f;
					rank++;
					contentController_.SetRank(rank);
					contentController_.RankUpIcon.SetActive(true);
				}
				contentController_.RankSlider = rate;
				yield return null;
			}

			// Rank and fill are snapped to exact table values, discarding any overshoot from the
			// last frame's step.
			contentController_.SetRank(SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.GetRankData(totalExperiencePoint).Rank);
			contentController_.RankSlider = CalculateCurrentRankRate();
			yield return null;

			// Runs one frame after the snap and decides between a story and waiting for touch.
			FinishEarnExp();
		}

		/// <summary>
		/// 戻り処理.
		/// </summary>
		private void ReturnState()
		{
			// Only re-enables input; data and displayed values stay as they were.
			contentController_.EnableContent();
		}

		/// <summary>
		/// リプレイボタン押下時処理.
		/// </summary>
		public void PressRetryButton()
		{
			// Clearing using_ lets the coming OnDisableState hide the content. WaitRetry then
			// waits for the transition started here.
			using_ = false;
			AudioManager.StopBgm(AudioIndex.Bgm.RaceResult);
			AudioManager.PlaySe(AudioIndex.Se.Restart, 0f);
			subState_ = SubState.WaitRetry;
			contentController_.DisableContent();
			ApplicationManager.ShowTransition();
		}

		/// <summary>
		/// リザルト詳細ボタン押下時処理.
		/// </summary>
		public void PressResultAnalysisButton()
		{
			// using_ stays true, so the content stays shown and coming back goes through
			// ReturnState.
			AudioManager.PlaySe(AudioIndex.Se.Decision, 0f);

			contentController_.ResultAnalysisIn();
			contentController_.DisableContent();

			SetNextState (RaceController.StateId.ResultAnalysis);
		}

		/// <summary>
		/// メニューシーンへ戻るボタン押下時処理.
		/// </summary>
		public void PressMenuSceneButton()
		{
			// Clearing using_ lets OnDisableState hide the content and resume time when the scene
			// changes.
			using_ = false;

			AudioManager.PlaySe(AudioIndex.Se.Decision, 0f);
			contentController_.DisableContent();
			ApplicationManager application = SingletonMonoBehaviour<ApplicationManager>.Instance;
			// The menu scene is told to open at stage select.
			application.Work.MenuStartState = MenuController.StateId.StageSelect;
			Controller.SetNextScene(SceneIndex.Menu);
		}

        /// <summary>
        /// 動画広告ボタン押下時処理.
        /// </summary>
        public void PressUnityAdsButton()
        {
			// OnFinishAds is the first callback; the other two are passed as null.
			SingletonMonoBehaviour<UnityAdsManager>.Instance.Play(OnFinishAds, null, null);
        }

		/// <summary>
		/// 動画広告再生完了時処理.
		/// </summary>
		private void OnFinishAds()
		{
			ApplicationManager application = SingletonMonoBehaviour<ApplicationManager>.Instance;
			ApplicationData appData = application.AppData;
			MasterTableObject masterData = SingletonMonoBehaviour<MasterTableObject>.Instance;

			// Saves only when ObtainReward returns true, but the coin sound and coin display
			// update run either way.
			if(appData.ObtainReward(masterData.Race.MovieRewardId, masterData))
			{
				appData.Save();
			}

			AudioManager.PlaySe(AudioIndex.Se.Coin);

			totalCoinController_.CoinValue = appData.CoinNum;
		}

		/// <summary>
		/// データ作成.
		/// </summary>
		private void MakeData()
		{
			// ローカル変数ショートカット
			ApplicationManager application = SingletonMonoBehaviour<ApplicationManager>.Instance;
			ApplicationWork appWork = application.Work;

			ApplicationData appData = application.AppData;

			MasterTableObject masterData = SingletonMonoBehaviour<MasterTableObject>.Instance;

			RaceData raceData = Singleton<RaceData>.Instance;
			RaceData.RaceStatus status = raceData.Status;

			// Order matters: every data_ field is read before the matching appData Add or Set
			// call, so data_ keeps pre-race values and records.
			data_.Rank = appData.CalculateRank(masterData);
			data_.ExperiencePoint = appData.ExperiencePoint;
			data_.EarnedExperiencePoint = status.EarningExperiencePoint;

			data_.HighScore = appData.GetHighScore(appWork.SelectedStageType);
			data_.Score = status.Score;

			data_.EarnedCoinNum = status.Coin;

			data_.HighComboBonus = appData.GetHighCoinComboScore (appWork.SelectedStageType);
			data_.ComboBonus = status.ComboBonusScore;

			data_.VisibleAds = status.IsVisibleAds;
			data_.HighCoinComboMax = appData.GetHighCoinComboNum(appWork.SelectedStageType);
			data_.CoinComboMax = status.MaxCombo;

			data_.Mileage = (int)status.Mileage;
			data_.HighMileage = appData.GetHighMileage (appWork.SelectedStageType);

			data_.RankBonusScore = status.RankBonusScore;

			data_.Level = status.Level;
			data_.HighLevel = appData.GetHighLevel(appWork.SelectedStageType);

			// カウント加算
			appData.CountUpGameOverNum();
			// The no-reward-ads counter rises on every first result visit and is reset when
			// VisibleAds or IsSettledViewAds is set.
			appData.CountUpNoRewardAdsNum();

			if(data_.VisibleAds || status.IsSettledViewAds)
			{
				appData.ResetNoRewardAdsNum();
			}

			// Goal bonus coins go into saved coins but not into data_.EarnedCoinNum, so the shown
			// earned count leaves them out.
			appData.AddCoin(data_.EarnedCoinNum + status.GoalBonusCoin);

			appData.AddAppleNum(raceData.Status.AppleNum);
			appData.AddMeatNum(raceData.Status.MeatNum);
			appData.AddAcornNum(raceData.Status.AcornNum);

			appData.AddBossFinishNum (appWork.SelectedStageType, raceData.Status.BossFinishNum);

			appData.AddExperiencePoint(data_.EarnedExperiencePoint);

			appData.AddMileage(status.Mileage);
			appData.AddScore(data_.Score);
			appData.SetHighScore(appWork.SelectedStageType, data_.Score);

			appData.SetHighMileage(appWork.SelectedStageType, status.Mileage);
			appData.SetHighCoinComboNum(appWork.SelectedStageType, data_.CoinComboMax);
			appData.SetHighCoinComboScore (appWork.SelectedStageType, data_.ComboBonus);
			appData.SetPickedUpCoinMax (status.Coin);
			appData.SetHighLevel (appWork.SelectedStageType, status.Level);

			appData.FinishTutorial();
			// A single Save stores all the updates made above.
			appData.Save();
		}

		private void FinishEarnExp()
		{
			
			// A high-score result never shows a story and goes straight to waiting for touch.
			if(content_ == highScoreContent)
			{
				SetWaitTouch();
				return;
			}

			ApplicationData appData = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData;
			MasterTableObject masterData = SingletonMonoBehaviour<MasterTableObject>.Instance;
			StoryTable table = masterData.Story;
			StageType stageType = Singleton<ApplicationWork>.Instance.SelectedStageType;
			// Recomputed from saved data that now holds this race's experience, unlike data_.Rank.
			int rank = appData.CalculateRank(masterData);
			int mileage = (int)Singleton<RaceData>.Instance.Status.Mileage;
			int totalMileage = appData.TotalMileageMeter;

			StoryTable.Element element = null;
			int readedStoryIndex = -1;
			// Walks stories in table order and stops at the first unread one whose condition
			// holds. Rank needs rank >= Value0; Mileage needs this stage to equal Value0 and this
			// race's mileage >= Value1; TotalMileage needs TotalMileageMeter >= Value0.
			for(int i = 0; i < table.Elements.Length && element == null; i++)
			{
				if(appData.IsReadedStory(i))
				{
					continue;
				}
				
				StoryTable.Element current = table.Elements[i];
				switch(current.Type)
				{
				case StoryTable.Type.Rank:
					{
						if(current.Value0 <= rank)
						{
							readedStoryIndex = i;
							element = current;
						}
					}
					break;

				case StoryTable.Type.Mileage:
					{
						if(stageType == (StageType)current.Value0 && current.Value1 <= mileage)
						{
							readedStoryIndex = i;
							element = current;
						}
					}
					break;
				
				case StoryTable.Type.TotalMileage:
					{
						if(current.Value0 <= totalMileage)
						{
							readedStoryIndex = i;
							element = current;
						}
					}
					break;
				}
			}

			if(element != null)
			{
				string[] texts = element.Texts;
				if(texts != null)
				{
					storyController_.SetTexts(texts);
				}

				storyController_.Show();

				// 既読設定
				if(0 <= readedStoryIndex)
				{
					// Marked read and saved at once, so the same story is not chosen on a later
					// result.
					appData.ReadStory(readedStoryIndex);
					appData.Save();
				}

				// UpdateState waits for the story to finish before enabling the buttons.
				subState_ = SubState.Story;
			}
			else
			{
				SetWaitTouch();
			}

		}

		/// <summary>
		/// Shows the buttons with data_.VisibleAds as the second flag, enables input, and idles
		/// until a button handler moves on.
		/// </summary>
		private void SetWaitTouch()
		{
			contentController_.SetVisibleButton(true, data_.VisibleAds);
			contentController_.EnableContent();
			subState_ = SubState.WaitTouch;
		}

		/// <summary>
		/// Normal flow: ArrivalValue, EarnExp, an optional Story, then WaitTouch. Retry then goes
		/// through WaitRetry and WaitAnimationFinish.
		/// </summary>
		private enum SubState : int
		{
			ArrivalValue,
			EarnExp,
			Story,
			WaitTouch,
			WaitRetry,
			WaitAnimationFinish,
		}
	}
}
