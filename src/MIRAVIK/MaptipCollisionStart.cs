using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// The entry trigger of a road piece.
	/// </summary>
	public class MaptipCollisionStart : MonoBehaviour
	{
		public MaptipCommon Maptip
		{
			get { return GetComponentInParent<MaptipCommon>(); }
		}

		void OnTriggerEnter(Collider other)
		{
			if (MasterController.IsBallCollider(other) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionStart(this, other);
			}
		}
	}
}
