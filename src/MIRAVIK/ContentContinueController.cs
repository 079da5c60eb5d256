/*
 * Drives a continue screen's UI. Score and continue-message texts are built from inspector
 * templates by substituting "[Replace]". Coin digits are set directly. Animator triggers switch
 * the continue button on or off and move the result-analysis panel in or out. Each public method
 * writes straight into its own target component, so callers may use them in any order.
 */
using DRATERIA;
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	public class ContentContinueController : ContentController
	{
		/// <summary>
		/// スコアテキスト.
		/// </summary>
		[SerializeField]
		private Text scoreTextObject;
		
		/// <summary>
		/// スコアテキスト.
		/// </summary>
		[TextArea(3, 5)]
		[SerializeField]
		private string scoreText;

		[SerializeField]
		private Text continueText_;
		[TextArea(3, 5)]
		[SerializeField]
		private string morePlayText_;
        [TextArea(3, 5)]
        [SerializeField]
        private string newRecordText_;

		/// <summary>
		/// 継続ボタン.
		/// </summary>
		[SerializeField]
		private Button continueButton_;
		public Button ContinueButton
		{
			get { return continueButton_; }
		}

		/// <summary>
		/// インゲームコイン数.
		/// </summary>
		[SerializeField]
		private BitmapDigit ingameCoinNum_;

		/// <summary>
		/// 広告ボタン.
		/// </summary>
		[SerializeField]
		private GameObject adsButton_;
		public GameObject AdsButton
        {
			get { return adsButton_; }
        }

		public Text ContinueText
		{
			get { return continueText_; }
		}

		/// <summary>
		/// BitmapのON/OFF制御用
		/// </summary>
		[SerializeField]
		private Animator continueButtonAnimator_;
		/// <summary>
		/// Write-only. True fires the OnEnable trigger and false fires OnDisable on the button
		/// animator; with no animator assigned, setting it does nothing.
		/// </summary>
		public bool ButtonActive
		{
			set
			{
				if (continueButtonAnimator_ != null )
				{
					if(value)
					{
						continueButtonAnimator_.SetTrigger ("OnEnable");
					}
					else
					{
						continueButtonAnimator_.SetTrigger ("OnDisable");
					}
				}
			}
		}

		/// <summary>
		/// 現在スコアを書き換える
		/// </summary>
		public void SetNowScoreText(int score)
		{
			if(scoreText != null && scoreTextObject != null)
			{
				// Every "[Replace]" marker in the template becomes the score. For example "Score
				// [Replace]" with 1200 becomes "Score 1200".
				scoreTextObject.text = scoreText.Replace("[Replace]", score.ToString());
			}
		}

		public void MorePlayingTextEdit(int remaining)
		{
			// Assumes continueText_ and morePlayText_ are both assigned, since neither is checked
			// here; the remaining count fills "[Replace]".
			ContinueText.text = morePlayText_.Replace("[Replace]", remaining.ToString() );
		}

        public void NewRecordTextEdit()
        {
            // Uses the template as is, with no substitution, replacing whatever message was shown
            // before.
            ContinueText.text = newRecordText_;
        }

		/// <summary>
		/// 現在コインを書き換える
		/// </summary>
		public void SetNowCoin(int coin)
		{
			if (ingameCoinNum_ != null)
			{
				ingameCoinNum_.Value = coin;
			}
		}

		public void ResultAnalysisIn ()
		{
			animator_.SetTrigger ("OnResultAnalysisIn");
		}
		public void ResultAnalysisOut ()
		{
			animator_.SetTrigger ("OnResultAnalysisOut");
		}

	}
}
