/*
 * One-shot trigger: the ball entering shows the boss opening toast, creates the boss at this
 * transform through BossManager, then deactivates itself so it cannot fire again.
 */
using UnityEngine;

namespace MIRAVIK {
	/// <summary>
	/// ギミック ボスの起動スイッチ
	/// </summary>
	public class GimmickSwitchBossStart : MonoBehaviour {
		public void OnTriggerEnter(Collider other) {
			if(MasterController.IsBallCollider(other)) {
				// トースト生成
				SingletonMonoBehaviour<ToastManager>.Instance.CreateToast( (int)ToastManager.ToastId.BossOpening, 0, null );

				// ボス生成
				RaceController.Instance.BossManager.CreateBossObject( transform );

				gameObject.SetActive( false );
			}
		}
	}
}
