/*
 * While the ball is inside, sets the master controller's move half offset to halfRange_. When the
 * ball leaves, it resets the offset and deactivates itself, so it works only once.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickRestrictMoveRange : MonoBehaviour 
	{
		[SerializeField]
		private float halfRange_ = 7f;

		public void OnTriggerEnter(Collider other)
		{
			if(MasterController.IsBallCollider(other))
			{
				RaceController.Instance.MasterController.SetMoveHalfOffset(halfRange_);
			}
		}
		public void OnTriggerExit(Collider other)
		{
			if(MasterController.IsBallCollider(other))
			{
				RaceController.Instance.MasterController.ResetMoveHalfOffset();
				gameObject.SetActive(false);
			}
		}
	}
}
