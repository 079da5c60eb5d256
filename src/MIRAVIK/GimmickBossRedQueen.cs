/*
 * Boss that enters, then attacks once per mileage interval until its attack quota is used, then
 * plays its finish animation and reports success to the boss manager. If the player stops at any
 * point after the first attack begins and before the finish is requested, it escapes and reports
 * failure instead. Each Update first repositions through the base class, then advances one state.
 * A Request state starts an animation, and the state after it waits for that animation to end.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickBossRedQueen : GimmickBossBase 
	{
		private BossState state_ = BossState.RequestEnter;
		private bool checkStop_ = false;
	
		private enum BossState
		{
			RequestEnter,
			Enter,
			Normal,
			RequestAttack,
			Attack,
			RequestFinish,
			Finish,
			RequestFail,
			Fail,
		}

		public void PlaySeDown()
		{
			AudioManager.PlaySe(AudioIndex.Se.RedQueenDown, 0f, false);
		}

		private void Update()
		{
			UpdatePosition();
			//スタート時以外で停止していたらFailになる問題の対応。
			if(checkStop_ && RaceController.Instance && RaceController.Instance.MasterController.IsStop())
			{
				// Overrides whatever state the switch would handle this frame, including an attack
				// in progress. Clearing checkStop_ makes the override happen only once.
				state_ = BossState.RequestFail;
				checkStop_ = false;
			}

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
							// Cleared so that a stop during the finish animation no longer turns
							// success into failure.
							checkStop_ = false;
							state_ = BossState.RequestFinish;
						}
						else
						{
							checkStop_ = true;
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
						AudioManager.PlaySe(AudioIndex.Se.RedQueenAttack, 0f, false);
						// The attack object and its sound come only once the attack animation has
						// finished.
						RaceController.Instance.BossManager.CreateAttackObject();
						state_ = BossState.Normal;
					}
					break;
				case BossState.RequestFinish:
					AnimatorPlay("finish");
					state_ = BossState.Finish;
					break;
				case BossState.Finish:
					if(IsAnimatorStopped())
					{
						RaceController.Instance.BossManager.OnFinish();
					}
					break;
				case BossState.RequestFail:
					AnimatorPlay("escape");
					state_ = BossState.Fail;
					break;
				case BossState.Fail:
					if(IsAnimatorStopped())
					{
						RaceController.Instance.BossManager.OnFailed();
					}
					break;
			}
		}
	}
}
