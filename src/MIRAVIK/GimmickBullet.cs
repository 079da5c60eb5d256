/*
 * Projectile that homes in on a target's GimmickAttackPoint at a fixed speed. Shot must be called
 * first to place the bullet and pick the attack point. Reaching that point, or touching it or any
 * of its children, marks the bullet for removal a few frames later.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickBullet : MonoBehaviour 
	{
		private GimmickAttackPoint attackPoint_;
		[SerializeField]
		private float speed_ = 100f;

		private int destroyDelay_ = 3;
		private bool isDestroy_;

		public void Shot(Vector3 pos, GameObject target)
		{
			transform.position = pos;
			attackPoint_ = target.GetComponentInChildren<GimmickAttackPoint>();
		}

		private void Update()
		{
			// Unity's null check is also true for destroyed objects, so a target destroyed
			// mid-flight removes the bullet too.
			if(attackPoint_ == null)
			{
				Destroy(this.gameObject);
				return;
			}

			if(isDestroy_)
			{
				// Counts frames, not time. With destroyDelay_ 3 the bullet is destroyed on the
				// third Update after being marked, and it stops moving meanwhile.
				destroyDelay_--;
				if(destroyDelay_ <= 0)
				{
					Destroy(this.gameObject);
				}
				return;
			}

			Vector3 distance = attackPoint_.transform.position + attackPoint_.offset - transform.position;
			float move = speed_ * TimeManager.DeltaTime;
			// If this frame's step would pass the aim point, the bullet snaps onto it instead. For
			// example, speed 100 and a delta of 0.02 give a 2-unit step.
			if(distance.magnitude < move)
			{
				transform.position = attackPoint_.transform.position + attackPoint_.offset;
				isDestroy_ = true;
			}
			else
			{
				transform.position += distance.normalized * move;
			}
		}
		public void OnTriggerEnter(Collider other)
		{
			// Hits on the attack point itself or any of its children count; with no attack point
			// (none on the target, or the target destroyed) nothing counts.
			if(attackPoint_ != null && (other.gameObject == attackPoint_.gameObject || other.gameObject.transform.IsChildOf(attackPoint_.transform)))
			{
				isDestroy_ = true;
				AudioManager.PlaySe(AudioIndex.Se.Hit, 0f, false);
			}
		}
	}
}
