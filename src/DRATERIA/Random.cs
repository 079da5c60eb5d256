/*
 * Wraps System.Random to provide a float in [0, 1] and inclusive integer and float ranges. The
 * seeded constructor and ResetSeed make the sequence repeatable.
 */
namespace DRATERIA
{
    /// <summary>
    /// 乱数計算
    /// </summary>
    public class Random
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Random()
        {
            generator_ = new System.Random();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Random( int seed )
        {
            ResetSeed( seed );
        }

        /// <summary>
        /// 乱数の初期化
        /// </summary>
        public void ResetSeed( int seed )
        {
            generator_ = new System.Random( seed );
        }

        /// <summary>
        /// 0以上1以下の値取得する。
        /// </summary>
        /// <returns>0以上1以下の値</returns>
        public float Value
        {
            get
            {
                double val = generator_.Next();
                // Next() returns 0 through int.MaxValue - 1, so dividing by int.MaxValue - 1 can
                // reach exactly 1.
                double maxInt = System.Int32.MaxValue - 1;
                return (float)( val / maxInt );
            }
        }

        /// <summary>
        /// 指定した範囲内の値取得する。
        /// </summary>
        /// <returns>指定された範囲内の値</returns>
        public float Range( float min, float max )
        {
            // Example: Range(2f, 5f) with Value 0.5 returns 3 * 0.5 + 2 = 3.5.
            return ( max - min ) * Value + min;
        }

        /// <summary>
        /// 指定した範囲内の値取得する。
        /// </summary>
        /// <returns>指定された範囲内の値</returns>
        public int Range( int min, int max )
        {
            // Adding 1 makes max inclusive, so Range(1, 6) yields 1 to 6. With max = int.MaxValue
            // the sum wraps in an unchecked context, and Next throws ArgumentOutOfRangeException.
            return generator_.Next( min, max + 1 );
        }

        /// <summary>
        /// 乱数計算
        /// </summary>
        private System.Random generator_ = null;
    }
}
