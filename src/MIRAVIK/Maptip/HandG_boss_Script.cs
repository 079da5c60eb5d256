/*
 * Boss section tip: the next tip is 1 once BossManager reports this boss finished, else 0;
 * placement data is 0 when InstantiateCount is 1 and 1 otherwise.
 */
using UnityEngine;

namespace MIRAVIK.Maptip {
	[RequireComponent(typeof(MaptipCommon))]
	public class HandG_boss_Script : MaptipScriptBase {
		#region マプチ展開設定
		/// <summary>
		/// 次の小屋情報を返す
		/// </summary>
		/// <returns>次の小屋情報</returns>
		/// <param name="param">引数</param>
		protected override int NextMaptipIndex( NextParam param ) {
			if( RaceController.Instance.BossManager.IsFinishBoss( this ) ) {
				return 1;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// プレハブ配置時データが必要な場合はこれを定義
		/// </summary>
		protected override int PlacementData( PlacementParam param ) {
			// マーカーの複数回表示防止
			if( param.InstantiateCount == 1 ) {
				return 0;
			}

			return 1;
		}
		#endregion
	}
}
