/*
 * Holds the tuning for bush areas as an asset made from the Stage/BushData menu: a decline rate
 * and the upper and lower speed bounds inside a bush, all exposed read-only.
 */
using UnityEngine;

namespace MIRAVIK
{
	[CreateAssetMenu (menuName = "Stage/BushData")]
	public class BushDataObject: ScriptableObject
	{
		/// <summary>
		/// Rate of speed loss applied inside a bush.
		/// </summary>
		public float DeclineRate
		{
			get { return declineRate_; }
		}

		[SerializeField()]
		private float declineRate_;

		public float MaxSpeedBushInside
		{
			get { return maxSpeedBushInside_; }
		}

		[SerializeField()]
		private float maxSpeedBushInside_;

		public float MinSpeedBushInside
		{
			get { return minSpeedBushInside_; }
		}

		[SerializeField()]
		private float minSpeedBushInside_;
	}
}
