/*
 * Base for gimmicks that knock the ball back and then remove themselves. A trigger hit from the
 * ball or a gimmick bullet while in Normal plays the fall animation, hides the listed objects and
 * switches to KnockBack; only the ball hit also sends OnStopCollision with the wait, invincibility
 * and sound settings. Update then waits waitTime_ in KnockBack, and in Destroy calls the
 * StateDestroy hook and destroys the object. Subclasses fill in StateNormal, StateDestroy and
 * ChangeStateKnockBack.
 */
using UnityEngine;
using System.Collections;

namespace MIRAVIK {
	/// <summary>
	/// ギミック 停める
	/// </summary>
	public class GimmickStop : MonoBehaviour {
		#region インスペクター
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
		/// 落とさないアニメ用
		/// </summary>
		[SerializeField]
		private Animator fallAnimator_ = null;

		/// <summary>
		/// 被弾時に非表示にするオブジェクト
		/// </summary>
		[SerializeField]
		private GameObject[] hideObject_ = null;

		/// <summary>
		/// 被弾時にHitBigの音を鳴らすかどうか
		/// </summary>
		[SerializeField]
		private bool seHitBig_ = false;
		#endregion

		#region 変数
		/// <summary>
		/// タイマー
		/// </summary>
		protected float timer_ = 0.0f;

		/// <summary>
		/// アニメーター
		/// </summary>
		protected Animator animator_;

		/// <summary>
		/// fallに渡すデータ
		/// </summary>
		private Hashtable postData_ = new Hashtable();

		/// <summary>
		/// 状態
		/// </summary>
		protected enum State : int {
			Normal = 0,
			KnockBack,
			Destroy,
		}
		protected State<State> state_ = new State<State>();
		#endregion
		
		#region プロパティ

		#endregion
		
		#region 関数
		/// <summary>
		/// 起動時
		/// </summary>
		protected void Awake() {
			animator_ = GetComponent<Animator>();

			// The values are boxed into the table here, so later changes to these fields do not
			// reach OnStopCollision receivers.
			postData_.Add( "WaitTime",    waitTime_ );
			postData_.Add( "InvincibleTime", invincibleTime_ );
			postData_.Add( "SeHitBig", seHitBig_ );
		}

		/// <summary>
		/// 更新
		/// </summary>
		protected void Update() {
			switch( state_.GetState() ) {
			case State.Normal:
				StateNormal();
				break;
			case State.KnockBack:
				timer_ += TimeManager.DeltaTime;

				// Strictly greater: with waitTime_ 1 and 0.4-second frames, Destroy is set on the
				// third frame (1.2 > 1).
				if( timer_ > waitTime_ ) {
					timer_ = 0.0f;
					state_.SetState( State.Destroy );
				}
				break;
			case State.Destroy:
				// StateDestroy runs while the object still exists; Unity removes it at the end of
				// the frame.
				StateDestroy();
				Destroy( gameObject );
				break;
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
				// The Normal check makes each gimmick react once; later hits during KnockBack or
				// Destroy are ignored.
				if( state_.GetState() == State.Normal ) {
					animator_.enabled = true;
					if( fallAnimator_ != null ) {
						// With a separate fallAnimator_, the own animator is stopped and the fall
						// clip plays on fallAnimator_ instead.
						animator_.Stop();
						fallAnimator_.enabled = true;
						fallAnimator_.Play( "gimmick_fall" );
					} else {
						animator_.Play( "gimmick_fall" );
					}
					if( hideObject_ != null ) {
						foreach( var v in hideObject_ ) {
							v.SetActive( false );
						}
					}
					
					SendMessageManager.Instance.SendMessage( this, "OnStopCollision", postData_ );
					timer_ = 0.0f;
					// The hook runs before the state switch, so overrides still see State.Normal.
					ChangeStateKnockBack();
					state_.SetState( State.KnockBack );
				}
			} else if( MasterController.IsGimmickBulletCollider( other ) ) {
				if( state_.GetState() == State.Normal ) {
					animator_.enabled = true;
					if( fallAnimator_ != null ) {
						animator_.Stop();
						fallAnimator_.enabled = true;
						fallAnimator_.Play( "gimmick_fall" );
					} else {
						animator_.Play( "gimmick_fall" );
					}
					if( hideObject_ != null ) {
						foreach( var v in hideObject_ ) {
							v.SetActive( false );
						}
					}
					timer_ = 0.0f;
					ChangeStateKnockBack();
					state_.SetState( State.KnockBack );
				}
			}
		}

		protected virtual void StateNormal() {
		}

		protected virtual void StateDestroy() {
		}

		protected virtual void ChangeStateKnockBack() {
		}
		#endregion
	}
}
