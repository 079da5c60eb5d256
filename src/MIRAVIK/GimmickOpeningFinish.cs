/*
 * Any collider entering reports the opening as finished, and a RaceController must exist.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickOpeningFinish : MonoBehaviour 
	{
		public void OnTriggerEnter(Collider other)
		{
			RaceController.Instance.RaceEventRaceiver.OpeningFinish();
		}
	}
}
