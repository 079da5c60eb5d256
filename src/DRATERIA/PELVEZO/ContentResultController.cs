/*
 * Exposes the result screen's widgets to other code. Write-only int properties push values into
 * BitmapDigit counters, and getters hand out icon objects for callers to toggle. Animator triggers
 * play the high-score and analysis transitions. ArrivalUI and TerminateUI apply ArrivalAgainValue
 * or Terminate to the same thirteen counters. SetRank switches between the rank counter and a
 * max-rank image by comparing the rank with the number of rank rows in the master table.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRATERIA
{
  namespace PELVEZO
  {
    /// <summary>
    /// （リザルト）内容コントローラ.
    /// </summary>
    public class ContentResultController : ContentController
    {
      /// <summary>
      /// Wraps the value in parentheses with a full-width percent sign, so 25 becomes "(25％)".
      /// </summary>
      private static readonly string littleRedBonusRateFormat_ = "({0}％)";

      /// <summary>
      /// Defaults to 1.0 unless set in the inspector; it is only read through RankUpRate.
      /// </summary>
      [SerializeField]
      private float rankUpRate_ = 1.0f;

      [SerializeField]
      private Slider rankSlider_;
      /// <summary>
      /// Write-only; Unity's Slider clamps the assigned value to its minimum and maximum.
      /// </summary>
      public float RankSlider
      {
        set { rankSlider_.value = value; }
      }
      [SerializeField]
      private BitmapDigit bitmapRank_;
      public int BitmapRank
      {
        set { bitmapRank_.Value = value; }
      }
      [SerializeField]
      private GameObject rankMaxImage_;

      [SerializeField]
      private BitmapDigit bitmapNowScore_;
      public int BitmapNowScore
      {
        set { bitmapNowScore_.Value = value; }
      }

      [SerializeField]
      private BitmapDigit bitmapHighScore_;
      public int BitmapHighScore
      {
        set { bitmapHighScore_.Value = value; }
      }

      [SerializeField]
      private BitmapDigit bitmapGetCoin_;
      public int BitmapGetCoin
      {
        set { bitmapGetCoin_.Value = value; }
      }

      [SerializeField]
      private BitmapDigit bitmapComboBonus_;
      public int BitmapComboBonus
      {
        set { bitmapComboBonus_.Value = value; }
      }

      [SerializeField]
      private BitmapDigit bitmapBestComboBonus_;
      public int BitmapBestComboBonus
      {
        set { bitmapBestComboBonus_.Value = value; }
      }

      [SerializeField]
      private BitmapDigit bitmapRankBonus_;
      public int BitmapRankBonus
      {
        set { bitmapRankBonus_.Value = value; }
      }

      public float RankUpRate
      {
        get { return rankUpRate_; }
      }

      [SerializeField]
      private GameObject rankUpIcon_;
      public GameObject RankUpIcon
      {
        get { return rankUpIcon_; }
      }

      [SerializeField]
      private GameObject rankUpBonusIcon_;
      public GameObject RankUpBonusIcon
      {
        get { return rankUpBonusIcon_; }
      }
      /// <summary>
      /// These four buttons may be left unassigned, because SetVisibleButton checks each one before
      /// use.
      /// </summary>
      [SerializeField]
      private GameObject playCheckBtn_;
      [SerializeField]
      private GameObject backMenuBtn_;
      [SerializeField]
      private GameObject retryBtn_;
      [SerializeField]
      private GameObject adsBtn_;

      [SerializeField]
      private BitmapDigit bitmapCurrentMileage_;
      public int BitmapCurrentMileage
      {
        set { bitmapCurrentMileage_.Value = value; }
      }
      [SerializeField]
      private BitmapDigit bitmapBestMileage_;
      public int BitmapBestMileage
      {
        set { bitmapBestMileage_.Value = value; }
      }

      [SerializeField]
      private BitmapDigit bitmapCurrentMaxCombo_;
      public int BitmapCurrentMaxCombo
      {
        set { bitmapCurrentMaxCombo_.Value = value; }
      }
      [SerializeField]
      private BitmapDigit bitmapBestMaxCombo_;
      public int BitmapBestMaxCombo
      {
        set { bitmapBestMaxCombo_.Value = value; }
      }

      [SerializeField]
      private Text textLittleRedBonusRate_;
      /// <summary>
      /// Write-only; the int is formatted through littleRedBonusRateFormat_ rather than shown as a
      /// bare number.
      /// </summary>
      public int TextLittleRedBonusRate
      {
        set { textLittleRedBonusRate_.text = string.Format(littleRedBonusRateFormat_, value); }
      }

      [SerializeField]
      private GameObject mileageNewRecordIcon_;
      public GameObject MileageNewRecordIcon
      {
        get { return mileageNewRecordIcon_; }
      }

      [SerializeField]
      private GameObject comboBonusNewRecordIcon_;
      public GameObject ComboBonusNewRecordIcon
      {
        get { return comboBonusNewRecordIcon_; }
      }

      [SerializeField]
      private GameObject maxComboNewRecordIcon_;
      public GameObject MaxComboNewRecordIcon
      {
        get { return maxComboNewRecordIcon_; }
      }

      [SerializeField]
      private BitmapDigit bitmapNowLevel_;
      public int BitmapNowLevel
      {
        set { bitmapNowLevel_.Value = value; }
      }

      [SerializeField]
      private BitmapDigit bitmapMaxLevel_;
      public int BitmapMaxLevel
      {
        set { bitmapMaxLevel_.Value = value; }
      }

      /// <summary>
      /// UIの再表示準備をする。
      /// </summary>
      public void ArrivalUI()
      {
        // This list and the one in TerminateUI cover the same thirteen counters, so a counter
        // added to this class needs an entry in both methods.
        bitmapRank_.ArrivalAgainValue();
        bitmapNowScore_.ArrivalAgainValue();
        bitmapHighScore_.ArrivalAgainValue();
        bitmapCurrentMileage_.ArrivalAgainValue();
        bitmapBestMileage_.ArrivalAgainValue();
        bitmapComboBonus_.ArrivalAgainValue();
        bitmapBestComboBonus_.ArrivalAgainValue();
        bitmapRankBonus_.ArrivalAgainValue();
        bitmapCurrentMaxCombo_.ArrivalAgainValue();
        bitmapBestMaxCombo_.ArrivalAgainValue();
        bitmapGetCoin_.ArrivalAgainValue();
        bitmapNowLevel_.ArrivalAgainValue();
        bitmapMaxLevel_.ArrivalAgainValue();
      }

      /// <summary>
      /// UIを終了する。
      /// </summary>
      public void TerminateUI()
      {
        bitmapRank_.Terminate();
        bitmapNowScore_.Terminate();
        bitmapHighScore_.Terminate();
        bitmapCurrentMileage_.Terminate();
        bitmapBestMileage_.Terminate();
        bitmapComboBonus_.Terminate();
        bitmapBestComboBonus_.Terminate();
        bitmapRankBonus_.Terminate();
        bitmapCurrentMaxCombo_.Terminate();
        bitmapBestMaxCombo_.Terminate();
        bitmapGetCoin_.Terminate();
        bitmapNowLevel_.Terminate();
        bitmapMaxLevel_.Terminate();
      }

      /// <summary>
      /// ハイスコアをフェードインさせる。
      /// </summary>
      public void FadeInHighScore()
      {
        // Trigger names must match parameters in the animator controller, and a trigger stays set
        // until a transition consumes it.
        animator_.SetTrigger("OnFadeInHighScore");
      }

      /// <summary>
      /// リザルト解析の遷移アニメーションを再生する。
      /// </summary>
      public void ResultAnalysisIn()
      {
        animator_.SetTrigger("OnResultAnalysisIn");
      }

      /// <summary>
      /// リザルト解析の遷移アニメーションを再生する。
      /// </summary>
      public void ResultAnalysisOut()
      {
        animator_.SetTrigger("OnResultAnalysisOut");
      }

      /// <summary>
      /// ボタンの表示非表示を設定
      /// </summary>
      /// <param name="visible"></param>
      public void SetVisibleButton(bool visible, bool adsVisible)
      {
        // Unity's bool conversion for objects is false for unassigned or destroyed references, so
        // any missing button is skipped.
        if (backMenuBtn_)
        {
          backMenuBtn_.SetActive(visible);
        }
        if (retryBtn_)
        {
          retryBtn_.SetActive(visible);
        }
        if (playCheckBtn_)
        {
          playCheckBtn_.SetActive(visible);
        }
        if (adsBtn_)
        {
          // The ads button needs both flags: visible true with adsVisible false shows the other
          // three buttons and hides this one.
          adsBtn_.SetActive(visible && adsVisible);
        }
      }

      /// <summary>
      /// Shows the rank number, or the max-rank image once the rank runs past the master table's
      /// rank rows.
      /// </summary>
      public void SetRank(int rank)
      {
        // A rank at or beyond the row count counts as max: with 10 rows, rank 10 shows
        // rankMaxImage_, while rank 9 shows the digits.
        if (SingletonMonoBehaviour<MasterTableObject>.Instance.LittleRed.RankDatas.Length <= rank)
        {
          bitmapRank_.Terminate();
          bitmapRank_.SetVisible(false);

          // Unlike the buttons, rankMaxImage_ is used without a check, so it must be assigned.
          rankMaxImage_.SetActive(true);
        } else
        {
          // Readies the counter again before assigning, since an earlier max-rank call may have
          // terminated and hidden it.
          bitmapRank_.ArrivalAgainValue();
          bitmapRank_.Value = rank;

          rankMaxImage_.SetActive(false);
        }
      }
    }
  }
}
