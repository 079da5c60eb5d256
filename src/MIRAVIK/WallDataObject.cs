/*
 * Stage asset exposing two read-only wall values: a decline rate, and a minimum speed in contact
 * that defaults to 10.
 */
using UnityEngine;

namespace MIRAVIK
{
	[CreateAssetMenu (menuName = "Stage/WallData")]
	public class WallDataObject: ScriptableObject
	{
		public float DeclineRate
		{
			get { return declineRate_; }
		}

		[SerializeField()]
		private float declineRate_;
		
		public float MinSpeedInContact
		{
			get { return minSpeedInContact_; }
		}

		[SerializeField()]
		private float minSpeedInContact_ = 10f;

	}
}
