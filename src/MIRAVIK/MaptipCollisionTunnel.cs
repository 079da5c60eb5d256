/*
 * Reports the ball entering and leaving a tunnel's trigger volume to the race event receiver;
 * other colliders, or a missing race controller, are ignored.
 */
using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// The inside of a tunnel.
	/// </summary>
	public class MaptipCollisionTunnel : MonoBehaviour
	{
		void OnTriggerEnter(Collider other)
		{
			if (MasterController.IsBallCollider(other) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionTunnelEnter(this, other);
			}
		}

		void OnTriggerExit(Collider other)
		{
			if (MasterController.IsBallCollider(other) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionTunnelExit(this, other);
			}
		}
	}
}
