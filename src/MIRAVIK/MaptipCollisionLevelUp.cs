using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// The level-up gate of a level-up or tunnel piece.
	/// </summary>
	public class MaptipCollisionLevelUp : MonoBehaviour
	{
		void OnTriggerEnter(Collider other)
		{
			if (MasterController.IsBallCollider(other) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionLevelUp(this, other);
			}
		}
	}
}
