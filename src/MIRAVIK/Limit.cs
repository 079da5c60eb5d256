/*
 * Holds the upper limits for counters and records, with clamp helpers that pin each value into the
 * range from zero to its limit. The int helpers give the same result whether they are written as
 * Max then Min or as Mathf.Clamp. The double and float helpers compare by hand.
 */
using UnityEngine;
using MIRAVIK;


namespace MIRAVIK
{
	public static class Limit
	{
		/// <summary>
		/// Static readonly rather than const, so the values are read at runtime; 999999999 fits in
		/// an int, whose maximum is 2147483647.
		/// </summary>
		public static readonly int COIN_NUM_MAX = 999999999;

		public static readonly int RACE_COIN_NUM_MAX = 9999;

		public static readonly int APPLE_NUM_MAX = 999999999;

        public static readonly int MEAT_NUM_MAX = 999999999;

        public static readonly int ACORN_NUM_MAX = 999999999;

		public static readonly int BOSS_FINISH_NUM_MAX = 999999999;

		public static readonly int EXPERIENCE_POINT_MAX = 999999999;

		public static readonly int SCORE_MAX = 99999999;

		public static readonly int MILEAGE_MAX = 9999999;

		public static readonly int ALERT_TIME_MAX = 999999999;

        public static readonly int GAME_OVER_MAX = 999999999;

        public static readonly int COIN_COMBO_NUM_MAX = 999;

		public static int ClampCoinNum(int coinNum)
		{
			// Example: -5 becomes 0, 1000000000 becomes 999999999, and 42 is returned unchanged.
			coinNum = Mathf.Max(coinNum, 0);
			coinNum = Mathf.Min(coinNum, COIN_NUM_MAX);

			return coinNum;
		}

		public static int ClampRaceCoinNum(int coinNum)
		{
			coinNum = Mathf.Max(coinNum, 0);
			coinNum = Mathf.Min(coinNum, RACE_COIN_NUM_MAX);

			return coinNum;
		}

		public static int ClampAppleNum(int appleNum)
		{
			appleNum = Mathf.Max(appleNum, 0);
			appleNum = Mathf.Min(appleNum, APPLE_NUM_MAX);
			
			return appleNum;
		}

        public static int ClampMeatNum(int meatNum)
        {
            return Mathf.Clamp(meatNum, 0, MEAT_NUM_MAX);
        }

        public static int ClampAcornNum(int acornNum)
        {
            return Mathf.Clamp(acornNum, 0, ACORN_NUM_MAX);
        }

        public static int ClampBossFinishNum(int num)
		{
			return Mathf.Clamp(num, 0, BOSS_FINISH_NUM_MAX);
		}

		public static int ClampExperiencePoint(int expPoint)
		{
			expPoint = Mathf.Max(expPoint, 0);
			expPoint = Mathf.Min(expPoint, EXPERIENCE_POINT_MAX);

			return expPoint;
		}

		public static int ClampScore(int score)
		{
			score = Mathf.Max(score, 0);
			score = Mathf.Min(score, SCORE_MAX);
			
			return score;
		}
		
		/// <summary>
		/// NaN fails both comparisons and comes back unchanged; MILEAGE_MAX is converted to double
		/// for both the comparison and the assignment.
		/// </summary>
		public static double ClampMileage(double mileage)
		{
			if (mileage < 0.0)
			{
				mileage = 0.0;
			}
			else
			if (MILEAGE_MAX < mileage)
			{
				mileage = MILEAGE_MAX;
			}

			return mileage;
		}
					
		public static float ClampAlertTime(float time)
		{
			if (time < 0.0f)
			{
				time = 0.0f;
			}
			else
			if (ALERT_TIME_MAX < time)
			{
				// A float cannot hold 999999999 exactly, so ALERT_TIME_MAX converts to 1000000000
				// here, one above the int constant.
				time = ALERT_TIME_MAX;
			}
					
			return time;
		}

        public static int ClampGameOver(int gameover)
        {
            return Mathf.Clamp(gameover, 0, GAME_OVER_MAX);
        }

        public static int ClampCoinComboNum(int num)
        {
            return Mathf.Clamp(num, 0, COIN_COMBO_NUM_MAX);
        }
	}
}
