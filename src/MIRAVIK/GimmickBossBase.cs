/*
 * Shared base for bosses that keep pace ahead of the player on the route and run animation-driven
 * state machines. Init must run before any other member, because it caches the master controller
 * and Animator that AnimatorPlay, IsAnimatorStopped and UpdatePosition use. Subclasses poll
 * IsAttackable each frame, and it fires once per attackMileageInterval_ of race mileage.
 * IsAttackCountMax and IsDead each use up one attack or one hit point per call.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickBossBase : MonoBehaviour 
	{
		private MasterController masterController;
		[SerializeField]
		private float length_ = 60f;
		[SerializeField]
		private int hitPoint_ = 3;
		[SerializeField]
		private double attackMileageInterval_ = 500;		//<! 攻撃を検知する距離(上っているときのみ)

		private Animator animator_;
		private double oldMileage_;
		private int nowAttackCount_;
		private int maxAttackCount_;
		
		public virtual void Init(int maxAttackCount)
		{
			masterController = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
			animator_ = GetComponent<Animator>();
			maxAttackCount_ = maxAttackCount;
		}
		
		protected void AnimatorPlay(string stateName)
		{
			// Restarts the state from time 0 on layer 0, even when that state is already playing.
			animator_.Play(stateName, 0, 0f);
		}

		protected bool IsAnimatorStopped()
		{
			// True once the current layer-0 state has played through one full length.
			return animator_.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
		}

		protected bool IsAttackable()
		{
			//現在の走行距離を取得し、一定以上走行していたら攻撃可能とする。
			double nowMileage = Singleton<RaceData>.Instance.Status.Mileage;
			// Measured from the mileage of the last attack, starting at 0. With an interval of 500
			// it first returns true at mileage 500, then at 1000.
			if(nowMileage - oldMileage_ >= attackMileageInterval_)
			{
				oldMileage_ = nowMileage;
				return true;
			}
			return false;
		}

		protected bool IsAttackCountMax()
		{
			// Increments before comparing, so with maxAttackCount 3 the first three calls return
			// false and the fourth returns true.
			nowAttackCount_++;
			if(nowAttackCount_ > maxAttackCount_)
			{
				return true;
			}
			return false;
		}
		protected bool IsDead()
		{
			// With 3 hit points the third call returns true, and later calls stay true.
			hitPoint_--;
			if(hitPoint_ <= 0)
			{
				return true;
			}
			return false;
		}
		protected void UpdatePosition()
		{
			//スピードベクトルとスロープ上の対象座標を指定し、取得した分つねにスピードベクトルから等距離に配置する。
			MasterController.RouteLine routeLine = masterController.CurrentRouteLine;
			Vector3 lineForward = routeLine.progressProject;
			// Moves the parent, not this object: to the back of the current route line plus its
			// progress projection, then length_ units along the parent's forward.
			transform.parent.position = routeLine.back + lineForward + transform.parent.forward * length_;
		}
	}
}
