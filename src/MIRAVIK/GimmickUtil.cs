using UnityEngine;

namespace MIRAVIK {
	/// <summary>
	/// ギミック制作用の便利処理集
	/// </summary>
	public static class GimmickUtil {
		/// <summary>
		/// ベジェ曲線による座標算出
		/// </summary>
		/// <param name="t">0～1の値.</param>
		/// <param name="p0">開始点.</param>
		/// <param name="p1">方向を決める１つ目の制御点.</param>
		/// <param name="p2">方向を決める２つ目の制御点.</param>
		/// <param name="p3">終了点.</param>
		public static Vector3 CalculateBezierPoint( float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3 ) {
			// This is the cubic Bernstein form, where u is 1-t, uu is u², uuu is u³, tt is t² and ttt is
			// t³. At t 0.5 the weights are 0.125, 0.375, 0.375 and 0.125.
			float u = 1.0f - t;
			float tt = t * t;
			float uu = u * u;
			float uuu = uu * u;
			float ttt = tt * t;

			Vector3 p;

			p = uuu * p0;
			p += 3.0f * uu * t * p1;
			p += 3.0f * u * tt * p2;
			p += ttt * p3;

			return p;
		}

		/// <param name="p1">開始点</param>
		/// <param name="v1">開始点前の制御点</param>
		/// <param name="p2">終了点</param>
		/// <param name="v2">終了点後の制御点</param>
		/// <param name="t">0～1の値</param>
		public static Vector3 calcHermiteCurvePoints( Vector3 p1, Vector3 v1, Vector3 p2, Vector3 v2, float t ) {
			Vector3 point;
			// Here tt holds t² and ttt holds t³, so h1..h4 are the cubic Hermite basis. t 0
			// returns p1 and t 1 returns p2.
			float tt = t * t;
			float ttt = tt * t;
			
			float h1 = 2.0f * ttt - 3.0f * tt + 1.0f;
			float h2 = ttt - 2.0f * tt + t;
			float h3 = -2.0f * ttt + 3.0f * tt;
			float h4 = ttt - tt;

			point = p1 * h1;
			point += v1 * h2;
			point += p2 * h3;
			point += v2 * h4;

			return point;
		}

		/// <summary>
		/// Animator再生が終了しているか判定する
		/// </summary>
		/// <param name='animator'>
		/// アニメーター
		/// </param>
		public static bool IsStopped( Animator animator ) {
			// On looping clips normalizedTime keeps growing past 1, so this stays true after the
			// first loop.
			if( animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1.0f ) {
				return true;
			} else {
				return false;
			}
		}
	}
}
