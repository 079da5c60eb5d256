/*
 * Wraps the total-coin screen's single BitmapDigit counter. CoinValue writes its value and Coin
 * exposes the counter itself. ArrivalUI and TerminateUI forward to its ArrivalAgainValue and
 * Terminate.
 */
using UnityEngine;

namespace DRATERIA
{
  namespace PELVEZO
  {
    /// <summary>
    /// トータルコイン画面コントローラ.
    /// </summary>
    public class ContentTotalCoinController : ContentController
    {
      [SerializeField]
      private BitmapDigit coinValue_;
      public int CoinValue
      {
        set { coinValue_.Value = value; }
      }
      public BitmapDigit Coin
      {
        get { return coinValue_; }
      }

      /// <summary>
      /// UIの再表示準備をする。
      /// </summary>
      public void ArrivalUI()
      {
        coinValue_.ArrivalAgainValue();
      }

      /// <summary>
      /// UIを終了する。
      /// </summary>
      public void TerminateUI()
      {
        coinValue_.Terminate();
      }
    }
  }
}
