/*
 * Runs a timed splash effect as a three-state machine. FadeIn activates the object, plays "Start"
 * and arms a countdown; Update counts it down, faster while the master controller reports a dash.
 * At zero, FadeOut plays "End", and once that clip has played through, Clear stops the animator
 * and deactivates the object. IsPlaying is true only during the countdown, not during the
 * fade-out.
 */
using UnityEngine;

namespace MIRAVIK {
	/// <summary>
	/// ギミック 泥水
	/// </summary>
	public class GimmickSplash : MonoBehaviour {
		// 状態
		enum SplashState {
			Normal,
			Execute,
			FadeOut,
		}
		private SplashState splashState_;

		// 表示時間
		private float effectTime_;

		// ダッシュ時の速度
		private float dashSpeed_;

		// マスターコントローラ
		private MasterController masterController;

		// アニメーター
		private Animator animator_;

		// 終了状態ハッシュ
		private readonly int END_HASH = Animator.StringToHash( "Base Layer.End" );


		private void Awake() {
			// マスターコントローラ初期化
			if( SingletonMonoBehaviour<ApplicationManager>.ExistInstance()) {
				masterController = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
			}
			animator_ = GetComponent<Animator>();
		}

		// 演出が行われているか
		public bool IsPlaying() {
			return splashState_ == SplashState.Execute;
		}

		/// <summary>
		/// 表示クリア
		/// </summary>
		public void Clear() {
			splashState_ = SplashState.Normal;

			effectTime_ = 0.0f;
			dashSpeed_ = 0.0f;

			if (animator_ != null) {
				animator_.Stop();
			}

			// Deactivating stops Update, so the Normal state is set but not ticked until FadeIn
			// reactivates the object.
			gameObject.SetActive( false );
		}

		/// <summary>
		/// フェードイン
		/// </summary>
		public void FadeIn(float effectTime,float dashSpeed) {
			gameObject.SetActive( true );

			animator_.Play( "Start" );

			effectTime_ = effectTime;
			dashSpeed_ = dashSpeed;

			splashState_ = SplashState.Execute;
		}

		// フェードアウト
		public void FadeOut() {
			animator_.Play("End");
			splashState_ = SplashState.FadeOut;
		}

		// 更新
		private void Update() {
			switch (splashState_) {
				case SplashState.Normal:
				break;

				case SplashState.Execute:
				// ダッシュ時の表示時間対応
				float rate = masterController.IsDash() ? dashSpeed_ : 1.0f;

				// With dashSpeed_ 2, a 3-second effectTime_ ends after 1.5 seconds of dashing.
				effectTime_ -= TimeManager.DeltaTime * rate;
				if(effectTime_ <= 0.0f) {
					// 表示終えたら終了状態へ
					FadeOut();
				}
				break;

				case SplashState.FadeOut:
				// アニメーション終了チェック
				AnimatorStateInfo checkState = animator_.GetCurrentAnimatorStateInfo(0);
				// Both tests are needed: right after Play("End") the current state can still be
				// the previous one, whose normalizedTime may already be past 1.
				if (checkState.fullPathHash == END_HASH &&
				    checkState.normalizedTime >= 1.0f) {
					Clear();
				}
				break;
					
			}
		}

	}
}
