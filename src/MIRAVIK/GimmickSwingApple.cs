/*
 * Swings when the ball comes within length_; once the swing clip has finished it spawns the apple_
 * prefab at its own position, starts its fall through GimmickAppleBase, hides itself and plays the
 * fallen-apple sound. The three-value state keeps this to a single spawn.
 */
using UnityEngine;

namespace MIRAVIK {
	/// <summary>
	/// ギミック 揺れるりんご
	/// </summary>
	public class GimmickSwingApple : MonoBehaviour {
		#region インスペクター
		/// <summary>
		/// 発射距離
		/// </summary>
		[SerializeField]
		float length_ = 60.0f;

		/// <summary>
		/// りんご
		/// </summary>
		[SerializeField]
		private GameObject apple_;
		#endregion

		#region 変数
		private enum SwingAppleState {
			Normal,				// 通常
			Execute,			// 実行
			Destroy,			// 消し済み
		}
		private SwingAppleState state_;

		// マスターコントローラ
		private MasterController masterController;

		// アニメーター
		private Animator animator_;
		#endregion

		#region プロパティ
		#endregion

		#region 関数
		// 起動時初期化
		private void Awake() {
			animator_ = GetComponent<Animator>();
		}

		/// <summary>
		/// 状態更新
		/// </summary>
		private void Update() {
			// マスターコントローラ初期化
			if(masterController == null) {
				masterController = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
			}

			switch(state_) {
				case SwingAppleState.Normal:
				// プレイヤーとの距離が動作距離以内なら動作
				var dist = (transform.position - masterController.BallPosition).magnitude;
				if(dist <= length_) {
					// アニメーション配置
					animator_.enabled = true;
					animator_.Play( "swing" );
					state_ = SwingAppleState.Execute;
				}
				break;

				case SwingAppleState.Execute:
				// アニメーション終了チェック
				var checkState = animator_.GetCurrentAnimatorStateInfo( 0 );
				// normalizedTime counts plays of the current state, so 1 or more means the swing
				// has run once in full.
				if(checkState.normalizedTime >= 1.0f) {
					// りんご生成
					var apple = Object.Instantiate( apple_ );
					// Reparented five levels up with local values kept, so deactivating this
					// object does not hide the apple; its world position is then set to this
					// object's.
					apple.transform.SetParent( transform.parent.parent.parent.parent.parent, false );
					apple.transform.position = transform.position;

					// 実行
					apple.GetComponentInChildren<GimmickAppleBase>().FallStart();

					// 自身のある大本を削除
					gameObject.SetActive( false );

					// 効果音
					AudioManager.PlaySe( AudioIndex.Se.FallenApple, 0.0f );

					// 削除状態へ移行
					state_ = SwingAppleState.Destroy;
				}
				break;

				case SwingAppleState.Destroy:
				// 処理なし
				break;
			}
		}
		#endregion
	}
}
