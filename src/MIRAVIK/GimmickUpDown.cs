/*
 * Moves a gimmick between its local origin and upHeight_ above it in a loop, scaling an optional
 * shadow to match, and knocks itself over when hit. Awake picks the starting leg from moveType_,
 * so Down starts at the top. Each Update runs one step of the MoveState machine and then counts
 * the shared timer down, clamped at zero. A ball or gimmick-bullet hit disables the collider and
 * switches to KnockBackInit, after which the object falls under gravity, plays the fall and bound
 * clips and destroys itself; only the ball hit sends OnStopCollision.
 */
using UnityEngine;
using System.Collections;

namespace MIRAVIK {
	/// <summary>
	/// ギミック 上下移動
	/// </summary>
	public class GimmickUpDown : MonoBehaviour {
			#region インスペクター
		/// <summary>
		/// 被弾時にHitBigの音を鳴らすかどうか
		/// </summary>
		[SerializeField]
		private bool seHitBig_ = true;
		
		/// <summary>
		/// 動作タイプ
		/// </summary>
		[SerializeField]
		private MoveType moveType_;

		/// <summary>
		/// 実行後の待ち時間
		/// </summary>
		[SerializeField]
		private float waitTime_ = 1.0f;

		/// <summary>
		/// ダメージ後の無敵時間
		/// </summary>
		[SerializeField]
		private float invincibleTime_ = 2.0f;

		/// <summary>
		/// 上昇時の高さ
		/// </summary>
		[SerializeField]
		private float upHeight_ = 5.0f;

		/// <summary>
		/// 上昇にかかる時間
		/// </summary>
		[SerializeField]
		private float upTime_ = 3.0f;

		/// <summary>
		/// 上位置でのディレイ時間
		/// </summary>
		[SerializeField]
		private float upWaitTime_ = 1.0f;

		/// <summary>
		/// 下降にかかる時間
		/// </summary>
		[SerializeField]
		private float downTime_ = 1.0f;

		/// <summary>
		/// 下位置でのディレイ時間
		/// </summary>
		[SerializeField]
		private float downWaitTime_ = 1.0f;

		/// <summary>
		/// ノックバックのベロシティ
		/// </summary>
		[SerializeField]
		private Vector3 knockBackVelocity_ = new Vector3( 0.0f, 0.0f, 20.0f );

		/// <summary>
		/// ノックバック時の重力
		/// </summary>
		[SerializeField]
		private float gravity_ = -40.0f;

		/// <summary>
		/// 影トランスフォーム
		/// </summary>
		[SerializeField]
		private Transform shadowTransform_;

		/// <summary>
		/// 影拡大率最大値
		/// </summary>
		[SerializeField]
		private Vector3 shadowScaleMax_ = new Vector3( 4.0f, 2.0f, 1.0f );

		/// <summary>
		/// 影拡大率最小値
		/// </summary>
		[SerializeField]
		private Vector3 shadowScaleMin_ = new Vector3( 0.0f, 0.0f, 0.0f );

		#endregion

		#region 変数
		private enum MoveState {
			upInit,
			up,
			upWait,
			downInit,
			down,
			downWait,
			KnockBackInit,
			KnockBack,
			Bound,
			Destroy,
		}
		private State<MoveState> state_ = new State<MoveState>();
		
		/// <summary>
		/// タイマー
		/// </summary>
		private float timeCount_ = 0.0f;

		/// <summary>
		/// アニメーター
		/// </summary>
		protected Animator animator_;

		/// <summary>
		/// 位置
		/// </summary>
		private Vector3 defaultLocalPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		private Vector3 upLocalPosition = new Vector3( 0.0f, 0.0f, 0.0f );

		/// <summary>
		/// fallに渡すデータ
		/// </summary>
		private Hashtable postData_ = new Hashtable();

		/// <summary>
		/// 速度
		/// </summary>
		private Vector3 velocity_ = new Vector3( 0.0f, 0.0f, 0.0f );
		
		/// <summary>
		/// 動作タイプ
		/// </summary>
		private enum MoveType {
			Up,
			Down
		}

		/// <summary>
		/// 当たり判定
		/// </summary>
		private Collider collider_;
		#endregion
		
		#region プロパティ

		#endregion
			
		#region 関数
		// 起動時
		private void Awake() {
			animator_ = GetComponent<Animator>();

			collider_ = GetComponent<Collider>();

			postData_.Add( "WaitTime",    waitTime_ );
			postData_.Add( "InvincibleTime", invincibleTime_ );
			postData_.Add( "SeHitBig", seHitBig_ );

			// Only y is set, so the top point lies straight above defaultLocalPosition, which
			// stays at the parent-space origin.
			upLocalPosition.y = upHeight_;

			if (moveType_ == MoveType.Up) {
				state_.SetState( MoveState.upInit );
			} else {
				state_.SetState( MoveState.downInit );
			}
		}

		// 更新
		private void Update() {

			switch( state_.GetState() ) {
				case MoveState.upInit:
				transform.localPosition = defaultLocalPosition;

				timeCount_ = upTime_;
				SetShadowScale( 1.0f );

				state_.SetState( MoveState.up );
				// goto case starts the up leg in the same frame; with the full timer the rate is
				// 1, so the first frame places the object at the bottom.
				goto case MoveState.up;

				case MoveState.up:
				if(timeCount_ <= 0) {
					transform.localPosition = upLocalPosition;

					timeCount_ = upWaitTime_;
					SetShadowScale( 0.0f );

					state_.SetState( MoveState.upWait );
				} else {
					// rate falls from 1 to 0 as the timer runs out, moving from bottom to top:
					// upTime_ 3 with 1.5 s left gives rate 0.5, height 2.5 for upHeight_ 5, and a
					// shadow halfway between min and max. With upTime_ 0 the timer starts at 0, so
					// the branch above snaps to the top and this division is not reached.
					var rate =   timeCount_ * (1.0f / upTime_);
					transform.localPosition = Vector3.Lerp( upLocalPosition, defaultLocalPosition, rate );

					SetShadowScale( rate );
				}
				break;

				case MoveState.upWait:
				// The wait set on arrival is counted down at the end of Update, so the pause lasts
				// about upWaitTime_ before the down leg.
				if(timeCount_ <= 0) {
					state_.SetState( MoveState.downInit );
				}
				break;

				case MoveState.downInit:
				transform.localPosition = upLocalPosition;

				timeCount_ = downTime_;
				SetShadowScale( 0.0f );

				state_.SetState( MoveState.down );
				goto case MoveState.down;
				
				case MoveState.down:
				if(timeCount_ <= 0) {
					transform.localPosition = defaultLocalPosition;

					timeCount_ = downWaitTime_;
					SetShadowScale( 1.0f );

					state_.SetState( MoveState.downWait );
				} else {
					// Mirror of the up leg: rate 1 keeps the object at the top, and the shadow
					// grows by 1 - rate as it comes down.
					var rate = timeCount_ * (1.0f / downTime_);
					transform.localPosition = Vector3.Lerp( defaultLocalPosition, upLocalPosition, rate );

					SetShadowScale( 1.0f - rate );
				}
				break;

				case MoveState.downWait:
				if(timeCount_ <= 0) {
					state_.SetState( MoveState.upInit );
				}
				break;

				case MoveState.KnockBackInit:
				// Runs for a single frame: removes the shadow, starts the fall clip and moves on
				// to KnockBack.
				DestroyShadow();
				animator_.enabled = true;
				animator_.Play( "gimmick_fall" );
				state_.SetState( MoveState.KnockBack );

				break;

				case MoveState.KnockBack:
				// Euler step: gravity accumulates only into velocity_.y, while knockBackVelocity_
				// is added unchanged each frame; with gravity_ -40 the downward speed grows by 40
				// units per second.
				velocity_.y += gravity_ * TimeManager.DeltaTime;
				transform.localPosition += (velocity_ + knockBackVelocity_) * TimeManager.DeltaTime;

				// Motion is applied in local space but the floor test uses world y; the object is
				// pinned at 0.1 and waits there until the fall clip has played once, then switches
				// to Bound.
				if( transform.position.y < 0.1f ) {
					transform.position = new Vector3( transform.position.x, 0.1f, transform.position.z );
					// アニメーション終了チェック
					var fallState = animator_.GetCurrentAnimatorStateInfo( 0 );
					if( fallState.normalizedTime >= 1.0f ) {
						animator_.Play( "gimmick_bound" );
						state_.SetState( MoveState.Bound );
					}
				}
				break;

				case MoveState.Bound:
				// アニメーション終了チェック
				var checkState = animator_.GetCurrentAnimatorStateInfo( 0 );
				if(checkState.normalizedTime >= 1.0f) {
					Destroy(gameObject);
				}
				break;
			}

			// One timer shared by every state: it is decremented after the switch and clamped at
			// 0, so the <= 0 tests above see exactly 0 once a wait is over.
			timeCount_ -= TimeManager.DeltaTime;
			if(timeCount_ < 0.0f) {
				timeCount_ = 0.0f;
			}
		}

		/// <summary>
		/// 衝突時(当たり判定中)
		/// </summary>
		/// <param name='other'>
		/// 相手側の当たり判定情報
		/// </param>
		protected void OnTriggerEnter( Collider other ) {
			if( MasterController.IsBallCollider( other ) ) {
				if (state_.GetState() != MoveState.KnockBack) {
					SendMessageManager.Instance.SendMessage( this, "OnStopCollision", postData_ );
					// Besides the KnockBack check, collider_ is disabled so it reports no further
					// trigger entries.
					collider_.enabled = false;
					timeCount_ = waitTime_;
					state_.SetState( MoveState.KnockBackInit );
				}
			} else if( MasterController.IsGimmickBulletCollider( other ) ) {
				if (state_.GetState() != MoveState.KnockBack) {
					collider_.enabled = false;
					timeCount_ = waitTime_;
					state_.SetState( MoveState.KnockBackInit );
				}
			}
		}

		/// <summary>
		/// 影の拡縮
		/// </summary>
		/// <param name='rate'>
		/// 影の大きさ割合( 0が最小値 1が最大値)
		/// </param>
		private void SetShadowScale(float rate) {
			if(shadowTransform_ == null) {
				return;
			}

			// rate 0 gives shadowScaleMin_ and 1 gives shadowScaleMax_; Vector3.Lerp clamps rate
			// to 0..1.
			shadowTransform_.localScale = Vector3.Lerp(shadowScaleMin_, shadowScaleMax_, rate);
		}

		// 影を削除
		private void DestroyShadow() {
			if(shadowTransform_ == null) {
				return;
			}
			// Unity's overloaded bool test on the GameObject skips one already destroyed.
			if(shadowTransform_.gameObject) {
				Destroy(shadowTransform_.gameObject);
			}
		}
		#endregion
	}
}
