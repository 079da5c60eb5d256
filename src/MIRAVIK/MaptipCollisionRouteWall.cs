/*
 * Forwards the ball's contact with a road wall to the race's event receiver on enter, on each stay
 * and on exit, ignoring any collider that is not the ball and doing nothing when no race
 * controller exists.
 */
using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// A wall along a road piece.
	/// </summary>
	public class MaptipCollisionRouteWall : MonoBehaviour
	{
		void OnCollisionEnter(Collision collision)
		{
			if (MasterController.IsBallCollider(collision.collider) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionRouteWallEnter(this, collision);
			}
		}

		/// <summary>
		/// Runs on every physics step while the ball keeps touching the wall.
		/// </summary>
		void OnCollisionStay(Collision collision)
		{
			if (MasterController.IsBallCollider(collision.collider) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionRouteWallStay(this, collision);
			}
		}
		void OnCollisionExit(Collision collision)
		{
			if (MasterController.IsBallCollider(collision.collider) && RaceController.Instance != null)
			{
				RaceController.Instance.RaceEventRaceiver.HitMaptipCollisionRouteWallExit(this, collision);
			}
		}
	}
}
