/*
 * Obstacle that slides back and forth by animation, cycling through four GimmickStop state modes.
 * Mode 0 starts the outward clip, and mode 1 waits for it to end plus breakTime_. Mode 2 starts
 * the reverse clip, and mode 3 waits the same way before returning to 0. moveType_ picks the left
 * or right pair of clips, and speed_ sets the animator speed.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickMoveObstacle : GimmickStop 
	{
		private enum MoveType
		{
			Left,
			Right,
		}
		[SerializeField]
		private MoveType moveType_;

		[SerializeField]
		private float speed_ = 1f;

		[SerializeField]
		private float breakTime_ = 1f;

		/// <summary>
		/// Outward and return pairs: indices 0 and 1 are for Left, 2 and 3 for Right.
		/// </summary>
		private static readonly string[] moveAnimeName = {"left", "left_rev", "right", "right_rev"};
	
		public void PlaySeMoveObstacle()
		{
		}
		public void StopSeMoveObstacle()
		{
		}
		
		protected override void StateNormal()
		{
			int stateMode = state_.GetStateMode();
	
			switch(stateMode)
			{
				case 0:
					animator_.speed = speed_;
					if(moveType_ == MoveType.Left)
					{
						animator_.Play(moveAnimeName[0]);
					}
					else
					{
						animator_.Play(moveAnimeName[2]);
					}
					
					timer_ = 0f;
					state_.SetStateMode(1);
					break;
				case 1:
					if(animator_.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
					{
						// The pause counts only after the clip has played through. For example,
						// breakTime_ 1 holds the end pose for one unit of TimeManager time.
						timer_ += TimeManager.DeltaTime;
						if(timer_ >= breakTime_)
						{
							timer_ = 0f;
							state_.SetStateMode(2);
						}
					}
					break;
				case 2:
					animator_.speed = speed_;
					if(moveType_ == MoveType.Left)
					{
						animator_.Play(moveAnimeName[1]);
					}
					else
					{
						animator_.Play(moveAnimeName[3]);
					}
					
					timer_ = 0f;
					state_.SetStateMode(3);
					break;
				case 3:
					if(animator_.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
					{
						timer_ += TimeManager.DeltaTime;
						if(timer_ >= breakTime_)
						{
							timer_ = 0f;
							state_.SetStateMode(0);
						}
					}
					break;
			}
			
			return;
		}
	}
}
