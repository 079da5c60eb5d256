/*
 * Fills the play-check screen from the current race status held by the RaceData singleton. It
 * shows the score, rates six race statistics against their own tables and shows the top three.
 * Each statistic is paired with its table in a PlayCheckData, then sorted by status rank and table
 * priority, both descending. The top entry also supplies the two-line title. ContentPlayCheckStart
 * runs ContentStart before filling in the texts.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace DRATERIA
{
  namespace PELVEZO
  {
    /// <summary>
    /// プレイチェック内容コントローラ.
    /// </summary>
    public class ContentPlayCheckController : ContentController
    {
      [SerializeField]
      private Text scoreText_;

      [SerializeField]
      private Text titleText_;

      [SerializeField]
      private Text statusNameText1_;
      [SerializeField]
      private Text statusNameText2_;
      [SerializeField]
      private Text statusNameText3_;

      [SerializeField]
      private Text statusRankText1_;
      [SerializeField]
      private Text statusRankText2_;
      [SerializeField]
      private Text statusRankText3_;

      [SerializeField]
      private GameObject shareButton_;
      /// <summary>
      /// Reads and toggles the share button object's own active flag.
      /// </summary>
      public bool ShareButton
      {
        get { return shareButton_.activeSelf; }
        set { shareButton_.SetActive(value); }
      }

      public void ContentPlayCheckStart()
      {
        ContentStart();
        PlayCheck();
      }

      /// <summary>
      /// プレイチェックをする。
      /// </summary>
      public void PlayCheck()
      {
        RaceData.RaceStatus raceStatus = Singleton<RaceData>.Instance.Status;

        PlayCheckTable playCheckTable = raceStatus.PlayCheckTable;

        int score = raceStatus.Score;
        // The "#,0" format adds group separators and keeps at least one digit, so 1234567 shows as
        // "1,234,567" and 0 shows as "0".
        scoreText_.text = string.Format("{0:#,0}", score);

        // The int cast truncates any fractional part of the elapsed time before the table lookup.
        PlayCheckData[] playCheckDatas = new PlayCheckData[]{
          new PlayCheckData(playCheckTable.PlayTimeTable, (int)raceStatus.ElapsedTime),
          new PlayCheckData(playCheckTable.BoostNumTable, raceStatus.ItemBoostNum),
          new PlayCheckData(playCheckTable.HitBarricadeTable, raceStatus.HitBarricadeNum),
          new PlayCheckData(playCheckTable.CoinComboTable, raceStatus.MaxCombo),
          new PlayCheckData(playCheckTable.MeatNumTable, raceStatus.MeatNum),
          new PlayCheckData(playCheckTable.AcornNumTable, raceStatus.AcornNum)
        };
        // Subtracting a from b sorts in descending order: ranks 1 and 3 give 3 - 1 = 2, so the
        // rank-3 entry comes first. Equal ranks fall back to the higher Priority, and Array.Sort
        // is unstable, so full ties may land in any order.
        Array.Sort(playCheckDatas, delegate (PlayCheckData a, PlayCheckData b)
        {
          int compare = (int)b.data.StatusRank - (int)a.data.StatusRank;
          if (compare == 0)
          {
            compare = b.table.Priority - a.table.Priority;
          }
          return compare;
        }
        );

        // Only the first three of the six sorted entries are shown; the array always holds six, so
        // these indices exist.
        statusNameText1_.text = playCheckDatas[0].table.StatusName;
        statusNameText2_.text = playCheckDatas[1].table.StatusName;
        statusNameText3_.text = playCheckDatas[2].table.StatusName;

        // StatusRank is used directly as an index into this array, so every rank a table can
        // return must lie within its bounds.
        string[] strings = playCheckTable.StatusRankTable.Datas;
        statusRankText1_.text = strings[(int)playCheckDatas[0].data.StatusRank];
        statusRankText2_.text = strings[(int)playCheckDatas[1].data.StatusRank];
        statusRankText3_.text = strings[(int)playCheckDatas[2].data.StatusRank];

        // The title is the rank text for the top entry's TitleRank, a newline, and then that
        // entry's TitleName.
        titleText_.text = playCheckTable.TitleRankTable.Datas[(int)playCheckDatas[0].data.TitleRank];
        titleText_.text += "\n";
        titleText_.text += playCheckDatas[0].data.TitleName;
      }

      public string GetDebugValue(int val)
      {
        return string.Empty;
      }

      /// <summary>
      /// Pairs a table with the data row it selects for one checked value. The lookup runs once in
      /// the constructor, so the sort compares cached rows.
      /// </summary>
      private class PlayCheckData
      {
        public PlayCheckDataTable table;
        public PlayCheckDataTable.Data data;

        public PlayCheckData(PlayCheckDataTable playCheckDataTable, int checkValue)
        {
          table = playCheckDataTable;
          data = table.GetData(checkValue);
        }
      }
    }
  }
}
