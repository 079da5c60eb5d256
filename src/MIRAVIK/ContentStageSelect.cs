/*
 * Sets up the stage-select screen: the player's rank, that rank's score bonus and the distance
 * left to the next rank. For each of three stages it also shows whether the stage is unlocked,
 * with either its high score or the rank that unlocks it. Awake pairs each stage's button and
 * labels with its unlock rank from the master table. OnEnable places the character model and
 * recomputes everything from the current experience points, and OnDisable moves the model back to
 * the origin. Unlocked stages may also open a one-time review popup and save the data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	public class ContentStageSelect : ContentController
	{
		/// <summary>
		/// One stage's unlock rank, its widgets, and the index passed to the review checks and the
		/// popup.
		/// </summary>
		private class StageButtonData
		{
			public int OpenRank;

			public Button Button;

			public Text OpenRankText;

			public Text HighScoreText;

			public int ReviewIndex;
		}

		[SerializeField]
		private Button toLittleRedRaceSceneButton_;

		[SerializeField]
		private Button toAliceRaceSceneButton_;

		[SerializeField]
		private Button toHanselAndGretelRaceSceneButton_;

		[SerializeField]
		private Text textRankNum_;

		[SerializeField]
		private Text textRankEffect_;

		[SerializeField]
		private string formatRankEffect_ = "スコア{0}%UP";

		[SerializeField]
		private Text textNextExp_;

		[SerializeField]
		private string formatNextExp_ = "{0:#,0}m";

		[SerializeField]
		private Text textOpenRankLittleRed_;

		[SerializeField]
		private Text textOpenRankAlice_;

		[SerializeField]
		private Text textOpenRankHandG_;

		private const string formatHighScore_ = "{0:#,0}";

		[SerializeField]
		private Text highScoreLittleRed_;

		[SerializeField]
		private Text highScoreAlice_;

		[SerializeField]
		private Text highScoreHanselAndGratel_;

		[SerializeField]
		private Vector3 ballPosition = new Vector3(0f, 0.6f, -6.75f);

		[SerializeField]
		private Vector3 ballRotate = new Vector3(0f, 130f, 0f);

		[SerializeField]
		private Vector3 littleRedRotate = new Vector3(0f, 90f, 0f);

		private MasterController masterController_;

		private StageButtonData[] stageButtonDataList_;

		protected override void Awake()
		{
			base.Awake();
			masterController_ = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
			MasterTableObject masterTable = SingletonMonoBehaviour<MasterTableObject>.Instance;
			// Array order must match StageType order, because OnEnable casts the loop index to
			// StageType to fetch the high score: index 0 is the little red stage, 1 Alice, 2
			// Hansel and Gretel.
			stageButtonDataList_ = new StageButtonData[3]
			{
				new StageButtonData
				{
					OpenRank = masterTable.StageOpenData.OpenRankLittleRed,
					Button = toLittleRedRaceSceneButton_,
					OpenRankText = textOpenRankLittleRed_,
					HighScoreText = highScoreLittleRed_,
					ReviewIndex = -1
				},
				new StageButtonData
				{
					OpenRank = masterTable.StageOpenData.OpenRankAlice,
					Button = toAliceRaceSceneButton_,
					OpenRankText = textOpenRankAlice_,
					HighScoreText = highScoreAlice_,
					ReviewIndex = 0
				},
				new StageButtonData
				{
					OpenRank = masterTable.StageOpenData.OpenRankHandG,
					Button = toHanselAndGretelRaceSceneButton_,
					OpenRankText = textOpenRankHandG_,
					HighScoreText = highScoreHanselAndGratel_,
					ReviewIndex = 1
				}
			};
		}

		public void OnEnable()
		{
			masterController_.InitializedStageSelect(ballPosition, ballRotate, littleRedRotate);
			ApplicationManager appManager = SingletonMonoBehaviour<ApplicationManager>.Instance;
			ApplicationData appData = appManager.AppData;
			MasterTableObject masterTable = SingletonMonoBehaviour<MasterTableObject>.Instance;
			LittleRedRankData rankData = masterTable.LittleRed.GetRankData(appData.ExperiencePoint);
			bool isRankMax = masterTable.LittleRed.IsRankMax(appData.ExperiencePoint);
			// At the top rank the remaining-distance text is a fixed placeholder; otherwise it is
			// the gap to the next rank's total, e.g. 5000 needed minus 3200 earned shows 1,800m.
			if (isRankMax)
			{
				textRankNum_.text = "MAX";
				textNextExp_.text = "---------m";
			}
			else
			{
				textRankNum_.text = rankData.Rank.ToString();
				textNextExp_.text = string.Format(formatNextExp_, rankData.NextRankTotalExperiencePoint - appData.ExperiencePoint);
			}
			// The bonus is a fraction scaled to a whole percent, e.g. 0.15 gives 15 in the text.
			textRankEffect_.text = string.Format(formatRankEffect_, (int)Mathf.Round(rankData.ScoreBonus * 100f));
			int stageIndex = 0;
			while (stageIndex < stageButtonDataList_.Length)
			{
				StageButtonData stageButtonData = stageButtonDataList_[stageIndex];
				int openRank = stageButtonData.OpenRank;
				// A stage opens once the current rank reaches its unlock rank, e.g. rank 3 opens
				// every stage needing rank 3 or less.
				bool isOpen = rankData.Rank >= openRank;
				ButtonEnable(stageButtonData.Button, isOpen);
				stageButtonData.OpenRankText.gameObject.SetActive(!isOpen);
				if (isOpen)
				{
					int highScore = appManager.AppData.GetHighScore((StageType)stageIndex);
					stageButtonData.HighScoreText.text = string.Format(formatHighScore_, highScore);
					// The popup only appears while the review-select flag is unset and this
					// stage's review index is not yet marked read; the data is saved right after
					// the popup is created.
					if (!appData.IsReviewSelect && !appData.IsReviewAlreadyRead(stageButtonData.ReviewIndex))
					{
						SingletonMonoBehaviour<PopupManager>.Instance.CreatePopup(stageButtonData.ReviewIndex);
						appData.Save();
					}
				}
				else
				{
					// Locked stages show no high score; their unlock-rank label, made visible
					// above, is filled here.
					stageButtonData.HighScoreText.text = string.Empty;
					stageButtonData.OpenRankText.text = $"ランク{openRank}で解放";
				}
				stageIndex++;
			}
		}

		public void OnDisable()
		{
			if (masterController_)
			{
				masterController_.InitializedLocate(Vector3.zero, Vector3.forward);
			}
		}

		private void ButtonEnable(Button button, bool enable)
		{
			if (button)
			{
				button.interactable = enable;
				ToggleSprite toggleSprite = button.GetComponent<ToggleSprite>();
				if (toggleSprite)
				{
					button.image.sprite = toggleSprite.GetSprite(enable);
				}
			}
		}
	}
}
