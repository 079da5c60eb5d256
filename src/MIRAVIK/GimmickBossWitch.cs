/*
 * Boss that attacks once per mileage interval and can be shot down. Each bullet hit costs a hit
 * point. A hit that leaves some plays the damage animation, and the last one plays death and
 * reports success. If the attack quota runs out first, the boss escapes and reports failure.
 * Update repositions through the base class and advances one state per frame, with Request states
 * starting an animation that the next state waits out. Update never calls CreateAttackObject or
 * PlaySeEscape.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickBossWitch : GimmickBossBase 
	{
		private BossState state_ = BossState.RequestEnter;

		private enum BossState
		{
			RequestEnter,
			Enter,
			Normal,
			RequestAttack,
			Attack,
			RequestDamage,
			Damage,
			RequestDead,
			Dead,
			RequestEscape,
			Escape,
		}

		public void CreateAttackObject()
		{
			AudioManager.PlaySe(AudioIndex.Se.WitchAttack, 0f, false);
			RaceController.Instance.BossManager.BossWitch_CreateAttackObject();
		}

		public void PlaySeEscape()
		{
			AudioManager.PlaySe(AudioIndex.Se.CandyHouseBossEscape, 0f, false);
		}

		private void Update()
		{
			UpdatePosition();
		
			switch(state_)
			{
				case BossState.RequestEnter:
					AnimatorPlay("enter");
		            state_ = BossState.Enter;
					break;
				case BossState.Enter:
					if(IsAnimatorStopped())
					{
                        state_ = BossState.Normal;
                    }
                    break;
				case BossState.Normal:
          		    if (IsAttackable())
		            {
						if(IsAttackCountMax())
						{
							// The quota check counts this interval as well, so with maxAttackCount
							// 3 the fourth interval leads to the escape instead of an attack.
							state_ = BossState.RequestEscape;
						}
						else
						{
			                state_ = BossState.RequestAttack;
						}
		            }
					break;
				case BossState.RequestAttack:
					AnimatorPlay("attack");
					state_ = BossState.Attack;
					break;
				case BossState.Attack:
					if(IsAnimatorStopped())
					{
						// Mileage keeps building during the animation, so another attack can
						// follow at once if a full interval has passed.
						state_ = BossState.Normal;
					}
					break;
				case BossState.RequestDamage:
					AnimatorPlay("damage");
					state_ = BossState.Damage;
					break;
				case BossState.Damage:
					if(IsAnimatorStopped())
					{
						// A hit does not reset the mileage counter, so the attack cycle resumes
						// where it left off.
						state_ = BossState.Normal;
					}
					break;
				case BossState.RequestDead:
					AnimatorPlay("dead");
					state_ = BossState.Dead;
					break;
				case BossState.Dead:
					if(IsAnimatorStopped())
					{
						RaceController.Instance.BossManager.OnFinish();
					}
					break;
				case BossState.RequestEscape:
					AnimatorPlay("escape");
					state_ = BossState.Escape;
					break;
				case BossState.Escape:
					if(IsAnimatorStopped())
					{
						RaceController.Instance.BossManager.OnFailed();
					}
					break;
			}
		}

		/// <summary>
		/// A hit during Dead still sets RequestDead, so the death animation starts over; a hit
		/// during the escape is ignored, so the escape ends in failure.
		/// </summary>
		public void OnTriggerEnter(Collider other)
		{
			// In any state other than escape, including mid-attack or mid-damage, a hit replaces
			// the state so the damage or death animation starts immediately.
			if(MasterController.IsGimmickBulletCollider(other) && state_ != BossState.RequestEscape && state_ != BossState.Escape)
			{
				if(IsDead())
				{
			        state_ = BossState.RequestDead;
				}
				else
				{
			        state_ = BossState.RequestDamage;
				}
			}
		}
	}
}
