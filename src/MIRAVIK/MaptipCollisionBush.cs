using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// A bush or ivy area of a road piece, which slows the ball inside it.
	/// </summary>
	public class MaptipCollisionBush : MonoBehaviour
	{
		[SerializeField]
		private BushDataObject bushData_ = null;

		public BushDataObject BushData
		{
			get { return bushData_; }
		}

		void OnCollisionEnter(Collision collision)
		{
			if (MasterController.IsBallCollider(collision.collider) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionBushEnter(this, collision);
			}
		}

		void OnCollisionExit(Collision collision)
		{
			if (MasterController.IsBallCollider(collision.collider) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionBushExit(this, collision);
			}
		}
	}
}
