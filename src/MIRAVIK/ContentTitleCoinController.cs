/*
 * Exposes the title screen's coin counter so callers can set its number and replay its arrival
 * display.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class ContentTitleCoinController : ContentController
	{
		[SerializeField]
		private BitmapDigit coinValue_;

		public int CoinValue
		{
			set
			{
				coinValue_.Value = value;
			}
		}

		public BitmapDigit Coin
		{
			get
			{
				return coinValue_;
			}
		}

		public void ArrivalUI()
		{
			coinValue_.ArrivalAgainValue();
		}
	}
}
